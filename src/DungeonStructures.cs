/*
 * Declares plain dungeon layout records: rooms and entrances placed by integer coordinates, and
 * nodes that carry an id, a parent index and a cost. It also declares serializable section entries
 * and sets that hold one SectionManager per piece shape, room part and outdoor ground kind.
 */
using UnityEngine;
using UnityEngine.AI;


    struct Room
    {
        public int x, y, sz_x, sz_y;
        public string theme;
    };

    struct Entrance
    {
        public int x;
        public int y;
    };

    struct Node
    {
        public int id;
        /// <summary>
        /// Stores the parent's id as an int rather than a Node, since a struct cannot contain a
        /// field of its own type.
        /// </summary>
        public int Parent_Node;
        public int Cost;
    };

    [System.Serializable]  public struct DungeonSection
    {
        public string Name;
        public string theme;
        public Transform t;
        public Vector3 RotationCorrection;
        public int chance;
    }


[System.Serializable]  public struct DungeonSet
{
    public string setName;
    public SectionManager Deadends;
    public SectionManager Hallways;
    public SectionManager Turns;
    public SectionManager Threeways;
    public SectionManager Fourways;
    public SectionManager RoomEnters;
    public SectionManager RoomWalls;
    public SectionManager RoomCorners;
    public SectionManager RoomCenter;
    public SectionManager OutsideGround;
   public SectionManager OutsideGroundNearDungeon;
}
