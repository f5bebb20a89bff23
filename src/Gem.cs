/*
 * Gem item that may roll a prefix and a suffix buff from one gem modifier manager shared by all
 * gems, then names itself from its buffs. Awake finds the manager once by the DataManager tag. If
 * the manager is still missing, generateModifiers adds no buffs and logs a warning.
 */
using System.Collections.Generic;
using UnityEngine;

public class Gem : Item
{
    public static gemModifierManager modManager;
    public List<gemBuff> gemBuffList = new List<gemBuff>();
    public List<Rune> runeList = new List<Rune>();

    public void Awake() {
        if(!modManager) modManager = GameObject.FindGameObjectWithTag("DataManager").GetComponent<gemModifierManager>();
    }

    /// <summary>
    /// Builds the name in three passes: prefixes, then plain buffs, then suffixes. A buff flagged
    /// as both prefix and suffix is added twice, and suffixes get no separating space.
    /// </summary>
    string getName() {
        string name = "";
        foreach (var prefix in gemBuffList) {
            if(prefix.prefix)name += prefix.name + " ";
        }
       
        foreach (var buff in gemBuffList) {
            if (!buff.prefix && !buff.suffix) name += buff.name + " ";
        }

        foreach (var suffix in gemBuffList) {
            if(suffix.suffix)name += suffix.name;
        }
        this.name = name;
        return name;
    }
    int getMaxInscribedRunes() {
        int inscribedRuneSpaces = 0;
        foreach (var buff in gemBuffList) {
            inscribedRuneSpaces += buff.extraRuneSlots;
        }
        return inscribedRuneSpaces;
    }

    public override void generateModifiers(int treasureLevel, float magicFind, float baseChance) {

        float prefixRoll = UnityEngine.Random.Range(0,1.0f);
        float suffixRoll = UnityEngine.Random.Range(0, 1.0f);

        // Each roll succeeds on its own. With baseChance 0.1 and magicFind 0.2 each has a 30%
        // chance, and a sum of 1 or more always succeeds.
        bool prefixChance = prefixRoll <= (baseChance + magicFind);
        bool suffixChance = suffixRoll <= (baseChance + magicFind);
       

        if (prefixChance | suffixChance) {
            if (modManager) {
                    if (prefixChance) {
                        gemBuffList.Add(modManager.getPrefix(treasureLevel));
                        
                    }
                    if (suffixChance) {
                        gemBuffList.Add(modManager.getSuffix(treasureLevel));
                    }
                    Debug.Log("Generated a " + getName());
            } else {
                Debug.Log("WARN: Gem modManager is not set!");
            }
           
        }
    }
}
