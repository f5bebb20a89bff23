/*
 * After trigger, a caller-driven Update waits delayBeforeEnable, keeps go active for
 * enableTimeLength, then disables it and resets; triggers while running are ignored.
 */
using UnityEngine;

[System.Serializable]
public class temporaryEnableGO {
	
	public string name;
	public GameObject go;
	
	public bool triggered = false;
	private float timer = 0f;
	
	public float delayBeforeEnable;
	public float enableTimeLength;

	public void Update(){
		if(triggered){
			timer += Time.deltaTime;

			if(timer >= delayBeforeEnable){
				// With delay 1 and length 2, go is active from 1 up to 3 seconds.
				if(timer < (delayBeforeEnable + enableTimeLength)){
					go.SetActive(true);
				} else
				{
					go.SetActive(false);
					triggered = false;
					timer = 0f;
				}
			}
		}
	}

	public void trigger(){
		if(!triggered){
			triggered = true;
		}
	}
}
