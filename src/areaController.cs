using System.Collections.Generic;
using UnityEngine;


public class areaController : MonoBehaviour
{

    public List<player> playerList = new List<player>();

    public Collider controlArea;



    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnTriggerEnter(Collider other)
    {

        switch (other.tag)
        {
            case ("player"):
                // This adds the player on every entry and never removes them, so re-entering
                // creates duplicates.
                playerList.Add(other.GetComponent<player>());
                break;
        }
    }

   




}
