/*
 * Chooses one weapon loadout for a creature and switches add-on items on and off. Start settles on
 * a 1-based active set, activates its objects and sets the matching animator flag. Update
 * refreshes a copy of that set and advances each add-on's timers.
 */
using UnityEngine;
using System.Collections.Generic;

public class AI_EquipmentManager : MonoBehaviour
{
    public CreatureBase creature;



    public List<childrenObject> addons = new List<childrenObject>();

    public List<itemCollection> collections = new List<itemCollection>();

    /// <summary>
    /// 1-based index into collections; when Start finds no enabled collection and this is still 0,
    /// a random set is chosen.
    /// </summary>
    public int activeSet = 0;

    public itemCollection currentActiveSet = default(itemCollection);

    void Start()
    {
        if(!hasSelectedSet())
        {
            if (activeSet == 0)
                activeSet = UnityEngine.Random.Range(1, collections.Count + 1);
            itemCollection ic = collections[activeSet - 1];
            ic.enabled = true;
            // itemCollection is a struct, so the changed copy must be written back or the enabled
            // flag is lost.
            collections[activeSet - 1] = ic;
        }
        creature.animCont.localAnimator.SetBool("weaponSet" + activeSet.ToString(), true);
        collections[activeSet - 1].enableLoadout();
    }

    void Update()
    {
        currentActiveSet = collections[activeSet - 1];
        foreach (childrenObject c in addons)
        {
            c.Update();
        }
    }


    /// <summary>
    /// Also sets activeSet to the first enabled collection's position plus one, overriding any
    /// preset value.
    /// </summary>
    public bool hasSelectedSet()
    {
        for (int i = 0; i < collections.Count; i++)
        {
            if (collections[i].enabled)
            {
                activeSet = (i + 1);
                return true;
            }

        }
        return false;
    }


    public void enableItemByName(string name)
    {
        // Only the first add-on with this name is affected; later duplicates are left alone.
        foreach (childrenObject child in addons)
        {
            if (child.name == name)
            {
                child.enableItem();
                break;
            }
        }
    }
    public void enableRandomItemByType(string type)
    {
        List<childrenObject> possibleChoices = new List<childrenObject>();
        foreach (childrenObject child in addons)
        {
            if (child.itemType == type)
                possibleChoices.Add(child);
        }
        enableRandomItem(possibleChoices);
    }

    public void enableRandomItem(List<childrenObject> list)
    {
        // An empty list, as when no add-on has the requested type, enables nothing.
        if (list.Count > 0)
            list[UnityEngine.Random.Range(0, list.Count)].enableItem();

    }
    public void enableItemByName(string name, float duration)
    {
        foreach (childrenObject child in addons)
        {
            if (child.name == name)
            {
                child.temporaryEnableItem(duration);
                break;
            }
        }
    }
}
