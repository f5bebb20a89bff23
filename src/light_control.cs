using UnityEngine;

public class light_control : MonoBehaviour
{
    public Light Light;
    private float timeout = 0.5f;
    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		// Range is 15 for about 0.4 s, while the timeout falls from 0.5 to 0.1, and 0 after that.
		if(timeout > 0.1f)
        {
            timeout -= Time.deltaTime;
            Light.range = 15f;
        }
        else
        {
            Light.range = 0f;
        }
	}
}
