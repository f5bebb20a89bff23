using UnityEngine;

public class HumanoidPassiveAggressive : AI_Controller
{ //Goal, this AI is intended to basically ignore the player unless they get in their way or attack them

    /// <summary>
    /// No behaviour yet; AIMind is never changed here.
    /// </summary>
    public override void doAI()
    {
    }
}
