using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One step of an audioChain: the clips it may play and how long to wait before playing one.
/// </summary>
[System.Serializable]
public class audioNode
{
    public float delayBeforePlaying;
    public List<audioClipWithAttributes> audioClips = new List<audioClipWithAttributes>();

    public audioClipWithAttributes getRandomAudioClip()
    {
        // The node must hold at least one clip, or indexing the empty list throws.
        return audioClips[Random.Range(0, audioClips.Count)];
    }
}
