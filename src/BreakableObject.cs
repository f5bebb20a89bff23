/*
 * Gives an object hit points that hits reduce, with a random hit sound on each hit. Once HP
 * reaches zero it plays a break sound, spawns a debris object and destroys itself. Each sound
 * comes from a clone of the TAS template with a tempAudioSource added and given a random clip.
 */
using UnityEngine;


public class BreakableObject : damagableGameObject
{
    public GameObject gibbedObject;
    public Renderer meshRend;
    public Rigidbody rb;
    public GameObject TAS; ///tempAudioSource for faster generation of the sound effects

    public AudioClip[] HitSoundClips;
    public AudioClip[] BreakSoundClips;

    public bool debugThis = false;
    // Start is called before the first frame update
    void Start()
    {
        curHP = maxHP;
    }

    // Update is called once per frame
    void Update()
    {
        
        // Breaking is checked here, not in TakeDamage, so it happens on the next Update after
        // lethal damage. The sound and debris come first because they use this transform's
        // position.
        if(curHP <= 0)
        {
            playBreakSound();
            spawnGibs();
            destroyThisGO();
        }
    }

    public override void TakeDamage(int amount, string where)
    {
        // The hit sound plays even for a negative amount, which changes no HP.
        playHitSound();
        if (amount >= 0)
        {
            if (debugThis)
                Debug.Log("Breakable::TakeDamage(int):  " + this.transform.name + " is taking " + amount + " damage.");
            curHP -= amount;
        }
    }

    public override void TakeDamage(sDamage damageByType, string description)
    {
        // A zero damage field is filled from the typed components before it is compared or
        // subtracted.
        if (damageByType.damage == 0) damageByType.damage = damageByType.TypeToDamage();
        playHitSound();
        if (damageByType.damage >= 0)
        {
            if (debugThis)
                Debug.Log("Breakable::TakeDamage(sDamage)  " + this.transform.name + " is taking " + damageByType.damage + " damage.");
            curHP -= damageByType.damage;
        }
    }


    protected void destroyThisGO()
    {
        DestroyImmediate(this.gameObject);

    }

    protected void playHitSound()
    {
        // An empty clip array skips the sound, and then no clone of TAS is created.
        if (HitSoundClips.Length > 0)
        {
            GameObject tmpTAS = GameObject.Instantiate(TAS, this.transform.position, Quaternion.identity);
            tempAudioSource TAS_controller = tmpTAS.AddComponent<tempAudioSource>();
            TAS_controller.clip = HitSoundClips[Random.Range(0, HitSoundClips.Length)];
        }

    }
    protected void playBreakSound()
    {
        if (BreakSoundClips.Length > 0)
        {
            GameObject tmpTAS = GameObject.Instantiate(TAS, this.transform.position, Quaternion.identity);
            tempAudioSource TAS_controller = tmpTAS.AddComponent<tempAudioSource>();
            TAS_controller.clip = BreakSoundClips[Random.Range(0, BreakSoundClips.Length)];
        }

    }

    /// <summary>
    /// Nothing is spawned when no debris object is assigned.
    /// </summary>
    protected void spawnGibs()
    {
        if (gibbedObject != null)
        {
            GameObject.Instantiate(gibbedObject, this.transform.position, Quaternion.identity);
        }
    }

}
