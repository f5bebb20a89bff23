using UnityEngine;

/// <summary>
/// One-shot player. It waits until clip is assigned, plays it once, then destroys its own
/// GameObject when playback stops.
/// </summary>
public class tempAudioSource : MonoBehaviour
{
    private bool hasPlayed = false;

    public AudioClip clip;

    public float volume = 1f;  // Adjust as needed to control overall effects volume

    private AudioSource aSrc;

    private void Start()
    {
        // Ensure an AudioSource is attached
        aSrc = gameObject.GetComponent<AudioSource>();

        if (aSrc == null)
        {
            aSrc = gameObject.AddComponent<AudioSource>();
        }
    }



    void Update()
    {
        //update this prefab with supplied attributes when they are placed with code:
        // //the clip is essential... and should only need to set once
        if (clip)//we have a clip:  
        {
            //if we haven't played the clip yet, or we are currently playing the clip
            if (!hasPlayed || aSrc.isPlaying)
            {
                //if we haven't played it yet, we do that now:
                if (!hasPlayed)
                {
                    gameObject.name = clip.name;
                    hasPlayed = true;
                    // Looping is forced off. Otherwise isPlaying would never turn false and the
                    // object would never be destroyed.
                    aSrc.loop = false;
                    aSrc.volume = volume;
                    aSrc.clip = clip;
                    aSrc.Play();
                }
            }
            else//we are done playing our clip, self-destruct and cleanup
                Destroy(this.gameObject);
        }
    }
}
