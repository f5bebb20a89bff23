/*
 * Swaps the wood materials on listed renderers for ones chosen from the TextureManager.
 * structureBuilding gets the manager and passes it to each prefabWoodMaterialMap, which classes
 * each renderer slot as face, bark or end by material name and asks the manager for a random
 * replacement of its materialType. Slots with no match or no replacement keep their material and
 * log the candidate names.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class prefabWoodMaterialMap
{
    public string materialType; // "stringybark", "gum", etc.
    public Renderer renderer;   // Reference to the object's renderer
    public List<Material> face;
    public List<Material> bark;
    public List<Material> end;

    /// <summary>
    /// Cleans a material name by removing "(Instance)" and trimming whitespace.
    /// </summary>
    /// <param name="name">Original material name</param>
    /// <returns>Cleaned name</returns>
    string CleanMaterialName(string name)
    {
        // Null or empty names give an empty string so the Replace call below never sees null.
        if (string.IsNullOrEmpty(name)) return "";
        // Runtime material copies carry a " (Instance)" suffix, so "Gum Bark (Instance)" cleans to
        // "Gum Bark" and matches the asset.
        return name.Replace(" (Instance)", "").Trim();
    }

    /// <summary>
    /// Compares material names by cleaning them first.
    /// </summary>
    /// <param name="matA">Material A</param>
    /// <param name="matB">Material B</param>
    /// <returns>True if cleaned names match</returns>
    bool NameMatches(Material matA, Material matB)
    {
        if (matA == null || matB == null) return false;
        return string.Equals(CleanMaterialName(matA.name), CleanMaterialName(matB.name), System.StringComparison.OrdinalIgnoreCase);
    }

    public void fillMaterial(TextureManager manager)
    {
        if (renderer == null)
        {
            Debug.LogWarning("Renderer missing for " + materialType);
            return;
        }

        // At runtime renderer.materials hands back per-renderer copies, leaving shared assets
        // alone; in the editor sharedMaterials is read instead. Either way the array is a copy and
        // must be assigned back at the end.
        Material[] materials = Application.isPlaying ? renderer.materials : renderer.sharedMaterials;

        for (int i = 0; i < materials.Length; i++)
        {
            Material oldMat = materials[i];
            Material replacement = null;

            // Lists are tested in order face, bark, end, so a material named in several lists is
            // treated as the first one found.
            if (face.Exists(f => NameMatches(oldMat, f)))
                replacement = manager.getWoodenMaterialByNameAndLocation(materialType, "face");
            else if (bark.Exists(b => NameMatches(oldMat, b)))
                replacement = manager.getWoodenMaterialByNameAndLocation(materialType, "bark");
            else if (end.Exists(e => NameMatches(oldMat, e)))
                replacement = manager.getWoodenMaterialByNameAndLocation(materialType, "end");

            // A null replacement covers both no name match and the manager having no entry or an
            // empty list for this wood.
            if (replacement != null)
            {
                materials[i] = replacement;
                Debug.Log($"[{renderer.name}] Replaced '{oldMat.name}' with '{replacement.name}'");
            }
            else
            {
                Debug.LogWarning($"Could not find match for '{oldMat.name}' in lists for '{materialType}'.\n" +
                    $"-- Face Materials --\n{GetMaterialNamesFromList(face)}" +
                    $"-- Bark Materials --\n{GetMaterialNamesFromList(bark)}" +
                    $"-- End Materials --\n{GetMaterialNamesFromList(end)}");
            }
        }

        if (Application.isPlaying)
            renderer.materials = materials; // Safe at runtime
        else
            renderer.sharedMaterials = materials; // Editor-safe
    }

    public string GetMaterialNamesFromList(List<Material> list)
    {
        if (list == null || list.Count == 0)
            return "(empty)\n";

        string result = "";
        foreach (var mat in list)
            result += (mat ? CleanMaterialName(mat.name) : "(null)") + "\n";

        return result;
    }
}

public class structureBuilding:MonoBehaviour
{
    public TextureManager texture_manager;
    public List<prefabWoodMaterialMap> woodPrefabMap;


    void Start()
    {
        // An unassigned manager is looked up in the scene here; RefreshAllMaterials does no such
        // lookup.
        if (texture_manager == null)
            texture_manager = FindObjectOfType<TextureManager>();

        if (texture_manager == null)
        {
            Debug.LogError("TextureManager not found in scene!");
            return;
        }

        foreach (var item in woodPrefabMap)
        {
            item.fillMaterial(texture_manager);
        }
    }


    public void RefreshAllMaterials()
    {
        if (texture_manager == null)
        {
            Debug.LogWarning("TextureManager not assigned!");
            return;
        }

        foreach (var map in woodPrefabMap)
        {
            map.fillMaterial(texture_manager);
        }

        Debug.Log("All materials refreshed!");
    }
}
