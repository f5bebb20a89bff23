/*
 * Runs a state machine for a humanoid that patrols, hunts and fights threats while healthy enough,
 * and retreats to cover when badly hurt. Each doAI call acts on the current AIState and may switch
 * it, and the new state is handled on the next call. It steers the NavMeshAgent and reads range
 * data from the creature's active equipment set. The fields and helpers it uses, such as threats,
 * healthStatus, findCover and useRandomAttack, come from the AI_Controller base.
 */
using UnityEngine;

public class HumanoidAggressive : AI_Controller
{

    /// <summary>
    /// When set, each state change is logged with the health status and combat flag.
    /// </summary>
    public bool DebugAggressiveAI = false;

    public override void doAI()
    {

        switch (AIMind)
        {
            case AIState.walkAround:
                // Critical health overrides everything else during patrol and sends the creature
                // to seek cover, even when it is out of combat.
                if (healthStatus == Injured.critical)
                {
                    if (DebugAggressiveAI)
                        Debug.Log("Health Status: " + healthStatus.ToString() + "\nIn combat: " + inCombat().ToString() + "\n26: Walk Around ==> Seek Cover");
                    AIMind = AIState.seekCover;
                }
                else
                {
                    if (inCombat())
                    {
                        if (DebugAggressiveAI)
                            Debug.Log("Health Status: " + healthStatus.ToString() + "\nIn combat: " + inCombat().ToString() + "\n38: Walk Around ==> Seek Targets");
                        AIMind = AIState.seekTargets;
                    }
                    else
                    {

                        // Patrol restores the normal stopping distance, because engaging replaces
                        // it with the weapon's optimal range.
                        agent.isStopped = false;
                        agent.stoppingDistance = normalAgentStoppingDistance;
                        // Within patrolRadius of startPosition, a new random point is chosen once
                        // the current path is finished. Outside that radius the creature heads
                        // back to startPosition first.
                        if (Vector3.Distance(startPosition, this.transform.position) < patrolRadius)
                        {
                            if (agent.remainingDistance <= agent.stoppingDistance) //done with path
                            {
                                setRandomDestination();
                            }
                        }
                        else
                        {
                            agent.destination = startPosition;
                        }
                    }
                }
                break;
            case AIState.seekTargets:
                // Only fine, minor and hurt health keep hunting; any other status switches to
                // seekCover.
                if (healthStatus == Injured.fine || healthStatus == Injured.minor || healthStatus == Injured.hurt)
                {

                    bool foundTarget = false;
                    // The first visible threat in list order becomes the target, and the loop
                    // stops there.
                    foreach (threat t in threats)
                    {
                        if (canSeeObject(t.threatObject))
                        {
                            foundTarget = true;
                            currentTarget = t.threatObject;
                            AIMind = AIState.engageTargets;
                            // The stopping distance becomes the midpoint of the active set's
                            // range: min 2 and max 10 give 6, so the agent halts 6 units from its
                            // destination.
                            creature.agent.stoppingDistance = creature.equipmentManager.currentActiveSet.getOptimalRange();
                            if (DebugAggressiveAI)
                                Debug.Log("Health Status: " + healthStatus.ToString() + "\nIn combat: " + inCombat().ToString() + "\n76: Seek Targets ==> Engage Targets");
                            break;
                        }
                    }

                    // When no threat is visible, the creature faces and walks toward the point
                    // where the first threat was last seen.
                    if (!foundTarget && threats.Count > 0) //right direction, but cant see them move towards where we last saw them
                    {
                        faceLocation(threats[0].lastSeenAt);
                        agent.destination = threats[0].lastSeenAt;
                        agent.isStopped = false;

                    }

                    // This runs after the search in the same call. A target just found keeps
                    // engageTargets unless it is already dead. With no current target, the state
                    // falls back to walkAround even after the last-seen destination was set above.
                    if ((currentTarget == null || currentTarget.GetComponent<damagableGameObject>().isDead()) || (threats.Count == 0 && targets.Count == 0))  //no remaining targets, so we should go back to walk around
                    {
                        AIMind = AIState.walkAround;
                        currentTarget = null;
                        if (DebugAggressiveAI)
                            Debug.Log("Health Status: " + healthStatus.ToString() + "\nIn combat: " + inCombat().ToString() + "\n84: Seek Targets ==> Walk Around");

                    }
                }
                else
                {
                    if (DebugAggressiveAI)
                        Debug.Log("Health Status: " + healthStatus.ToString() + "\nIn combat: " + inCombat().ToString() + "\n91: Seek Targets ==> Seek Cover");
                    AIMind = AIState.seekCover; //not well enough to battle; we should seek cover
                }

                break;
            case AIState.engageTargets:

                // A missing or dead target sends the creature back to seekTargets.
                if (currentTarget != null && !currentTarget.GetComponent<damagableGameObject>().isDead())
                {
                    faceLocation(currentTarget.transform.position);
                    float distanceBetweenUs = Vector3.Distance(this.transform.position, currentTarget.transform.position);
                    float maxCombatRange = creature.equipmentManager.currentActiveSet.maxDistance;
                    float optimalRange = creature.equipmentManager.currentActiveSet.getOptimalRange();

                    // giveUpDistance is checked before weapon range, so a target beyond it is
                    // dropped even if the weapon could still reach it.
                    if (distanceBetweenUs > giveUpDistance) //target has escaped our radius cap;  Go back to our patrol area!
                    {

                        agent.destination = startPosition;

                        AIMind = AIState.walkAround;

                        if (DebugAggressiveAI)
                            Debug.Log("Health Status: " + healthStatus.ToString() + "\nIn combat: " + inCombat().ToString() + "\n113: Engage Targets ==> Walk Around");

                        currentTarget = null;
                    }
                    else
                    {
                        // With minDistance 2 and maxDistance 10 (optimal 6), when not ready to
                        // attack: at 12 the creature chases, at 8 it closes in unless mid-attack,
                        // and at 4 it holds. When ready, it attacks anywhere within 10.
                        if (distanceBetweenUs <= maxCombatRange)  //currentTarget is in combat range.
                        {

                            if (DebugAggressiveAI)
                                Debug.Log(this.gameObject.name + " is in range.");

                            if (!readyToAttack())  //not ready to attack!
                            {

                                //see if we can move closer or not!
                                if (distanceBetweenUs > optimalRange && !currentlyAttacking()) //we are not in threat range; we could move closer!
                                {
                                    if (DebugAggressiveAI)
                                        Debug.Log(this.gameObject.name + " could move closer to optimal range.");
                                    agent.isStopped = false;
                                    agent.destination = currentTarget.transform.position;
                                }
                                else //we are at the very limit of threat range
                                {
                                    if (DebugAggressiveAI)
                                        Debug.Log("currently attacking so no movement is allowed.");
                                    // curMoveSpeed is what AnimatorController reads for its
                                    // movement flags, so zeroing it shows the creature standing.
                                    // Setting the destination to its own position keeps the old
                                    // path from resuming.
                                    curMoveSpeed = 0;
                                    agent.isStopped = true;
                                    agent.destination = this.gameObject.transform.position;
                                }


                            }
                            else
                            {

                                if (DebugAggressiveAI)
                                    Debug.Log(this.gameObject.name + " we need to start an attack.");

                                curMoveSpeed = 0;
                                agent.isStopped = true;
                                agent.destination = this.gameObject.transform.position;
                                // The creature is stopped in place before useRandomAttack is given
                                // the current distance.
                                useRandomAttack(distanceBetweenUs);

                            }

                        }
                        else
                        {
                            if (DebugAggressiveAI)
                                Debug.Log("NOT IN RANGE!");
                            // Out of weapon range but inside giveUpDistance, the creature chases
                            // the target's current position.
                            agent.SetDestination(currentTarget.transform.position);
                            agent.isStopped = false;
                        }
                    }
                }
                else
                {
                    if (DebugAggressiveAI)
                        Debug.Log("Health Status: " + healthStatus.ToString() + "\nIn combat: " + inCombat().ToString() + "\n156: Engage Targets ==> Seek Targets");
                    AIMind = AIState.seekTargets;
                }
                break;
            case AIState.seekCover:
                if (inCover)
                {
                    if (DebugAggressiveAI)
                        Debug.Log("Health Status: " + healthStatus.ToString() + "\nIn combat: " + inCombat().ToString() + "\n166: Seek Cover ==> Hide");
                    AIMind = AIState.hide;
                }
                else if (isThreatened() && (healthStatus == Injured.critical || healthStatus == Injured.hurt))
                {
                    if (DebugAggressiveAI)
                        Debug.Log(this.gameObject.name + " needs to find cover.");
                    // With no waypoint chosen yet, findCover runs; once one exists, the agent
                    // heads to it and waypointNavigation runs.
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
                    if (DebugAggressiveAI)
                        Debug.Log("Health Status: " + healthStatus.ToString() + "\nIn combat: " + inCombat().ToString() + "\n186: Seek Cover ==> Walk Around");
                    AIMind = AIState.walkAround;
                }
                break;
            case AIState.hide:
                if (stillInCover())
                { //not threatened, healthy enough to stop hiding
                    // While still in cover, the creature leaves when it is no longer threatened or
                    // its health is minor or fine. A threatened creature with other health stays
                    // hidden.
                    if (!isThreatened() || healthStatus == Injured.minor || healthStatus == Injured.fine)
                    {
                        if (DebugAggressiveAI)
                            Debug.Log("Health Status: " + healthStatus.ToString() + "\nIn combat: " + inCombat().ToString() + "\n198: Hide ==> Walk Around");
                        AIMind = AIState.walkAround; //we should go left the cover area and continue the patrol method.
                    }
                }
                else
                { // health / threat status has changed, we need a new location to hide!
                    // Out of cover, a creature that is threatened and hurt or critical looks for
                    // new cover; any other case returns to patrol.
                    if (isThreatened() && (healthStatus == Injured.hurt || healthStatus == Injured.critical))
                    {
                        if (DebugAggressiveAI)
                            Debug.Log("Health Status: " + healthStatus.ToString() + "\nIn combat: " + inCombat().ToString() + "\n206: Hide ==> Seek Cover");
                        AIMind = AIState.seekCover;
                    }
                    else //no longer in threat or is healthy enough to stop hiding
                    {
                        if (DebugAggressiveAI)
                            Debug.Log("Health Status: " + healthStatus.ToString() + "\nIn combat: " + inCombat().ToString() + "\n213: Hide ==> Walk Around");
                        AIMind = AIState.walkAround;
                    }
                }
                break;
        }

    }
}
