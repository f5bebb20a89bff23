using UnityEngine;
using UnityEngine.Rendering;

public class gui : MonoBehaviour
{
    private string name = "DAY";
    public Material mat;
    public Material mat1;

    // Start is called before the first frame update
    void Start()
    {
            
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Clicks alternate between mat with the sun at 0.1 and mat1 with the sun at 0. The label
    /// toggles between DAY and NIGHT.
    /// </summary>
    void OnGUI()
    {
        //Draw and check the Button
        if (GUI.Button(new Rect(10, 10, 150, 100), name))
        {
            if(name=="DAY")
            {
                // A fresh material copy is assigned, leaving the asset unchanged.
                RenderSettings.skybox = new Material(mat);
                name = "NIGHT";
                // The scene needs an object named "sun" with a Light.
                GameObject.Find("sun").GetComponent<Light>().intensity = 0.1f;
            }
            else
            {
                RenderSettings.skybox = new Material(mat1);
                name = "DAY";
                GameObject.Find("sun").GetComponent<Light>().intensity = 0f;
            }
            print(mat);
        }
    }
}
