/*
 * Fades the child pieces of a gib object to transparent over gibsLifetime seconds, then destroys
 * them; the parent object itself is left in place.
 */
using System.Collections.Generic;
using UnityEngine;

public class GibsMaster : MonoBehaviour
{
    public float gibsLifetime = 20f;
    public bool fadeOut = true;
    float timeInExistance = 0f;
    private List<GameObject> children = new List<GameObject>();
    // Start is called before the first frame update
    void Start()
    {

        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            GameObject child = gameObject.transform.GetChild(i).gameObject;
            var renderer = child.GetComponent<MeshRenderer>();
            if (renderer != null)
            {
                // Gives each child its own material instance, so alpha changes stay on that piece.
                renderer.material = new Material(renderer.material);
            }
            children.Add(child);
        }
    }

    // Update is called once per frame
    void Update()
    {

        timeInExistance += Time.deltaTime;

        if (fadeOut && timeInExistance <= gibsLifetime)
        {
            // Alpha falls linearly from 1: with a 20 s lifetime it is 0.75 at 5 s and 0 at 20 s.
            float alpha = 1 - (timeInExistance / gibsLifetime);

            foreach (var child in children)
            {
                var renderer = child.GetComponent<MeshRenderer>();
                if (renderer != null)
                {
                    var color = renderer.material.color;
                    color.a = alpha;
                    renderer.material.color = color;
                }
            }
        }
        if(timeInExistance >= gibsLifetime)
        {

            foreach (var child in children)
            {
                Destroy(child);
            }
            // Clearing the list makes the destroy pass run only once.
            children.Clear();
        }


    }
}
