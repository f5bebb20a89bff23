/*
 * Wraps one toggleable child object with a name, a type, a start delay and an auto-hide duration.
 * The owner calls Update each frame. A nonzero enableDelayTimer length shows the hidden item once
 * that timer runs out, and a nonzero disableTimer length hides a shown item once its timer runs
 * out.
 */
using UnityEngine;



[System.Serializable]
public class childrenObject
{
    public string name;
    public string itemType;
    public GameObject item;
    public bool enabled;

    public Timer enableDelayTimer;
    public Timer disableTimer;

    public void Start()
    {
        enabled = item.activeInHierarchy;
    }
    public void Update()
    {
        // enabled is re-read from the object every frame, so SetActive calls made elsewhere win
        // over this flag.
        enabled = item.activeInHierarchy;
        if(!enabled && enableDelayTimer.timerLength != 0)
        {
            enableDelayTimer.Update(Time.deltaTime);
            if (enableDelayTimer.isTriggered())
            {
                // The delay is spent, and the disable length set by delayedTemporaryItem is kept, so
                // the item hides again and stays hidden.
                enableDelayTimer.timerLength = 0;
                temporaryEnableItem(disableTimer.timerLength);
            }
        }
        if(enabled && disableTimer.timerLength != 0)
        {
            disableTimer.Update(Time.deltaTime);
            if(disableTimer.isTriggered())
            {
                disableItem();
            }
        }

    }

    public void delayedTemporaryItem(float delay,float time)
    {
        enabled = false;
        item.SetActive(false);
        enableItemWithDelay(delay);
        disableTimer.timerLength = time;
    }


    public void temporaryEnableItem(float time)
    {
        enabled = true;
        item.SetActive(true);
        disableTimer.timerLength = time;
    }
    public void enableItemWithDelay(float time)
    {
        enabled = false;
        item.SetActive(false);
        enableDelayTimer.timerLength = time;    
    }
    public void enableItem() {
        enabled = true;
        item.SetActive(true);
        // A disable length of 0 turns auto-hide off, so the item stays shown until something hides
        // it.
        disableTimer.timerLength = 0;
    }
    public void disableItem()
    {
        enabled = false;
        item.SetActive(false);
    }

}
