using UnityEngine;
using UnityEngine.SceneManagement;

public class wind_rot : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // A fixed step per frame, so speed follows frame rate: 3 degrees per second at 60 fps.
        transform.Rotate(Vector3.up, 0.05f);
    }
}
