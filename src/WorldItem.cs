/*
 * Holds a baseItem reference on a scene object; its Start and Update do nothing.
 */
using UnityEngine;

public class WorldItem : MonoBehaviour
{
    public baseItem bItem;


    void Start()
    {

    }


    void Update()
    {
        
    }
}
