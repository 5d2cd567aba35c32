/*
 * Serializable record for one extra slot: identifiers, URLs, load flags.
 */
using UnityEngine;

[System.Serializable]
public class StoreMoreSlotRec
{
	public string Name;
	public bool Active;
	public string FileNameKey;
	public string AppId;
	public string PicUrl;
	public string NetUrl;
	public bool IsNeedLoadPic;
	public bool IsSync;
}
