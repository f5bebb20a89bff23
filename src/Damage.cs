/*
 * Splits a total damage amount into seven typed parts using a fractional profile, scales each part
 * down by resistances, and sums the parts again. A caller sets sDamage.damage, calls damageToType
 * with an attack profile, then applyDamageReduction with a resistance profile, and reads the
 * result from TypeToDamage. Those steps leave damage unchanged, so it still holds the total before
 * the split.
 */
using UnityEngine;
using System;

/// <summary>
/// Per-type fractions, used both as an attack split and as resistances; nothing here makes them sum
/// to 1.
/// </summary>
[Serializable]
public struct pDamage {
	public float pPiercing;
	public float pCrushing;
	public float pSlashing;
	public float pFire;
	public float pCold;
	public float pElectric;
	public float pPoison;

	public static pDamage operator+(pDamage a, pDamage b) {
		pDamage temp = new pDamage();
		temp.pPiercing = a.pPiercing + b.pPiercing;
		temp.pCrushing = a.pCrushing + b.pCrushing;
		temp.pSlashing = a.pSlashing + b.pSlashing;
		temp.pFire = a.pFire + b.pFire;
		temp.pCold = a.pCold + b.pCold;
		temp.pElectric = a.pElectric + b.pElectric;
		temp.pPoison = a.pPoison + b.pPoison;
		return temp;
	}
}
[Serializable]
public class sDamage {
	public int damage;
	public int piercing;
	public int crushing;
	public int slashing;
	public int fire;
	public int cold;
	public int electric;
	public int poison;

	public sDamage() {
		damage = 0;
		piercing = 0;
		crushing = 0;
		slashing = 0;
		fire = 0;
		cold = 0;
		electric = 0;
		poison = 0;
	}

	/// <summary>
	/// Each part is its fraction times damage, truncated to int. Example: damage 100 with pSlashing
	/// 0.75 and pFire 0.25 gives slashing 75, fire 25 and 0 for the rest.
	/// </summary>
	public void damageToType(pDamage profile){
		piercing = (int)(profile.pPiercing * damage);
		crushing = (int)(profile.pCrushing * damage);
		slashing = (int)(profile.pSlashing * damage);
		fire = (int)(profile.pFire * damage);
		cold = (int)(profile.pCold * damage);
		electric = (int)(profile.pElectric * damage);
		poison = (int)(profile.pPoison * damage);
	}
	public int TypeToDamage() {
		return piercing + crushing + slashing + fire + cold + electric + poison;
	}
	
	/// <summary>
	/// Changes this instance and returns the same object. Continuing the example with effectiveness
	/// 1 and resistances of 0.5 for slashing and 0 for fire, slashing becomes floor(37.5) = 37 and
	/// fire stays 25, so TypeToDamage gives 62.
	/// </summary>
	public sDamage applyDamageReduction(float effectiveness, pDamage profile) {
		piercing = (int)Math.Floor(piercing * (effectiveness * (1 - profile.pPiercing)));
		crushing = (int)Math.Floor(crushing * (effectiveness * (1 - profile.pCrushing)));
		slashing = (int)Math.Floor(slashing * (effectiveness * (1 - profile.pSlashing)));
		fire = (int)Math.Floor(fire * (effectiveness * (1 - profile.pFire)));
		cold = (int)Math.Floor(cold * (effectiveness * (1 - profile.pCold)));
		electric = (int)Math.Floor(electric * (effectiveness * (1 - profile.pElectric)));
		poison = (int)Math.Floor(poison * (effectiveness * (1 - profile.pPoison)));
		return this;
	}

	/// <summary>
	/// Builds a new instance and leaves both operands unchanged; the damage totals are added too.
	/// </summary>
	public static sDamage operator +(sDamage a, sDamage b) {
		sDamage temp = new sDamage();
		temp.damage = a.damage + b.damage;
		temp.piercing = a.piercing + b.piercing;
		temp.crushing = a.crushing + b.crushing;
		temp.slashing = a.slashing + b.slashing;
		temp.fire = a.fire + b.fire;
		temp.cold = a.cold + b.cold;
		temp.electric = a.electric + b.electric;
		temp.poison = a.poison + b.poison;
		return temp;
	}
	public sDamage(sDamage a) {
		this.damage = a.damage;
		this.piercing = a.piercing;
		this.crushing = a.crushing;
		this.slashing = a.slashing;
		this.fire = a.fire;
		this.cold = a.cold;
		this.electric = a.electric;
		this.poison = a.poison;
	}

	public override string ToString() {
		return string.Format("Total={0}, pierce={1}, crush={2}, slash={3}, fire={4}, cold={5}, elec={6}, poison={7}",
			damage, piercing, crushing, slashing, fire, cold, electric, poison);
	}
}
