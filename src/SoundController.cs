using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Queues clips from audio chains picked by keyword and plays each one after its own delay, on
/// AudioSource components added to this GameObject.
/// </summary>
[System.Serializable]
public class SoundController : MonoBehaviour
{
    public List<audioChain> audioCombos;
    /// <summary>
    /// This is a list of values which represent the audioClip, the amount of seconds to wait before playing it and the seconds waited so far.
    /// </summary>
    public List<(audioClipWithAttributes, float, float)> audioClipsToPlay = new List<(audioClipWithAttributes, float, float)>();
    public List<AudioSource> audioSources = new List<AudioSource>();

    //This is the AudioSource which will be used as the base for other AudioSources. It allows me to configure all the other AudioSources' attributes without needing to juggle multiple AudioSources.
    public AudioSource configuredAudioSource;
    public bool debugSoundController = false;
    
    void Update()
    {
        //AUDIO CLIPS TO PLAY MANAGEMENT:
        for(int i=0;i<audioClipsToPlay.Count;i++)
        {
            //here, we add the time since the last frame to the in-game delay:
            var item = audioClipsToPlay[i];
            // The tuple is a value type, so this is a copy. It must be written back to the list or
            // the elapsed time is lost.
            item.Item3 += Time.deltaTime;
            audioClipsToPlay[i] = item;


            //now we play the audio file if necessary:
            if(audioClipsToPlay[i].Item2 <= audioClipsToPlay[i].Item3)//time is over
            {
                if(debugSoundController)
                    Debug.Log(gameObject.name+" needs to play the audio clip: "+audioClipsToPlay[i].Item1.clip.name);
                playAudioClipWithAttributes(audioClipsToPlay[i].Item1);//play
                // Removing shifts later entries down one slot. Stepping i back keeps the next
                // entry from being skipped.
                audioClipsToPlay.RemoveAt(i);
                --i;
            }
        }
        //AUDIO SOURCE MANAGEMENT:
        for(int j=0;j<audioSources.Count;j++)
        {
            if(audioSources[j].isPlaying==false)
            {
                // Only the AudioSource component is destroyed, not the GameObject. The same index
                // step applies as above.
                Destroy(audioSources[j]);
                audioSources.RemoveAt(j);
                --j;
            }
        }
    }

    /// <summary>
    /// This function finds an audioChain in the scene with the appropriate "keyword" and plays it with all the proper delays, etc.
    /// </summary>
    /// <param name="description"></param>
    public void PlayRandomClipByDescription(string description)
    {
        // Null when no chain has the keyword. Each node is queued with zero elapsed time, so a
        // node with delay 0 plays on the next Update.
        audioChain audioCombo = chooseAudioChain(description);
        if(audioCombo!=null)
            foreach(audioNode node in audioCombo.nodes)
                audioClipsToPlay.Add((node.getRandomAudioClip(), node.delayBeforePlaying, 0f));
        else Debug.LogWarning("Audio chain not found for description: " + description);
    }
    /// <summary>
    /// The first chain whose keyword equals the description exactly (case-sensitive) wins.
    /// </summary>
    protected audioChain chooseAudioChain(string description)
    {
        foreach (var item in audioCombos)
            if (item.keyword == description)
                return item;
        return null;
    }
    protected void playAudioClipWithAttributes(audioClipWithAttributes audioClip)
    {
        if (audioClip.clip == null)
        {
            Debug.LogWarning("AudioClip is null. Cannot play audio.");
            return;
        }
        AudioSource newSource= GetPooledAudioSource();
        // These are set after any template copy, so the per-clip volume, pitch and clip override
        // the configured source.
        newSource.volume=audioClip.volume;
        newSource.pitch=audioClip.pitch;
        newSource.clip=audioClip.clip;
        newSource.Play();
        // A reused source is already listed.
        if (!audioSources.Contains(newSource)) audioSources.Add(newSource);
    }
    /// <summary>
    /// Returns the first source in the list that is not playing, and adds a new component only when
    /// every listed source is busy.
    /// </summary>
    private AudioSource GetPooledAudioSource()
    {
        foreach (var source in audioSources)
        {
            if (!source.isPlaying)
            {
                return source;
            }
        }

        var newSource=gameObject.AddComponent<AudioSource>();

        // Copies the settings of configuredAudioSource, which AudioSource holds as properties, by
        // reflection. Without a template, the new source keeps AudioSource defaults.
        if (configuredAudioSource != null)
        {
            // Copy all the Inspector-modifiable values from the configured source
            var properties = typeof(AudioSource).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            foreach (var property in properties)
            { if (property.CanRead && property.CanWrite) property.SetValue(newSource, property.GetValue(configuredAudioSource)); }
        }

        return newSource;
    }
}
