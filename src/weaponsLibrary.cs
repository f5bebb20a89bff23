/*
 * Loads weapon definitions from a JSON list in StreamingAssets into a static name-keyed table
 * before the first scene loads, and serves lookups from it. The XR grab interactable, on a grab by
 * a tagged hand, records the character as owner, picks that hand's attach point, stores itself as
 * that hand's item and parents to the hand; on release by the recorded owner it clears those
 * links.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Rendering;

public static class weaponsLibrary
{
    private static Dictionary<string, WeaponData> weapons = new Dictionary<string, WeaponData>();

    /// <summary>
    /// Runs once before the first scene loads, so lookups made in any Awake already see the table.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void PreloadWeapons()
    {
        string path = Path.Combine(Application.streamingAssetsPath, "weapons.json");
        LoadWeapons(path);
    }

    public static void LoadWeapons(string jsonPath)
    {
        if (!File.Exists(jsonPath))
        {
            Debug.LogError("Weapons JSON not found: " + jsonPath);
            return;
        }

        string json = File.ReadAllText(jsonPath);
        List<WeaponData> loaded = JsonConvert.DeserializeObject<List<WeaponData>>(json);

        // The table is emptied only after the file was read, so a missing file leaves earlier
        // weapons in place; on reload, entries absent from the new file disappear.
        weapons.Clear();
        foreach (WeaponData weapon in loaded)
        {
            // Keys are case-sensitive names; a later entry with the same name replaces an earlier
            // one.
            weapons[weapon.baseData.name] = weapon;
        }

        Debug.Log("Loaded " + weapons.Count + " weapons into library.");
    }

    public static WeaponData GetWeapon(string name)
    {
        if (weapons.TryGetValue(name, out WeaponData weapon))
            return weapon;

        Debug.LogWarning("Weapon not found: " + name);
        // Unknown names log a warning and give default(WeaponData) instead of throwing.
        return default(WeaponData);
    }

    public static List<WeaponData> GetAllWeapons()
    {
        // Returns a fresh list, so callers can add or remove entries without touching the table.
        return new List<WeaponData>(weapons.Values);
    }
}

public class XRGrabInteractableTwoAttachPoints : UnityEngine.XR.Interaction.Toolkit.XRGrabInteractable
{
    public Transform leftAttachPoint;
    public Transform rightAttachPoint;
    public Item item;
    public void Start()//The below overriden functions deal with the changing of attach points on the vr hands.
    {
        item=gameObject.GetComponent<Item>();
    }

    protected override void OnSelectEntered(UnityEngine.XR.Interaction.Toolkit.SelectEnterEventArgs args)
    {
        var interactor = args.interactorObject.transform;
        playerCharacterLinks pcl = interactor.GetComponent<playerCharacterLinks>();
        // An interactor without playerCharacterLinks, or with neither hand tag, changes nothing
        // here but still reaches the base grab.
        if(pcl!=null)
        {
            if (interactor.CompareTag("leftHand"))
            {
                item.data.owner=pcl.character.characterName;
                // attachTransform is set before the base grab logic runs so the chosen hand's
                // point is used.
                attachTransform = leftAttachPoint.transform;
                pcl.character.leftHandItem=item;
                Weapon w = item.GetComponent<Weapon>();
                if(w!=null)
                    w.playerObject=pcl.character.transform;
                gameObject.transform.SetParent(interactor);
            }
            else if (interactor.CompareTag("rightHand"))
            {
                item.data.owner=pcl.character.characterName;
                attachTransform = rightAttachPoint.transform;
                pcl.character.rightHandItem=item;
                Weapon w = item.GetComponent<Weapon>();
                if(w!=null)
                    w.playerObject=pcl.character.transform;
                gameObject.transform.SetParent(interactor);
            }
        }
        else
        {
            Debug.Log("ERROR: Player Character Links not defied for player's interaction!");
        }
        
        base.OnSelectEntered(args);
    }

    protected override void OnSelectExited(UnityEngine.XR.Interaction.Toolkit.SelectExitEventArgs args)
    {
        playerCharacterLinks pcl = args.interactorObject.transform.GetComponent<playerCharacterLinks>();
        if(pcl!=null)
        {
            // The owner is cleared only when the releasing character is the recorded owner.
            // base.OnSelectExited runs for every release.
            if(item.data.owner==args.interactorObject.transform.GetComponent<playerCharacterLinks>().character.characterName)
            {
                item.data.owner=null;
                //ensure we unparent this:
                transform.SetParent(null);
                Weapon w = item.GetComponent<Weapon>();
                if(w!=null)
                    w.playerObject=null;
            }
        }
        base.OnSelectExited(args);
    }
}
