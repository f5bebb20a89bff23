/*
 * Tests weapons, hitboxes, creatures, a breakable crate, the damage structs, weapon timers and the
 * weapons library. The scene tests build objects with the helper builders, call Host.Load, then
 * Host.Play for the sword's 0.5 s delay so the first contact can land. Pass then sweeps the sword
 * through the hitbox one Host.Frame at a time, and the tests read HP, animator state or powerup
 * state. The remaining tests call the damage arithmetic, timers and library directly, without a
 * sweep.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class CombatTests : SceneTest
{
    /// <summary>A sword (tag "weapon", trigger box) held by a player, one metre left of the head.</summary>
    static Weapon Sword(int minDamage = 3, int maxDamage = 6, Transform holder = null)
    {
        // The "weapon" tag matters: the untagged case shows a sword without it deals nothing.
        GameObject go = new GameObject("Sword") { tag = "weapon" };
        // The sword starts at the hitbox's height, one metre to its side, so a Pass along x
        // crosses the hitbox centre at x = 0.
        go.transform.position = new Vector3(-1, 1.7f, 0);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(0.1f, 0.1f, 1);
        Weapon sword = go.AddComponent<Weapon>();
        sword.minDamage = minDamage;
        sword.maxDamage = maxDamage;
        // This 0.5 s delay is why each scene test plays 0.5 s before its first Pass.
        sword.damageDelay = 0.5f;
        sword.damageProfile = new pDamage { pSlashing = 1 };
        // By default the holder is a fresh "Player" rather than the creature. The "own weapon"
        // case passes the creature's transform instead.
        sword.playerObject = holder ?? new GameObject("Player").transform;
        return sword;
    }

    /// <summary>A trigger box with a renderer of the given material, 1.7 m above its owner.</summary>
    static hitbox Hitbox(damagableGameObject owner, string material, string where)
    {
        GameObject go = new GameObject("Hitbox");
        go.transform.SetParent(owner.transform);
        // A creature at the origin puts this box's centre at (0, 1.7, 0), on the sword's path.
        go.transform.localPosition = new Vector3(0, 1.7f, 0);
        go.AddComponent<BoxCollider>().isTrigger = true;
        go.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
        // The material name sets the damage multiplier, as HitboxMaterialMultipliesTheDamage
        // lists: Half 0.5, Full 1, OneAndAHalf 1.5, Double 2, Shield 0.5, Stone 1.
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(material);
        hitbox box = go.AddComponent<hitbox>();
        box.dGameObj = owner;
        box.where = where;
        return box;
    }

    /// <summary>A creature of 20 HP with a hitbox; its animator controller, disabled (its Update reads an AI this scene has not), only picks clips.</summary>
    static (CreatureBase creature, Animator animator) Creature(string material = "Double", string where = "head")
    {
        GameObject go = new GameObject("Goblin");
        CreatureBase creature = go.AddComponent<CreatureBase>();
        // Every "20 - x" assertion below counts damage against this starting HP.
        creature.maxHP = creature.curHP = 20;
        creature.agent = go.AddComponent<NavMeshAgent>();
        creature.soundController = go.AddComponent<SoundController>();
        Animator animator = go.AddComponent<Animator>();
        creature.animCont = go.AddComponent<AnimatorController>();
        creature.animCont.enabled = false;
        creature.animCont.localAnimator = animator;
        // The clip names are what State reports. "hit" carries the takeDamage and head tags, and
        // "die" carries die.
        creature.animCont.anims = new List<classifiedAnimation> { Clip("hit", "takeDamage", "head"), Clip("die", "die") };
        Hitbox(creature, material, where);
        return (creature, animator);
    }

    static classifiedAnimation Clip(string name, params string[] tags)
        => new classifiedAnimation { name = name, clip = new AnimationClip { name = name }, classifications = new List<string>(tags) };

    /// <summary>Moves the sword frame by frame along x at the given speed, to the other side of the hitbox.</summary>
    static void Pass(Weapon sword, float speed)
    {
        Transform t = sword.transform;
        // The direction is fixed once from the starting side. A sword at exactly x = 0 moves
        // toward negative x.
        float direction = t.position.x < 0 ? 1 : -1;
        // The loop stops one metre past the centre. At speed 5 and a 1/60 s frame the sword moves
        // 1/12 m a frame. Going from -1 to 1 takes about 24 frames, about 0.4 s, and it reaches
        // the hitbox about 0.2 s in.
        while (direction * t.position.x < 0.999f)
        {
            t.position += new Vector3(direction * speed * Time.deltaTime, 0, 0);
            Host.Frame();
        }
    }

    static string State(Animator animator)
    {
        // Only "hit" and "die" are checked, so any other state reads as "".
        foreach (string state in new[] { "hit", "die" })
            if (animator.GetCurrentAnimatorStateInfo(0).IsName(state)) return state;
        return "";
    }

    [Fact]
    public void SwordThroughTheHeadDealsTwiceTheRollOncePerDelayUntilTheCreatureDies()
    {
        (CreatureBase creature, Animator animator) = Creature();
        Weapon sword = Sword();
        Host.Load();
        Host.Play(0.5f);

        Pass(sword, 5);
        int lost = 20 - creature.curHP;
        // On a Double hitbox the loss is twice the roll, so 6, 8 or 10 match rolls of 3, 4 or 5.
        Assert.Contains(lost, new[] { 6, 8, 10 });
        Assert.Equal("hit", State(animator));

        Pass(sword, 5);
        // The return sweep meets the hitbox about 0.4 s after the first hit, short of the 0.5 s
        // delay, so HP stays the same.
        Assert.Equal(20 - lost, creature.curHP);

        // Passes come about 0.4 s apart against a 0.5 s delay, so at most every other pass can
        // hit. Six passes leave room for three more hits, and four hits of at least 6 cover the 20
        // HP. The loss stays even because every hit is doubled.
        for (int i = 0; i < 6 && !creature.isDead(); i++)
        {
            Pass(sword, 5);
            Assert.Equal(0, (20 - creature.curHP) % 2);
        }
        Assert.True(creature.isDead());
        Assert.Equal("die", State(animator));
    }

    [Theory]
    [InlineData("Half", 2)]
    [InlineData("Full", 4)]
    [InlineData("OneAndAHalf", 6)]
    [InlineData("Double", 8)]
    [InlineData("Shield", 2)]
    [InlineData("Stone", 4)]
    public void HitboxMaterialMultipliesTheDamage(string material, int damage)
    {
        CreatureBase creature = Creature(material).creature;
        // With a minimum of 4 and a maximum of 5 the roll is always 4, so the expected damage is 4
        // times the multiplier: 2, 4, 6, 8, 2 and 4.
        Weapon sword = Sword(4, 5);
        Host.Load();
        Host.Play(0.5f);
        Pass(sword, 5);
        Assert.Equal(20 - damage, creature.curHP);
    }

    [Fact]
    public void ShieldMakesTheAttackersNextSwingWaitOneAndAHalfTimesTheDelay()
    {
        CreatureBase creature = Creature("Shield").creature;
        Weapon sword = Sword(4, 5);
        Host.Load();
        Host.Play(0.5f);
        Pass(sword, 5);
        // A Shield halves the roll of 4, so 20 - 2 = 18.
        Assert.Equal(18, creature.curHP);

        // The next contact comes 0.6 s after the hit: past 0.5, short of 0.75.
        Host.Play(0.2f);
        Pass(sword, 5);
        Assert.Equal(18, creature.curHP);

        // Two more passes later, the next contact comes 1.2 s after the hit, past 0.75, so 2 more
        // damage lands.
        Host.Play(0.2f);
        Pass(sword, 5);
        Assert.Equal(16, creature.curHP);
    }

    [Theory]
    [InlineData("slow", false)]
    [InlineData("slow with override", true)]
    [InlineData("AI weapon, AI hitbox", false)]
    [InlineData("AI weapon, player's hitbox", true)]
    [InlineData("own weapon", false)]
    [InlineData("untagged", false)]
    public void HitboxSkipsSlowFriendlyOwnAndUntaggedHits(string setup, bool deals)
    {
        CreatureBase creature = Creature("Full").creature;
        // In the "own weapon" case the holder is the creature being hit.
        Weapon sword = Sword(4, 5, setup == "own weapon" ? creature.transform : null);
        sword.overrideSpeedRequirement = setup == "slow with override";
        // Both AI setups mark the sword as an AI weapon. Only the first also marks the creature as
        // AI.
        sword.isAIWeapon = setup.StartsWith("AI");
        creature.isAI = setup == "AI weapon, AI hitbox";
        if (setup == "untagged") sword.tag = "Untagged";
        Host.Load();
        Host.Play(0.5f);
        // Slow cases move 1 m/s (1/60 m a frame) instead of 5 m/s.
        Pass(sword, setup.StartsWith("slow") ? 1 : 5);
        // A hit on a Full hitbox costs the roll of 4, leaving 16.
        Assert.Equal(deals ? 16 : 20, creature.curHP);
    }

    [Theory]
    [InlineData("head", "hit")]
    [InlineData("", "")]
    public void EmptyWhereSubtractsTheDamageDirectlyAndSimulateHitDealsFive(string where, string state)
    {
        (CreatureBase creature, Animator animator) = Creature("Double", where);
        Weapon sword = Sword(4, 5);
        Host.Load();
        Host.Play(0.5f);
        Pass(sword, 5);
        // Both cases lose 8 (the roll of 4 doubled), but only a non-empty where plays the hit
        // clip.
        Assert.Equal(12, creature.curHP);
        Assert.Equal(state, State(animator));

        // simulateHit costs 5 more HP whatever the material: 12 - 5 = 7.
        creature.GetComponentInChildren<hitbox>().simulateHit();
        Assert.Equal(7, creature.curHP);
    }

    /// <summary>
    /// Each tier adds half the damage as fire and 2 base fire. powerupTime is the time in the zone
    /// this tier needs after the tiers before it, as PowerupTiersUnlockAtTheirCumulativeTimes
    /// shows.
    /// </summary>
    static weaponPowerUp Tier(string name, float powerupTime, float multiplier = 1, ParticleSystem particles = null, float graceTime = 1)
        => new weaponPowerUp
        {
            name = name, powerupTime = powerupTime, graceTime = graceTime, particleSystem = particles,
            dmgMod = new damageModifier { multiplier = multiplier, extraDamageByType = new pDamage { pFire = 0.5f }, extraBaseDamageByType = new sDamage { fire = 2 } },
        };

    [Fact]
    public void ChargeZonesOnThePlayersRigEmpowerTheSwordHeldInThem()
    {
        CreatureBase creature = Creature().creature;
        Transform player = new GameObject("Player").transform;
        Weapon sword = Sword(holder: player);
        ParticleSystem sparks = new GameObject("Sparks").AddComponent<ParticleSystem>();
        ParticleSystem.EmissionModule emission = sparks.emission;
        // Emission starts off so that the later assertion shows charging turned it on.
        emission.enabled = false;
        sword.powerups.rightChargeZone = new List<weaponPowerUp> { Tier("Spark", 0.5f, 2, sparks, 1.5f), Tier("Storm", 1) };
        sword.powerups.leftChargeZone = new List<weaponPowerUp> { Tier("Frost", 0.5f, graceTime: 0) };
        sword.powerups.overheadChargeZone = new List<weaponPowerUp> { Tier("Ember", 0.5f, graceTime: 3) };
        // Zone i sits at z = 3 + 2i: left 3, right 5, overhead 7, back 9. Its x and y match the
        // sword's rest point, so Hold only shifts the sword along z. The back zone has no tier
        // list.
        string[] zones = { "leftZone", "rightZone", "overheadZone", "backZone" };
        for (int i = 0; i < zones.Length; i++)
        {
            GameObject zone = new GameObject(zones[i]);
            zone.transform.SetParent(player);
            zone.transform.localPosition = new Vector3(-1, 1.7f, 3 + 2 * i);
            zone.AddComponent<BoxCollider>().isTrigger = true;
        }
        Host.Load();
        // The rest point at z = 0 lies outside every zone.
        Vector3 rest = sword.transform.position;
        void Hold(string zone, float seconds)
        {
            sword.transform.position = GameObject.Find(zone).transform.position;
            Host.Play(seconds);
        }

        // Spark needs 0.5 s of charge: none after 0.3 s, Spark after 0.6 s.
        Hold("rightZone", 0.3f);
        Assert.Null(sword.skillToUse);
        Host.Play(0.3f);
        Assert.Equal("Spark", sword.skillToUse.name);
        Assert.True(sparks.emission.enabled);

        sword.transform.position = rest;
        // Spark's 1.5 s grace still holds after 1 s out of the zone, and has run out after 2 s.
        Host.Play(1);
        Assert.Equal("Spark", sword.skillToUse.name);
        Host.Play(1);
        Assert.Null(sword.skillToUse);

        Hold("rightZone", 0.6f);
        sword.transform.position = rest;
        Pass(sword, 5);
        // The expected losses are the roll of 3, 4 or 5, times Spark's 2, times the Double
        // hitbox's 2.
        Assert.Contains(20 - creature.curHP, new[] { 12, 16, 20 });
        Assert.False(sparks.emission.enabled);
        Assert.Null(sword.skillToUse);
        Host.Play(2);
        // After 2 s out of the zone the right charge is back to zero.
        Assert.Equal(0, sword.powerupTracking.rightChargeProgress);

        Hold("rightZone", 1.6f);
        // 1.6 s passes Spark's 0.5 plus Storm's 1, which is 1.5.
        Assert.Equal("Storm", sword.skillToUse.name);
        Hold("leftZone", 0.6f);
        // Charging another zone replaces the skill and clears the right zone's progress.
        Assert.Equal(("Frost", 0f), (sword.skillToUse.name, sword.powerupTracking.rightChargeProgress));
        sword.transform.position = rest;
        Host.Frame();
        Host.Frame();
        // Frost has zero grace, so it is gone within two frames outside the zone.
        Assert.Null(sword.skillToUse);

        float charge = sword.powerupTracking.leftChargeProgress;
        Hold("backZone", 0.5f);
        // The back zone has no tiers: the sword is not in a powerup area, and the left charge is
        // unchanged.
        Assert.Equal((false, charge), (sword.inPowerupArea, sword.powerupTracking.leftChargeProgress));

        // A grace time past the 2 s clear still runs out.
        Hold("overheadZone", 0.6f);
        sword.transform.position = rest;
        Host.Play(2.5f);
        Assert.Equal("Ember", sword.skillToUse.name);
        Host.Play(1);
        Assert.Null(sword.skillToUse);
    }

    [Fact]
    public void EmpoweredDamageMultipliesTheRollAndAddsTheSkillsTypes()
    {
        Weapon sword = Sword(4, 5);
        Host.Load();
        Host.Play(0.5f);
        sword.skillToUse = Tier("Ember", 1, 1.5f);
        sDamage damage = sword.GetSDamage();
        // A roll of 4 times 1.5 gives 6, all of it slashing under the full slashing profile. Fire
        // comes out at 5, consistent with the 2 base fire plus half of the 6.
        Assert.Equal((6, 6, 5), (damage.damage, damage.slashing, damage.fire));
        Assert.Null(sword.skillToUse);
        // The skill is used up by the first call, and a call straight after yields no damage.
        Assert.Equal(0, sword.GetSDamage().damage);
    }

    [Theory]
    [InlineData(0.99f, null, null)]
    [InlineData(1f, "Ember", null)]
    [InlineData(1.01f, "Ember", "Ember")]
    [InlineData(3f, "Blaze", "Ember")]
    [InlineData(3.01f, "Blaze", "Blaze")]
    public void PowerupTiersUnlockAtTheirCumulativeTimes(float charge, string fromList, string fromMap)
    {
        // Ember unlocks at 1 s, Blaze at 1 + 2 = 3 s. The list lookup accepts a charge equal to
        // the boundary, while the map lookup needs a charge above it.
        List<weaponPowerUp> tiers = new List<weaponPowerUp> { Tier("Ember", 1), Tier("Blaze", 2) };
        Assert.Equal(fromList, Sword().getPowerUpFromList(tiers, charge)?.name);
        powerupMap map = new powerupMap { rightChargeZone = tiers, leftChargeZone = new List<weaponPowerUp>() };
        Assert.Equal(fromMap, new powerupTracking { rightChargeProgress = charge }.getCurrentPowerupFromMap(map, "right")?.name);
    }

    [Theory]
    [InlineData(false, 0.5f, true)]
    [InlineData(true, 0.5f, false)]
    [InlineData(true, 0.75f, true)]
    public void WeaponTimerWaitsOneAndAHalfTimesItsLengthWhileDelayed(bool delayed, float seconds, bool triggered)
    {
        // A 0.5 s timer fires at 0.5 s, but while delayed it waits 0.75 s. Firing clears the
        // delay, and reset clears both the time and the delay.
        weaponTimer timer = new weaponTimer(0.5f) { isDelayed = delayed };
        timer.Update(seconds);
        Assert.Equal(triggered, timer.isTriggered());
        Assert.Equal(delayed && !triggered, timer.isDelayed);
        timer.isDelayed = true;
        timer.reset();
        Assert.Equal((0f, false), (timer.timer, timer.isDelayed));
    }

    [Theory]
    [InlineData(10, 0.55f, 0.45f, 5, 4)]
    [InlineData(7, 1f, 0f, 7, 0)]
    [InlineData(3, 0.5f, 0.5f, 1, 1)]
    public void DamageSplitsByProfileTruncatingEachPart(int total, float slashing, float fire, int slashingPart, int firePart)
    {
        // The split gives 10 × 0.55 = 5.5, so 5, and 10 × 0.45 = 4.5, so 4. For the total of 3,
        // two halves of 1.5 give 1 each, so the parts sum to 2, not 3. Cold is reset to 0.
        sDamage damage = new sDamage { damage = total, cold = 9 };
        damage.damageToType(new pDamage { pSlashing = slashing, pFire = fire });
        Assert.Equal((total, slashingPart, firePart, 0), (damage.damage, damage.slashing, damage.fire, damage.cold));
        Assert.Equal(slashingPart + firePart, damage.TypeToDamage());
    }

    [Theory]
    [InlineData(1f, 0.25f, 7)]
    [InlineData(0.5f, 0f, 5)]
    [InlineData(1f, 1.5f, -5)]
    public void ReductionKeepsTheUnresistedShareRoundedDown(float effectiveness, float resistance, int left)
    {
        // The results fit 10 × effectiveness × (1 - resistance), rounded down: 7.5 gives 7, 5
        // stays 5, and a resistance of 1.5 gives -5. The same instance is returned.
        sDamage damage = new sDamage { slashing = 10 };
        Assert.Same(damage, damage.applyDamageReduction(effectiveness, new pDamage { pSlashing = resistance }));
        Assert.Equal(left, damage.slashing);
    }

    [Fact]
    public void SumsAddEveryPartAndLeaveTheOperands()
    {
        // Adding builds a new value. Parts missing from one side come from the other, and both
        // operands stay as they were.
        sDamage a = new sDamage { damage = 1, piercing = 2, poison = 3 }, b = new sDamage { damage = 4, piercing = 5, fire = 6 };
        sDamage sum = a + b;
        Assert.Equal((5, 7, 6, 3), (sum.damage, sum.piercing, sum.fire, sum.poison));
        Assert.Equal((1, 4), (a.damage, b.damage));
        pDamage p = new pDamage { pCrushing = 0.5f, pCold = 0.25f } + new pDamage { pCrushing = 0.25f, pPoison = 1 };
        Assert.Equal((0.75f, 0.25f, 1f, 0f), (p.pCrushing, p.pCold, p.pPoison, p.pSlashing));
    }

    [Fact]
    public void LibraryFindsTheShippedWeaponsAndKeepsThemThroughBadFiles()
    {
        Host.Load();
        // The shipped library is read from Host.Load.
        Assert.Equal((4, 9, 0.6f), (weaponsLibrary.GetWeapon("Longsword").minDamage, weaponsLibrary.GetWeapon("Longsword").maxDamage, weaponsLibrary.GetWeapon("Longsword").damageDelay));
        Assert.Equal(1f, weaponsLibrary.GetWeapon("Mace").damageProfile.pCrushing);
        Assert.Equal("Dexterity", weaponsLibrary.GetWeapon("Dagger").keyStat);
        // Lookup is case-sensitive: "dagger" gives a default WeaponData and logs a warning.
        Assert.Equal(default(WeaponData), weaponsLibrary.GetWeapon("dagger"));
        Assert.Contains(log, l => l.type == LogType.Warning && l.text == "Weapon not found: dagger");
        List<WeaponData> all = weaponsLibrary.GetAllWeapons();
        Assert.Equal(new[] { "Longsword", "Mace", "Dagger" }, all.ConvertAll(w => w.baseData.name));
        // Clearing the returned list leaves the library's three weapons, so callers get their own
        // list.
        all.Clear();
        Assert.Equal(3, weaponsLibrary.GetAllWeapons().Count);

        string twice = Path.GetTempFileName(), malformed = Path.GetTempFileName();
        // Both entries share one name, and the later one (minDamage 2) wins.
        File.WriteAllText(twice, "[{\"baseData\":{\"name\":\"Club\"},\"minDamage\":1},{\"baseData\":{\"name\":\"Club\"},\"minDamage\":2}]");
        File.WriteAllText(malformed, "[{\"baseData\":");
        weaponsLibrary.LoadWeapons(twice);
        // A missing file only logs an error. The malformed file throws a Json exception. Neither
        // disturbs the Club list loaded first, which also replaced the shipped weapons.
        weaponsLibrary.LoadWeapons(twice + ".missing");
        Assert.ThrowsAny<Newtonsoft.Json.JsonException>(() => weaponsLibrary.LoadWeapons(malformed));
        File.Delete(twice);
        File.Delete(malformed);
        Assert.Contains(log, l => l.type == LogType.Error && l.text == "Weapons JSON not found: " + twice + ".missing");
        Assert.Single(weaponsLibrary.GetAllWeapons());
        Assert.Equal(2, weaponsLibrary.GetWeapon("Club").minDamage);
    }

    [Fact]
    public void SwordLoadedFromDataTakesItsStatsFromTheLibrary()
    {
        CreatureBase creature = Creature("Full").creature;
        Weapon mace = Sword(), other = Sword(), unknown = Sword();
        foreach ((Weapon w, string name) in new[] { (mace, "Mace"), (other, "Mace"), (unknown, "Stick") })
        {
            w.loadFromData = true;
            w.data.name = name;
        }
        // Lifting these two swords 10 m keeps them out of the hitbox, so only the mace strikes.
        other.transform.position = unknown.transform.position = new Vector3(0, 10, 0);
        Host.Load();
        // The library stats are in place after one frame.
        Host.Frame();

        Assert.Equal(("Strength", 5, 8, 0.8f, 0.02f), (mace.keyStat, mace.minDamage, mace.maxDamage, mace.damageDelay, mace.crit15Chace));
        Assert.Equal((1.3f, 1f, 0f), (mace.vsArmorBonuses.plate, mace.damageProfile.pCrushing, mace.damageProfile.pSlashing));
        Assert.Equal(0.8f, mace.damageIntervalTimer.timerLength);
        // Each weapon holds its own copy of the data, separate from the library's.
        Assert.NotSame(mace.data, other.data);
        Assert.NotSame(weaponsLibrary.GetWeapon("Mace").baseData, mace.data);
        // An unknown name leaves the sword's own stats and delay untouched.
        Assert.Equal((3, 6, 0.5f, 1f), (unknown.minDamage, unknown.maxDamage, unknown.damageIntervalTimer.timerLength, unknown.damageProfile.pSlashing));

        Host.Play(0.8f);
        Pass(mace, 5);
        // The mace's delay of 0.8 s has run, and a Full hitbox costs the roll itself: 5 to 7 with
        // a minimum of 5 and a maximum of 8.
        Assert.InRange(20 - creature.curHP, 5, 7);
    }

    [Fact]
    public void CrateSoundsEachHitBreaksIntoFadingGibsAndIsGone()
    {
        GameObject go = new GameObject("Crate");
        go.transform.position = new Vector3(0, 0, 3);
        BreakableObject crate = go.AddComponent<BreakableObject>();
        crate.maxHP = 10;
        crate.TAS = Host.Prefab("TAS");
        crate.TAS.AddComponent<AudioSource>();
        // 22050 samples at 44100 Hz is a 0.5 s clip, and the break clip lasts 1 s.
        crate.HitSoundClips = new[] { AudioClip.Create("hit", 22050, 1, 44100, false) };
        crate.BreakSoundClips = new[] { AudioClip.Create("break", 44100, 1, 44100, false) };
        crate.gibbedObject = Host.Prefab("Gibs");
        crate.gibbedObject.AddComponent<GibsMaster>().gibsLifetime = 20;
        for (int i = 0; i < 3; i++)
        {
            GameObject piece = new GameObject("Piece");
            piece.transform.SetParent(crate.gibbedObject.transform);
            piece.AddComponent<MeshRenderer>().sharedMaterial = new Material("Wood");
        }
        Hitbox(crate, "Full", "body");
        Weapon sword = Sword(4, 5);
        sword.transform.position = new Vector3(-1, 1.7f, 3);
        Host.Load();
        Host.Play(0.5f);

        Pass(sword, 5);
        // A roll of 4 on a Full hitbox leaves 10 - 4 = 6.
        Assert.Equal(6, crate.curHP);
        AudioSource hit = GameObject.Find("hit").GetComponent<AudioSource>();
        Assert.True(hit.isPlaying);
        Assert.Equal(crate.HitSoundClips[0], hit.clip);
        Host.Play(0.55f);
        // The test compares with == rather than Assert.Null, since a destroyed engine object only
        // equals null through the overloaded operator. The 0.5 s hit clip has ended by 0.55 s.
        Assert.True(hit == null);

        crate.TakeDamage(new sDamage { crushing = 2 }, "body");
        Assert.Equal(4, crate.curHP);
        crate.TakeDamage(4, "body");
        crate.TakeDamage(4, "body");
        // The sound source appears at once, while the crate itself goes on the next frame.
        Assert.True(GameObject.Find("TAS(Clone)") != null);
        Host.Frame();
        Assert.True(crate == null);
        GameObject gibs = GameObject.Find("Gibs(Clone)");
        // The gibs spawn at the crate's position.
        Assert.Equal(new Vector3(0, 0, 3), gibs.transform.position);
        Host.Frame();
        Assert.True(GameObject.Find("break").GetComponent<AudioSource>().isPlaying);
        // This hit sound comes from the direct TakeDamage calls, since the first one was already
        // gone.
        Assert.True(GameObject.Find("hit") != null);

        // One frame plus 5 s minus a frame makes 5 s of a 20 s lifetime, and each piece's alpha is
        // 0.75 at that point.
        Host.Play(5f - Time.deltaTime);
        Assert.Equal(3, gibs.transform.childCount);
        for (int i = 0; i < 3; i++)
            Assert.Equal(0.75f, gibs.transform.GetChild(i).GetComponent<MeshRenderer>().material.color.a, 3);
        Assert.True(GameObject.Find("break") == null && GameObject.Find("hit") == null);

        Host.Play(15.1f);
        // After about 20.1 s every piece is gone, but the gibs root object remains.
        Assert.Equal(0, gibs.transform.childCount);
        Assert.True(gibs != null);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void DebugSettingsShowOrHideTheHitboxes(bool hitboxDebug)
    {
        // The static flag starts opposite to the setting, so the test shows that debugSettings
        // sets it.
        hitbox.hitboxDebug = !hitboxDebug;
        new GameObject("Debug").AddComponent<debugSettings>().hitboxDebug = hitboxDebug;
        hitbox box = Creature().creature.GetComponentInChildren<hitbox>();
        Host.Load();
        Host.Frame();
        Assert.Equal(hitboxDebug, box.GetComponent<MeshRenderer>().enabled);
    }
}
