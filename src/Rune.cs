using UnityEngine;

/// <summary>
/// Gem keeps these in runeList. The class adds no behaviour of its own.
/// </summary>
public class Rune : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
