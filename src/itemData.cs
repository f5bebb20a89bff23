/// <summary>
/// Plain serializable data record for one item, covering identity, durability, weight, type,
/// stacking and value, with no methods or checks.
/// </summary>
[System.Serializable]
public class itemData
{
    public string name;
    public string owner;
    public int TreasureLevel;

    public float cur_durability;
    public float max_durability;

    public float weight;
    public itemType iType;
    public bool stackable;
    
    public int amountInStack;
    
    public int stackSize;
    public int value;
}
