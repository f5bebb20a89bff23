using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Base creature AI. Update runs updateBase every frame while the creature is alive, and runs doAI
/// either every frame or on updateTimer ticks. Subclasses put their decisions in doAI and use the
/// protected helpers below.
/// </summary>
public class AI_Controller : MonoBehaviour
{
    public CreatureBase creature;
    public NavMeshAgent agent;
    public Timer updateTimer;

    //Thinking and lookup vars
    public float updatesPerSecond = 0f;
    public float searchRadius = 10f;
    public int coverChecks = 5;
    public float minDistance = 5f, maxDistance = 10f;
    protected bool isFindingDestination = false;

    public float normalAgentStoppingDistance = 2f;
    public float viewAngle = 25f;
    public float patrolRadius = 30f, giveUpDistance = 50f;
    public Waypoint destinationWaypoint;
    public Injured healthStatus;
    public AIState AIMind;
    public GameObject basicWaypoint;

    public List<GameObject> objectsInVision = new();
    public List<GameObject> threatsInVision = new();
    public List<GameObject> targetsInVision = new();
    public List<visionAnchor> visionAnchors;
    public List<visionTag> visionTags;
    public List<string> targetTags = new List<string>();
    public List<string> threatTags = new List<string>();

    public List<threat> threats = new List<threat>();
    public List<threat> targets = new List<threat>();

    public Vector3 startPosition = Vector3.zero;

    public float curMoveSpeed = 0f;
    public float attentionSpan = 180f;   //How long before a wary AI forgets about a leftover threat

    public bool inCover = false;        //Can the AI currently see a threat?
    public bool needsToBackup = false;  //If an ally dies, should the AI backup?

    public bool debugAI = true;
    public bool debugVision = false;
    public bool showVision = true;

    [ReadOnly]
    public float distanceFromStartingPosition = 0f;

    [ReadOnly]
    public float distanceFromTarget = 0f;

    public GameObject currentTarget;

    //Attack handling
    public List<attack> attacks = new();
    float lastAttack = 0f;
    float lastAttackDelay = 0f, lastAttackDuration = 0f;

    float attackTimer = 0f; //Aka time since last attack
    public List<spawnablePrefab> prefabsToSpawn = new List<spawnablePrefab>();


    private void Start()
    {
        // At zero or below the timer length is never set, and Update then calls doAI every frame.
        // Example: 4 updates per second gives a timer length of 0.25 seconds.
        if (updatesPerSecond > 0)
        {
            updateTimer.timerLength = 1 / updatesPerSecond;
        }
        // The patrol radius and distanceFromStartingPosition are both measured from this spawn
        // point. It is captured once, so moving the creature later does not move its patrol
        // centre.
        startPosition = gameObject.transform.position;
    }

    void Update()
    {
        if (creature.isDead() == false)
        {
            //AI isn't dead, normal update
            updateBase();
            // The short-circuit skips UpdateAndCheck when updatesPerSecond is zero, so an
            // unconfigured timer is never advanced in that case.
            if (updatesPerSecond == 0 || updateTimer.UpdateAndCheck(Time.deltaTime) == true)
                doAI();
        }
        else
        {
            // A dead creature keeps no destination motion, and updateBase is skipped, so its
            // threat and target lists freeze as they were.
            agent.isStopped = true;
            agent.speed = 0f;
        }
        
    }

    public virtual void doAI() { }

    /// <summary>
    /// The order matters. Vision is refreshed before threats are parsed, health before move speed,
    /// and new sightings are recorded before the purges run. targetsInVision is filled here but
    /// never folded into targets, because parseTargetList is not called.
    /// </summary>
    protected void updateBase()
    {
        updateInfo();
        checkVision();
        updateHealthStatus();
        updateMoveSpeed();

        parseThreatList();
        updatePrefabList();
        purgeThreatList();
        purgeTargetList();

        updateAttackGOs();
        // attackTimer counts seconds since the last attack. readyToAttack and currentlyAttacking
        // compare it against the stored delay and duration.
        attackTimer += Time.deltaTime;
    }

    protected void updateAttackGOs()
    {
        foreach(attack validAttack in attacks)
        {
            foreach(temporaryEnableGO attackGO in validAttack.temporaryEnableGOs)
            {
                attackGO.Update();
            }
        }
    }

    protected void updateInfo()
    {
        distanceFromStartingPosition = Vector3.Distance(gameObject.transform.position, startPosition);
        if (currentTarget != null)
            distanceFromTarget = Vector3.Distance(gameObject.transform.position, currentTarget.transform.position);
        else distanceFromTarget = 0f;
    }

    //Updates the threat information gathered in threatsInVision
    void parseThreatList()
    {
        for (int i = 0; i < threatsInVision.Count; i++)
        {
            threatUpdate(threatsInVision[i]);
        }
    }

    /// <summary>
    /// Returns true when t was already known and only its lastSeen and lastSeenAt were refreshed.
    /// Returns false when a new entry was added.
    /// </summary>
    public bool threatUpdate(GameObject t)
    {

        for (int i = 0; i < threats.Count; i++)
        {
            //If this combination of creature and game object is already in the threat list, just update it and return true to signify it's no longer a new threat
            if (threats[i].threatObject == t)
            {
                threats[i].lastSeen = Time.time;
                threats[i].lastSeenAt = t.transform.position;
                return true;
            }
        }

        //Add new threat
        threat newThreat = new();
        newThreat.threatObject = t;
        newThreat.threatAmount = 0f;
        newThreat.lastSeen = Time.time;
        // t must be non-null here, because its position is read directly.
        newThreat.lastSeenAt = t.gameObject.transform.position;
        threats.Add(newThreat);
        return false;
    }

    void parseTargetList()
    {
        for (int i = 0; i < targetsInVision.Count; i++)
        {
            targetUpdate(targetsInVision[i]);
        }
    }

    /// <summary>
    /// Same rules as threatUpdate, applied to the targets list.
    /// </summary>
    public bool targetUpdate(GameObject t)
    {
        for (int i = 0; i < targets.Count; i++)
        {
            //If this combination of creature and game object is already in the threat list, just update it and return true to signify it's no longer a new threat
            if (targets[i].threatObject == t)
            {
                targets[i].lastSeen = Time.time;
                targets[i].lastSeenAt = t.transform.position;
                return true;
            }
        }

        //Add new threat
        threat newThreat = new();
        newThreat.threatObject = t;
        newThreat.threatAmount = 0f;
        newThreat.lastSeen = Time.time;
        newThreat.lastSeenAt = t.gameObject.transform.position;
        targets.Add(newThreat);
        return false;
    }

    protected void purgeThreatList()
    {
        //Purge old threats over time
        for (int i = 0; i < threats.Count; i++)
        {
            // The null test must come first. The short-circuit stops GetComponent from being
            // called on a destroyed object. Every entry also needs a damagableGameObject
            // component, or this line fails. Example: with an attentionSpan of 180, a threat last
            // seen at 10s is dropped after 190s.
            if (threats[i].threatObject == null || Time.time - threats[i].lastSeen > attentionSpan || threats[i].threatObject.GetComponent<damagableGameObject>().isDead() == true)
            {
                threats.RemoveAt(i);
                // Step back one index so the element shifted into slot i is still checked.
                i--;
            }
        }
    }

    protected void purgeTargetList()
    {
        //Purge old threats over time
        for (int i = 0; i < targets.Count; i++)
        {
            // Same ordering rule as purgeThreatList. The null check guards GetComponent.
            if (targets[i].threatObject == null || Time.time - targets[i].lastSeen > attentionSpan || targets[i].threatObject.GetComponent<damagableGameObject>().isDead() == true)
            {
                targets.RemoveAt(i);
                i--;
            }
        }
    }

   

    /// <summary>
    /// Returns true as soon as any known threat has an unobstructed line to location. Layer 27 is
    /// excluded from the linecast. An empty threat list returns false, so the location counts as
    /// hidden.
    /// </summary>
    protected bool threatsCanSee(Vector3 location)
    {
        foreach(threat t in threats)
        {
            //raycast from threat to destionation
            if (Physics.Linecast(t.threatObject.transform.position, location, ~(1 << 27)) == false)
            {
                return true;
            }
        }
        return false;
    }

    //Setup here
    protected bool canSeeLocation(Vector3 location)
    {
        // The distance is measured from the creature's root, but the angle and the ray start from
        // the anchor.
        foreach (visionAnchor va in visionAnchors)
        {
            //If the target is within my sphere of awareness, this is where things start to happen
            if (Vector3.Distance(location, gameObject.transform.position) <= va.visionRadius)
            {
                Vector3 directionToPoint = location - va.anchorObject.transform.position;
                Vector3 anchorFacing = va.anchorObject.transform.rotation * Vector3.forward;
                float angle = Vector3.Angle(anchorFacing, directionToPoint);
                if (angle <= va.visionAngle / 2)
                {
                    RaycastHit[] hits = Physics.RaycastAll(va.anchorObject.transform.position, directionToPoint.normalized, va.visionRadius);
                    if (hits.Length != 0)
                    {
                        //Sort by distance
                        RaycastHit[] sortedHits = hits.OrderBy(hit => hit.distance).ToArray();
                        foreach (RaycastHit h in sortedHits)
                        {
                            visionTag hitTagInfo = getTagInfo(h.collider.tag);
                            if (hitTagInfo.blocksVision == false)
                            {
                                //If this hit isn't actually a part of the other object (char controller, mesh, etc) keep looking
                                continue;
                            }
                            //If it is, then it's blocking my vision and I cannot see it!
                            else
                                return false;
                        }
                    }
                }
            }
        }

        // Every path through this method ends in false, whatever the rays hit.
        return false;
    }

    protected bool canSeeObject(GameObject go)
    {
        foreach(GameObject o in objectsInVision)
        {
            if (o == go)
                return true;
        }
        return false;
    }

    #region Target Navigation
    protected void waypointNavigation()
    {
        //Check if we are at a destination or  need one
        if (destinationWaypoint != null)
        {
            // Half a unit of slack past the agent's stopping distance. Without it the agent could
            // stop just short and never count as arrived.
            if (destinationWaypoint.arrived(gameObject.transform.position, agent.stoppingDistance + .5f))
            {
                if(debugAI)Debug.Log(gameObject.name + " has arrived at his destination " + destinationWaypoint.gameObject.transform.position.ToString() + ":" + gameObject.transform.position.ToString());
                //Arrived, time to do stuff
                if(destinationWaypoint.isTemporary == true)
                {
                    // Temporary waypoints carry their role in the GameObject name.
                    // makeTempWaypoint and makeTempWaypointAndSetDestination set it.
                    switch (destinationWaypoint.gameObject.name)
                    {
                        case "Navigation":
                            //Nothing special needs to happen
                            break;
                        case "Cover":
                            //Need to set that its now in cover
                            if(healthStatus == Injured.hurt || healthStatus == Injured.critical)
                                inCover = true;
                            break;
                        case "Combat":
                            //Nothing special needs to happen, OR does it?
                            break;
                        default:
                            break;

                    }
                    // Only temporary waypoints are destroyed. Placed waypoints are reused.
                    Destroy(destinationWaypoint.gameObject);    //Cleanup after yourself
                }
                destinationWaypoint = null;    //Clear and now need one
            }
        }

        //Check again if we need a destination
        if (destinationWaypoint == null)
        {
            // Placed waypoints are tried first. A temp waypoint is generated only when none
            // qualify and a basicWaypoint prefab is set.
            destinationWaypoint = findNearbyWaypoint();
            //If there's still no where to go, make one
            if (destinationWaypoint == null)
            {
                if (basicWaypoint)
                {
                    if (AIMind == AIState.seekCover)
                    {
                        //Cover overrides navigation
                        findCover();
                    }
                    else
                        destinationWaypoint = makeTempWaypoint("Navigation");
                }
            }
            
            //If we did find one or made one, use it
            if (destinationWaypoint != null) 
            {
                // This runs for every newly chosen waypoint, including cover picked by findCover.
                agent.SetDestination(destinationWaypoint.transform.position);
            }
        }
            
    }
    #endregion Target Navigation

    public bool isThreatened()
    {
        if (threats.Count > 0) 
            return true;
        else return false;
    }

    public bool inCombat()
    {
        if (threats.Count > 0 || targets.Count > 0) 
            return true;
        else 
            return false;
    }

    protected void updateHealthStatus()
    {
        // Bands as fractions of maxHP: 95% and up is fine, 65% minor, 30% hurt, anything above 0
        // critical, else dead. Example: with maxHP 100 and curHP 64, the status is hurt.
        if (creature.curHP >= (creature.maxHP * .95f))
        {
            healthStatus = Injured.fine;
        }
        else if (creature.curHP >= (creature.maxHP * .65f))
        {
            healthStatus = Injured.minor;
        }
        else if (creature.curHP >= (creature.maxHP * .3f))
        {
            healthStatus = Injured.hurt;
        }
        else if (creature.curHP > 0)
        {
            healthStatus = Injured.critical;
        }
        else
        {
            healthStatus = Injured.dead;
        }
    }

    protected Waypoint findNearbyWaypoint()
    {
        //Look at all nearby objects and select a valid waypoint randomly
        RaycastHit[] hits = Physics.SphereCastAll(gameObject.transform.position, searchRadius, Vector3.zero, 0f);
        if (hits.Length > 0) //Something was found, figure out what it was and if it can be used
        {
            List<GameObject> possibleWPs = new();
            foreach (RaycastHit h in hits)
            {
                //Get any waypoints, add them to a list
                if (h.collider.CompareTag("Waypoint"))
                {
                    possibleWPs.Add(h.collider.gameObject);
                }
            }
            //Each waypoint has a random chance to be selected

            //Get total weight of valid WPs
            int tmpWeight = 0;
            for (int i = 0; i < possibleWPs.Count; i++)
            {
                Waypoint wp = possibleWPs[i].GetComponent<Waypoint>();
                // Temporary waypoints, and waypoints whose AllowedAI flags share no bit with this
                // creature's AI_method, are removed before weighing. The index steps back after
                // each RemoveAt.
                if (wp.isTemporary == true || ((wp.AllowedAI & creature.AI_method) == AItype.none)) 
                {
                    possibleWPs.RemoveAt(i);
                    i--;
                    continue;
                }
                else tmpWeight += wp.chanceWeight;
            }

            //Choose random WP from valid WP list
            int curChoice = Random.Range(0, tmpWeight);
            tmpWeight = 0;
            for (int i = 0; i < possibleWPs.Count; i++)
            {
                Waypoint wp = possibleWPs[i].GetComponent<Waypoint>();
                tmpWeight += wp.chanceWeight;
                if (tmpWeight > curChoice)
                    return wp;
            }
        }
        else
        {
            return null;   //No WPs available
        }
        return null;
    }

    protected GameObject chooseWaypointFromRandomList(List<Waypoint> waypoints)
    {
        // An empty list fails here, because Range(0,0) returns 0 and index 0 does not exist.
        return waypoints[Random.Range(0, waypoints.Count)].gameObject;
    }

    protected GameObject chooseWaypointFromRandomList(List<GameObject> waypoints)
    {
        return waypoints[Random.Range(0, waypoints.Count)];
    }

    protected GameObject chooseWaypointFromWeightedList(List<Waypoint> waypoints)
    {
        if(waypoints.Count > 0)
        {
            // Same cumulative-weight pick as findNearbyWaypoint. An all-zero total returns null.
            int curChoice = Random.Range(0, getTotalWeightOfWaypoints(waypoints));
            int tmpWeight = 0;
            for (int i = 0; i < waypoints.Count; i++)
            {
                tmpWeight += waypoints[i].chanceWeight;
                if (tmpWeight > curChoice)
                    return waypoints[i].gameObject;
            }
        }
        return null;
    }

    protected int getTotalWeightOfWaypoints(List<Waypoint> waypoints)
    {
        int curWeight = 0;
        foreach (Waypoint w in waypoints)
        {
            curWeight += w.chanceWeight;
        }
        return curWeight;
    }

    protected Waypoint makeTempWaypoint(string WPname)
    {
        // Only the span between maxDistance and minDistance is used. With a non-positive span, no
        // waypoint is made and null is returned.
        float distance = maxDistance - minDistance;
        if(distance > 0)
        {
            // Each axis draws from [0, 2·span]. The lower half is flipped negative and pushed past
            // minDistance. Example: with min 5 and max 10 the span is 5, and a roll of 3 becomes
            // -8. The upper half is used as drawn, from 5 to 10.
            float xR = Random.Range(0f, distance * 2);
            if (xR - distance <= 0)
                xR = xR * -1 - minDistance; //Move it past the minimum distance away
            float zR = Random.Range(0f, distance * 2);
            if (zR - distance <= 0)
                zR = zR * -1 - minDistance; //Move it past the minimum distance away
            if (debugAI) Debug.Log("Temp waypoint has X,Z of " + (gameObject.transform.position.x + xR).ToString() +  ":" + (gameObject.transform.position.z + zR).ToString());
            RaycastHit hit;
            // The ray starts 25 above the creature's height and searches 50 down, against layer 28
            // only. Ground more than 25 above or below the creature is missed.
            Physics.Raycast(new Vector3(gameObject.transform.position.x + xR, gameObject.transform.position.y + 25f, gameObject.transform.position.z + zR), Vector3.down, out hit, 50f, 1 << 28);
            if (hit.collider != null && hit.collider.CompareTag("Terrain"))
            {
                Vector3 finalPosition = hit.point;
                // Only Navigation waypoints are clamped to the patrol area. An out-of-range point
                // snaps back to the start position. Cover points are never clamped.
                if (patrolRadius != 0 && WPname == "Navigation" && Vector3.Distance(startPosition, hit.point) > patrolRadius)
                {
                    finalPosition = startPosition;
                }
                // Raised 0.5 above the ground hit.
                GameObject tmp = Instantiate(basicWaypoint, new Vector3(finalPosition.x, finalPosition.y + 0.5f, finalPosition.z), Quaternion.identity);
                Waypoint tmpWP = tmp.GetComponent<Waypoint>();
                tmpWP.isTemporary = true;    //Now it will be destroyed when we arrive
                tmp.name = WPname;
                return tmpWP;
            }
        }
        Debug.Log("ERROR P001:  WP gen ret NULL!");
        return null;
    }

    protected void setRandomDestination()
    {
        // Start a coroutine only if we’re not already finding a destination
        if (isFindingDestination || agent == null)
            return;

        // The isFindingDestination flag keeps a single search running at a time.
        StartCoroutine(TrySetRandomDestination());
    }

    private System.Collections.IEnumerator TrySetRandomDestination()
    {
        isFindingDestination = true;
        bool found = false;
        

        // Try up to 5 times to find a walkable, reachable spot
        for (int i = 0; i < 5; i++)
        {
            // exit immediately if range is zero or negative
            float diff = maxDistance - minDistance;
            // With no usable range, the loop ends and the method goes straight to the idle wait.
            if (diff <= 0f)
            {
                break;
            }

            //change from raycast to simple offset
            Vector2 offset2D = Random.insideUnitCircle * diff;
            Vector3 candidatePos = transform.position + new Vector3(offset2D.x, 0, offset2D.y);

            // — raycast down to get accurate terrain height at that XZ —
            RaycastHit hit;
            //  25 m above XZ, straight down, distance 50 m, terrain layer only
            if (Physics.Raycast(candidatePos + Vector3.up * 25f, Vector3.down, out hit, 50f, 1 << 28))
                candidatePos = hit.point;

            // sample nearest NavMesh point (2 m radius)
            if (!NavMesh.SamplePosition(candidatePos, out NavMeshHit navHit, 2f, NavMesh.AllAreas))
            {
                continue;
            }

            // calculate path and ensure complete
            NavMeshPath path = new NavMeshPath();
            if (!NavMesh.CalculatePath(agent.transform.position, navHit.position, NavMesh.AllAreas, path))
            {
                continue;
            }
            // Partial or invalid paths are rejected, so the agent is only sent where it can fully
            // reach.
            if (path.status != NavMeshPathStatus.PathComplete)
            {
                continue;
            }


            // measure total path length
            float pathLength = 0f;
            for (int j = 1; j < path.corners.Length; j++)
            {
                pathLength += Vector3.Distance(path.corners[j - 1], path.corners[j]);
            }

            // This limits path length from the current position, not distance from startPosition,
            // so the creature can still drift away over several wanders.
            if (patrolRadius > 0 && pathLength > patrolRadius)
            {
                if (debugAI)
                {
                    Debug.Log($"Attempt {i + 1}: path too long ({pathLength:F1}m)");
                }
                continue;
            }

            agent.SetDestination(navHit.position);
            if (debugAI)
            {
                Debug.Log($"Wander target set to {navHit.position} (path len {pathLength:F1})");
            }
            found = true;
            break;
        }

        if (found == false)
        {
            // after 5 tries, log and pause briefly before retrying
            if (debugAI)
            {
                Debug.Log("No valid wander destination found — idling");
                
            }
            // After all five attempts fail, it waits 2 to 5 seconds before the flag clears, which
            // throttles retries.
            yield return new WaitForSeconds(Random.Range(2f, 5f));
        }
        // The flag must be cleared on every exit, or setRandomDestination would never start
        // another search.
        isFindingDestination = false;
    }

    protected void updateMoveSpeed()
    {
        // Speed is maxMoveSpeed × task factor × health factor. Example: a max of 6 while walking
        // around (0.4) and hurt (0.75) gives 1.8. Hide and dead both give 0.
        float newMoveSpeed = creature.maxMoveSpeed;
        float modTask = 0f;
        float modHealth = 0f;

        switch (AIMind)
        {
            case AIState.seekCover:
                modTask = 1f;
                break;

            case AIState.seekTargets:
                modTask = 0.35f;
                break;

            case AIState.engageTargets:
                modTask = 1f;
                break;

            case AIState.forageFood:
                modTask = 0.35f;
                break;

            case AIState.recover:
                modTask = 0.25f;
                break;

            case AIState.runFromThreats:
                modTask = 1f;
                break;

            case AIState.walkAround:
                modTask = 0.4f;
                break;

            case AIState.hide:
                modTask = 0f;
                break;

            default:
                modTask = 1f;
                break;
        }

        switch (healthStatus)
        {
            case Injured.fine:
                modHealth = 1f;
                break;

            case Injured.minor:
                modHealth = .9f;
                break;

            case Injured.hurt:
                modHealth = .75f;
                break;

            case Injured.critical:
                modHealth = .50f;
                break;

            case Injured.dead:
                modHealth = 0f;
                break;

            default:
                modHealth = 1f;
                break;
        }

        curMoveSpeed = newMoveSpeed * modTask * modHealth;
        agent.speed = curMoveSpeed;

    }

    protected void checkVision()
    {
        // The lists are rebuilt from scratch each update. Memory of earlier sightings lives only
        // in threats and targets.
        objectsInVision.Clear();
        threatsInVision.Clear();
        targetsInVision.Clear();
       
        foreach (var vA in visionAnchors)
        {
            // Optional debug draw of the vision cone
            if (showVision)
                DisplayVisionLines(vA);

            // Find potential colliders in radius
            var hits = Physics.OverlapSphere(vA.anchorObject.transform.position, vA.visionRadius);
            foreach (var col in hits)
            {
                // Skip tags we don’t care about
                if (!hasVisionTag(col.tag))
                    continue;

                // If outside our field of view, skip
                var directionToObject = col.transform.position - vA.anchorObject.transform.position;
                // The cone test uses the collider's transform position, not the nearest point of
                // its bounds.
                if (Vector3.Angle(vA.anchorObject.transform.forward, directionToObject) > vA.visionAngle / 2)
                    continue;

                // Raycast and process by distance; a blocking hit hides only this collider
                ProcessVisionRaycast(vA, col, directionToObject);
            }
        }
    }

    // Draws center and boundary lines (only if showVision == true)
    private void DisplayVisionLines(visionAnchor va)
    {
        Vector3 pos = va.anchorObject.transform.position;
        Vector3 fwd = va.anchorObject.transform.forward;
        Debug.DrawLine(pos, pos + fwd * va.visionRadius, Color.magenta);

        // The boundaries are rotated around world Y only, so the drawn cone ignores anchor pitch.
        var leftBoundary = Quaternion.Euler(0, va.visionAngle / 2, 0) * fwd;
        var rightBoundary = Quaternion.Euler(0, -va.visionAngle / 2, 0) * fwd;
        Debug.DrawLine(pos, pos + leftBoundary * va.visionRadius, Color.white);
        Debug.DrawLine(pos, pos + rightBoundary * va.visionRadius, Color.white);
    }

    // Casts a ray to col and processes hits. Returns true when a blocking hit occurs.
    private bool ProcessVisionRaycast(visionAnchor va, Collider col, Vector3 directionToObject)
    {
        // Grab all hits up to vision radius and sort by distance
        var hits = Physics
          .RaycastAll(va.anchorObject.transform.position, directionToObject.normalized, va.visionRadius)
          .OrderBy(hit => hit.distance)
          .ToArray();

        if (hits.Length == 0)
            return false;

        foreach (var hit in hits)
        {
            var tagInfo = getTagInfo(hit.collider.tag);
            if (debugVision && hits.Length > 1)
            {
                Debug.Log("Hit is " + hit.collider.name);
            }

            // skip entries in the “no entry” list
            if (tagInfo.tag == "NO_ENTRY")
                continue;

            // if this tag doesn’t block, process it
            if (!tagInfo.blocksVision)
            {
                // only if we actually hit the collider we want
                if (col.gameObject == hit.collider.gameObject)
                    HandleVisibleObject(va, col, tagInfo);
            }
            else
            {
                // first blocking thing stops the scan
                if (showVision)
                    Debug.DrawLine(va.anchorObject.transform.position, col.transform.position, Color.red);
                return true;
            }
        }

        return false;
    }

    // Makes a non-blocking hit into actual visible object, adding to threat/target lists
    private void HandleVisibleObject(visionAnchor va, Collider col, visionTag tagInfo)
    {
        // always record what we saw
        objectsInVision.Add(col.gameObject);

        // draw success ray
        if (showVision)
            Debug.DrawLine(va.anchorObject.transform.position, col.transform.position, Color.green);

        // in threat/target lists?
        if (threatTags.Contains(tagInfo.tag))
            threatsInVision.Add(col.gameObject);
        if (targetTags.Contains(tagInfo.tag))
            targetsInVision.Add(col.gameObject);
    }


    protected bool hasVisionTag(string t)
    {
        foreach (visionTag vt in visionTags)
        {
            if (string.Equals(t, vt.tag))
            {
                return true;
            }
        }
        return false;
    }

    protected visionTag getTagInfo(string t)
    {
        foreach (visionTag vt in visionTags)
        {
            if (string.Equals(t, vt.tag))
            {
                return vt;
            }
        }
        // Fallback so callers always get a usable visionTag, with blocksVision left at its
        // default.
        visionTag tmp = new visionTag();
        tmp.tag = "NO_ENTRY";
        return tmp;
    }

    /// <summary>
    /// Add a new threat, sorting the list along the way and adding/updating as needed
    /// </summary>
    /// <param name="t"></param>
    protected void addThreat(threat t)
    {
        //First, look to see if it's already in the list
        for (int i = 0; i < threats.Count; i++)
        {
            //If the threat is currently dead, purge it
            //Otherwise, ignore the new threat because it's a dead object
            if (threats[i].threatObject != null)
            {
               
                if (threats[i].threatObject.GetComponent<damagableGameObject>().isDead() == true)
                {
                    threats.RemoveAt(i);
                    i--;
                }
                else
                {
                    // t.threatObject must be non-null and carry a damagableGameObject component.
                    if (t.threatObject.GetComponent<damagableGameObject>().isDead() == false)
                    {
                        if (t.threatObject == threats[i].threatObject)
                        {
                            threats[i].lastSeen = Time.time;
                            threats[i].lastSeenAt = t.threatObject.transform.position;
                            return;
                        }
                    }
                    else return;
                }
            }
            else
            {
                threats.RemoveAt(i);
                i--;
            }
            
        }

        //At this point we know it doesnt already exist
        threats.Add(t);
        sortThreats();
        return;

    }

    /// <summary>
    /// Same rules as addThreat, but targets are never sorted.
    /// </summary>
    protected void addTarget(GameObject t)
    {
        //First, look to see if it's already in the list
        threat tmpThreat = new threat(t);
        for (int i = 0; i < targets.Count; i++)
        {
            //If the threat is currently dead, purge it
            //Otherwise, ignore the new threat because it's a dead object
            if (targets[i].threatObject != null)
            {

                if (targets[i].threatObject.GetComponent<damagableGameObject>().isDead() == true)
                {
                    targets.RemoveAt(i);
                    i--;
                }
                else
                {
                    if (tmpThreat.threatObject.GetComponent<damagableGameObject>().isDead() == false)
                    {
                        if (tmpThreat.threatObject == targets[i].threatObject)
                        {
                            targets[i].lastSeen = Time.time;
                            targets[i].lastSeenAt = tmpThreat.threatObject.transform.position;
                            return;
                        }
                    }
                    else return;
                }
            }
            else
            {
                targets.RemoveAt(i);
                i--;
            }

        }

        //At this point we know it doesnt already exist
        targets.Add(tmpThreat);
        return;

    }

    protected void sortThreats()
    {
        //Sort threats here with LINQ
        // This replaces the list instance, so any outside references to the old threats list go
        // stale.
        threats = threats.OrderBy(t => t.threatAmount).ToList();
    }

    protected void useRandomAttack(float curRange)
    {
        if (debugAI)
        {
            // currentTarget must be set when debugAI is on, or this log line fails.
            Debug.Log("AI_Controller::useRandomAttack()" + name + " wants to attack " + currentTarget.name + " which is " + distanceFromTarget.ToString() + " units away.");
        }
        if (lastAttackDelay <= attackTimer)
        {
            List<attack> validAttacks = new List<attack>();
            //Find a random attack 
            for (int i = 0; i < attacks.Count; i++)
            {
                // An attack qualifies if its required set matches the active equipment set. Set 0
                // means usable with any set.
                if (creature.equipmentManager.activeSet == attacks[i].requiredEquipmentSet || attacks[i].requiredEquipmentSet == 0)
                {
                    validAttacks.Add(attacks[i]);
                }
            }
            if (validAttacks.Count > 0)
            {
                if (debugAI) Debug.Log("ATTACK!");
                int randAttack = Random.Range(0, validAttacks.Count); //Now out of valid attacks, choose one
                //Animate the creature
                //Wait an amount corresponding to the attack
                if (debugAI)
                {
                    Debug.Log("ATTACK! (" + randAttack + "/" + (validAttacks.Count - 1) + ")");
                    Debug.Log("Anim Desc " + validAttacks[randAttack].animationDescription);
                }
                creature.animCont.playAsyncClipByDescription(validAttacks[randAttack].animationDescription);
                creature.soundController.PlayRandomClipByDescription(validAttacks[randAttack].animationDescription);
                // The next attack is allowed once attackTimer reaches this delay.
                lastAttackDelay = validAttacks[randAttack].attackTime;    //How long until you can attack it again
                lastAttackDuration = validAttacks[randAttack].attackDuration; //How long the animation takes
                attackTimer = 0f;   //Reset timer

                //Spawn a spiit and set to kill
                if (validAttacks[randAttack].spawnablePrefabs.Count > 0)
                {
                    foreach (spawnablePrefab sp in validAttacks[randAttack].spawnablePrefabs)
                    {
                        if(debugAI)Debug.Log("Spawning prefab...");
                        // Each spawn entry is copied, so the per-attack timers do not touch the
                        // attack's template.
                        spawnablePrefab tmp = new spawnablePrefab(sp);
                        prefabsToSpawn.Add(tmp);
                    }
                   
                }

                if (validAttacks[randAttack].temporaryEnableGOs.Count > 0)
                {
                    //Find and trigger a temp game object
                    foreach (temporaryEnableGO teGO in validAttacks[randAttack].temporaryEnableGOs)
                    {
                        if (debugAI)
                            Debug.Log("Enabling Temporary Game Object...");
                        teGO.trigger();
                    }
                  
                }

                //Check for particle systems to trigger in this attack, if you have some
                if (validAttacks[randAttack].particleSystemsToEnable.Count > 0)
                {
                    //Find and trigger each particle system
                    foreach (particleSystemsEnable psTE in validAttacks[randAttack].particleSystemsToEnable)
                    {
                        if (debugAI)
                            Debug.Log("Enabling A Temporary Particle System...");
                        psTE.trigger();
                    }
                }
            }
            else
            {
                Debug.Log(gameObject.name + ": Unable to find an attack to use.\nvalid attacks: " + validAttacks.Count.ToString() + "\nactive set: " + creature.equipmentManager.activeSet.ToString() + "  ");
            }
        }
        
    }

    protected bool readyToAttack()
    {
        if (lastAttackDelay <= attackTimer)
            return true;
        else return false;

    }

    protected bool currentlyAttacking()
    {
        // True until the last attack's duration has passed.
        if (lastAttackDuration > attackTimer)
            return true;
        else return false;
    }

    protected void updatePrefabList()
    {
        for (int i = 0; i < prefabsToSpawn.Count; i++)
        {
            prefabsToSpawn[i].Update();
            // An entry is dropped once its local timer reaches spawnAfter, on the same frame it
            // was updated.
            if (prefabsToSpawn[i].spawnAfter <= prefabsToSpawn[i].localTimer)
            {
                prefabsToSpawn.RemoveAt(i);
                i--;
            }
        }
    }

    public void faceLocation(Vector3 loc)
    {
        Vector3 direction = loc - gameObject.transform.position;
        // Flattened to the horizontal plane, so the creature yaws but never pitches. A zero
        // direction is skipped because LookRotation cannot use it.
        direction.y = 0;
        // Checking if the direction is not zero
        if (direction != Vector3.zero)
        {
            Quaternion targetRotation = Quaternion.LookRotation(direction);
            transform.rotation = targetRotation;
        }
    }

    protected void makeTempWaypointAndSetDestination(GameObject go, string waypointName)
    {
        GameObject tmpGO = Instantiate(basicWaypoint, go.transform.position, Quaternion.identity);
        Waypoint tmpWP = tmpGO.GetComponent<Waypoint>();
        tmpWP.isTemporary = true;    //Now it will be destroyed when we arrive
        tmpWP.gameObject.name = waypointName;
        destinationWaypoint = tmpWP;
        agent.SetDestination(tmpWP.transform.position);
    }

    protected bool stillInCover()
    {
        if (threatsCanSee(gameObject.transform.position) == false)
        {
            inCover = true;
            return true;
        }
        else
            inCover = false;
        return false;
    }

    protected void findCover()
    {
        // Placed cover is tried first, then generated points, and last the AI falls back to
        // fleeing.
        if (findStaticCover() == false)
        {
            if (debugAI) Debug.Log(gameObject.name + " could not find static cover!");
            if (findDynamicCover() == false)
            {
                if (debugAI) Debug.Log(gameObject.name + " could not find dynamic cover!");
                //Move away from threat possibly
                AIMind = AIState.runFromThreats;
            }
        }
    }

    protected bool findDynamicCover()
    {
        // Up to coverChecks generated points are tried. Rejected ones are destroyed, so there are
        // no leftover waypoints.
        for (int i = 0; i < coverChecks; i++)
        {
            //Make a new cover and see if it works
            Waypoint cover = makeTempWaypoint("Cover");
            if (cover != null)
            {
                GameObject tmpCover = cover.gameObject;
                if (tmpCover != null)
                {
                    if (threatsCanSee(tmpCover.transform.position) == false)
                    {
                        // A temp Cover waypoint has destinationWaypoint set here, but no
                        // SetDestination call. The caller does that.
                        destinationWaypoint = tmpCover.GetComponent<Waypoint>();
                        return true;
                    }
                    else
                        Destroy(tmpCover);  //Throw it away and try again
                }
            }
        }
        return false;   //No valid cover
    }

    protected bool findStaticCover()
    {
        //Look for nearby cover
        RaycastHit[] hits = Physics.SphereCastAll(gameObject.transform.position, searchRadius, Vector3.zero, 0f);

        if (hits.Length > 0) //Something was found, figure out what it was and if it can be used
        {
            List<GameObject> possibleWPs = new();
            foreach (RaycastHit h in hits)
            {
                //Get any waypoints, add them to a list
                if (h.collider.CompareTag("Waypoint") && h.collider.name == "Cover")
                {
                    possibleWPs.Add(h.collider.gameObject);
                }
            }
            if (possibleWPs.Count == 0)
                return false;
            destinationWaypoint = chooseWaypointFromRandomList(possibleWPs).GetComponent<Waypoint>();
            return true;
        }
        else return false;
    }
}
