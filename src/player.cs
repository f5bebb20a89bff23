using UnityEngine;

/// <summary>
/// The player's character: its name and the items in its hands.
/// </summary>
public class player : MonoBehaviour
{
    public string characterName;
    public Item leftHandItem;
    public Item rightHandItem;
}
