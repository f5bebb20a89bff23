using UnityEngine;

public class debugSettings : MonoBehaviour
{
	/// <summary>
	/// Inspector toggles; nothing here reads them.
	/// </summary>
	public bool hitboxDebug = false;
	public bool soundDeibug = false;
	
}
