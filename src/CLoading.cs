/*
 * Startup scene controller that gets the game to the Lobby scene, online or not. Start sets
 * display and sleep options, seeds a default Credits value on first run and shows the lock panel.
 * When an internet connection is found, Update waits for the GameSparks connection and then
 * StartConnect tries Facebook login, falling back to guest login; otherwise Init(false) goes
 * straight to the Lobby. When login succeeds, Init calls SetServerProperties, which copies server
 * settings into ObscuredPrefs, writes the active slot list to a binary file and reconciles the
 * opened-slot list with the server. After a successful parse the Android file is downloaded before
 * the Lobby loads.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

using Facebook.Unity;
using CodeStage.AntiCheat.ObscuredTypes;

public class CLoading : MonoBehaviour
{
	public LoginManager m_LoginManager;
	public GameObject LockScreenPanel;
	
	/// <summary>
	/// Seconds to wait before GS.Available is checked at all; the full timeout below only starts
	/// counting after this minimum has passed.
	/// </summary>
	public float MinTimeoutDelayGameSpark = 2;
	/// <summary>
	/// Counted only while GameSparks is unavailable after the minimum delay, so with the defaults
	/// (2 and 20) the offline fallback fires about 22 seconds after loading starts.
	/// </summary>
	public float TimeoutDelayGameSpark = 20;
	private float MinCurrentTimeoutDelayGameSpark;
	private float CurrentTimeoutDelayGameSpark;
	/// <summary>
	/// Gates the polling in Update; it is set only by StartLoading and cleared before StartConnect
	/// or Init runs, so each is triggered once.
	/// </summary>
	private bool RunTimeoutDelayGameSpark;
	/// <summary>
	/// Written to Credits only when no Credits key exists yet, so a saved balance is never reset.
	/// </summary>
	public int DefaultCredits = 1000;

	// Use this for initialization
	void Start ()
	{
		RunTimeoutDelayGameSpark = false;
		// With vsync off, targetFrameRate takes effect, which keeps the loading screen at 10
		// frames per second.
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 10;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// The crypto key must be set before any ObscuredPrefs read or write below, or stored
		// values would be encrypted with a different key.
		ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;
		GameObject.Find ("MainCamera").GetComponent<Camera> ().aspect = CSlotMachineBase.DisplayAspect;
		Debug.Log ("DEFAULT CREDITS");
		if (!ObscuredPrefs.HasKey ("Credits")) {
			ObscuredPrefs.SetInt ("Credits", DefaultCredits);
			ObscuredPrefs.Save ();
			Debug.Log ("SAVE DEFAULT CREDITS: " + DefaultCredits.ToString ());
		} else {
			Debug.Log ("Key Credits exists:" + ObscuredPrefs.GetInt ("Credits"));
		}
		StartLoading ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (RunTimeoutDelayGameSpark){
			MinCurrentTimeoutDelayGameSpark += Time.deltaTime;
			if (MinCurrentTimeoutDelayGameSpark >= MinTimeoutDelayGameSpark) {
				// Availability is only checked once the minimum delay has passed, even if
				// GameSparks connects sooner.
				if (GS.Available) {
					RunTimeoutDelayGameSpark = false;
					StartConnect ();
				} else {
					// Example: at 0.1 s per frame, this branch must run about 200 frames past the
					// minimum before the timeout of 20 is exceeded.
					CurrentTimeoutDelayGameSpark += Time.deltaTime;
					if (CurrentTimeoutDelayGameSpark > TimeoutDelayGameSpark) {
						RunTimeoutDelayGameSpark = false;
						Debug.Log ("start by timeout " + TimeoutDelayGameSpark.ToString ());
						// Timeout is treated the same as having no internet: logged out, straight
						// to the Lobby.
						Init (false);
					}
				}
			}
		}
	}

	private void StartLoading() {
		ShowWaitingPanel ();
		UserManager.Instance.CheckInternetConnection ();
		// Without internet no polling starts and the Lobby loads at once.
		if(UserManager.Instance.InternetExists)
			RunTimeoutDelayGameSpark=true;
		else
			Init (false);
	}

	private void StartConnect(){
		// The previous Facebook login state is read before init and passed to CallFBInit along
		// with the callback.
		bool IsFBLoggedIn_Prev = ObscuredPrefs.GetBool ("FacebookLoged",false);
		Debug.Log("FacebookLoged=" + IsFBLoggedIn_Prev.ToString());

		// If Facebook login fails, guest authorization runs and its result alone decides the
		// argument passed to Init.
		m_LoginManager.CallFBInit((bool IsFBLoggedIn) =>
		{
			if (IsFBLoggedIn)
				Init (IsFBLoggedIn);
			else
				m_LoginManager.GuestAutorization((bool IsGuestLoggedIn) =>
				{
					Init (IsGuestLoggedIn);
					return;
				});
				return;
			}
			, IsFBLoggedIn_Prev);
	}
	
	private void ShowWaitingPanel()
	{
		LockScreenPanel.SetActive (true);
	}

	public void Init(bool _IsInternetAvaible)
	{
		// The login state is stored before any server work, so the Lobby sees it even if the
		// property request fails.
		UserManager.Instance.SetLoggedIn (_IsInternetAvaible);

		if (_IsInternetAvaible) {
			// The Lobby loads whether or not parsing succeeds; only the Android file download
			// depends on it. DownloadFile blocks, so the scene change waits for the download to
			// finish.
			SetServerProperties ((bool IsGameSparkParseOK) => {
				if(IsGameSparkParseOK)
					LoadAndroidFile();
				UnityEngine.SceneManagement.SceneManager.LoadScene ("Lobby");
				
			});
		}
		else
			UnityEngine.SceneManagement.SceneManager.LoadScene ("Lobby");
	}

	/// <summary>
	/// Reports false when GameSparks is unavailable, when the property request or the slot list
	/// event returns errors, or when slot_storage_url is missing; it reports true only after the
	/// slot list event has been handled.
	/// </summary>
	public void SetServerProperties(Action<bool> _Callback)
	{
		if (!GS.Available){
			_Callback (false);
			return;
		}

		GetPropertyRequest PropertyRequest = new GetPropertyRequest ();
		PropertyRequest.SetPropertyShortCode ("pack_norralio");

		PropertyRequest.Send ((GetPropertyResponse PropertyResponse) => {
			if (PropertyResponse.HasErrors) {
				_Callback (false);
				return;
			}
			GSData data = PropertyResponse.Property;

			// Each setting is copied only when present, so keys the server omits keep their
			// previously stored values; some are stored under different names, such as
			// AdsBannerChangePeriod becoming BannerVerboseRefresh.
			if (data.ContainsKey ("show_qty_slots")) {
				ObscuredPrefs.SetInt ("show_qty_slots", (int)data.GetInt ("show_qty_slots"));
			}
			if (data.ContainsKey ("RequiredMinVersion")) {
				ObscuredPrefs.SetString ("RequiredMinVersion", data.GetString ("RequiredMinVersion"));
			}
			if (data.ContainsKey ("RecommendedMinVersion")) {
				ObscuredPrefs.SetString ("RecommendedMinVersion", data.GetString ("RecommendedMinVersion"));
			}
			if (data.ContainsKey ("AdsBannerChangePeriod")) {
				
				ObscuredPrefs.SetInt ("BannerVerboseRefresh", (int)data.GetInt ("AdsBannerChangePeriod"));
			}
			if (data.ContainsKey ("AdsBonusVideoRewardCredits")) {
				
				ObscuredPrefs.SetInt ("AdsBonusVideoRewardCredits", (int)data.GetInt ("AdsBonusVideoRewardCredits"));
			}
			if (data.ContainsKey ("AllowOpenAnySlot")) {
				ObscuredPrefs.SetBool ("AllowOpenAnySlot", (bool)data.GetBoolean ("AllowOpenAnySlot"));
			}
			if (data.ContainsKey ("slot_update_url")) {
				ObscuredPrefs.SetString ("SlotUpdateUrl", data.GetString ("slot_update_url"));
			}
			if (data.ContainsKey ("image_update_recommended_url")) {
				ObscuredPrefs.SetString ("ImageUpdateRecommendedUrl", data.GetString ("image_update_recommended_url"));
			}
			if (data.ContainsKey ("image_update_required_url")) {
				ObscuredPrefs.SetString ("ImageUpdateRequiredUrl", data.GetString ("image_update_required_url"));
			}
			if (data.ContainsKey ("text_update_recommended")) {
				ObscuredPrefs.SetString ("UpdateRecommendedText", data.GetString ("text_update_recommended"));
			}
			if (data.ContainsKey ("text_update_required")) {
				ObscuredPrefs.SetString ("UpdateRequiredText", data.GetString ("text_update_required"));
			}
			if (data.ContainsKey ("ShowOnlyLoadedSlots")) {
				ObscuredPrefs.SetBool ("showOnlyLoadedSlots", (bool)data.GetBoolean ("ShowOnlyLoadedSlots"));
			}
			// A missing storage URL clears AssetBundleStore and ends with false before the slot
			// file is rewritten, so the old slotdata.dat stays in place.
			if (data.ContainsKey ("slot_storage_url")) {
				ObscuredPrefs.SetString ("AssetBundleStore", data.GetString ("slot_storage_url"));
			}else{
				ObscuredPrefs.SetString ("AssetBundleStore", string.Empty);
				ObscuredPrefs.Save ();
				_Callback (false);
				return;
			}
			List<SlotStoreFileRec> Slots = new List<SlotStoreFileRec> ();
			// Each top-level value that is itself a GSData object is treated as one slot entry
			// keyed by its property name; plain values are skipped.
			foreach (var pair in data.BaseData)
			{
				if (pair.Value.GetType () == typeof(GSData)) {
					// take name of slot, like "slot_bsrdc"
					bool Active = false;
					string Caption = string.Empty;
					string PackName = string.Empty;
					string SceneName = string.Empty;
					bool IsBig = false;
					// These defaults apply when an entry omits the matching field.
					int MaxLines = 15;
					int SpinRandMin = 10;
					int SpinRandMax = 15;
					int ChanceScatterInBonus=5;
					int OpenSlotCredits = 0;
					
					// here data of slot
					GSData child = pair.Value as GSData;
					// Entries lacking Caption, PackName or SceneName are skipped; because Active
					// defaults to false, entries with no Active key are never stored either.
					if (child.ContainsKey ("Caption") && child.ContainsKey ("PackName") && child.ContainsKey ("SceneName")) {
						if (child.ContainsKey ("Active")) {
							Active = (bool)child.GetBoolean ("Active");
						}
						if (child.ContainsKey ("Caption")) {
							Caption = child.GetString ("Caption");
						}
						if (child.ContainsKey ("PackName")) {
							PackName = child.GetString ("PackName");
						}
						if (child.ContainsKey ("SceneName")) {
							SceneName = child.GetString ("SceneName");
						}
						if (child.ContainsKey ("IsBig")) {
							IsBig = (bool)child.GetBoolean ("IsBig");
						}
						if (child.ContainsKey ("OpenSlotCredits")) {
							OpenSlotCredits = (int)child.GetInt ("OpenSlotCredits");
						}
						if (child.ContainsKey ("MaxLines")) {
							MaxLines = (int)child.GetInt ("MaxLines");
						}	
						if (child.ContainsKey ("SpinRandMin")) {
							SpinRandMin = (int)child.GetInt ("SpinRandMin");
						}	
						if (child.ContainsKey ("SpinRandMax")) {
							SpinRandMax = (int)child.GetInt ("SpinRandMax");
						}	
						if (child.ContainsKey ("ChanceScatterInBonus")) {
							ChanceScatterInBonus = (int)child.GetInt ("ChanceScatterInBonus");
						}	
						if (Active) {
							SlotStoreFileRec Store = new SlotStoreFileRec ();
							Store.Name = pair.Key;
							Store.Caption = Caption;
							Store.PackName = PackName;
							Store.SceneName = SceneName;
							Store.IsBig = IsBig;
							Store.OpenSlotCredits = OpenSlotCredits;
							Store.MaxLines = MaxLines;
							Store.SpinRandMin = SpinRandMin;
							Store.SpinRandMax = SpinRandMax;
							Store.ChanceScatterInBonus = ChanceScatterInBonus;
							
							Slots.Add (Store);
						}
					}
				}
			}
			
			// Write list of Slots 
			const string FILE_NAME = "slotdata.dat"; // Формируем имя файла
			BinaryFormatter f = new BinaryFormatter();
			// File.Create overwrites any previous file, so the file holds only this run's active
			// slots, or an empty list if none qualify.
			FileStream fs = File.Create (Application.persistentDataPath + "/" + FILE_NAME);
			f.Serialize (fs, Slots); // сериализуем класс
			fs.Close ();
			
			LogEventRequest EventRequest = new LogEventRequest ();
			// The event is tagged with the app's bundle identifier; the server's reply carries the
			// stored opened-slot list.
			EventRequest.SetEventKey ("USER_SLOTLIST_GET").SetEventAttribute ("AppID", Application.bundleIdentifier);
			EventRequest.Send ((LogEventResponse SlotListResponse) => {
				if (SlotListResponse.HasErrors) {
					_Callback (false);
					return;
				}
				GSData SlotData = SlotListResponse.ScriptData;
				if (SlotData.ContainsKey ("SlotList")) {
					GSData child = SlotData.GetGSData ("SlotList");
					if (child.ContainsKey ("SlotList")) {
						string ServerList = child.GetString ("SlotList");
						
						string LocalList = ObscuredPrefs.GetString ("OpenedSlotList");
						// если серверный список длинее, запоминаем его в локальный
						if (ServerList.Length >= LocalList.Length) {
							ObscuredPrefs.SetString ("OpenedSlotList", ServerList);
						} else {
							// иначе сохраняем с сервером
							UserManager.Instance.OpenedSlotList = LocalList;
							UserManager.Instance.SaveStoreListToGameSpark ((bool IsSuccesSave) => {
							});
						}
					}
				}
				// One Save persists all the settings set above, together with any new
				// OpenedSlotList.
				ObscuredPrefs.Save ();
				_Callback (true);
				
				
			});
		});
	}

	private void LoadAndroidFile(){
		// The URL is the stored AssetBundleStore with "/Android/Android" appended; the file lands
		// at persistentDataPath/Android. Only WebException is caught and logged, so other
		// exceptions propagate to the caller.
		string UrlAdress=ObscuredPrefs.GetString ("AssetBundleStore") + "/Android/Android";
		try {
			using (WebClient wc = new WebClient())
				wc.DownloadFile(UrlAdress, Application.persistentDataPath + "/Android");
		} catch (WebException e) {
			Debug.Log ("Android file not loaded: " + e.Message);
		}
	}

	/// <summary>
	/// Coroutine that waits the given seconds and then invokes the callback; it must be started
	/// with StartCoroutine to run.
	/// </summary>
	private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
	{
		yield return new WaitForSeconds (_DeltaTime);
		_Callback ();
	}
}
