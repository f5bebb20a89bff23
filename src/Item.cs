/*
 * Base item component holding serialized item data; subclasses override modifier generation.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
    public virtual void generateModifiers(int tl, float mf, float bc) {}

    public bool loadFromData = false;
    public AudioSource asrc;
    public itemData data;
}
