/*
 * Picks a dungeon section transform at random, weighted by each section's chance and optionally
 * limited to one theme. The chosen section's rotation correction comes back through the ref
 * argument.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SectionManager
{

    public List<DungeonSection> sections = new List<DungeonSection>();

    /// <summary>
    /// Cached sum of chances. It is rebuilt only when it is 0 or the list length differs from
    /// numSections, so editing a chance without changing the count keeps the old sum.
    /// </summary>
    protected float TotalChances = 0;
    protected int numSections = 0;
    private float calcTotalChances()
    {
        if (TotalChances == 0 || sections.Count != numSections)
        {
            numSections = sections.Count;
            TotalChances = 0;
            for (int i = 0;i<sections.Count;i++)
            {
                TotalChances += sections[i].chance;
            }
        }
        return TotalChances;
    }

    public Transform getRandomSection(ref Vector3 v)
    {
        // The first section whose running sum reaches the roll wins. Example: chances 1 and 3 give
        // a total of 4, and a roll of 2.5 passes section 0 (sum 1) and picks section 1 (sum 4).
        float Chance = Random.Range(0, calcTotalChances());
        float tmp = 0;
        for (int i = 0; i < sections.Count; i++)
        {
            tmp += sections[i].chance;
            if (tmp >= Chance)
            {
                v = sections[i].RotationCorrection;
                return sections[i].t;
            }
        }
        // If the loop finds nothing, v keeps the value passed in; an empty list throws here.
        return sections[0].t;
    }
    public Transform getRandomSection(ref Vector3 v, string theme)
    {
        // The roll uses the total over the matching sections only. With none matching, section 0 is
        // used, even when it has another theme.
        float matchingChances = 0;
        foreach (DungeonSection section in sections)
            if (section.theme == theme || section.theme == "")
                matchingChances += section.chance;
        float Chance = Random.Range(0, matchingChances);
        float tmp = 0;
        for (int i = 0; i < sections.Count; i++)
        {
            if(sections[i].theme == theme || sections[i].theme == "") {
                tmp += sections[i].chance;
                if (tmp >= Chance)
                {
                    v = sections[i].RotationCorrection;
                    return sections[i].t;
                }
            }
        }
        v = sections[0].RotationCorrection;
        return sections[0].t;
    }

}
