/*
 * Tests loot chests and spawn points, gem naming and buff rolls, inventory storage and offsets,
 * two-handed grabbing and area triggers. Helpers build the pieces before Host.Load. DataManager
 * makes the tagged object that holds a gemModifierManager with three fixed buffs, Rig makes an
 * interaction manager with one tagged hand, and Swing selects a chest and checks its sound and
 * hinge over the swing time. Tests that roll dice seed Unity's Random and check distinct results
 * or shares within ranges rather than one exact sequence.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;
using Xunit;

public class ItemTests : SceneTest
{
    /// <summary>
    /// Suffix is set to the negation of prefix, so each raw buff is exactly one of the two.
    /// </summary>
    static gemBuffraw Buff(string name, int level, bool prefix) => new gemBuffraw { name = name, bufflevel = level, isPrefix = prefix, isSuffix = !prefix };

    /// <summary>The shared data object with the buffs "Sharp" (prefix, level 1), "of Fire" (suffix, level 1) and "Vorpal" (prefix, level 9).</summary>
    static GameObject DataManager()
    {
        GameObject data = new GameObject("DataManager") { tag = "DataManager" };
        gemModifierManager modifiers = data.AddComponent<gemModifierManager>();
        // Vorpal's level 9 keeps it out of any roll below level 9, which the prefix-level test
        // relies on.
        modifiers.prefixes = new List<gemBuffraw> { Buff("Sharp", 1, true), Buff("Vorpal", 9, true) };
        modifiers.suffixes = new List<gemBuffraw> { Buff("of Fire", 1, false) };
        return data;
    }

    /// <summary>
    /// The parent is set before localPosition, so the given position is relative to the parent.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.transform.localPosition = localPosition;
        return child;
    }

    /// <summary>An interaction manager and a hand with the given tag.</summary>
    static (XRInteractionManager manager, XRDirectInteractor hand) Rig(string handTag)
    {
        XRInteractionManager manager = new GameObject("Rig").AddComponent<XRInteractionManager>();
        // The hand is parented at the rig's origin and carries handTag as both its name and its
        // tag.
        GameObject hand = Child(manager.gameObject, handTag, Vector3.zero);
        hand.tag = handTag;
        return (manager, hand.AddComponent<XRDirectInteractor>());
    }

    /// <summary>
    /// Passes when the hinge is within 0.5° of a pure X rotation of x degrees.
    /// </summary>
    static void Turned(GameObject hinge, float x) => Assert.InRange(Quaternion.Angle(hinge.transform.rotation, Quaternion.Euler(x, 0, 0)), 0f, 0.5f);

    /// <summary>Selects the chest: the sound plays, and the hinge is at -45 degrees halfway through the swing and at endX after it.</summary>
    static void Swing(XRInteractionManager manager, XRDirectInteractor hand, lootChest chest, AudioClip sound, float seconds, float endX)
    {
        // Each select toggles the chest, and the matching clip is expected to be assigned and
        // playing at once.
        manager.SelectEnter(hand, chest);
        Assert.Same(sound, chest.asrc.clip);
        Assert.True(chest.asrc.isPlaying);
        // Both directions are expected to reach -45° at the halfway point. Opening over 3 s toward
        // -90 is halfway at 1.5 s; closing over 1.5 s from -90 to 0 is halfway at 0.75 s.
        Host.Play(seconds / 2);
        Turned(chest.Hinge, -45);
        Host.Play(seconds / 2);
        // One extra frame after the full duration lets the last step land before the end angle is
        // checked.
        Host.Frame();
        Turned(chest.Hinge, endX);
    }

    [Fact]
    public void ChestHighlightsOnHoverOpensOnSelectAndSpawnsNamedGemsOnlyOnce()
    {
        // The loot table lives on the DataManager object next to the modifier manager.
        LootManager loot = DataManager().AddComponent<LootManager>();
        GameObject gem = Host.Prefab("Gem");
        gem.AddComponent<Gem>();
        gem.AddComponent<SphereCollider>().radius = 0.1f;
        GameObject sword = Host.Prefab("Sword");
        sword.AddComponent<Weapon>();
        loot.lootEntries.Add(new LootEntry("gem", gem, 1, 1));
        // The two numbers after the prefab are weight, then level, as the weighted-loot test's
        // summary shows. The sword's level 5 is above the chest's treasureLevel of 2, which is why
        // no Weapon is expected after opening.
        loot.lootEntries.Add(new LootEntry("sword", sword, 1, 5));

        GameObject chestObject = new GameObject("Chest");
        Color grey = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        chestObject.AddComponent<MeshRenderer>().sharedMaterial = new Material("Wood") { color = grey };
        lootChest chest = chestObject.AddComponent<lootChest>();
        chest.openTime = 3;
        chest.closeTime = 1.5f;
        chest.xRotation = -90;
        chest.spawnChance = 1;
        chest.treasureLevel = 2;
        chest.lManager = loot;
        chest.Hinge = Child(chestObject, "Hinge", Vector3.zero);
        chest.asrc = chestObject.AddComponent<AudioSource>();
        chest.openingSound = AudioClip.Create("open", 44100, 1, 44100, false);
        chest.closingSound = AudioClip.Create("close", 44100, 1, 44100, false);
        // Three spots at local x -1, 0 and 1, half a metre up. Each should end up holding exactly
        // one gem.
        for (int i = 0; i < 3; i++) chest.spawnLocations.Add(Child(chestObject, "Spot" + i, new Vector3(i - 1, 0.5f, 0)).transform);
        (XRInteractionManager manager, XRDirectInteractor hand) = Rig("rightHand");
        Host.Load();
        Host.Frame();

        manager.HoverEnter(hand, chest);
        // Multiplying by 1.5 also scales alpha from Color.yellow's 1 to 1.5, so alpha is set back
        // to the material's 0.5 before comparing.
        Color lit = Color.yellow * 1.5f;
        lit.a = 0.5f;
        Assert.Equal(lit, chest.highlightRenderer.material.color);
        manager.HoverExit(hand, chest);
        Assert.Equal(grey, chest.highlightRenderer.material.color);

        Swing(manager, hand, chest, chest.openingSound, 3, -90);
        foreach (Transform spot in chest.spawnLocations)
        {
            // A 1 cm sphere at the spot must hit exactly one collider, the gem's 0.1 m sphere;
            // Single throws if it finds none or several.
            Gem found = Physics.OverlapSphere(spot.position, 0.01f).Single().GetComponent<Gem>();
            // At treasure level 2 only Sharp and of Fire qualify, and the name joins them with the
            // prefix first.
            Assert.Equal("Sharp of Fire", found.name);
            Assert.Equal(new[] { "Sharp", "of Fire" }, found.gemBuffList.Select(b => b.name));
        }
        Assert.Null(Object.FindObjectOfType<Weapon>());
        Assert.DoesNotContain(log, l => l.text.Contains("WARN"));

        Swing(manager, hand, chest, chest.closingSound, 1.5f, 0);
        Swing(manager, hand, chest, chest.openingSound, 3, -90);
        // The chest object has no collider, so a 3 m sphere sees only the three gems. A second
        // opening that spawned again would give six.
        Assert.Equal(3, Physics.OverlapSphere(chestObject.transform.position, 3f).Length);
    }

    [Fact]
    public void LootSpawnPointSpawnsOneNodeByWeightAtStart()
    {
        int firsts = 0;
        for (int seed = 0; seed < 200; seed++)
        {
            Host.NewScene();
            Random.InitState(seed);
            lootSpawn spawn = new GameObject("Spawn").AddComponent<lootSpawn>();
            spawn.transform.position = new Vector3(2, 0, 3);
            spawn.chanceToSpawnLoot = 100;
            spawn.spawnables = new List<spawnNode>
            {
                new spawnNode { objectToSpawn = Host.Prefab("Never"), chanceToSpawnThisNode = 0 },
                new spawnNode { objectToSpawn = Host.Prefab("Coin"), chanceToSpawnThisNode = 1 },
                new spawnNode { objectToSpawn = Host.Prefab("Potion"), chanceToSpawnThisNode = 3 },
            };
            // This spawner leaves chanceToSpawnLoot unset, and the test expects nothing to spawn
            // from it.
            lootSpawn empty = new GameObject("Empty").AddComponent<lootSpawn>();
            empty.spawnables.Add(new spawnNode { objectToSpawn = Host.Prefab("Gold"), chanceToSpawnThisNode = 1 });
            Host.Load();
            Host.Frame();

            GameObject coin = GameObject.Find("Coin(Clone)"), potion = GameObject.Find("Potion(Clone)");
            // Exactly one of the two spawned, checked as the XOR of the two null tests.
            Assert.True(coin == null ^ potion == null);
            Assert.Equal(spawn.transform.position, (coin ?? potion).transform.position);
            Assert.Null(GameObject.Find("Never(Clone)"));
            Assert.Null(GameObject.Find("Gold(Clone)"));
            if (coin != null) firsts++;
        }
        // With weights 0, 1 and 3, the coin should come up about 1 time in 4, which is 50 of 200
        // seeds; 35 to 65 allows for spread.
        Assert.InRange(firsts, 35, 65);
    }

    static Item ItemObject(string name, float weight, int amountInStack = 1)
    {
        Item item = new GameObject(name).AddComponent<Item>();
        item.data = new itemData { name = name, weight = weight, amountInStack = amountInStack };
        return item;
    }

    [Fact]
    public void InventoryStoresItemsAsDataAndSpawnsThemBackAtTheOffset()
    {
        GameObject data = new GameObject("DataManager") { tag = "DataManager" };
        ItemSpawnManager spawner = data.AddComponent<ItemSpawnManager>();
        // The spawner's prefabs share the item names, so a stored Rope comes back as Rope(Clone).
        foreach (string name in new[] { "Apple", "Rope" }) spawner.gameObjects.Add(Host.Prefab(name).AddComponent<Item>().gameObject);
        Inventory inventory = new GameObject("Bag").AddComponent<Inventory>();
        inventory.maxItems = 3;
        inventory.maxInventoryWeight = 10;
        inventory.spawnLocation = new GameObject("Hand").transform;
        inventory.spawnLocation.position = new Vector3(1, 1, 1);
        // Weights 4 and 6 add to exactly maxInventoryWeight 10, so the second store tests the
        // inclusive limit.
        Item apple = ItemObject("Apple", 4, 2), rope = ItemObject("Rope", 6);
        itemData appleData = apple.data, ropeData = rope.data;
        Host.Load();
        Host.Frame();

        Assert.True(inventory.okToStoreItem(appleData));
        inventory.storeItem(apple.gameObject);
        // Unity's overloaded == reports a destroyed object as null, which is how the test shows
        // that storing removes the scene object.
        Assert.True(apple == null);
        Assert.True(inventory.okToStoreItem(ropeData));
        // storeItem is called with a GameObject above and an Item here. Both remove the object and
        // append its data in store order.
        inventory.storeItem(rope);
        Assert.True(rope == null && GameObject.Find("Rope") == null);
        Assert.Equal(new[] { appleData, ropeData }, inventory.items);

        // From offset 0 back to the last item.
        inventory.decrementOffset();
        // Decrementing offset 0 wraps to the last index, 1, so Rope is spawned and removed from
        // the list.
        inventory.spawnItemAtOffset();
        Transform spawned = inventory.spawnLocation.GetChild(0);
        Assert.Equal("Rope(Clone)", spawned.name);
        Assert.Equal(new Vector3(1, 1, 1), spawned.position);
        Assert.Same(ropeData, spawned.GetComponent<Item>().data);
        Assert.Equal(new[] { appleData }, inventory.items);

        // Spawning the last entry wraps the offset to the first: one of the stack of 2 comes out.
        inventory.spawnItemAtOffset();
        Assert.Same(appleData, inventory.spawnLocation.GetChild(1).GetComponent<Item>().data);
        Assert.Equal(new[] { appleData }, inventory.items);
        // The entry stays because its stack drops from 2 to 1 rather than to 0.
        Assert.Equal(1, appleData.amountInStack);
        // Past the end, back to the first.
        inventory.incrementOffset();
        // With one entry left, incrementing wraps back to index 0. This spawn takes the last apple
        // and empties the list, leaving three spawned children.
        inventory.spawnItemAtOffset();
        Assert.Empty(inventory.items);
        Assert.Equal(3, inventory.spawnLocation.childCount);
    }

    [Fact]
    public void HandGrabsSwordByItsSideAndAriasHandReleasesIt()
    {
        player aria = new GameObject("Aria") { tag = "player" }.AddComponent<player>();
        aria.characterName = "Aria";
        (XRInteractionManager manager, XRDirectInteractor right) = Rig("rightHand");
        XRDirectInteractor left = Child(manager.gameObject, "leftHand", new Vector3(-0.4f, 0, 0)).AddComponent<XRDirectInteractor>();
        left.tag = "leftHand";
        // Tagged like a right hand but given no playerCharacterLinks, so selecting with it should
        // only log an error and change nothing.
        XRDirectInteractor stranger = Child(manager.gameObject, "Stranger", Vector3.zero).AddComponent<XRDirectInteractor>();
        stranger.tag = "rightHand";
        // Only the two real hands link to Aria.
        foreach (XRDirectInteractor hand in new[] { right, left }) hand.gameObject.AddComponent<playerCharacterLinks>().character = aria;
        GameObject sword = new GameObject("Sword");
        Weapon weapon = sword.AddComponent<Weapon>();
        XRGrabInteractableTwoAttachPoints grab = sword.AddComponent<XRGrabInteractableTwoAttachPoints>();
        grab.leftAttachPoint = Child(sword, "LeftGrip", new Vector3(-0.05f, 0, 0)).transform;
        grab.rightAttachPoint = Child(sword, "RightGrip", new Vector3(0.05f, 0, 0)).transform;
        Host.Load();
        Host.Frame();

        manager.SelectEnter(stranger, grab);
        Assert.Contains(log, l => l.text == "ERROR: Player Character Links not defied for player's interaction!");
        // owner stays an empty string after the failed grab, whereas a release sets it to null.
        Assert.Empty(weapon.data.owner);
        Assert.Null(aria.rightHandItem);
        Assert.Null(sword.transform.parent);

        manager.SelectEnter(right, grab);
        Assert.Equal("Aria", weapon.data.owner);
        // The right hand takes the right attach point, and the left hand takes the left one.
        Assert.Same(grab.rightAttachPoint, grab.attachTransform);
        Assert.Same(weapon, aria.rightHandItem);
        Assert.Same(aria.transform, weapon.playerObject);
        Assert.Same(right.transform, sword.transform.parent);
        Host.Frame();
        right.transform.position += new Vector3(0.05f, 0, 0);
        // Moving the hand 0.05 m between two frames is expected to read as a speed of 3.
        Host.Frame();
        Assert.Equal(3f, weapon.getSpeed(), 1);

        manager.SelectExit(right, grab);
        Assert.Null(weapon.data.owner);
        Assert.Null(sword.transform.parent);
        Assert.Null(weapon.playerObject);

        manager.SelectEnter(left, grab);
        Assert.Same(grab.leftAttachPoint, grab.attachTransform);
        Assert.Same(weapon, aria.leftHandItem);
        Assert.Same(left.transform, sword.transform.parent);
    }

    [Fact]
    public void AreaCollectsOnlyPlayersThatEnterIt()
    {
        areaController area = new GameObject("Area").AddComponent<areaController>();
        BoxCollider box = area.gameObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(4, 4, 4);
        area.controlArea = box;
        GameObject hero = new GameObject("Hero") { tag = "player" }, dog = new GameObject("Dog") { tag = "animal" };
        foreach (GameObject walker in new[] { hero, dog })
        {
            walker.AddComponent<player>();
            walker.AddComponent<SphereCollider>();
            walker.transform.position = new Vector3(10, 0, 0);
        }
        Host.Load();
        Host.Frame();
        Assert.Empty(area.playerList);

        // Both walkers carry a player component and a collider. Only the one tagged player is
        // expected in the list once both stand inside the 4 m box.
        hero.transform.position = dog.transform.position = new Vector3(1, 0, 0);
        Host.Frame();
        Assert.Equal(new[] { hero.GetComponent<player>() }, area.playerList);
    }

    /// <summary>Prefixes, then buffs that are neither, then suffixes; both rolls succeed once baseChance and magicFind reach 1.</summary>
    [Theory]
    [InlineData(1f, 0f, "Sharp Glowing of Fire")]
    [InlineData(0.5f, 0.5f, "Sharp Glowing of Fire")]
    [InlineData(0f, 0f, "Gem")]
    public void GemNamesItselfByItsRolledBuffs(float baseChance, float magicFind, string expected)
    {
        DataManager();
        Gem gem = new GameObject("Gem").AddComponent<Gem>();
        gem.gemBuffList.Add(new gemBuff { name = "Glowing" });
        Host.Load();

        // At level 1 only Sharp and of Fire qualify. In the 0, 0 case nothing is rolled and the
        // name stays Gem, so the Glowing buff alone does not rename the gem.
        gem.generateModifiers(1, magicFind, baseChance);

        Assert.Equal(expected, gem.name);
    }

    [Theory]
    [InlineData(1, new[] { "Sharp" })]
    [InlineData(9, new[] { "Sharp", "Vorpal" })]
    public void PrefixesAreRolledAmongThoseAtOrBelowTheLevel(int level, string[] expected)
    {
        gemModifierManager modifiers = DataManager().GetComponent<gemModifierManager>();
        Random.InitState(7);
        // 100 seeded draws reduced to distinct, sorted names: level 1 never yields Vorpal, and
        // level 9 yields both.
        Assert.Equal(expected, Enumerable.Range(0, 100).Select(i => modifiers.getPrefix(level).name).Distinct().OrderBy(n => n));
    }

    [Fact]
    public void BuffRollsKeepWholeStatsBelowTheirTopAndFractionsWithinBothEnds()
    {
        gemBuffraw raw = new gemBuffraw { name = "Keen", isPrefix = true, damageBuffMinMin = 2, damageBuffMinMax = 5, manaSaveMin = 3, manaSaveMax = 3, damageBuffPerMin = 0.1f, damageBuffPerMax = 0.2f, castingLevelBuff = 4, extraRuneSlots = 1 };
        Random.InitState(3);
        List<gemBuff> buffs = Enumerable.Range(0, 200).Select(i => raw.createBuff()).ToList();

        // Whole values in the range 2 to 5 come out only as 2, 3 and 4, so the top value is
        // excluded. damageBuffPer may span 0.1 to 0.2 inclusive.
        Assert.Equal(new[] { 2, 3, 4 }, buffs.Select(b => b.damageBuffMin).Distinct().OrderBy(v => v));
        Assert.All(buffs, b => Assert.InRange(b.damageBuffPer, 0.1f, 0.2f));
        // Fixed stats copy across unchanged, and manaSave with equal ends is always 3.
        Assert.All(buffs, b => Assert.True(b.prefix && !b.suffix && b.manaSave == 3 && b.castingLevelBuff == 4 && b.extraRuneSlots == 1));
    }

    /// <summary>Gem at level 1 weighted 1, sword at level 5 weighted 3, and a level-0 entry of weight 0.</summary>
    [Theory]
    [InlineData(0, 0f, 0f)]
    [InlineData(2, 1f, 0f)]
    [InlineData(5, 0.25f, 0.75f)]
    public void LootIsPickedByWeightAmongEntriesAtOrBelowTheLevel(int level, float gemShare, float swordShare)
    {
        LootManager loot = new GameObject("DataManager").AddComponent<LootManager>();
        GameObject gem = Host.Prefab("Gem"), sword = Host.Prefab("Sword");
        // A weight-0 entry at level 0. At level 0 it is the only candidate, and every pick is
        // null.
        loot.lootEntries.Add(new LootEntry("nothing", Host.Prefab("Nothing"), 0, 0));
        loot.lootEntries.Add(new LootEntry("gem", gem, 1, 1));
        loot.lootEntries.Add(new LootEntry("sword", sword, 3, 5));
        Random.InitState(11);

        List<GameObject> picks = Enumerable.Range(0, 1000).Select(i => loot.GetRandomLootByLevel(level)).ToList();

        // At level 5 the gem's share is 1/(1+3) = 0.25 and the sword's is 0.75. At level 2 the
        // sword is excluded and the gem takes all picks. The 0.04 margin on each side absorbs
        // seeded spread.
        Assert.InRange(picks.Count(p => p == gem) / 1000f, gemShare - 0.04f, gemShare + 0.04f);
        Assert.InRange(picks.Count(p => p == sword) / 1000f, swordShare - 0.04f, swordShare + 0.04f);
        // The null count must be exact: 1000 at level 0 and none at the other levels.
        Assert.Equal(1000 * (1 - gemShare - swordShare), picks.Count(p => p == null));
    }

    /// <summary>maxInventoryWeight 10, maxItems 3; both limits included.</summary>
    [Theory]
    [InlineData(new[] { 3f, 3f }, 4f, true)]
    [InlineData(new[] { 3f, 3f }, 4.5f, false)]
    [InlineData(new[] { 1f, 1f }, 1f, true)]
    [InlineData(new[] { 1f, 1f, 1f }, 1f, false)]
    public void InventoryTakesAnItemWithinWeightAndCount(float[] stored, float weight, bool expected)
    {
        Inventory inventory = new GameObject("Bag").AddComponent<Inventory>();
        inventory.maxItems = 3;
        inventory.maxInventoryWeight = 10;
        foreach (float w in stored) inventory.items.Add(new itemData { weight = w });

        // Traced cases: 3+3+4 = 10 fits; 3+3+4.5 = 10.5 does not; two items plus one makes three,
        // which is allowed; three items already stored block a fourth.
        Assert.Equal(expected, inventory.okToStoreItem(new itemData { weight = weight }));
    }

    [Theory]
    [InlineData(2, 2)]
    [InlineData(-1, 4)]
    [InlineData(-5, 0)]
    [InlineData(7, 2)]
    [InlineData(12, 2)]
    public void InventoryOffsetsWrapByWholeListLengths(int offset, int expected)
    {
        Inventory inventory = new GameObject("Bag").AddComponent<Inventory>();
        for (int i = 0; i < 5; i++) inventory.items.Add(new itemData { name = "item" + i });

        // Offsets wrap modulo 5, including negatives: -1 → 4, -5 → 0, 7 → 2, 12 → 2.
        Assert.Equal("item" + expected, inventory.getItemAtOffset(offset).name);
    }
}
