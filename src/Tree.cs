using System.Collections.Generic;
using UnityEngine;

public class Tree : damagableGameObject
{
    public List<chopStages> stages=new List<chopStages>();

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
