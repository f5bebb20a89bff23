using UnityEngine;

/// <summary>
/// Holds no state or behaviour.
/// </summary>
public class armorLibrary : MonoBehaviour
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
