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
                // A player is listed once while inside, and removed on exit.
                if (!playerList.Contains(other.GetComponent<player>()))
                    playerList.Add(other.GetComponent<player>());
                break;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("player"))
            playerList.Remove(other.GetComponent<player>());
    }

   




}
