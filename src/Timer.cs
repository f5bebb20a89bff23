using UnityEngine;


[System.Serializable]
public class Timer
{
    public float timerLength; //How long is this timer for, if set in the inspector, this will allow for multiple timers of different lengths.

    public float timer = 0.0f;  //this is how long the timer has been running

    public Timer()
    {
        timer = 0.0f;
    }

    public Timer(float length)
    {
        timerLength = length;
        timer = 0.0f;
    }

    /// <summary>
    /// Time accumulates only up to timerLength, so it overshoots by at most one delta and then
    /// stops counting.
    /// </summary>
    public void Update(float delta)
    {
        if (timer < timerLength)
        {
            timer += delta;
        }
    }

    public bool isTriggered()
    {
        // A timerLength of 0 reports triggered immediately.
        if(timer >= timerLength) 
            return true;
        else return false;
    }

    public void reset()
    {
        timer = 0.0f;
    }

    public bool UpdateAndCheck(float deltaTime)
    {
        // Unlike Update, this keeps counting and restarts itself on firing, so it repeats every
        // timerLength.
        timer += deltaTime;
        if (timer >= timerLength)
        {
            this.reset();
            return true;
        }
        else return false;
    }
}
