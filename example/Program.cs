// The host's part: builds one scene in code, as a scene file would hold it, then loads it and
// plays 20 seconds at 60 frames a second, printing the log. Usage: dotnet run --project example -- <seed>
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

// The seed comes from the first command-line argument and defaults to 0; int.Parse throws on
// anything that is not an integer, which ends the run before any scene exists.
int seed = args.Length > 0 ? int.Parse(args[0]) : 0;
// Clears earlier engine state and fixes every frame at 1/60 s, so the later Play(20f) steps
// Math.Round(20 / (1/60)) = 1200 frames.
Host.NewScene(1f / 60f);

// Shared game data.
GameObject data = new GameObject("DataManager") { tag = "DataManager" };
// These components are added before Load, while the host is not playing, so their Awake and
// OnEnable wait until Host.Load wakes the whole scene.
data.AddComponent<gemModifierManager>();
data.AddComponent<ItemSpawnManager>();
data.AddComponent<LootManager>();

GameObject ground = new GameObject("Ground") { tag = "Terrain", layer = 28 };
ground.transform.position = new Vector3(0, -0.5f, 0);
// A 200 by 200 box one metre thick; with its centre at y = -0.5, its top face lies at y = 0.
ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);

// The dungeon, built from blank placeholder pieces.
GameObject dungeon = new GameObject("Dungeon");
// At x = 200 the dungeon sits beyond the ground box, which spans x from -100 to 100.
dungeon.transform.position = new Vector3(200, 0, 0);
Dungeon_Generator generator = dungeon.AddComponent<Dungeon_Generator>();
generator.roomThemes = new List<string> { "stone", "wood" };
generator.FORCED_SEED = seed;
generator.dumpmap = true;
generator.mySet = new DungeonSet
{
    setName = "placeholders",
    Deadends = Pieces("Deadend"), Hallways = Pieces("Hallway"), Turns = Pieces("Turn"),
    Threeways = Pieces("Threeway"), Fourways = Pieces("Fourway"), RoomEnters = Pieces("RoomEnter"),
    RoomWalls = Pieces("RoomWall", "stone", "wood"), RoomCorners = Pieces("RoomCorner", "stone", "wood"),
    RoomCenter = Pieces("RoomCenter", "stone", "wood"),
};

// The player, eight metres ahead of the creature.
GameObject hero = new GameObject("Player") { tag = "player" };
// With the creature at the origin, the player stands 8 m away along +z. From the head anchor at
// (0, 1.7, 0.2) that is about 7.8 m, which is inside the 20 m vision radius set below.
hero.transform.position = new Vector3(0, 1, 8);
hero.AddComponent<player>().characterName = "Aria";
damagableGameObject heroHealth = hero.AddComponent<damagableGameObject>();
// Chained assignment sets both maxHP and curHP to 100, so the player starts at full health. The
// creature's 30 is set the same way.
heroHealth.maxHP = heroHealth.curHP = 100;
// The host sends trigger messages only for pairs in which at least one collider is a trigger, so
// this collider is made a trigger.
hero.AddComponent<SphereCollider>().isTrigger = true;
hero.AddComponent<MeshRenderer>();
hitbox heroHitbox = hero.AddComponent<hitbox>();
heroHitbox.dGameObj = heroHealth;
heroHitbox.where = "body";

// An aggressive humanoid at the origin, facing the player.
GameObject goblin = new GameObject("Goblin");
CreatureBase creature = goblin.AddComponent<CreatureBase>();
HumanoidAggressive ai = goblin.AddComponent<HumanoidAggressive>();
NavMeshAgent agent = goblin.AddComponent<NavMeshAgent>();
Animator animator = goblin.AddComponent<Animator>();
AnimatorController animCont = goblin.AddComponent<AnimatorController>();
SoundController sound = goblin.AddComponent<SoundController>();
AI_EquipmentManager equipment = goblin.AddComponent<AI_EquipmentManager>();
creature.maxHP = creature.curHP = 30;
creature.maxMoveSpeed = 6;
creature.baseRegen = 1;
creature.AI_method = AItype.numanoidHostile;
creature.agent = agent;
creature.animCont = animCont;
creature.soundController = sound;
creature.equipmentManager = equipment;

GameObject head = new GameObject("Head");
head.transform.SetParent(goblin.transform);
head.transform.localPosition = new Vector3(0, 1.7f, 0.2f);
ai.creature = creature;
ai.agent = agent;
ai.AIMind = AIState.walkAround;
// The head child made above is the only vision anchor.
ai.visionAnchors = new List<visionAnchor> { new visionAnchor { anchorObject = head, visionRadius = 20, visionAngle = 120 } };
ai.visionTags = new List<visionTag> { new visionTag { tag = "player", isThreat = true } };
ai.threatTags = new List<string> { "player" };
ai.attacks = new List<attack> { new attack { animationDescription = "attack", attackTime = 1, attackDuration = 0.5f, maxDistance = 2 } };

GameObject club = new GameObject("Club");
club.transform.SetParent(goblin.transform);
// The club starts inactive, so it takes no part in frames until something activates it.
club.SetActive(false);
equipment.creature = creature;
equipment.collections = new List<itemCollection> { new itemCollection { collectionName = "club", loadoutObjects = new List<GameObject> { club }, minDistance = 1, maxDistance = 2 } };

animCont.localAnimator = animator;
animCont.AIcontroller = ai;
animCont.creature = creature;
animCont.anims = new List<classifiedAnimation> { Clip("attack", "attack"), Clip("hit", "takeDamage", "head"), Clip("die", "die") };
// Each clip's length is its sample count divided by 44100, so Chain("attack", 0.4f) makes 17640
// samples, which is 0.4 s.
sound.audioCombos = new List<audioChain> { Chain("attack", 0.4f), Chain("takeDamage", 0.3f), Chain("die", 1f) };

// Load runs the [RuntimeInitializeOnLoadMethod] methods and wakes every active object built above;
// frames run Start and Update only after it.
Host.Load();
Host.Play(20f);
// This is read after play has ended: the goblin's final AI state, the player's remaining HP and
// how many children the dungeon object holds.
Debug.Log("Goblin: " + ai.AIMind + ", player HP " + heroHealth.curHP + ", " + dungeon.transform.childCount + " dungeon pieces");
return 0;

// One blank placeholder prefab a theme (or one without a theme).
static SectionManager Pieces(string kind, params string[] themes)
{
    SectionManager manager = new SectionManager();
    // With no themes, a single pass runs with an empty theme, so after Trim the prefab is named
    // plain "Deadend". With themes, the names are "stone RoomWall" and "wood RoomWall".
    foreach (string theme in themes.Length > 0 ? themes : new[] { "" })
        manager.sections.Add(new DungeonSection { Name = kind, theme = theme, t = Host.Prefab((theme + " " + kind).Trim()).transform, chance = 1 });
    return manager;
}

// The animation's name also names its clip, and every extra tag becomes a classification; for
// example, "hit" gets "takeDamage" and "head".
static classifiedAnimation Clip(string name, params string[] tags)
    => new classifiedAnimation { name = name, clip = new AnimationClip { name = name }, classifications = new List<string>(tags) };

static audioChain Chain(string keyword, float seconds)
{
    // The node holds one clip and leaves delayBeforePlaying at 0, so getRandomAudioClip can only
    // pick that clip, at Random.Range(0, 1) = 0.
    audioNode node = new audioNode();
    node.audioClips.Add(new audioClipWithAttributes { clip = AudioClip.Create(keyword, (int)(44100 * seconds), 1, 44100, false), volume = 1, pitch = 1 });
    return new audioChain { keyword = keyword, nodes = new List<audioNode> { node } };
}
