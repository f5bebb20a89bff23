/*
 * Defines an AI controller whose doAI step currently does nothing.
 */
using UnityEngine;

public class wildAggressiveAnimal : AI_Controller
{
    public override void doAI()
    {
    }
}
