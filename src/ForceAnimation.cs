/*
 * Plays named Animator states on this GameObject when playAnimation is called, using the Animator
 * cached in Start.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using UnityEngine;
using UnityEngine.UIElements;

public class ForceAnimation : MonoBehaviour
{

    Animator anim;
    public List<string> animationNames = new List<string>();

    void Start()
    {
        anim = GetComponent<Animator>();

    }
    private void Update()
    {

    }

    public void playAnimation(string animationToPlay)
    {

        // Covers calls that arrive before Start has cached the Animator.
        if (!anim) { anim = GetComponent<Animator>(); }
        anim.Play(animationToPlay);

    }
}
