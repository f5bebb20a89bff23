/*
 * Declares serializable records and enums for items, loot, combat, spawning and audio: weapon
 * stats, armor bonuses, gem buffs, loot and spawn chances, chop stages, footstep clip sets and
 * classified animations. Every record is a struct, so it is copied by value, and changing a field
 * of one read from a List changes only the copy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Audio;

[System.Serializable] public struct chopStages
{
    public float percentRemainingNeeded;
    public GameObject go;
}

[System.Serializable]
public struct footstepProfile
{
    public string floorMaterial;
   public List<AudioClip> footstepSounds;
}

// Animation Classification
[System.Serializable] public struct classifiedAnimation {
    public string name;
    public AnimationClip clip;
    /// <summary>
    /// Plain string labels, so any lookup against them depends on exact spelling and case.
    /// </summary>
    public List<string> classifications;
    public bool requiresActiveGO;
    public List<GameObject> requiredGOs;
}

[System.Serializable] public struct baseItem {
    public string name;
    public float weight;
    public float quality;
}

[System.Serializable] public struct lootItem {
    public GameObject obj;
    public float chance;
}

[System.Serializable] public struct treasureLevel {
    public int tLevel;
    public List<GameObject> gameObjects;
}

[System.Serializable] public struct damageModifier {
    public float increasedCritChance;
    public float multiplier;
    public pDamage extraDamageByType;
    public sDamage extraBaseDamageByType;
}

/// <summary>
/// One bonus per armorType member, plus shields, which armorType has no entry for.
/// </summary>
[System.Serializable] public struct damageToArmorBonuses {
    public float cloth;
    public float leather;
    public float chain;
    public float scale;
    public float plate;
    public float shields;
}

[System.Serializable] public enum armorType { Cloth, Leather, Chain, Scale, Plate }

/// <summary>
/// One weaponPowerUp list for each of the three charge zones: left, overhead and right.
/// </summary>
[System.Serializable] public struct powerupMap {
    public List<weaponPowerUp> leftChargeZone;
    public List<weaponPowerUp> overheadChargeZone;
    public List<weaponPowerUp> rightChargeZone;
}

[System.Serializable] public struct audioClipWithAttributes {
    public AudioClip clip;
    public float volume;
    public float pitch;
}

[System.Serializable] public struct WeaponData {
    public itemData baseData;
    public string keyStat;
    /// <summary>
    /// minDamage and maxDamage are integer bounds of a range; the struct itself does not check
    /// their order.
    /// </summary>
    public int minDamage;
    public int maxDamage;
    public float damageDelay;
    public float crit15Chace;
    public damageToArmorBonuses vsArmorBonuses;
    public pDamage damageProfile;
}

[System.Serializable] public struct spawnNode {
    public GameObject objectToSpawn;
    /// <summary>
    /// An int chance, unlike lootItem's float chance, so only whole numbers can be set.
    /// </summary>
    public int chanceToSpawnThisNode;
}


[System.Serializable] public struct LootCategoryWeight {
    public itemType type;
    public float weight;
}

[System.Serializable] public struct gemBuff {
    public string name;
    /// <summary>
    /// prefix and suffix are separate flags, so a buff can set both, one or neither.
    /// </summary>
    public bool prefix;
    public bool suffix;
    public magicType magic;
    public float durabilityBuffPer;
    public float damageBuffPer;
    public int damageBuffMin;
    public int damageBuffMax;
    public int castingLevelBuff;
    public int manaSave;
    public int extraRuneSlots;
}

/// <summary>
/// any is declared last, so it has value 6, after the six specific types 0 to 5.
/// </summary>
public enum magicType {air, water, fire, holy, unholy, magic, any }

public enum itemType { weapon, material, armor, tool, blueprint, coin, rune, potion, gem};

/// <summary>
/// Declared in order of severity, from fine (0) to dead (4), so the underlying values rise as
/// severity rises.
/// </summary>
public enum Injured { fine, minor, hurt, critical, dead };
/// <summary>
/// Declared order is closed, closing, open, opening, so the values are 0 to 3 and open is 2.
/// </summary>
public enum containerState { closed, closing, open, opening}
