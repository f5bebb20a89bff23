using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class CreatureTests : SceneTest
{
    /// <summary>Exposes the AI's helpers for the rule tests; it makes no decisions of its own.</summary>
    class Probe : GenericPassive
    {
        public Waypoint Pick() => findNearbyWaypoint();
        public Waypoint Temporary(string role) => makeTempWaypoint(role);
        public void Attack() => useRandomAttack(0f);
    }

    public CreatureTests()
    {
        GameObject ground = new GameObject("Ground") { tag = "Terrain", layer = 28 };
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
    }

    /// <summary>A creature at the origin facing +z, as the example builds it, with one item set (min 1, max 2).</summary>
    static T Creature<T>(int hp = 100) where T : AI_Controller
    {
        GameObject body = new GameObject("Creature");
        CreatureBase creature = body.AddComponent<CreatureBase>();
        T ai = body.AddComponent<T>();
        NavMeshAgent agent = body.AddComponent<NavMeshAgent>();
        Animator animator = body.AddComponent<Animator>();
        AnimatorController animCont = body.AddComponent<AnimatorController>();
        SoundController sound = body.AddComponent<SoundController>();
        AI_EquipmentManager equipment = body.AddComponent<AI_EquipmentManager>();
        creature.maxHP = 100;
        creature.curHP = hp;
        creature.maxMoveSpeed = 6;
        creature.AI_method = AItype.numanoidHostile;
        creature.agent = agent;
        creature.animCont = animCont;
        creature.soundController = sound;
        creature.equipmentManager = equipment;
        GameObject head = Child(body, "Head", new Vector3(0, 1.7f, 0.2f));
        ai.creature = creature;
        ai.agent = agent;
        ai.AIMind = AIState.walkAround;
        ai.visionAnchors = new List<visionAnchor> { new visionAnchor { anchorObject = head, visionRadius = 20, visionAngle = 120 } };
        ai.visionTags = new List<visionTag> { new visionTag { tag = "player", isThreat = true } };
        ai.threatTags = new List<string> { "player" };
        equipment.creature = creature;
        equipment.collections = new List<itemCollection> { new itemCollection { collectionName = "club", loadoutObjects = new List<GameObject> { Child(body, "Club", Vector3.zero, false) }, minDistance = 1, maxDistance = 2 } };
        animCont.localAnimator = animator;
        animCont.AIcontroller = ai;
        animCont.creature = creature;
        animCont.anims = new List<classifiedAnimation> { Clip("attack", "attack"), Clip("hit", "takeDamage", "head"), Clip("die", "die") };
        sound.audioCombos = new List<audioChain> { Chain("attack", (0.3f, 0f)), Chain("takeDamage", (0.3f, 0f)), Chain("die", (1f, 0f)) };
        return ai;
    }

    static GameObject Child(GameObject parent, string name, Vector3 at, bool active = true)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.transform.localPosition = at;
        child.SetActive(active);
        return child;
    }

    static damagableGameObject Player(Vector3 at)
    {
        GameObject hero = new GameObject("Player") { tag = "player" };
        hero.transform.position = at;
        damagableGameObject health = hero.AddComponent<damagableGameObject>();
        health.maxHP = health.curHP = 100;
        hero.AddComponent<SphereCollider>();
        return health;
    }

    static Waypoint Marker(GameObject go, int weight, AItype allowed)
    {
        go.tag = "Waypoint";
        go.layer = 27;
        go.AddComponent<SphereCollider>().isTrigger = true;
        go.AddComponent<MeshRenderer>();
        Waypoint waypoint = go.AddComponent<Waypoint>();
        waypoint.chanceWeight = weight;
        waypoint.AllowedAI = allowed;
        return waypoint;
    }

    static classifiedAnimation Clip(string name, params string[] tags)
        => new classifiedAnimation { name = name, clip = new AnimationClip { name = name }, classifications = new List<string>(tags) };

    /// <summary>A chain of nodes, each one clip of the given length after the given delay.</summary>
    static audioChain Chain(string keyword, params (float seconds, float delay)[] nodes)
    {
        audioChain chain = new audioChain { keyword = keyword };
        for (int i = 0; i < nodes.Length; i++)
        {
            audioNode node = new audioNode { delayBeforePlaying = nodes[i].delay };
            node.audioClips.Add(new audioClipWithAttributes { clip = AudioClip.Create(keyword + i, (int)(44100 * nodes[i].seconds), 1, 44100, false), volume = 1f - i * 0.25f, pitch = 1f + i * 0.5f });
            chain.nodes.Add(node);
        }
        return chain;
    }

    /// <summary>A spawn entry as a loaded scene holds it (the class has no parameterless constructor).</summary>
    static spawnablePrefab Spawn(GameObject prefab, GameObject anchor, float after)
    {
        spawnablePrefab entry = (spawnablePrefab)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(spawnablePrefab));
        entry.prefab = prefab;
        entry.spawnAnchor = anchor;
        entry.spawnAfter = after;
        return entry;
    }

    static AudioSource[] Sources(Component c) => c.gameObject.GetComponents<AudioSource>();

    static float FlatAngle(Transform from, Vector3 to)
    {
        Vector3 way = to - from.position;
        return Vector3.Angle(from.forward, new Vector3(way.x, 0, way.z));
    }

    [Fact]
    public void AggressiveHumanoidWandersThenHuntsAttacksAndGivesUp()
    {
        Random.InitState(3);
        HumanoidAggressive ai = Creature<HumanoidAggressive>();
        GameObject body = ai.gameObject;
        GameObject slash = Child(body, "Slash", Vector3.zero, false);
        ParticleSystem sparks = Child(body, "Sparks", Vector3.zero).AddComponent<ParticleSystem>();
        GameObject anchor = Child(body, "Hand", new Vector3(0.3f, 1.2f, 0.5f));
        ai.attacks = new List<attack> { new attack { animationDescription = "attack", attackTime = 1, attackDuration = 0.5f,
            temporaryEnableGOs = new List<temporaryEnableGO> { new temporaryEnableGO { go = slash, enableTimeLength = 0.5f } },
            particleSystemsToEnable = new List<particleSystemsEnable> { new particleSystemsEnable { particleSys = sparks } },
            spawnablePrefabs = new List<spawnablePrefab> { Spawn(Host.Prefab("Ember"), anchor, 0.25f) } } };
        damagableGameObject player = Player(new Vector3(0, 1, 100));
        Transform me = ai.transform;
        Host.Load();

        // Nothing in sight: random reachable points near its start.
        HashSet<Vector3> destinations = new HashSet<Vector3>();
        for (int i = 0; i < 480; i++, Host.Frame()) destinations.Add(ai.agent.destination);
        Assert.True(destinations.Count > 3);
        Assert.All(destinations, d => Assert.InRange(Vector3.Distance(d, ai.startPosition), 0f, 30f));
        Assert.Empty(ai.threats);

        player.transform.position = me.position + me.forward * 8 + Vector3.up;
        List<AIState> minds = new List<AIState> { ai.AIMind };
        float topSpeed = 0f, firstSlash = -1f, firstEmber = -1f;
        int slashes = 0, slashFrames = 0;
        bool attackSound = false;
        for (int i = 0; i < 240; i++)
        {
            bool wasOn = slash.activeSelf;
            Host.Frame();
            if (ai.AIMind != minds.Last()) minds.Add(ai.AIMind);
            topSpeed = Mathf.Max(topSpeed, ai.agent.velocity.magnitude);
            if (slash.activeSelf) slashFrames++;
            if (slash.activeSelf && !wasOn && slashes++ == 0) firstSlash = Time.time;
            GameObject ember = GameObject.Find("Ember(Clone)");
            if (ember && firstEmber < 0)
            {
                firstEmber = Time.time;
                Assert.Equal(anchor.transform.position, ember.transform.position);
            }
            attackSound |= Sources(ai).Any(s => s.isPlaying && s.clip.name == "attack0");
        }
        Assert.Equal(new[] { AIState.walkAround, AIState.seekTargets, AIState.engageTargets }, minds);
        Assert.Same(player.gameObject, ai.threats.Single().threatObject);
        Assert.Same(player.gameObject, ai.currentTarget);
        Assert.Equal(6f, topSpeed, 3);
        Assert.InRange(ai.distanceFromTarget, 0f, 2f);
        Assert.InRange(FlatAngle(me, player.transform.position), 0f, 1f);
        // About once a second, the temporary object on for its half second each time.
        Assert.InRange(slashes, 2, 3);
        Assert.InRange(slashFrames, slashes * 29, slashes * 31);
        Assert.Equal(0.25f, firstEmber - firstSlash, 1);
        Assert.True(ai.agent.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("attack"));
        Assert.True(attackSound);
        Assert.True(sparks.isPlaying);

        player.transform.position = me.position + me.forward * 60 + Vector3.up;
        Host.Frame();
        Assert.Null(ai.currentTarget);
        Assert.NotEqual(AIState.engageTargets, ai.AIMind);

        Host.Frame();
        player.transform.position = me.position + me.forward * 8 + Vector3.up;
        Host.Play(0.5f);
        Assert.Equal(AIState.engageTargets, ai.AIMind);
        player.curHP = 0;
        Host.Play(0.5f);
        Assert.Empty(ai.threats);
        Assert.Equal(AIState.walkAround, ai.AIMind);
    }

    [Fact]
    public void PassiveHumanoidWalksBetweenTheWaypointsAllowedForIt()
    {
        Random.InitState(5);
        HumanoidPassive ai = Creature<HumanoidPassive>();
        ai.creature.AI_method = AItype.humanoidPassive;
        ai.agent.stoppingDistance = 1;
        Vector3[] spots = { new Vector3(4, 0, 0), new Vector3(-4, 0, 0), new Vector3(0, 0, 4), new Vector3(0, 0, -4) };
        Waypoint[] waypoints = spots.Select((p, i) => Marker(new GameObject("Waypoint " + i), i == 2 ? 3 : 1, i < 3 ? AItype.humanoidPassive : AItype.wildPassiveAnimal)).ToArray();
        for (int i = 0; i < 4; i++) waypoints[i].transform.position = spots[i];
        Host.Load();
        HashSet<int> reached = new HashSet<int>();
        for (int i = 0; i < 1200; i++, Host.Frame())
        {
            Assert.NotSame(waypoints[3], ai.destinationWaypoint);
            reached.UnionWith(Enumerable.Range(0, 4).Where(w => Vector3.Distance(ai.transform.position, spots[w]) < 1.5f));
        }
        Assert.Equal(new[] { 0, 1, 2 }, reached.OrderBy(w => w));
        Assert.All(waypoints, w => Assert.False(w.GetComponent<MeshRenderer>().enabled));
    }

    /// <summary>A hurt passive humanoid, a threat 8 m ahead and a wall hiding the ground behind it to the left.</summary>
    (HumanoidPassive ai, damagableGameObject threat) Hunted(int coverChecks)
    {
        HumanoidPassive ai = Creature<HumanoidPassive>(50);
        ai.coverChecks = coverChecks;
        ai.creature.AI_method = AItype.humanoidPassive;
        ai.agent.stoppingDistance = 1;
        GameObject prefab = Host.Prefab("Waypoint");
        Marker(prefab, 1, AItype.humanoidPassive);
        ai.basicWaypoint = prefab;
        GameObject wall = new GameObject("Wall");
        wall.transform.position = new Vector3(-10, 1.5f, -3);
        wall.AddComponent<BoxCollider>().size = new Vector3(19, 3, 0.2f);
        return (ai, Player(new Vector3(0, 1, 8)));
    }

    [Fact]
    public void HurtPassiveHumanoidHidesBehindTheWallUntilTheThreatIsGone()
    {
        Random.InitState(11);
        (HumanoidPassive ai, damagableGameObject threat) = Hunted(5);
        Host.Load();
        HashSet<GameObject> covers = new HashSet<GameObject>();
        List<AIState> minds = new List<AIState> { ai.AIMind };
        for (int i = 0; i < 600 && ai.AIMind != AIState.hide; i++)
        {
            Host.Frame();
            if (ai.destinationWaypoint) covers.Add(ai.destinationWaypoint.gameObject);
            if (ai.AIMind != minds.Last()) minds.Add(ai.AIMind);
        }
        Assert.Equal(new[] { AIState.walkAround, AIState.seekCover, AIState.hide }, minds);
        GameObject cover = covers.Single();
        Assert.True(log.Count(l => l.text.StartsWith("Temp waypoint")) > 1);
        Assert.True(ai.inCover);
        Assert.Null(GameObject.Find("Cover"));
        Assert.True(cover.transform.position.x < -5 && cover.transform.position.z < -5);
        Assert.InRange(Vector3.Distance(ai.transform.position, cover.transform.position), 0f, 2.5f);
        Host.Play(1f);
        Assert.Equal(AIState.hide, ai.AIMind);
        Object.Destroy(threat.gameObject);
        Host.Play(0.5f);
        Assert.Equal(AIState.walkAround, ai.AIMind);
        Assert.Equal("Navigation", ai.destinationWaypoint.name);
    }

    [Fact]
    public void WithNoHiddenSpotThePassiveHumanoidRunsThenSeeksCoverAgain()
    {
        (HumanoidPassive ai, damagableGameObject threat) = Hunted(3);
        Object.DestroyImmediate(GameObject.Find("Wall"));
        Host.Load();
        List<AIState> minds = new List<AIState> { ai.AIMind };
        for (int i = 0; i < 5; i++)
        {
            Host.Frame();
            minds.Add(ai.AIMind);
        }
        Assert.Equal(new[] { AIState.walkAround, AIState.seekCover, AIState.runFromThreats, AIState.seekCover, AIState.seekCover, AIState.seekCover }, minds);
        Assert.Equal(3, log.Count(l => l.text.StartsWith("Temp waypoint")) - 1);
        Assert.Equal("Navigation", ai.destinationWaypoint.name);
    }

    [Fact]
    public void AggressiveHumanoidInCoverHidesAndSaysSo()
    {
        HumanoidAggressive ai = Creature<HumanoidAggressive>(20);
        ai.DebugAggressiveAI = true;
        ai.AIMind = AIState.seekCover;
        ai.inCover = true;
        Host.Load();
        Host.Frame();
        Assert.Equal(AIState.hide, ai.AIMind);
        Assert.EndsWith("166: Seek Cover ==> Hide", log.Last().text);
    }

    [Fact]
    public void CreatureTakesDamageRegeneratesDiesAndIsRemoved()
    {
        CreatureBase creature = Creature<GenericPassive>(20).creature;
        creature.maxHP = 20;
        creature.baseRegen = 15;
        Animator animator = creature.GetComponent<Animator>();
        Host.Load();
        Host.Frame();
        Assert.Equal(5, creature.getMeleeBonusDMG());

        creature.TakeDamage(7, "head");
        Host.Frame();
        Assert.Equal(13, creature.curHP);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("hit"));
        Assert.Equal("takeDamage0", Sources(creature).Single().clip.name);
        creature.TakeDamage(new sDamage { damage = 5 }, "head");
        Assert.Equal(8, creature.curHP);

        Host.Play(30f);
        Assert.Equal(20, creature.curHP);
        animator.Play("idle");
        creature.TakeDamage(new sDamage { damage = 20 }, "head");
        Host.Frame();
        Assert.Equal(0, creature.curHP);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("die"));
        Assert.Contains(Sources(creature), s => s.clip.name == "die0" && s.isPlaying);
        Assert.False(creature.agent.enabled);
        animator.Play("idle");
        creature.TakeDamage(4, "head");
        Assert.Equal(0, creature.curHP);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("idle"));

        Host.Play(30f);
        Assert.True(creature.gameObject == null);
    }

    [Theory]
    [InlineData(0f, false, false, false, false, true)]
    [InlineData(1.8f, true, false, false, true, false)]
    [InlineData(3.6f, false, true, false, false, true)]
    [InlineData(6f, false, false, true, true, false)]
    public void GaitAndCombatFlagsFollowTheAI(float speed, bool sneaking, bool walking, bool running, bool threatened, bool backingUp)
    {
        GenericPassive ai = Creature<GenericPassive>();
        AnimatorController animCont = ai.creature.animCont;
        Animator animator = animCont.localAnimator;
        ai.enabled = false;
        ai.curMoveSpeed = speed;
        ai.needsToBackup = backingUp;
        if (threatened) ai.threats.Add(new threat(Player(new Vector3(0, 1, 8)).gameObject));
        Host.Load();
        Host.Frame();
        Assert.Equal(new[] { sneaking, walking, running, speed > 0, backingUp }, new[] { animCont.isSneaking, animCont.isWalking, animCont.isRunning, animCont.isMoving, animCont.isBackingup });
        Assert.Equal(new[] { sneaking, walking, running, speed > 0, backingUp, threatened },
            new[] { "isSneaking", "isWalking", "isRunning", "isMoving", "isBackingup", "inCombat" }.Select(animator.GetBool));
        Assert.Equal(speed, animator.GetFloat("currentVelocity"));
    }

    [Fact]
    public void SoundChainPlaysEachNodeAfterItsDelayOnItsOwnSource()
    {
        SoundController sound = Creature<GenericPassive>().creature.soundController;
        sound.audioCombos = new List<audioChain> { Chain("attack", (0.2f, 0f), (0.2f, 0.5f)) };
        Host.Load();
        Host.Frame();
        sound.PlayRandomClipByDescription("attack");
        Host.Frame();
        AudioSource first = Sources(sound).Single();
        Assert.Equal(("attack0", 1f, 1f, true), (first.clip.name, first.volume, first.pitch, first.isPlaying));
        Host.Play(0.4f);
        Assert.Empty(Sources(sound));
        Host.Play(0.15f);
        AudioSource second = Sources(sound).Single();
        Assert.Equal(("attack1", 0.75f, 1.5f, true), (second.clip.name, second.volume, second.pitch, second.isPlaying));
        Host.Play(0.3f);
        Assert.Empty(Sources(sound));
        sound.PlayRandomClipByDescription("roar");
        Assert.Equal((LogType.Warning, "Audio chain not found for description: roar"), log.Last());
    }

    [Theory]
    [InlineData(0)]
    [InlineData(2)]
    public void EquipmentSwitchesOnOneSetAndTheAddOnsAskedFor(int marked)
    {
        Random.InitState(1);
        GenericPassive ai = Creature<GenericPassive>();
        AI_EquipmentManager equipment = ai.creature.equipmentManager;
        GameObject body = ai.gameObject;
        GameObject[] gear = new[] { "sword", "bow", "helmet", "torch", "shield", "buckler" }.Select(n => Child(body, n, Vector3.zero, false)).ToArray();
        equipment.collections = new List<itemCollection>
        {
            new itemCollection { collectionName = "sword", loadoutObjects = new List<GameObject> { gear[0] }, enabled = marked == 1 },
            new itemCollection { collectionName = "bow", loadoutObjects = new List<GameObject> { gear[1] }, enabled = marked == 2 },
        };
        equipment.addons = gear.Skip(2).Select(g => new childrenObject { name = g.name, item = g, itemType = g.name == "buckler" ? "shield" : g.name }).ToList();
        Host.Load();
        Host.Frame();
        int set = equipment.activeSet;
        if (marked != 0) Assert.Equal(marked, set);
        Assert.Equal(new[] { set == 1, set == 2 }, new[] { gear[0].activeSelf, gear[1].activeSelf, ai.creature.animCont.localAnimator.GetBool("weaponSet" + set) }.Take(2));
        Assert.True(ai.creature.animCont.localAnimator.GetBool("weaponSet" + set));
        Assert.Equal(gear[set - 1].name, equipment.currentActiveSet.collectionName);

        equipment.enableItemByName("helmet");
        equipment.enableItemByName("torch", 2);
        equipment.enableRandomItemByType("shield");
        Host.Play(1.9f);
        Assert.True(gear[2].activeSelf && gear[3].activeSelf);
        Assert.Equal(1, gear.Skip(4).Count(g => g.activeSelf));
        Host.Play(0.2f);
        Assert.False(gear[3].activeSelf);
        Assert.True(gear[2].activeSelf);
    }

    [Fact]
    public void VisionConeHoldsTheObjectsWithinItsAngleAndDistance()
    {
        GameObject eye = new GameObject("Eye");
        eye.transform.position = new Vector3(0, 1, 0);
        visionCone cone = eye.AddComponent<visionCone>();
        cone.angle = 90;
        cone.distance = 10;
        GameObject[] things = new[] { new Vector3(0, 1, 5), new Vector3(0, 1, -5), new Vector3(0, 1, 15), new Vector3(2, 1, 6) }.Select((p, i) =>
        {
            GameObject thing = new GameObject("Thing " + i) { tag = i < 3 ? "enemy" : "Untagged" };
            thing.transform.position = p;
            thing.AddComponent<SphereCollider>();
            return thing;
        }).ToArray();
        Host.Load();
        Host.Frame();
        Assert.Equal(new[] { things[0], things[3] }, cone.gameObjectsInVisionCone());
        Assert.Equal(new[] { things[0] }, cone.gameObjectsInVisionConeWithTags(new List<string> { "enemy" }));
    }
}
