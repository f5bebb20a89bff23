/*
 * Weapon combat logic: a hit timer that limits how often damage is dealt, swing speed measured
 * against the player, and charge zones that unlock skills. Each frame the weapon advances its
 * interval timer and runs the grace logic. While its collider stays in a leftZone, rightZone or
 * overheadZone trigger, that zone's charge grows and all others are zeroed. The latest powerup
 * reached in that zone's list becomes skillToUse. GetSDamage rolls damage only once the timer has
 * triggered; a held skill multiplies the roll, adds typed damage and is spent on that call.
 */
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using static UnityEngine.GraphicsBuffer;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// Timer whose length grows by half while delayed: with timerLength 0.5, a delayed timer fires at
/// 0.75 s.
/// </summary>
[System.Serializable]
public class weaponTimer : Timer
{
    public bool isDelayed = false;
    public weaponTimer() : base() { }            // Default constructor
    public weaponTimer(float length) : base(length) { } // Custom constructor
    
    public override string ToString()
    {
        return $"Timer: {timer:F2}/{GetEffectiveLength():F2} (Delayed: {isDelayed})";
    }
    /// <summary>
    /// Counting stops at the effective length, but a delay set after that raises the length and
    /// counting resumes.
    /// </summary>
    public void Update(float delta)
    {
        float effectiveLength = GetEffectiveLength();
        if (timer < effectiveLength)
            timer += delta;
    }

    /// <summary>
    /// Firing clears the delay but not the count, so it keeps returning true until reset is called
    /// after the hit is used.
    /// </summary>
    public bool isTriggered()
    {
        if (timer >= GetEffectiveLength())
        {
            isDelayed = false;
            return true;
        }

        return false;
    }

    private float GetEffectiveLength()
    {
        return isDelayed ? timerLength * 1.5f : timerLength;
    }

    public void reset()
    {
        timer = 0f;
        isDelayed = false;
    }
}
[System.Serializable]
public class weaponPowerUp
{
    public string name;
    public float powerupTime;
    public float graceTime;
    public float cooldownTime;
    public float useByTime;
    public bool usedInSwing;
    public bool usedByTrigger;
    public List<string> skills;
    public damageModifier dmgMod;
    public ParticleSystem particleSystem;
    public AudioClip readySound;
    public AudioClip expiredSound;
}




/// <summary>
/// Charge time in seconds per zone; powerup keeps at most one of them above zero. graceTimer counts
/// time spent outside the zones.
/// </summary>
[System.Serializable]
public struct powerupTracking
{

    public float leftChargeProgress;
    public float rightChargeProgress;
    public float overheadChargeProgress;
    public Timer graceTimer;

    public void Reset()
    {
        leftChargeProgress = 0.0f;
        rightChargeProgress = 0.0f;
        overheadChargeProgress = 0.0f;
        graceTimer.reset();
    }
    public string getActiveZone()
    {
        // Checked in order left, right, overhead; the first positive charge wins.
        if (leftChargeProgress > 0) return "left";
        if (rightChargeProgress > 0) return "right";
        if (overheadChargeProgress > 0) return "overhead";
        return "none";
    }
    public float getZoneProgress(string zone)
    {
        if (zone == "left") return leftChargeProgress;
        if (zone == "right") return rightChargeProgress;
        if (zone == "overhead") return overheadChargeProgress;
        return 0;
    }

    /// <summary>
    /// Stacks and cycles powerups based on time passed.
    /// </summary>
    /// <param name="map">the powerup map holding the powerup lists of each zone</param>
    /// <param name="zone">the zone whose charge progress is used</param>
    /// <returns></returns>
    public weaponPowerUp getCurrentPowerupFromMap(powerupMap map, string zone)
    {
        // An unknown zone leaves the list empty and returns null. Here the charge must exceed the
        // running threshold: with times 1 and 2, exactly 3 s still yields the first powerup and
        // 3.5 s yields the second.
        List<weaponPowerUp> myPowerups = new List<weaponPowerUp>();
        if (zone == "left") myPowerups = map.leftChargeZone;
        if (zone == "right") myPowerups = map.rightChargeZone;
        if (zone == "overhead") myPowerups = map.overheadChargeZone;
        float powerupCounter = 0;
        weaponPowerUp toReturn = null;
        for (int i = 0; i < myPowerups.Count; i++)
        {
            if (getZoneProgress(zone) > powerupCounter + myPowerups[i].powerupTime)
            {
                toReturn = myPowerups[i];
                powerupCounter += myPowerups[i].powerupTime;
            }

        }
        return toReturn;
    }
}

[System.Serializable]
public class Weapon : Item
{
    public string keyStat;
    public skillSet competencySkills;
    
    public int minDamage = 3;
    public int maxDamage = 6;
    public float damageDelay = 0.5f;
    public damageToArmorBonuses vsArmorBonuses;
    public float crit15Chace; 

    /// <summary>
    /// Start sets its length to damageDelay; delayNextAttack stretches it by half for one hit.
    /// </summary>
    public weaponTimer damageIntervalTimer;
    public Rigidbody rb;

    /// <summary>
    /// Units per second of the weapon's motion in playerObject's local space, updated each frame.
    /// </summary>
    protected float speed = 0;
    public bool overrideSpeedRequirement = false;
    public bool isAIWeapon = false;
    public bool debugWeapon = false;

    public pDamage damageProfile;

    public powerupMap powerups;
    /// <summary>
    /// This is a struct, so its fields and Reset are changed through this field directly; a copy in
    /// a local would change only the copy.
    /// </summary>
    [ReadOnly]
    public powerupTracking powerupTracking;
    [ReadOnly]
    public bool inPowerupArea = false;

    /// <summary>
    /// Set by updateSkillToUse from zone charge. Cleared by one empowered hit, or when its
    /// graceTime runs out outside the zones.
    /// </summary>
    public weaponPowerUp skillToUse;


    public Transform playerObject;
    private Vector3 lastLocalPos;
    private bool initialized = false;
    


    // Start is called before the first frame update
    void Start()
    {
        rb = gameObject.GetComponent<Rigidbody>();
        if (loadFromData)
        {
            WeaponData stats = weaponsLibrary.GetWeapon(data.name);
            // An unknown name gives the default, whose baseData is null: the weapon keeps its own stats.
            if (stats.baseData != null)
            {
                keyStat = stats.keyStat;
                minDamage = stats.minDamage;
                maxDamage = stats.maxDamage;
                damageDelay = stats.damageDelay;
                crit15Chace = stats.crit15Chace;
                vsArmorBonuses = stats.vsArmorBonuses;
                damageProfile = stats.damageProfile;
            }
        }
        damageIntervalTimer.timerLength = damageDelay;
        // The grace timer has no end, so it counts for as long as the weapon stays out of the zones:
        // a skill's graceTime may be longer than the 2 s charge clear.
        powerupTracking.graceTimer.timerLength = Mathf.Infinity;
    }

    // Update is called once per frame
    void Update()
    {
        if (playerObject != null)
        {
            // Measuring in the player's local space keeps movement of the whole player out of the
            // speed: 0.1 units in a 0.02 s frame gives 5.
            Vector3 currentLocalPos = playerObject.InverseTransformPoint(transform.position);

            if (!initialized)
            {
                // The first frame only stores a baseline, so speed starts at 0 instead of jumping
                // from an unset position.
                lastLocalPos = currentLocalPos;
                initialized = true;
                speed = 0f;
            }
            else
            {
                Vector3 delta = currentLocalPos - lastLocalPos;
                speed = delta.magnitude / Time.deltaTime;
                lastLocalPos = currentLocalPos;
            }
        }

        damageIntervalTimer.Update(Time.deltaTime);
        updatePowerup();
    }

    public float getSpeed() {
        return speed;
    }


    public int getRandomDamage() {
        if (damageIntervalTimer.isTriggered())
        {
           
            damageIntervalTimer.reset();
            // The integer Range excludes its upper end: minDamage 3 and maxDamage 6 roll 3 to 5.
            // Between intervals the call returns 0 and leaves the timer running.
            int damage = UnityEngine.Random.Range(minDamage, maxDamage);
            if (debugWeapon) Debug.Log("Weapon dealing damage: " + damage);
            return damage;
        }
        else return 0;
    }
    void updatePowerup()
    {
        if (!inPowerupArea)
        {
            // Each OnTriggerStay in a zone calls powerup, whose Reset zeroes this timer, so it
            // measures time since the weapon last touched a zone.
            powerupTracking.graceTimer.Update(Time.deltaTime);

            // A held skill is dropped after its own graceTime. Without a skill, all charge is
            // cleared after 2 s. The clear zeroes the grace timer, so it waits until no skill is held.
            if (skillToUse != null && powerupTracking.graceTimer.timer >= skillToUse.graceTime)
            {
                skillToUse = null;
            }
            else if (skillToUse == null && powerupTracking.graceTimer.timer >= 2)
            {
                powerupTracking.Reset();
            }
            }
    }
    
    // The engine sends these while the weapon's collider overlaps a trigger. Only the zones that
    // powerup expects make a power-up area.
    void OnTriggerStay(Collider other)
    {
        if (!isChargeZone(other.name)) return;
        inPowerupArea = true;
        powerup(other.name, Time.deltaTime);
    }

    void OnTriggerExit(Collider other)
    {
        if (isChargeZone(other.name)) inPowerupArea = false;
    }

    bool isChargeZone(string zoneName)
    {
        return zoneName == "leftZone" || zoneName == "rightZone" || zoneName == "overheadZone";
    }

    public void delayNextAttack()
    {
        // Only the next hit waits 1.5 times damageDelay; the delay clears when the timer fires or
        // is reset.
        damageIntervalTimer.isDelayed = true;
    }
    public sDamage GetSDamage() {
        Debug.Log("A");
       
       // Without a skill, damage is rolled only when the interval timer has fired. Otherwise 0
       // still passes through damageToType with damageProfile.
       if (skillToUse == null)
        {
            Debug.Log("B1");
            sDamage damageToSend = new sDamage();
            if (damageIntervalTimer.isTriggered())
            {
                Debug.Log("C1");
                damageToSend.damage = UnityEngine.Random.Range(minDamage, maxDamage);
                damageIntervalTimer.reset();
            }
            else
            {
                Debug.Log("C2");
                damageToSend.damage = 0;
            }
            damageToSend.damageToType(damageProfile);

            return damageToSend;
        } 
       
        else return GetEmpoweredDamage();
        
        
    }
    public sDamage GetEmpoweredDamage()
    {
        sDamage damageToSend = new sDamage();
        if (damageIntervalTimer.isTriggered()) {
            
            damageToSend.damage = UnityEngine.Random.Range(minDamage, maxDamage);
            // The skill's multiplier truncates toward zero: a roll of 5 with multiplier 1.5 gives
            // 7.
            damageToSend.damage = (int)(damageToSend.damage * skillToUse.dmgMod.multiplier);
            damageIntervalTimer.reset();
        }
        else damageToSend.damage = 0;

        // The skill is spent on this call even when the timer has not fired. The zero roll still
        // gets the skill's extra type profile and flat typed damage, and skillToUse is cleared.
        // Requires skillToUse to be set.
        damageToSend.damageToType(damageProfile + skillToUse.dmgMod.extraDamageByType);
        damageToSend += skillToUse.dmgMod.extraBaseDamageByType;
        
        if(skillToUse.particleSystem != null)
        {
            // Emission is turned off because the skill is being consumed.
            ParticleSystem.EmissionModule emission = skillToUse.particleSystem.emission;
            emission.enabled = false;
        }

        skillToUse = null;
        return damageToSend;
    }

   

    public void powerup(string area, float time)
    {
        // Only the named zone's charge grows. Reset zeroes the other zones and the grace timer, so
        // moving from left to right restarts charge at one frame. An unknown area changes nothing.
        float chargeUpTime = 0;
        switch (area)
        {
            case "leftZone":
                chargeUpTime = powerupTracking.leftChargeProgress + Time.deltaTime;
                powerupTracking.Reset();
                powerupTracking.leftChargeProgress = chargeUpTime;
                updateSkillToUse(powerups.leftChargeZone, powerupTracking.leftChargeProgress);
                break;
            
            case "rightZone":
                chargeUpTime = powerupTracking.rightChargeProgress + Time.deltaTime;
                powerupTracking.Reset();
                powerupTracking.rightChargeProgress = chargeUpTime;
                updateSkillToUse(powerups.rightChargeZone, powerupTracking.rightChargeProgress);
                break;
            
            case "overheadZone":
                chargeUpTime = powerupTracking.overheadChargeProgress + Time.deltaTime;
                powerupTracking.Reset();
                powerupTracking.overheadChargeProgress = chargeUpTime;
                updateSkillToUse(powerups.overheadChargeZone, powerupTracking.overheadChargeProgress);
                break;
        }
    }

    public weaponPowerUp getPowerUpFromList(List<weaponPowerUp> powerups, float time)
    {

        float powerupCounter = 0;
        weaponPowerUp toReturn = null;
        for (int i = 0; i < powerups.Count; i++)
        {
           
            // Powerup times add up as thresholds, reached with at least that much charge: times 1
            // and 2 unlock the first at 1 s and the second at 3 s. An entry not yet reached adds
            // nothing, so with times 3 then 1 a 2 s charge yields the second.
            if (time >= powerupCounter + powerups[i].powerupTime)
            {

                toReturn = powerups[i];
                powerupCounter += (powerups[i].powerupTime);
            }
           
        }
        return toReturn;
    }

    public void updateSkillToUse(List<weaponPowerUp> powerups, float time)
    {
        weaponPowerUp mySkill = getPowerUpFromList(powerups, time);
       // Particles are switched on only when the chosen skill changes, not on every frame spent in
       // the zone.
       if (mySkill != skillToUse)
        {
            skillToUse = mySkill;
            if(skillToUse != null && skillToUse.particleSystem != null)
            {
                ParticleSystem.EmissionModule emission = skillToUse.particleSystem.emission;
                emission.enabled = true;
            }
        }
    }



}
