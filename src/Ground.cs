using UnityEngine;

public class Ground : MonoBehaviour
{
    /// <summary>
    /// Surface kind for this object, "stone" unless set.
    /// </summary>
    public string groundType = "stone";
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
