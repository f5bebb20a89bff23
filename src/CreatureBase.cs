using UnityEngine;
using UnityEngine.AI;


public class CreatureBase : damagableGameObject
{

    private attributeLevels attributes;

    public float maxMoveSpeed;
    public float maxTurnSpeed;

    public int difficulty = 1;    //value on a scale from weakest to strongest.
    public int totalExperience = 100; //amount of XP given to a player who kills this creature. 

    private skillSet skills;

    public AItype AI_method;

    public AnimatorController animCont;

    public SoundController soundController;

    public AI_EquipmentManager equipmentManager;

    public NavMeshAgent agent;

    private float TickLastUpdated;







    // Start is called before the first frame update
    void Start()
    {
        skills = new skillSet();
        attributes = new attributeLevels();
        agent.speed = maxMoveSpeed;
        TickLastUpdated = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        // Every 30 seconds a living creature regenerates, while a dead one is destroyed. Death is
        // therefore only cleaned up at a tick.
        if (Time.time - TickLastUpdated >= 30.0f)
        {
            if (!isDead())
            {
                doTick();
                TickLastUpdated = Time.time;
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
    }

    private void doTick()
    {
        // Regeneration is capped at maxHP. For example, 95 + 10 against a max of 100 becomes 100.
        curHP += baseRegen;
        if (curHP > maxHP)
            curHP = maxHP;
    }

    public override void TakeDamage(int amount, string description)
    {
        // Zero damage and hits on a corpse are ignored, so the death animation plays only once.
        if (amount != 0 && !isDead())
        {
            takeDamage(amount);
            if (isDead())
            {
                Debug.Log(this.gameObject.name + " needs to play the animation for die");
                //autostop the navmeshagent
                agent.enabled = false;
                animCont.findAndPlayAnimationClip("die");
                soundController.PlayRandomClipByDescription("die");
            }
            else
            {
                Debug.Log(this.gameObject.name + " needs to play the animation for takeDamage&" + description);
                animCont.findAndPlayAnimationClip("takeDamage&" + description);
                soundController.PlayRandomClipByDescription("takeDamage");
            }


        }
    }

    public override void TakeDamage(sDamage damageByType, string description)
    {
        // This must run before damage is read: a hit that gives only typed components takes their
        // sum as its damage.
        if (damageByType.damage == 0) damageByType.damage = damageByType.TypeToDamage(); //elemental damage added at the end
        if (damageByType.damage != 0 && !isDead())
        {
            takeDamage(damageByType.damage);
            if (isDead())
            {
                Debug.Log(this.gameObject.name + " needs to play the animation for die");
                //autostop the navmeshagent
                agent.enabled = false;
                animCont.findAndPlayAnimationClip("die");
                soundController.PlayRandomClipByDescription("die");
            }
            else
            {
                Debug.Log(this.gameObject.name + " needs to play the animation for takeDamage&" + description);
                animCont.findAndPlayAnimationClip("takeDamage&" + description);
                soundController.PlayRandomClipByDescription("takeDamage");
            }

        }

    }

    public int getMeleeBonusDMG() //(strength / 2) = bonus damage
    {
        // Strength is halved and rounded down. For example, 7 gives 3.
        return (int)Mathf.Floor(attributes.Strength / 2f);
    }








}
