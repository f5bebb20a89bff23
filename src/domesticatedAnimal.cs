/*
 * Defines an AI controller whose doAI step currently does nothing.
 */
using UnityEngine;

public class domesticatedAnimal : AI_Controller
{
    public override void doAI()
    {
    }
}
