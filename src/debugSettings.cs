using UnityEngine;

public class debugSettings : MonoBehaviour
{
	/// <summary>
	/// Inspector toggles. Awake hands hitboxDebug to hitbox.hitboxDebug before the hitboxes start;
	/// nothing reads soundDeibug.
	/// </summary>
	public bool hitboxDebug = false;
	public bool soundDeibug = false;

	void Awake() { hitbox.hitboxDebug = hitboxDebug; }
	
}
