using UnityEngine;

/// <summary>
/// Empty component that adds no behaviour beyond MonoBehaviour.
/// </summary>
public class genericBase : MonoBehaviour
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
