using UnityEngine;



public class HumanoidPassive : AI_Controller
{

    public override void doAI()
    {
        // Vision is refreshed before the switch, so threats is current for this call's decisions.
        checkVision();

        switch (AIMind)
        {
            case AIState.walkAround:
                // This uses threats.Count rather than isThreatened(), so any known threat that
                // arrives while the creature is hurt sends it to cover.
                if (threats.Count > 0 && (healthStatus == Injured.hurt || healthStatus == Injured.critical))
                {
                    AIMind = AIState.seekCover;
                }
                else
                    waypointNavigation();             
                break;

            case AIState.seekCover:
                if (inCover)
                {
                    AIMind = AIState.hide;
                }
                else
                {
                    if (isThreatened() && (healthStatus == Injured.hurt || healthStatus == Injured.critical))
                    {

                        if (destinationWaypoint == null)
                            findCover(); //does NOT include waypointNavigation() call!
                        else
                        {
                            agent.SetDestination(destinationWaypoint.transform.position);
                            waypointNavigation();
                        }
                    }
                    else //no longer threatened or in poor health
                    {

                        AIMind = AIState.walkAround;
                    }
                }
                break;

            // Runs for one call only: it takes a single navigation step and then hands over to
            // seekCover.
            case AIState.runFromThreats: //called as a result of runAwayFromThreat()
                waypointNavigation();
                AIMind = AIState.seekCover;

                break;



            case AIState.hide:
                if (stillInCover())
                { //not threatened, healthy enough to stop hiding
                    if (!isThreatened())
                    {

                        AIMind = AIState.walkAround; //we should go left the cover area and continue the patrol method.
                    }
                    else
                    {
                        // A healthy creature leaves cover even while threatened. If danger
                        // remains, walkAround can send it back to cover later.
                        if (healthStatus == Injured.minor || healthStatus == Injured.fine) //we should move on; if we are still in danger well peek around again.
                        {
                            AIMind = AIState.walkAround;
                        }
                    }
                }
                else
                { // health / threat status has changed, we need a new location to hide!
                    if (threats.Count > 0 && (healthStatus == Injured.hurt || healthStatus == Injured.critical))
                    {

                        AIMind = AIState.seekCover;
                    }
                    else //no longer in threat or is healthy enough to stop hiding
                    {
                        AIMind = AIState.walkAround;
                    }
                }
                break;

        }

    }
}
