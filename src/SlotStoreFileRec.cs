/// <summary>
/// Serializable record of one store slot; the tests read a list of these back from slotdata.dat.
/// </summary>
[System.Serializable]
public class SlotStoreFileRec
{
	public string Name;
	public string Caption;
	public string PackName;
	public string SceneName;
	public bool IsBig;
	public int OpenSlotCredits;
	public int MaxLines;
	public int SpinRandMin;
	public int SpinRandMax;
	public int ChanceScatterInBonus;
}
