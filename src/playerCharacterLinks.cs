using UnityEngine;

/// <summary>
/// Sits on a hand and points to the character that hand belongs to.
/// </summary>
public class playerCharacterLinks : MonoBehaviour
{
    public player character;
}
