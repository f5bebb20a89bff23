using UnityEngine;
using UnityEngine.Rendering;

public class lookAt : MonoBehaviour
{
    public Transform player;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Every frame the forward axis is turned toward player, which must be assigned.
        transform.LookAt(player);

    }
}
