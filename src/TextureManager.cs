/*
 * Holds named sets of wood materials for face, end grain and bark, and hands out a random material
 * for a wood name and surface through one scene-persistent TextureManager.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class woodTexture
{
    public string name;
    public List<Material> woodFace;
    public List<Material> endGrain;
    public List<Material> woodBark;

    public Material getTextureFromList(List<Material> list)
    {
        if (list.Count > 0)
        {
            // Integer Random.Range excludes its upper bound, so any index from 0 to Count-1 can
            // come back; an empty list yields null.
            return list[Random.Range(0, list.Count)];
        }
        else return null;
    }
}

public class TextureManager: MonoBehaviour
{
    public static TextureManager Instance { get; private set; }
    public List<woodTexture> woodTextureMap = new List<woodTexture>();


    /// <summary>
    /// The first manager to wake becomes Instance and survives scene loads; any later one destroys
    /// its whole GameObject.
    /// </summary>
    void Awake()
    {
        // Singleton pattern: Only allow one instance of TextureManager
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject); // Keep TextureManager persistent between scenes
    }

    public woodTexture getWoodTextureByName(string name)
    {
        for (int i = 0; i < woodTextureMap.Count; i++)
        {
            // Names match case-insensitively, so "Gum" finds an entry named "gum"; the first match
            // wins.
            if (woodTextureMap[i].name.ToLower() == name.ToLower())
                return woodTextureMap[i];
        }
        return null;
    }

    public Material getWoodenMaterialByNameAndLocation(string name, string location)
    {
        woodTexture wt = getWoodTextureByName(name);
        if (wt == null)
            return null;

        // Only "face", "bark" and "end" in any case are recognised; any other location gives null.
        switch (location.ToLower())
        {
            case "face":
                return wt.getTextureFromList(wt.woodFace);
            case "bark":
                return wt.getTextureFromList(wt.woodBark);
            case "end":
                return wt.getTextureFromList(wt.endGrain);
        }
        return null;
    }
}
