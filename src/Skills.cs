/*
 * Tracks experience for each named skill and turns it into a level through thresholds that grow
 * like a Fibonacci series. skillSet holds a fixed starting list and looks skills up by exact name,
 * both to add experience and to read levels.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class skill {
	public string name;
	public float expInSkill;

	public skill(string n, float exp) {
		name = n;
		expInSkill = exp;
	}
	public int getEffectiveSkillLevel() {
		float MaximumExpInChange = 500;
		float summ = 0;
		// Each pass returns i when exp is below the current threshold, then moves the thresholds
		// forward. Traced, the levels end at 500, 1000, 1500, 2500, 4000 and 6500 exp, so 1200 exp
		// is level 3.
		for (int i = 1; i < 200; ++i) {
			if (expInSkill < MaximumExpInChange + summ) return i;
			float tmp = summ;
			summ = MaximumExpInChange;
			MaximumExpInChange += tmp;
		}
		return -1;
	}
}

[System.Serializable]
public class attributeLevels {
	public float Strength = 10;
	public float Dexterity = 10;
	public float Intelligence = 10;
	public float Wisdom = 10;
	public float Constitution = 10;
	public float Charisma = 10;
}

[System.Serializable]
public class skillSet {

	public List<skill> currentSkillSet = new List<skill>();
	/// <summary>
	/// Every skill starts at 0 exp, which is level 1.
	/// </summary>
	public skillSet() {
		currentSkillSet.Clear();
		currentSkillSet.Add(new skill("Slashing", 0));
		currentSkillSet.Add(new skill("Piercing", 0));
		currentSkillSet.Add(new skill("Crushing", 0));
		currentSkillSet.Add(new skill("Swords", 0));
		currentSkillSet.Add(new skill("Maces", 0));
		currentSkillSet.Add(new skill("Polearms", 0));
		currentSkillSet.Add(new skill("Daggers", 0));
		currentSkillSet.Add(new skill("Axes", 0));
		currentSkillSet.Add(new skill("ShortWeapons", 0));
		currentSkillSet.Add(new skill("LongWeapons", 0));
		currentSkillSet.Add(new skill("Crossbows", 0));
		currentSkillSet.Add(new skill("Bows", 0));
		currentSkillSet.Add(new skill("Logging", 0));
		currentSkillSet.Add(new skill("Herbalism", 0));
		currentSkillSet.Add(new skill("Mining", 0));
		currentSkillSet.Add(new skill("Skinning", 0));
		currentSkillSet.Add(new skill("Butchering", 0));
		currentSkillSet.Add(new skill("Tailoring", 0));
		currentSkillSet.Add(new skill("Smithing", 0));
		currentSkillSet.Add(new skill("GemCutting", 0));
		currentSkillSet.Add(new skill("WeaponCrafting", 0));
		currentSkillSet.Add(new skill("ArmorCrafting", 0));
		currentSkillSet.Add(new skill("Brewing", 0));
		currentSkillSet.Add(new skill("Cooking", 0));
		currentSkillSet.Add(new skill("Carpentry", 0));
		currentSkillSet.Add(new skill("StoneCutting", 0));
	}
	/// <summary>
	/// Adds to the first skill with that exact name; an unknown name changes nothing.
	/// </summary>
	public void gainExpInSkill(string name, int amount) {
		for (int i = 0; i < currentSkillSet.Count; ++i) {
			if (currentSkillSet[i].name == name) {
				currentSkillSet[i].expInSkill += amount;
				return;
			}
		}
	}
	/// <summary>
	/// An unknown name gives 0, which getEffectiveSkillLevel never returns.
	/// </summary>
	public int getSkillLevel(string name) {
		for (int i = 0; i < currentSkillSet.Count; ++i) {
			if (currentSkillSet[i].name == name) {
				return currentSkillSet[i].getEffectiveSkillLevel();
			}
		}
		return 0;
	}
	/// <summary>
	/// Logs one line per skill with its level and raw exp.
	/// </summary>
	public void debugSkillSet() {
		for (int i = 0; i < currentSkillSet.Count; ++i) {
			Debug.Log(currentSkillSet[i].name + " is level " + currentSkillSet[i].getEffectiveSkillLevel().ToString()
			+ " and has " + currentSkillSet[i].expInSkill.ToString() + " exp.");
		}
	}
}
