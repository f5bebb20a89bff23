/*
 * Makes the attached Light flicker within one fifth of its starting intensity, and each instance
 * runs its own clock at a random rate.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class flickering : MonoBehaviour
{

    private float intensity = 0f;
    private float t = 0f;
    private float randomizer = 0f;

    void Start()
    {
        intensity = GetComponent<Light>().intensity;
        randomizer = Random.Range(0.75f,1.25f);
    }

    // Update is called once per frame
    void Update()
    {
        t += Time.deltaTime*randomizer;
        GetComponent<Light>().intensity = intensity+Mathf.Sin(t*(1-Mathf.Sin(t*25))*5)*intensity/5;

    }
}
