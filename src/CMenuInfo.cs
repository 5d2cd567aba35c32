/*
 * In-game info overlay for a slot machine, with pay-table pages in a ScrollRect plus separate
 * game-over and tournament-over panels. Init must be called first to supply the slot machine, the
 * scroll content and the AudioSource. ShowInfoMenu puts the content at y = 562 and ShowMenu
 * targets y = 0; Update eases toward the target each frame, then snaps and calls OnShowed or
 * OnHided. HideMenu targets y = 562 again, and OnHided deactivates the object. The Next button
 * moves between pages horizontally by PageWidth.
 */
using UnityEngine;
using UnityEngine.UI;


using TMPro;

public class CMenuInfo : MonoBehaviour
{
	public float ScrollSpeed = 50.0f;
	public ScrollRect ScrollRect;
	public CPayTableInfo PayTableInfo;
	public Button CloseButton;
	public Button NextButton;

	public GameObject GameOverMenuPanel;
	public GameObject TournamentOverImage;

	public AudioClip InfoClose;
	public AudioClip InfoNext;

	public TextMeshProUGUI TournamentsScoreText;

	private enum EScrollType
	{
		/// <summary>
		/// ST_INVALID means no slide is running, so Update does nothing.
		/// </summary>
		ST_INVALID,
		ST_SHOW,
		ST_HIDE
	}

	private Vector2 m_ScrollTo = new Vector2 (0, 0);
	private RectTransform m_Container;
	private EScrollType m_ScrollType;
	
	//Информационных страниц
	public int InfoPagesCount = 3;
	private int GameOverPageIndex = 3;
	private int TournamentOverPageIndex = 4;
	private float PageWidth = 1006.0f;

	private int m_CurrentPageIndex;
	private CSlotMachineBase m_SlotMachine;
	private AudioSource m_Audio;
	/// <summary>
	/// Compared with a squared distance, so 0.25 means the content snaps once it is within 0.5
	/// units of the target.
	/// </summary>
	private float m_MinScrollOffset = 0.25f;

	// Update is called once per frame
	void Update ()
	{
		if (m_ScrollType == EScrollType.ST_INVALID)
			return;
		
		// The lerp factor is capped at 1 to avoid overshoot; with ScrollSpeed 50 at 60 fps it is
		// about 0.83 per frame.
		m_Container.anchoredPosition = Vector2.Lerp (m_Container.anchoredPosition, m_ScrollTo, Mathf.Min (ScrollSpeed * Time.deltaTime, 1.0f));
		
		if (Vector2.SqrMagnitude (m_Container.anchoredPosition - m_ScrollTo) < m_MinScrollOffset) {
			m_Container.anchoredPosition = m_ScrollTo;
			
			if (m_ScrollType == EScrollType.ST_SHOW) {
				OnShowed ();
			} else if (m_ScrollType == EScrollType.ST_HIDE) {
				OnHided ();
			}
			
			// Resetting the slide type here makes OnShowed or OnHided fire only once per slide.
			m_ScrollType = EScrollType.ST_INVALID;
		}
	}

	public void Init (CSlotMachineBase _SlotMachine)
	{
		m_SlotMachine = _SlotMachine;
		m_Container = ScrollRect.content;

		m_Audio = GetComponent<AudioSource> ();
	}

	public CPayTableInfo GetPayTableInfo ()
	{
		return PayTableInfo;
	}

	public void OnNextButtonClick ()
	{
		// The page index wraps around: with 3 pages, page 2 goes to 0. The position is x = -1006 ×
		// index (page 1 → -1006), set at once without animation.
		m_CurrentPageIndex = (m_CurrentPageIndex + 1) % InfoPagesCount;
		m_Container.anchoredPosition = new Vector2 (-PageWidth * m_CurrentPageIndex, m_Container.anchoredPosition.y);
		m_Audio.PlayOneShot (InfoNext);
	}

	public void OnMenuButtonClick ()
	{
		m_SlotMachine.ExitToLobby ();
	}

	public void OnGetMoreCreditsButtonClick ()
	{
		m_SlotMachine.ExitToFreeCredits ();
	}

	public void OnTournamentsButtonClick ()
	{
		m_SlotMachine.ExitToTournaments ();
	}

	public void ShowInfoMenu ()
	{
		m_Container.anchoredPosition = new Vector2 (m_Container.anchoredPosition.x, 562.0f);
		SetButtonsActive (true);
		// Next stays disabled until the slide-in finishes and OnShowed enables it.
		SetButtonsInteractable (false);
		ShowMenu ();
	}

	public void ShowGameOverMenu ()
	{
		gameObject.SetActive (true);
		// The end panels replace the scrolling pages rather than overlaying them.
		ScrollRect.gameObject.SetActive (false);
		GameOverMenuPanel.SetActive (true);
		SetButtonsActive (false);
		
		GameOverMenuPanel.GetComponent<Animator> ().SetTrigger ("ShowPanel");
	}

	public void ShowTournamentOverMenu (int _Score)
	{
		gameObject.SetActive (true);
		ScrollRect.gameObject.SetActive (false);
		TournamentOverImage.SetActive (true);
		SetButtonsActive (false);
		
		TournamentsScoreText.text = _Score.ToString ();
		
		TournamentOverImage.GetComponent<Animator> ().SetTrigger ("ShowPanel");
	}

	public void HideMenu ()
	{
		// Any clip still playing on this AudioSource, including the Next or close sound, blocks
		// hiding; this stops a second close from restarting the slide.
		if (m_Audio.isPlaying) {
			return;
		}

		SetButtonsActive (false);
		m_ScrollType = EScrollType.ST_HIDE;
		// Only y changes, so the current page's x offset is kept for the next show.
		m_ScrollTo = new Vector2 (m_Container.anchoredPosition.x, 562.0f);
		m_Audio.PlayOneShot (InfoClose);
	}

	private void ShowMenu ()
	{
		gameObject.SetActive (true);
		m_ScrollType = EScrollType.ST_SHOW;
		m_ScrollTo = new Vector2 (m_Container.anchoredPosition.x, 0);
	}

	private void SetButtonsActive (bool _IsActive)
	{
		CloseButton.gameObject.SetActive (_IsActive);
		NextButton.gameObject.SetActive (_IsActive);
	}

	private void SetButtonsInteractable (bool _IsInteractable)
	{
		NextButton.interactable =  _IsInteractable;
	}

	private void OnShowed ()
	{
		SetButtonsInteractable (true);
	}

	private void OnHided ()
	{
		gameObject.SetActive (false);
	}
}
