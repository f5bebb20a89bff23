/*
 * Debug key controls: while Q is held explosion1 is switched on, W shows wall2 and hides wall1,
 * and E switches on explosion2; nothing here switches them back.
 */
using UnityEngine;

public class ExplosionControl : MonoBehaviour
{
    public GameObject explosion1;
    public GameObject explosion2;
    public GameObject wall2;
    public GameObject wall1;


    // Use this for initialization
    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (Input.GetKey("q"))
        {
            explosion1.SetActive(true);
        }
        if (Input.GetKey("w"))
        {
            wall2.SetActive(true);
            wall1.SetActive(false);
        }
        if (Input.GetKey("e"))
        {
            explosion2.SetActive(true);
        }
    }
}
