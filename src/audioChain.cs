using System.Collections.Generic;

/// <summary>
/// A keyword and the nodes SoundController queues, each node after its own delay, when the keyword
/// is asked for.
/// </summary>
[System.Serializable]
public class audioChain
{
    public string keyword;
    public List<audioNode> nodes = new List<audioNode>();
}
