/*
 * Drives creature AI components through a scene host and checks their behaviour: moves between
 * wandering, hunting, hiding and fleeing, movement speed, damage and regeneration, sound chains,
 * equipment, vision, waypoints and timers. The constructor lays a ground box for every test.
 * Creature<T> wires one creature's controller, agent, animator, sound and equipment parts, and
 * further helpers add players, waypoints, clips, sound chains and spawn entries. Each test builds
 * its objects, calls Host.Load, then steps with Host.Frame or Host.Play and asserts. Minds and the
 * loops inside tests record only changes of AIMind, so a state list is a sequence of transitions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class CreatureTests : SceneTest
{
    /// <summary>
    /// Subclass that exposes GenericPassive's inherited waypoint, temporary-waypoint and attack
    /// helpers so tests can call them directly; Attack passes 0f to useRandomAttack.
    /// </summary>
    class Probe : GenericPassive
    {
        public Waypoint Pick() => findNearbyWaypoint();
        public Waypoint Temporary(string role) => makeTempWaypoint(role);
        public void Attack() => useRandomAttack(0f);
        public void GoTo(GameObject go, string role) => makeTempWaypointAndSetDestination(go, role);
    }

    /// <summary>
    /// xUnit builds the class once per test, so each test gets its own ground. The box is 1 tall
    /// and centred at y -0.5, so its top is y 0. It is 200 wide, spanning x and z from -100 to 100,
    /// which is why a temporary waypoint asked for at x 500 comes back null.
    /// </summary>
    public CreatureTests()
    {
        GameObject ground = new GameObject("Ground") { tag = "Terrain", layer = 28 };
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
    }

    /// <summary>A creature at the origin facing +z, built as in the example; one item set (min 1, max 2).</summary>
    static T Creature<T>(int hp = 100) where T : AI_Controller
    {
        // The agent is assigned to both the controller and the creature, so both drive one
        // NavMeshAgent. The head anchor sits 1.7 up and 0.2 ahead with a 20 m radius and a 120°
        // cone, so a player 8 m ahead is seen and one 60 m ahead is not. The club starts inactive.
        // Clip tags tie animations to descriptions; for example, "hit" answers both "takeDamage"
        // and "head".
        GameObject body = new GameObject("Creature");
        CreatureBase creature = body.AddComponent<CreatureBase>();
        T ai = body.AddComponent<T>();
        ai.creature = creature;
        ai.agent = creature.agent = body.AddComponent<NavMeshAgent>();
        AnimatorController animCont = creature.animCont = body.AddComponent<AnimatorController>();
        SoundController sound = creature.soundController = body.AddComponent<SoundController>();
        AI_EquipmentManager equipment = creature.equipmentManager = body.AddComponent<AI_EquipmentManager>();
        creature.maxHP = 100;
        creature.curHP = hp;
        creature.maxMoveSpeed = 6;
        ai.AIMind = AIState.walkAround;
        ai.visionAnchors = new List<visionAnchor> { new visionAnchor { anchorObject = Child(body, "Head", new Vector3(0, 1.7f, 0.2f)), visionRadius = 20, visionAngle = 120 } };
        ai.visionTags = new List<visionTag> { new visionTag { tag = "player", isThreat = true } };
        ai.threatTags = new List<string> { "player" };
        equipment.creature = creature;
        equipment.collections = new List<itemCollection> { new itemCollection { collectionName = "club", loadoutObjects = new List<GameObject> { Child(body, "Club", Vector3.zero, false) }, minDistance = 1, maxDistance = 2 } };
        animCont.localAnimator = body.AddComponent<Animator>();
        animCont.AIcontroller = ai;
        animCont.creature = creature;
        animCont.anims = new List<classifiedAnimation> { Clip("attack", "attack"), Clip("hit", "takeDamage", "head"), Clip("die", "die") };
        sound.audioCombos = new List<audioChain> { Chain("attack", (0.3f, 0f)), Chain("takeDamage", (0.3f, 0f)), Chain("die", (1f, 0f)) };
        return ai;
    }

    /// <summary>
    /// The position is local, so under a parent at the origin it equals the world position, which
    /// the spawn tests rely on. Deactivating after parenting makes activeSelf false for the child
    /// itself.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 at, bool active = true)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.transform.localPosition = at;
        child.SetActive(active);
        return child;
    }

    /// <summary>
    /// The "player" tag matches the vision and threat tags that Creature sets. Tests end the threat
    /// by setting curHP to 0.
    /// </summary>
    static damagableGameObject Player(Vector3 at)
    {
        GameObject hero = new GameObject("Player") { tag = "player" };
        hero.transform.position = at;
        hero.AddComponent<SphereCollider>();
        damagableGameObject health = hero.AddComponent<damagableGameObject>();
        health.maxHP = health.curHP = 100;
        return health;
    }

    /// <summary>
    /// Turns an existing object into a waypoint, so it takes either a bare object or a Host prefab
    /// instance. AllowedAI is used as flags: the picking test ORs two AI types into one waypoint.
    /// </summary>
    static Waypoint Marker(GameObject go, Vector3 at, int weight, AItype allowed)
    {
        go.tag = "Waypoint";
        go.layer = 27;
        go.transform.position = at;
        go.AddComponent<SphereCollider>().isTrigger = true;
        go.AddComponent<MeshRenderer>();
        Waypoint waypoint = go.AddComponent<Waypoint>();
        waypoint.chanceWeight = weight;
        waypoint.AllowedAI = allowed;
        return waypoint;
    }

    /// <summary>
    /// Classifications are the descriptions the animation is looked up by; the clip is empty and
    /// carries the entry's name.
    /// </summary>
    static classifiedAnimation Clip(string name, params string[] tags)
        => new classifiedAnimation { name = name, clip = new AnimationClip { name = name }, classifications = new List<string>(tags) };

    /// <summary>Node i: clip "keyword i" of the given length after its delay, volume 1 - i/4, pitch 1 + i/2.</summary>
    static audioChain Chain(string keyword, params (float seconds, float delay)[] nodes)
    {
        // The sample count is 44100 × seconds at 44100 Hz mono, so (0.3f, 0f) gives a
        // 13230-sample, 0.3 s clip named like "attack0". For node i = 1 the volume is 0.75 and the
        // pitch 1.5, which the sound chain test asserts.
        audioChain chain = new audioChain { keyword = keyword };
        for (int i = 0; i < nodes.Length; i++)
        {
            audioNode node = new audioNode { delayBeforePlaying = nodes[i].delay };
            node.audioClips.Add(new audioClipWithAttributes { clip = AudioClip.Create(keyword + i, (int)(44100 * nodes[i].seconds), 1, 44100, false), volume = 1f - i * 0.25f, pitch = 1f + i * 0.5f });
            chain.nodes.Add(node);
        }
        return chain;
    }

    /// <summary>A spawn entry as a loaded scene holds it (it has no parameterless constructor).</summary>
    static spawnablePrefab Spawn(GameObject anchor, float after)
    {
        // GetUninitializedObject runs no constructor or field initializer. Every field not set
        // below keeps its default of zero or null, localTimer included.
        spawnablePrefab entry = (spawnablePrefab)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(spawnablePrefab));
        entry.prefab = Host.Prefab("Ember");
        entry.spawnAnchor = anchor;
        entry.spawnAfter = after;
        return entry;
    }

    /// <summary>
    /// Sound tests use this list to see a source appear while a node plays and vanish afterwards.
    /// </summary>
    static AudioSource[] Sources(Component c) => c.gameObject.GetComponents<AudioSource>();

    /// <summary>
    /// Only animator layer 0 is checked, by the current state's name, so a state not yet entered
    /// reads false.
    /// </summary>
    static bool Playing(Component c, string state) => c.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

    /// <summary>
    /// The list starts with the current state and gains an entry only when AIMind differs from the
    /// last one recorded. With untilHidden, the loop stops as soon as hide is reached, so
    /// Host.Frame runs at most frames times.
    /// </summary>
    static List<AIState> Minds(AI_Controller ai, int frames, bool untilHidden = false)
    {
        List<AIState> minds = new List<AIState> { ai.AIMind };
        for (int i = 0; i < frames && !(untilHidden && ai.AIMind == AIState.hide); i++)
        {
            Host.Frame();
            if (ai.AIMind != minds.Last()) minds.Add(ai.AIMind);
        }
        return minds;
    }

    [Fact]
    public void AggressiveHumanoidWandersThenHuntsAttacksAndGivesUp()
    {
        // A fixed seed makes the random wandering and attack choices repeat from run to run.
        Random.InitState(3);
        HumanoidAggressive ai = Creature<HumanoidAggressive>();
        GameObject slash = Child(ai.gameObject, "Slash", Vector3.zero, false), hand = Child(ai.gameObject, "Hand", new Vector3(0.3f, 1.2f, 0.5f));
        ParticleSystem sparks = Child(ai.gameObject, "Sparks", Vector3.zero).AddComponent<ParticleSystem>();
        ai.attacks = new List<attack> { new attack { animationDescription = "attack", attackTime = 1, attackDuration = 0.5f,
            temporaryEnableGOs = new List<temporaryEnableGO> { new temporaryEnableGO { go = slash, enableTimeLength = 0.5f } },
            particleSystemsToEnable = new List<particleSystemsEnable> { new particleSystemsEnable { particleSys = sparks } },
            spawnablePrefabs = new List<spawnablePrefab> { Spawn(hand, 0.25f) } } };
        damagableGameObject player = Player(new Vector3(0, 1, 100));
        Transform me = ai.transform;
        Host.Load();

        // Phase one: the player is 100 m away, beyond the 20 m vision radius, so the creature
        // wanders. The destinations sampled over 480 frames must hold more than three distinct
        // points, all within 30 m of the start.
        HashSet<Vector3> destinations = new HashSet<Vector3>();
        for (int i = 0; i < 480; i++, Host.Frame()) destinations.Add(ai.agent.destination);
        Assert.True(destinations.Count > 3);
        Assert.All(destinations, d => Assert.InRange(Vector3.Distance(d, ai.startPosition), 0f, 30f));

        // Phase two: the player appears 8 m ahead, inside the cone. Each frame records the state
        // changes, the top speed, slash activations and active frames, and whether "attack0"
        // played. It also records the hand's position in the frame the Ember first appears.
        player.transform.position = me.position + me.forward * 8 + Vector3.up;
        List<AIState> minds = new List<AIState> { ai.AIMind };
        float topSpeed = 0f;
        int slashes = 0, slashFrames = 0;
        bool attackSound = false;
        GameObject ember = null;
        Vector3 handAtSpawn = Vector3.zero;
        for (int i = 0; i < 240; i++)
        {
            bool wasOn = slash.activeSelf;
            Vector3 before = me.position;
            Host.Frame();
            if (ai.AIMind != minds.Last()) minds.Add(ai.AIMind);
            // Speed is one frame's distance divided by that frame's deltaTime. It is checked to 3
            // decimals against 6, the maxMoveSpeed, which is reached at full health while
            // engaging.
            topSpeed = Mathf.Max(topSpeed, Vector3.Distance(before, me.position) / Time.deltaTime);
            if (slash.activeSelf) slashFrames++;
            // A slash counts only on the frame its object turns on, so a stay of many frames
            // counts once.
            if (slash.activeSelf && !wasOn) slashes++;
            attackSound |= Sources(ai).Any(s => s.isPlaying && s.clip.name == "attack0");
            // The assignment inside the condition keeps the first Ember found. The hand is sampled
            // only in that frame, to compare with where the Ember was placed.
            if (ember == null && (ember = GameObject.Find("Ember(Clone)")) != null) handAtSpawn = hand.transform.position;
        }
        Assert.Equal(new[] { AIState.walkAround, AIState.seekTargets, AIState.engageTargets }, minds);
        Assert.Same(player.gameObject, ai.threats.Single().threatObject);
        Assert.Equal(6f, topSpeed, 3);
        Assert.InRange(ai.distanceFromTarget, 0f, 2f);
        Vector3 way = player.transform.position - me.position;
        // The y part is dropped so the player's 1 m height does not count as facing away.
        Assert.InRange(Vector3.Angle(me.forward, new Vector3(way.x, 0, way.z)), 0f, 1f);
        Assert.InRange(slashes, 2, 3);
        // Each slash stays on for its enableTimeLength of 0.5 s. Allowing 29–31 frames per slash
        // assumes frames about 1/60 s apart. At that rate 240 frames last about 4 s, room for 2–3
        // attacks with attackTime 1.
        Assert.InRange(slashFrames, slashes * 29, slashes * 31);
        Assert.Equal(handAtSpawn, ember.transform.position);
        Assert.True(Playing(ai, "attack") && attackSound && sparks.isPlaying);

        // Phase three: 60 m is beyond the 20 m radius, and one frame must drop the target.
        // Bringing the player back must re-engage within 0.5 s. Setting its HP to 0 must clear the
        // threats and restore wandering within another 0.5 s.
        player.transform.position = me.position + me.forward * 60 + Vector3.up;
        Host.Frame();
        Assert.True(ai.currentTarget == null && ai.AIMind != AIState.engageTargets);
        Host.Frame();
        player.transform.position = me.position + me.forward * 8 + Vector3.up;
        Host.Play(0.5f);
        Assert.Equal(AIState.engageTargets, ai.AIMind);
        player.curHP = 0;
        Host.Play(0.5f);
        Assert.True(ai.threats.Count == 0 && ai.AIMind == AIState.walkAround);
    }

    [Fact]
    public void PassiveHumanoidWalksBetweenTheWaypointsAllowedForIt()
    {
        Random.InitState(5);
        HumanoidPassive ai = Creature<HumanoidPassive>();
        ai.creature.AI_method = AItype.humanoidPassive;
        ai.agent.stoppingDistance = 1;
        Vector3[] spots = { new Vector3(4, 0, 0), new Vector3(-4, 0, 0), new Vector3(0, 0, 4), new Vector3(0, 0, -4) };
        // Waypoints 0–2 allow humanoidPassive, and waypoint 2 has weight 3. Waypoint 3 allows only
        // wildPassiveAnimal, so it must never become the destination.
        Waypoint[] waypoints = spots.Select((p, i) => Marker(new GameObject(), p, i == 2 ? 3 : 1, i < 3 ? AItype.humanoidPassive : AItype.wildPassiveAnimal)).ToArray();
        Host.Load();
        HashSet<int> reached = new HashSet<int>();
        for (int i = 0; i < 1200; i++, Host.Frame())
        {
            Assert.NotSame(waypoints[3], ai.destinationWaypoint);
            // A spot counts as reached within 1.5 m, a margin over the agent's stopping distance
            // of 1.
            reached.UnionWith(Enumerable.Range(0, 4).Where(w => Vector3.Distance(ai.transform.position, spots[w]) < 1.5f));
        }
        Assert.Equal(new[] { 0, 1, 2 }, reached.OrderBy(w => w));
    }

    /// <summary>A hurt passive humanoid, a threat 8 m ahead, a wall hiding the ground behind, to the left.</summary>
    (HumanoidPassive ai, damagableGameObject threat) Hunted(int coverChecks)
    {
        // HP 50 of 100 is in the hurt band, per the move-speed theory. The wall is centred at
        // (-10, 1.5, -3) with size 19 × 3 × 0.2, so it runs from x -19.5 to -0.5 along z -3 and is
        // 3 high. With the threat at (0, 1, 8), ground past the wall is hidden from it.
        // basicWaypoint is the object temporary waypoints are made from, and coverChecks sets how
        // many spots are tried.
        HumanoidPassive ai = Creature<HumanoidPassive>(50);
        ai.coverChecks = coverChecks;
        ai.creature.AI_method = AItype.humanoidPassive;
        ai.agent.stoppingDistance = 1;
        ai.basicWaypoint = Marker(Host.Prefab("Waypoint"), Vector3.zero, 1, AItype.humanoidPassive).gameObject;
        GameObject wall = new GameObject("Wall");
        wall.transform.position = new Vector3(-10, 1.5f, -3);
        wall.AddComponent<BoxCollider>().size = new Vector3(19, 3, 0.2f);
        return (ai, Player(new Vector3(0, 1, 8)));
    }

    [Fact]
    public void HurtPassiveHumanoidHidesBehindTheWallUntilTheThreatIsGone()
    {
        // Seeded so the cover spots tried repeat each run. After 0.1 s the destination is the
        // chosen cover, which is saved before Minds runs on to hide.
        Random.InitState(11);
        (HumanoidPassive ai, damagableGameObject threat) = Hunted(5);
        Host.Load();
        Host.Play(0.1f);
        Waypoint cover = ai.destinationWaypoint;
        Assert.Equal(new[] { AIState.seekCover, AIState.hide }, Minds(ai, 600, true));
        // GameObject.Find sees only active objects, so the Null check means no active object named
        // Cover remains once hiding.
        Assert.True(log.Count(l => l.text.StartsWith("Temp waypoint")) > 1);
        Assert.Null(GameObject.Find("Cover"));
        // x < -5 and z < -5 put the cover past the wall's line at z -3 and well along it, on the
        // side away from the threat.
        Assert.True(cover.transform.position.x < -5 && cover.transform.position.z < -5 && ai.inCover);
        Assert.InRange(Vector3.Distance(ai.transform.position, cover.transform.position), 0f, 2.5f);
        Host.Play(1f);
        Assert.Equal(AIState.hide, ai.AIMind);
        // Destroying the threat must end hiding within 0.5 s and send the creature to a temporary
        // waypoint named Navigation.
        Object.Destroy(threat.gameObject);
        Host.Play(0.5f);
        Assert.Equal(AIState.walkAround, ai.AIMind);
        Assert.Equal("Navigation", ai.destinationWaypoint.name);
    }

    [Fact]
    public void WithNoHiddenSpotThePassiveHumanoidRunsThenSeeksCoverAgain()
    {
        // With the wall removed before Load, no spot is hidden. Within 5 frames the creature must
        // try cover, run, then try cover again. The log count less one must equal coverChecks, 3.
        HumanoidPassive ai = Hunted(3).ai;
        Object.DestroyImmediate(GameObject.Find("Wall"));
        Host.Load();
        Assert.Equal(new[] { AIState.walkAround, AIState.seekCover, AIState.runFromThreats, AIState.seekCover }, Minds(ai, 5));
        Assert.Equal(3, log.Count(l => l.text.StartsWith("Temp waypoint")) - 1);
        Assert.Equal("Navigation", ai.destinationWaypoint.name);
    }

    [Fact]
    public void AggressiveHumanoidInCoverHidesAndSaysSo()
    {
        // HP 20 of 100 is below 29, which the speed theory lists as critical. The creature starts
        // in seekCover with inCover already set, so one frame must switch to hide. With
        // DebugAggressiveAI on, the last log line must end with the transition text.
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
        Host.Load();
        Host.Frame();
        // With maxHP and curHP both 20, the bonus must be 5; it is checked after one frame.
        Assert.Equal(5, creature.getMeleeBonusDMG());
        creature.TakeDamage(7, "head");
        Host.Frame();
        Assert.Equal(13, creature.curHP);
        Assert.True(Playing(creature, "hit"));
        Assert.Equal("takeDamage0", Sources(creature).Single().clip.name);
        // Both sDamage forms come straight off curHP without a frame. Plain damage 5 takes 13 to
        // 8, and fire 2 plus cold 1 take 3 more, down to 5.
        creature.TakeDamage(new sDamage { damage = 5 }, "head");
        Assert.Equal(8, creature.curHP);
        creature.TakeDamage(new sDamage { fire = 2, cold = 1 }, "head");
        Assert.Equal(5, creature.curHP);

        // 30 s of baseRegen 15 must refill HP to maxHP 20 and no higher. Damage 20 from 20 must
        // leave exactly 0. After a frame, the die animation must be playing and the agent
        // disabled.
        Host.Play(30f);
        Assert.Equal(20, creature.curHP);
        creature.TakeDamage(new sDamage { damage = 20 }, "head");
        Host.Frame();
        Assert.True(creature.curHP == 0 && Playing(creature, "die") && !creature.agent.enabled);
        Assert.Contains(Sources(creature), s => s.clip.name == "die0" && s.isPlaying);
        // Forcing idle and hitting again checks that a dead creature neither loses HP nor plays
        // its hit animation.
        creature.GetComponent<Animator>().Play("idle");
        creature.TakeDamage(4, "head");
        Assert.True(creature.curHP == 0 && Playing(creature, "idle"));
        Host.Play(30f);
        // Unity's overloaded == reports a destroyed object as null, so this passes once the
        // creature is removed within 30 s.
        Assert.True(creature.gameObject == null);
    }

    [Theory]
    [InlineData(0f, false, false, false, false, true)]
    [InlineData(1.8f, true, false, false, true, false)]
    [InlineData(3.6f, false, true, false, false, true)]
    [InlineData(6f, false, false, true, true, false)]
    public void GaitAndCombatFlagsFollowTheAI(float speed, bool sneaking, bool walking, bool running, bool threatened, bool backingUp)
    {
        // With the controller disabled, curMoveSpeed and needsToBackup stay as set, so one frame
        // shows how the animator controller maps them. Rows: 1.8 sneaks, 3.6 walks, 6 runs and 0
        // does not move; isMoving is speed > 0. inCombat is read only from the Animator and
        // follows whether a threat was added.
        GenericPassive ai = Creature<GenericPassive>();
        AnimatorController animCont = ai.creature.animCont;
        ai.enabled = false;
        ai.curMoveSpeed = speed;
        ai.needsToBackup = backingUp;
        if (threatened) ai.threats.Add(new threat(Player(new Vector3(0, 1, 8)).gameObject));
        Host.Load();
        Host.Frame();
        bool[] expected = { sneaking, walking, running, speed > 0, backingUp };
        Assert.Equal(expected, new[] { animCont.isSneaking, animCont.isWalking, animCont.isRunning, animCont.isMoving, animCont.isBackingup });
        // Append adds threatened as the sixth expected value, which is matched against the
        // inCombat parameter.
        Assert.Equal(expected.Append(threatened), new[] { "isSneaking", "isWalking", "isRunning", "isMoving", "isBackingup", "inCombat" }.Select(animCont.localAnimator.GetBool));
        Assert.Equal(speed, animCont.localAnimator.GetFloat("currentVelocity"));
    }

    [Fact]
    public void SoundChainPlaysEachNodeAfterItsDelayOnItsOwnSource()
    {
        SoundController sound = Creature<GenericPassive>().creature.soundController;
        // Two 0.2 s nodes replace the chain; the second waits 0.5 s.
        sound.audioCombos = new List<audioChain> { Chain("attack", (0.2f, 0f), (0.2f, 0.5f)) };
        Host.Load();
        Host.Frame();
        sound.PlayRandomClipByDescription("attack");
        Host.Frame();
        AudioSource first = Sources(sound).Single();
        // By 0.4 s the first clip has ended and its source is gone, while the second node still
        // waits. At about 0.55 s the second node plays on a new source. By 0.85 s it has ended and
        // been removed too.
        Host.Play(0.4f);
        Assert.Empty(Sources(sound));
        Host.Play(0.15f);
        AudioSource second = Sources(sound).Single();
        Assert.Equal(("attack0", 1f, 1f, "attack1", 0.75f, 1.5f, true), (first.clip.name, first.volume, first.pitch, second.clip.name, second.volume, second.pitch, second.isPlaying));
        Host.Play(0.3f);
        Assert.Empty(Sources(sound));
        sound.PlayRandomClipByDescription("roar");
        Assert.Equal((LogType.Warning, "Audio chain not found for description: roar"), log.Last());

        // A new source takes the configured source's settings.
        sound.configuredAudioSource = new GameObject("Template").AddComponent<AudioSource>();
        sound.configuredAudioSource.loop = true;
        sound.PlayRandomClipByDescription("attack");
        Host.Frame();
        Assert.True(Sources(sound).Single().loop);
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(2, 2)]
    public void EquipmentSwitchesOnOneSetAndTheAddOnsAskedFor(int marked, int chosen)
    {
        // With marked 0 no set is enabled, and the manager must choose set 1. With marked 2 the
        // bow set is enabled and must be chosen. activeSet counts from 1, so gear[chosen - 1] is
        // that set's object.
        Random.InitState(1);
        GenericPassive ai = Creature<GenericPassive>();
        AI_EquipmentManager equipment = ai.creature.equipmentManager;
        GameObject[] gear = new[] { "sword", "bow", "helmet", "torch", "shield", "buckler" }.Select(n => Child(ai.gameObject, n, Vector3.zero, false)).ToArray();
        equipment.collections = Enumerable.Range(0, 2).Select(i => new itemCollection { collectionName = gear[i].name, loadoutObjects = new List<GameObject> { gear[i] }, enabled = marked == i + 1 }).ToList();
        // The add-ons are helmet, torch, shield and buckler. The buckler's type is "shield", so
        // two items share that type.
        equipment.addons = gear.Skip(2).Select(g => new childrenObject { name = g.name, item = g, itemType = g.name == "buckler" ? "shield" : g.name }).ToList();
        Host.Load();
        Host.Frame();
        Assert.Equal(chosen, equipment.activeSet);
        Assert.Equal(new[] { chosen == 1, chosen == 2, true }, new[] { gear[0].activeSelf, gear[1].activeSelf, ai.creature.animCont.localAnimator.GetBool("weaponSet" + chosen) });
        Assert.Equal(gear[chosen - 1].name, equipment.currentActiveSet.collectionName);

        // The helmet has no length and stays on. The torch with 2 is on at 1.9 s and off by 2.1 s.
        // The random pick by type turns on exactly one of shield and buckler.
        equipment.enableItemByName("helmet");
        equipment.enableItemByName("torch", 2);
        equipment.enableRandomItemByType("shield");
        Host.Play(1.9f);
        Assert.True(gear[2].activeSelf && gear[3].activeSelf);
        Assert.Equal(1, gear.Skip(4).Count(g => g.activeSelf));
        Host.Play(0.2f);
        Assert.True(gear[2].activeSelf && !gear[3].activeSelf);
    }

    [Fact]
    public void VisionConeHoldsTheObjectsWithinItsAngleAndDistance()
    {
        // The eye sits at (0, 1, 0), facing +z, with a 90° cone reaching 10 m. Thing 0, 5 m ahead,
        // is in. Thing 1 is behind and thing 2 is 15 m off. Thing 3 at (2, 1, 6) is about 18° off
        // axis at 6.3 m, so it is in but untagged. The tag filter then keeps thing 0 alone.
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

    [Fact]
    public void ABlockingObjectInTheConeHidesOnlyWhatStandsBehindIt()
    {
        // The eye is at (0, 1.7, 0.2). The rock lies at (-3, 0, 5) from it, about 31° left, while
        // the player is straight ahead at 9 m. The rock does not cover the player, so one frame
        // must see it.
        GameObject rock = new GameObject("Rock") { tag = "rock" };
        rock.transform.position = new Vector3(-3, 1.7f, 5.2f);
        rock.AddComponent<BoxCollider>();
        HumanoidAggressive ai = Creature<HumanoidAggressive>();
        ai.visionTags.Add(new visionTag { tag = "rock", blocksVision = true });
        damagableGameObject player = Player(new Vector3(0, 1.7f, 9.2f));
        Host.Load();
        Assert.Equal(new[] { AIState.walkAround, AIState.seekTargets }, Minds(ai, 1));
        Assert.Equal(new[] { player.gameObject }, ai.threatsInVision);

        Vector3 eye = ai.visionAnchors[0].anchorObject.transform.position;
        // Moving the player 9 m from the eye along the line through the rock, which is about 5.8 m
        // away, puts it behind the rock. A second player 4 m to the side stays in view, so only
        // the hidden one drops out.
        player.transform.position = eye + (rock.transform.position - eye).normalized * 9;
        damagableGameObject other = Player(player.transform.position + new Vector3(4, 0, 0));
        Host.Frame();
        Assert.Equal(new[] { other.gameObject }, ai.threatsInVision);
    }

    [Theory]
    [InlineData(0f, 100, true)]
    [InlineData(181f, 100, false)]
    [InlineData(0f, 0, false)]
    [InlineData(0f, -1, false)]
    public void ThreatsAndTargetsArePurgedOnceDeadGoneOrForgotten(float age, int hp, bool kept)
    {
        // lastSeen is set to minus the age, so the record is that old when play starts. Age 181
        // must be forgotten and HP 0 counts as dead. hp -1 is never used as health; it marks the
        // row whose object is destroyed before Load. Threats and targets must be purged alike.
        Probe ai = Creature<Probe>();
        damagableGameObject other = Player(new Vector3(0, 1, -50));
        other.curHP = hp;
        ai.threats.Add(new threat(other.gameObject) { lastSeen = -age });
        ai.targets.Add(new threat(other.gameObject) { lastSeen = -age });
        if (hp < 0) Object.DestroyImmediate(other.gameObject);
        Host.Load();
        Host.Frame();
        Assert.Equal(new[] { kept, kept }, new[] { ai.threats.Count == 1, ai.targets.Count == 1 });
    }

    [Theory]
    [InlineData(95, AIState.engageTargets, Injured.fine, 6f)]
    [InlineData(94, AIState.seekTargets, Injured.minor, 1.89f)]
    [InlineData(64, AIState.walkAround, Injured.hurt, 1.8f)]
    [InlineData(65, AIState.recover, Injured.minor, 1.35f)]
    [InlineData(29, AIState.runFromThreats, Injured.critical, 3f)]
    [InlineData(50, AIState.hide, Injured.hurt, 0f)]
    public void HealthBandAndTaskSetTheMoveSpeed(int hp, AIState mind, Injured status, float speed)
    {
        // The rows sit on band edges: 95 is fine and 94 minor, 65 minor and 64 hurt, 29 critical.
        // Speed depends on both the band and the state, and hide gives 0. Both speeds are rounded
        // to 4 places so float products compare exactly.
        Probe ai = Creature<Probe>(hp);
        ai.AIMind = mind;
        Host.Load();
        Host.Frame();
        Assert.Equal((status, speed, speed), (ai.healthStatus, (float)System.Math.Round(ai.curMoveSpeed, 4), (float)System.Math.Round(ai.agent.speed, 4)));
    }

    [Fact]
    public void WaypointsArePickedByWeightAmongThoseAllowedNearby()
    {
        // Only waypoint 0 (weight 1) and waypoint 1 (weight 3) qualify. Waypoint 2 allows only
        // wild animals, 3 is temporary and 4 lies 12 m off. Weighting gives waypoint 1 a share of
        // 3/(1+3) = 0.75; across 800 seeded picks the share must fall in 0.7–0.8, with no pick
        // outside the two.
        Random.InitState(2);
        Probe ai = Creature<Probe>();
        ai.creature.AI_method = AItype.humanoidPassive;
        Waypoint[] waypoints =
        {
            Marker(new GameObject(), new Vector3(3, 0, 0), 1, AItype.humanoidPassive),
            Marker(new GameObject(), new Vector3(-3, 0, 0), 3, AItype.humanoidPassive | AItype.wildPassiveAnimal),
            Marker(new GameObject(), new Vector3(0, 0, 3), 5, AItype.wildPassiveAnimal),
            Marker(new GameObject(), new Vector3(0, 0, -3), 5, AItype.humanoidPassive),
            Marker(new GameObject(), new Vector3(0, 0, 12), 5, AItype.humanoidPassive),
        };
        waypoints[3].isTemporary = true;
        Host.Load();
        List<Waypoint> picks = Enumerable.Range(0, 800).Select(i => ai.Pick()).ToList();
        Assert.InRange(picks.Count(p => p == waypoints[1]) / 800f, 0.7f, 0.8f);
        Assert.Equal(800, picks.Count(p => p == waypoints[0] || p == waypoints[1]));
    }

    [Theory]
    [InlineData("Cover", false)]
    [InlineData("Navigation", true)]
    public void TemporaryWaypointsLieOnTheGroundBetweenMinAndMaxDistance(string role, bool snapped)
    {
        // With patrolRadius 5, Cover spots must lie 5–10 out on both x and z. Navigation spots sit
        // on the creature at the origin. Each has y 0.5, is marked temporary and is named for its
        // role.
        Probe ai = Creature<Probe>();
        ai.patrolRadius = 5;
        ai.basicWaypoint = Marker(Host.Prefab("Waypoint"), Vector3.zero, 1, AItype.none).gameObject;
        Host.Load();
        Host.Frame();
        for (int i = 0; i < 40; i++)
        {
            Waypoint made = ai.Temporary(role);
            Vector3 at = made.transform.position;
            Assert.Equal((role, true, 0.5f), (made.name, made.isTemporary, at.y));
            if (snapped) Assert.Equal(new Vector3(0, 0.5f, 0), at);
            else Assert.All(new[] { at.x, at.z }, c => Assert.InRange(Mathf.Abs(c), 5f, 10f));
        }
        // This must leave a temporary waypoint as the destination. At x 500 the creature is
        // outside the 200 m ground, so null comes back.
        ai.GoTo(ai.gameObject, role);
        Assert.True(ai.destinationWaypoint.isTemporary);
        ai.transform.position = new Vector3(500, 0, 0);
        Assert.Null(ai.Temporary(role));
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(1, true)]
    [InlineData(2, false)]
    public void AnAttackIsUsedOnlyWithItsEquipmentSet(int requiredSet, bool used)
    {
        // The creature's only collection is set 1. requiredEquipmentSet 0 or 1 lets the attack
        // play, but 2 does not, and then the last log line reports that no attack was found.
        // currentTarget is set to the creature's own object so that it is not null.
        Probe ai = Creature<Probe>();
        ai.attacks = new List<attack> { new attack { animationDescription = "attack", requiredEquipmentSet = requiredSet } };
        Host.Load();
        Host.Frame();
        ai.currentTarget = ai.gameObject;
        ai.Attack();
        Assert.Equal(used, Playing(ai, "attack"));
        Assert.Equal(used, !log.Last().text.Contains("Unable to find an attack"));
    }

    [Fact]
    public void TimersCountToTheirLengthAndDelayedAddOnsFollowThem()
    {
        // once has length 1. It is off after 0.6 and on after 1.2, and stays on. Its timer holds
        // at 1.2 after a third 0.6, so counting stops once triggered. repeating goes false, true,
        // false, true, so a true check starts it counting again.
        Timer once = new Timer(1), repeating = new Timer(1);
        Assert.Equal(new[] { false, true, true }, new[] { 0.6f, 0.6f, 0.6f }.Select(d => { once.Update(d); return once.isTriggered(); }));
        Assert.Equal(1.2f, once.timer);
        Assert.Equal(new[] { false, true, false, true }, new[] { 0.6f, 0.6f, 0.6f, 0.6f }.Select(repeating.UpdateAndCheck));

        AI_EquipmentManager equipment = Creature<Probe>().creature.equipmentManager;
        childrenObject lantern = new childrenObject { name = "lantern", item = Child(equipment.gameObject, "lantern", Vector3.zero) };
        childrenObject flare = new childrenObject { name = "flare", item = Child(equipment.gameObject, "flare", Vector3.zero) };
        equipment.addons.AddRange(new[] { lantern, flare });
        Host.Load();
        Host.Frame();
        // enableItemWithDelay(1) keeps the lantern off at 0.95 s and has it on by 1.05 s.
        lantern.enableItemWithDelay(1);
        Host.Play(0.95f);
        Assert.False(lantern.item.activeSelf);
        Host.Play(0.1f);
        Assert.True(lantern.item.activeSelf);

        // delayedTemporaryItem(0.5, 1) turns the flare on between 0.45 and 0.55 s, and it is off
        // again by 1.55 s.
        flare.delayedTemporaryItem(0.5f, 1);
        Host.Play(0.45f);
        Assert.False(flare.item.activeSelf);
        Host.Play(0.1f);
        Assert.True(flare.item.activeSelf);
        Host.Play(1);
        Assert.False(flare.item.activeSelf);
    }

    [Fact]
    public void TemporaryObjectIsOnFromItsDelayForItsLengthOncePerTrigger()
    {
        // The flash waits 0.5 s and stays on 1 s, so it is off at 0.45 s and on at 1.45 s. A
        // second trigger while it is on does not extend it: at 1.55 s it is off and triggered is
        // false.
        Probe ai = Creature<Probe>();
        temporaryEnableGO flash = new temporaryEnableGO { go = Child(ai.gameObject, "Flash", Vector3.zero, false), delayBeforeEnable = 0.5f, enableTimeLength = 1 };
        ai.attacks = new List<attack> { new attack { temporaryEnableGOs = new List<temporaryEnableGO> { flash } } };
        Host.Load();
        flash.trigger();
        Host.Play(0.45f);
        Assert.False(flash.go.activeSelf);
        Host.Play(1f);
        flash.trigger();
        Assert.True(flash.go.activeSelf);
        Host.Play(0.1f);
        Assert.Equal((false, false), (flash.go.activeSelf, flash.triggered));
    }

    [Fact]
    public void SpawnCopyKeepsItsOwnTimerAndSpawnsAtTheAnchor()
    {
        // The copy starts from the template's localTimer of 0.2 with spawnAfter 0.5, so it fires
        // after about 0.3 s: nothing at 0.25 s, an Ember by 0.35 s. The Ember lands at the hand's
        // world position (1, 2, 3) and the entry leaves prefabsToSpawn. The template's timer stays
        // 0.2, so the copy counted on its own.
        Probe ai = Creature<Probe>();
        spawnablePrefab template = Spawn(Child(ai.gameObject, "Hand", new Vector3(1, 2, 3)), 0.5f);
        template.localTimer = 0.2f;
        ai.prefabsToSpawn.Add(new spawnablePrefab(template));
        Host.Load();
        Host.Play(0.25f);
        Assert.Null(GameObject.Find("Ember(Clone)"));
        Host.Play(0.1f);
        Assert.Equal(new Vector3(1, 2, 3), GameObject.Find("Ember(Clone)").transform.position);
        Assert.True(ai.prefabsToSpawn.Count == 0 && template.localTimer == 0.2f);
    }
}
