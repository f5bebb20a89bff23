/*
 * Moves the object like a free-fly camera. W, S, A and D move it along its own axes at 5 units per
 * second, or ten times that while left Shift is held. The cursor's distance from the screen centre
 * steers yaw and pitch.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class PanWM : MonoBehaviour
{
    public Vector2 degrees = new Vector2(5, 3);
    public float range = 1.0f;
    private float shift_k = 1;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftShift))
            shift_k = 10;

        if (Input.GetKeyUp(KeyCode.LeftShift))
            shift_k = 1;

        if (Input.GetKey(KeyCode.W))
        {
            transform.position += transform.forward * shift_k * 5 * Time.deltaTime;
        }

        if (Input.GetKey(KeyCode.S))
        {
            transform.position -= transform.forward * shift_k * 5 * Time.deltaTime;
        }

        if (Input.GetKey(KeyCode.D))
        {
            transform.position += transform.right * shift_k * 5 * Time.deltaTime;
        }

        if (Input.GetKey(KeyCode.A))
        {
            transform.position -= transform.right * shift_k * 5 * Time.deltaTime;
        }


        // With the cursor 200 px right of centre at 60 fps, the object turns about 200/60/10 ≈
        // 0.33 degrees that frame. A centred cursor stops the turn.
        transform.Rotate(Vector3.up, (-Screen.width / 2 + Input.mousePosition.x) * Time.deltaTime / 10);
        transform.Rotate(Vector3.right, (Screen.height / 2 - Input.mousePosition.y) * Time.deltaTime / 10);
        // Turning about local axes slowly builds up roll, so roll is eased back to zero at up to
        // 100 degrees per second.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0)), Time.deltaTime * 100);
    }
}
