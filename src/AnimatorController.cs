/*
 * Turns an AI controller's speed, backing-up and threat state into animator parameters each frame,
 * and plays clips chosen from a tagged list. The play methods either take a state name directly or
 * pick an entry from anims, by tags joined with '&' or by entry name, and then call Animator.Play
 * with the clip's name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;


[System.Serializable]
public class AnimatorController : MonoBehaviour
{
    public bool DEBUG = false;

    public Animator localAnimator;
    public AI_Controller AIcontroller;
    public CreatureBase creature;

    [ReadOnly]
    public bool inCombat = false;
    [ReadOnly]
    public bool isMoving;

    [ReadOnly]
    public bool isSneaking;
    [ReadOnly]
    public bool isWalking;
    [ReadOnly]
    public bool isRunning;
    [ReadOnly]
    public bool isBackingup;
    /// <summary>
    /// Must hold at least one entry, because findAnimationClip reads anims[0] when nothing matches.
    /// </summary>
    public List<classifiedAnimation> anims = new List<classifiedAnimation>();

    public void Start()
    {

    }

    public void Update()
    {
        setMovementType();
        // The animator's inCombat flag follows isThreatened every frame.
        if (AIcontroller.isThreatened())
            localAnimator.SetBool("inCombat", true);
        else
            localAnimator.SetBool("inCombat", false);
    }

    private void setMovementType()
    {
        float currentSpeed = AIcontroller.curMoveSpeed;

        float maxSpeed = AIcontroller.creature.maxMoveSpeed;

        // Only an exact 0 counts as stopped; any other speed sets isMoving.
        if (currentSpeed == 0)
        {
            isMoving = false;
            localAnimator.SetBool("isMoving", false);

        }
        else
        {
            isMoving = true;
            localAnimator.SetBool("isMoving", true);
        }

        if (AIcontroller.needsToBackup)
        {
            isBackingup = true;
            if (DEBUG)
                Debug.Log("isBackingup is true (curSpeed: " + currentSpeed + " maxSpeed: " + maxSpeed);
            localAnimator.SetBool("isBackingup", true);
        }
        else
        {
            isBackingup = false; if (DEBUG)
                Debug.Log("isBackingup is false (curSpeed: " + currentSpeed + " maxSpeed: " + maxSpeed);
            localAnimator.SetBool("isBackingup", false);
        }



        // sneaking, walking, running
        if ((currentSpeed > 0) && (currentSpeed <= maxSpeed * .33f))
        {
            isSneaking = true;
            if (DEBUG)
                Debug.Log("isSneaking is true (curSpeed: " + currentSpeed + " maxSpeed: " + maxSpeed);
            localAnimator.SetBool("isSneaking", true);
        }
        else
        {
            isSneaking = false;
            localAnimator.SetBool("isSneaking", false);
        }
        // With maxSpeed 6 the bands are: above 0 up to 1.98 sneaking, above 1.98 up to 3.96
        // walking, above 3.96 running. The bands don't overlap, so at most one of the three flags
        // is true.
        if (currentSpeed > maxSpeed * .33f && currentSpeed <= maxSpeed * .66f)
        {
            isWalking = true;
            if (DEBUG)
                Debug.Log("isWalking is true (curSpeed: " + currentSpeed + " maxSpeed: " + maxSpeed);
            localAnimator.SetBool("isWalking", true);
        }
        else
        {
            isWalking = false;
            localAnimator.SetBool("isWalking", false);
        }
        if (currentSpeed > maxSpeed * .66f)
        {
            isRunning = true;
            if (DEBUG)
                Debug.Log("isRunning is true (curSpeed: " + currentSpeed + " maxSpeed: " + maxSpeed);
            localAnimator.SetBool("isRunning", true);
        }
        else
        {
            isRunning = false;
            localAnimator.SetBool("isRunning", false);
        }


        // The raw speed is always passed on, whatever band it falls in.
        localAnimator.SetFloat("currentVelocity", currentSpeed);

    }
    public void playAnimationClipByClassification(string s)
    {
        //s = death&die
        if (DEBUG)
        {
            Debug.Log("AnimatorController::playAnimationClip parameter is " + s);
        }
        // Play takes a state name, so the animator needs a state named exactly like the chosen
        // clip.
        localAnimator.Play(findAnimationClip(s).name);


    }

    public void playNamedAnimationClip(string s)
    {
        // Errors from Play are logged here instead of reaching the caller.
        try
        {
            if(DEBUG)
                Debug.Log("Attemping to play animation: " + s);
            localAnimator.Play(s);
        }
        catch (Exception ex)
        {
            Debug.LogError("+++ Animator Controller: " + ex);
            Debug.LogError(s + " is not a valid animation clip string!");
        }
    }


    public AnimationClip findAnimationClip(string s)
    {

        // For example "takeDamage&head" gives two tags, and an entry qualifies only if its
        // classifications contain every tag.
        string[] tags = s.Split('&');


        List<classifiedAnimation> validAnims = new List<classifiedAnimation>();
        foreach (classifiedAnimation a in anims)
        {
            //invalidate each animation as we go along.
            bool valid = true;
            foreach (string tag in tags)
            {
                if (!a.classifications.Contains(tag))
                {
                    valid = false;
                    break;
                }
            }

            // Entries marked requiresActiveGO also need each listed object active in the
            // hierarchy; one inactive object disqualifies the entry.
            if (a.requiresActiveGO)
            {
                foreach(GameObject go in a.requiredGOs)
                {
                    if (!go.activeInHierarchy)
                        valid = false;
                }
            }

            //add valid animations to the validAnims list
            if (valid == true)
                validAnims.Add(a);
        }

        if (validAnims.Count > 0)
        {
            if (DEBUG)
            {
                Debug.Log("AnimatorController::findAnimationClip found " + validAnims.Count + " valid animation clips.");
                foreach (classifiedAnimation classedAnim in validAnims)
                    Debug.Log("--" + classedAnim.clip.name);
            }
            // When several entries qualify, one is picked uniformly at random, so repeated calls
            // with the same tags can play different clips.
            return validAnims[UnityEngine.Random.Range(0, validAnims.Count)].clip; //return a random valid animation
        }
        else
        {
            if (DEBUG)
            {
                Debug.Log("AnimatorController::findAnimationClip was unable to find a valid clip");
            }
            // A request such as "takeDamage&unknownPart" therefore plays the first entry's clip.
            return anims[0].clip; //return the first animation clip to avoid null errors

        }



    }

    public void findAndPlayAnimationClip(string s) // ex, s = "attack&forward"
    {
        if (DEBUG)
        {
            Debug.Log("AnimatorController::findandPlayAnimationClip parameter is " + s);
        }
        try
        {
            playNamedAnimationClip(findAnimationClip(s).name); //find animations pulls a clip, then we play it by its name as a string.
        }
        catch (Exception)
        {
            Debug.Log("Unable to play " + s + " unable to locate animation in the animator component!");
        }
    }



    public void playAsyncClipByDescription(string s) //s = "attack"
    {
        // Matches the entry's own name, ignoring case, not its classifications; every matching
        // entry triggers a Play call.
        for (int y = 0; y < anims.Count; y++)
        {
            if (anims[y].name.ToUpper() == s.ToUpper())
            {
                playNamedAnimationClip(anims[y].clip.name);
            }
        }

    }


}
