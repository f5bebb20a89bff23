using System.Collections.Generic;
using UnityEngine;

public class TimeKeeper : MonoBehaviour
{
    public float secondsInADay=3600f;
    [ReadOnly]public float currentTime=0f;
    public float startTime=0f;
    public List<Light> suns;
    public float maxIntensity = 1f;

    void Start()
    {
        currentTime=startTime;
    }

    // Update is called once per frame
    void Update()
    {
        currentTime+=Time.deltaTime;
        // Subtracting rather than zeroing keeps the leftover time of the frame.
        if(currentTime>secondsInADay)
            currentTime-=secondsInADay;//reset
        // Turns 0 to 360 degrees on X over one day. For example, 900 of 3600 s gives 90 degrees.
        transform.rotation = Quaternion.Euler((currentTime/secondsInADay)*360f,0f,0f);//do our rotation in the update function...
        foreach(Light l in suns)
        {
            // For example, 900/3600 gives sin(0.25π) ≈ 0.71 of maxIntensity. Half a day gives the
            // full value, and both ends give 0.
            l.intensity = Mathf.Sin((getDayCycle())*(Mathf.PI))*maxIntensity;
        }
    }

    float getDayCycle()//this function returns which part of the day is currently being displayed.
    {
        return Mathf.Abs(currentTime/secondsInADay);
    }
}
