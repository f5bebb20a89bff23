using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;   //Fix Random ambiguity
using UnityEngine.UI;

public class Dungeon_Generator : MonoBehaviour
{
	public bool db = false;                                              //Debugging bollean for exacution
	public bool debugLogging = false;                                    //Debugging bollean for logging
	public bool dumpmap = false;                                         //Debugging bollean for dump map to log
	public int dumpRoom = -1;                                            //Debugging tile index to dump to log
	public int FORCED_SEED = 0;                                          //Used to generate a seed for the dungeon
	public Text Seed_Text;
	public static int sz_X = 75;                                         //The size of a dungeon x
	public static int sz_Y = 75;                                         //The size of a dungeon y
	public int numDeadend = 10;                                          //Number of deadends
	public int Room_Buffer = 3;                                          //Number of tile for a room buffer
	public float Offset_Between_Prefabs = 4.5f;                          //Sets bulding width - Used to set tile-rooms offset
	public List<string> roomThemes = new List<string>();                 //Used to find themes
	List<Room> Rooms = new List<Room>();                                 //A list of rooms
	List<Entrance> Entrances = new List<Entrance>();                     //A list of entrances
	List<int> H_Values = new List<int>();                                //Used to store A* H - Value float not nessary to result
	int[] Dungeon = new int[sz_X * sz_Y];
	int[] DungeonThemes = new int[sz_X * sz_Y];
	int[] MovementCosts = new int[8];                                    //Used to store A* Cost
	public Quaternion Rotation;                                          //Used to put all prefabs in the dungeon to good angle
	public int[] forcedDeadend;
	public DungeonSet mySet;                                             //Store a group of walls
	int num_rooms;                                                       //Number of rooms
	string line;                                                         //Used for debugging log
	public int seed;                                                     //Used to generate a seed for a dungeon

	// Use this for initialization
	void Start()
	{
		// With the default 75 by 75 grid this is 5625 / 150 = 37 rooms, the first of them the
		// fixed centre room.
		num_rooms = sz_X * sz_Y / (sz_X + sz_Y);  //size / sum of size - start calc 

		if (FORCED_SEED == 0)  // There not a FORCED_SEED
		{
			// Range is max-exclusive for ints, so seeds fall in 50..49999; zero is left for "no
			// forced seed".
			seed = Random.Range(50, 50000);   //Generates the seed for the dungeon
			Random.InitState(seed);           //Set random to use seed
		}
		else //There is a forced seed from the DungeonManager
		{
			Random.InitState(FORCED_SEED); //Use the forced seed from DungeonManager
		}

		// Random.seed reads back whichever seed was passed to InitState, so the log shows the seed
		// actually used.
		Debug.Log("SEED = " + Random.seed);

		// The steps must run in this order: entrances read Rooms, hallways read Entrances, and
		// dead ends and forced paths route to Entrances[0].
		Initialize();           //Set base deminsion and movement costs for A*
		Generate_Rooms();       //Gererates the rooms 
		Generate_Entrances();   //Gererate a entrance for each room
		Generate_Hallways();    //Gererates the hallways                      
		GenerateDeadends();     //Generates deadends to add more complexity
		GenerateForced();
		Materialize();          //Start instantiating dungeon tiles

		if (dumpmap) DumpMap();  //Used for debugging to show room generation, may not work walking back from deadend of major hallways
		if (dumpRoom >= 0) Debug.Log("Room " + dumpRoom + ":" + Dungeon[dumpRoom]); //Used for debugging to show the room number on the map
	}

	/// <summary>
	/// Returns 0 when the theme is not found, so an unknown name falls back to the first theme.
	/// </summary>
	int roomTheme(string theme) //Finds the index of a theme in the list
	{
		for (int i = 0; i < roomThemes.Count; i++) if (roomThemes[i] == theme) return i;
		return 0;
	}

	void DumpMap() //Used for debugging to show room generation, may not work walking back from deadend of major hallways
	{
		// Tile codes 0 to 3 print as characters; any higher code prints as its number.
		List<char> charLookup = new List<char> ();
		charLookup.Add ('#');
		charLookup.Add ('.');
		charLookup.Add (' ');
		charLookup.Add ('@');
		for (int i=0; i<sz_X*sz_Y; i++) {
			// A new line is logged at the start of each row, so the first call logs whatever line
			// held before.
			if (i % sz_X == 0) {
				Debug.Log (line); line = "";
			}
			if(Dungeon[i]<charLookup.Count) line += charLookup [Dungeon [i]];
			else line += Dungeon [i];
		}
		Debug.Log (line);
	}


	void Initialize()
	{
		for (int i = 0; i < sz_X * sz_Y; i++)    //The size of the dungeon
        {
			Dungeon[i] = 0;
			DungeonThemes[i] = 0;
		} 

		// Costs are indexed by tile code: empty costs 4 and existing hallway 1, so new paths
		// prefer to merge into old corridors; 7 (doorway) costs 8.
		MovementCosts[0] = 4;
		// Codes 1 and 4 are never entered by the path search, so their costs are not normally
		// used.
		MovementCosts[1] = 100;
		MovementCosts[2] = 1;
		MovementCosts[4] = 100;
		MovementCosts[5] = 100;
		MovementCosts[6] = 100;
		MovementCosts[7] = 8;
	}

	void Generate_Rooms()
	{
		// The centre room is 3 by 3 and marked as code 4, which is also skipped by the room
		// overlap test below.
		Room First_Room;
		First_Room.sz_x = 3;
		First_Room.sz_y = 3;
		First_Room.x = sz_X / 2 - 1;
		First_Room.y = sz_Y / 2 - 1;
		First_Room.theme = roomThemes[(Random.Range(0, roomThemes.Count))];
		Rooms.Add(First_Room);

		for (int i = 0; i < 3; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				Dungeon[First_Room.x + i + (First_Room.y + j) * sz_X] = 4; //Entrance tiles
			}
		}



		// A failed placement decrements i and retries, so this loop only ends once every room
		// fits; on a crowded grid it can loop for a long time.
		for (int i = 1; i < num_rooms; i++)
		{
			bool stop = false;
			// Start range 1..sz-8 and size 3..6 keep room tiles inside the grid, but the buffer
			// check still rejects any room whose buffer reaches past an edge.
			int x_start = Random.Range(1, sz_X - 7);
			int y_start = Random.Range(1, sz_Y - 7);
			int sz_x = Random.Range(3, 7);
			int sz_y = Random.Range(3, 7);
			// The room plus Room_Buffer tiles on each side must hold no floor (1) or centre (4)
			// tile, so rooms never touch.
			for (int j = -Room_Buffer; j < sz_x + Room_Buffer && !stop; j++)
			{
				for (int k = -Room_Buffer; k < sz_y + Room_Buffer && !stop; k++)
				{
					if (
						x_start + j >= 0 &&
						y_start + k >= 0 &&
						y_start + k < sz_Y && x_start + j < sz_X)
					{
						if (Dungeon[x_start + j + (y_start + k) * sz_X] == 1 || Dungeon[x_start + j + (y_start + k) * sz_X] == 4)
						{             //1=Floor tiles
							stop = true;
							// Only collisions retry; an off-grid buffer sets stop without
							// decrementing, so that attempt is simply dropped and fewer rooms are
							// made.
							i--; //Try this generation again because there is no space avalible there.
						}
					}
					else stop = true; //You are trying to generate off the grid.
				}
			}
			if (!stop)
			{        
				Room R;                          //Add another room
				R.x = x_start;
				R.y = y_start;
				R.sz_x = sz_x;
				R.sz_y = sz_y;
				R.theme = roomThemes[Random.Range(0, roomThemes.Count)];
				Rooms.Add(R);

				for (int j = 0; j < sz_x; j++)     //Puts  tiles in rooms
				{
					for (int k = 0; k < sz_y; k++)
					{
						Dungeon[x_start + j + (y_start + k) * sz_X] = 1;
						// The theme index is stored per tile so Materialize can pick matching
						// prefabs later.
						DungeonThemes[x_start + j + (y_start + k) * sz_X] = roomTheme(R.theme);
					}
				}
			}
		}
	}

	void Generate_Entrances ()
	{        
		Entrance EntryPoint;               //Sets the starting point of the dungeon.
		EntryPoint.x = sz_X / 2;
		// The starting doorway sits just below the centre room; for 75 this is (37, 38), the
		// centre room's bottom middle tile.
		EntryPoint.y = (sz_Y + 1) / 2;
		Dungeon [EntryPoint.x + EntryPoint.y * sz_X] = 7;						
		Entrances.Add (EntryPoint);

		// Index 0 is the centre room, which already has its doorway.
		for (int i = 1; i < Rooms.Count; i++)       //Generates Entrances from the rooms
		{
			// One or two tries per room; a blocked side adds nothing and the same side can be
			// picked twice.
			int num_entr = Random.Range (1, 3);   //How many entrances from each room
			for (int j = 0; j < num_entr; j++) {
				Entrance E;                                
				Room R = Rooms [i];
				int direction = Random.Range (0, 4);
				switch (direction)
				{
				case 0:
					if (R.y != 0) {
						// Range(1, sz_x - 2) yields only 1 for a 3-wide room, e.g. x + 1, keeping
						// the doorway off the corners.
						E.x = R.x + Random.Range (1, R.sz_x - 2);
						E.y = R.y;
						Dungeon [E.x + E.y * sz_X] = 7;
						Entrances.Add (E);
					}
					break;
				case 1:
					if (R.x + R.sz_x != sz_X - 1) {
						E.x = R.x + R.sz_x - 1;
						E.y = R.y + Random.Range (1, R.sz_y - 2);
						Dungeon [E.x + E.y * sz_X] = 7;
						Entrances.Add (E);
					}
					break;
				case 2:
					if (R.y + R.sz_y != sz_Y) {
						E.x = R.x + Random.Range (1, R.sz_x - 2);
						E.y = R.y + R.sz_y - 1;
						Dungeon [E.x + E.y * sz_X] = 7;
						Entrances.Add (E);
					}
					break;
				case 3:
					if (R.x != 0) {
						E.x = R.x;
						E.y = R.y + Random.Range (1, R.sz_y - 1);
						Dungeon [E.x + E.y * sz_X] = 7;
						Entrances.Add (E);
					}
					break;
				}
			}
		}


		if (debugLogging) Debug.Log ("Placed " + Entrances.Count + " entrances to hallways.");
	}

	void Generate_Hallways ()
	{ 
		if (debugLogging) Debug.Log ("Entering generate hallways");

		if (debugLogging) Debug.Log ("Num entrances: " + Entrances.Count);

		// Pairs entrances from both ends of the list, e.g. with 6 entrances: 0-5, 1-4, 2-3.
		for (int i = 0; i < Entrances.Count / 2; i++)
		{
			if (debugLogging) Debug.Log ("Entrance id: " + i);
			if (debugLogging) Debug.Log ("Entrance id2: " + (Entrances.Count - i - 1));
			Entrance A = Entrances [i];
			Entrance B = Entrances [Entrances.Count - i - 1];
			AStar(A, B);

		}
		// Then every entrance is linked to the start doorway, so all rooms reach it; i = 0 returns
		// early in AStar.
		for (int i = 0; i < Entrances.Count; i++)
		{
			Entrance A = Entrances [0];
			Entrance B = Entrances [i];
			AStar(A, B);
		}
	}

	void GenerateDeadends ()
	{
		for (int i = 0; i < numDeadend; i++)
		{
			int id = -1;
			// Picks a random empty tile (code 0) as the far end of a dead end.
			while (id < 0 || Dungeon[id] != 0){
				id = Random.Range(0, Dungeon.Length);
			}
			Entrance temp;
			temp.x = id % sz_X;
			temp.y = id / sz_X;
			// Edge tiles are nudged inward by one; x % sz_X is never 0 for nonzero x, so only the
			// 0 checks change anything.
			if (temp.x == 0)
			{
				temp.x++;
			}
			else if (temp.x % sz_X == 0)
				temp.x--;
			if (temp.y == 0)
			{
				temp.y++;
			}
			else if (temp.y % sz_Y == 0)
				temp.y--;

			AStar(temp, Entrances[0]);
		}
	}

	void GenerateForced()
	{
		for (int i = 0; i < forcedDeadend.Length; i++)
		{
			Entrance temp;
			temp.x = forcedDeadend[i] % sz_X;
			temp.y = forcedDeadend[i] / sz_X;
			// Forced indexes are flat grid ids (x + y * sz_X) and are marked as hallway before
			// routing.
			Dungeon[forcedDeadend[i]] = 2;
			AStar(temp, Entrances[0]);
		}
	}

	void AStar(Entrance e1, Entrance e2)
	{
		List<Node> Open_Tiles = new List<Node>();
		List<Node> Closed_Tiles = new List<Node>();

		if (debugLogging) Debug.Log (e1.x + "," + e1.y + " // " + e2.x + "," + e2.y);

		if (e1.x == e2.x && e1.y == e2.y) //If entrance and exit is the same X,Y cords
			return;

		// Tiles are stored row-major: id = x + y * sz_X.
		int origin = e1.x + e1.y * sz_X; //Determine where the origin of the hallway is
		int goal = e2.x + e2.y * sz_X;   //Determine the endpoint of the hallway is

		H_Values.Clear();
		for (int i = 0; i < sz_X * sz_Y; i++)   //Calculate the H_value, the cost to get to the goal
		{
			// Manhattan distance to the goal, e.g. tile (10, 4) to goal (12, 7) gives 2 + 3 = 5.
			H_Values.Add(Mathf.Abs(i % sz_X - e2.x) + Mathf.Abs(i / sz_X - e2.y));  //Absolute value of X,Y the same y across, same x down
		}

		Node In;
		In.id = origin;
		In.Parent_Node = -1;
		In.Cost = 0;       //Set the first entrance to be start of the hallways

		Node res;
		while (true)
		{
			Closed_Tiles.Add(In);  //Put the current tile in the Closed_Tiles list

			// The bounds checks stop wrapping from one row's edge to the next row.
			if (In.id - sz_X >= 0 && Calculate_Costs(Open_Tiles, Closed_Tiles, In.id - sz_X, In, goal))  //Search Above
				break;
			else if (In.id % sz_X != sz_X - 1 && Calculate_Costs(Open_Tiles, Closed_Tiles, In.id + 1, In, goal)) //Search to the right.
				break;
			else if (In.id + sz_X <= sz_X * sz_Y - 1 && Calculate_Costs(Open_Tiles, Closed_Tiles, In.id + sz_X, In, goal)) //Search below
				break;
			else if (In.id % sz_X != 0 && Calculate_Costs(Open_Tiles, Closed_Tiles, In.id - 1, In, goal))  //Search to the left
				break;
			else
			{
				int lowest = Find_Lowest_Cost(Open_Tiles);   //Iteration catch rightmost of down direction it breaks in the middel of the end of the for loop
				if (lowest == -1)
				{    //-1 means that there is not any path forward
					Debug.Log("ID: " + In.id + "has no viable exit [" + In.id % sz_X + "][" + In.id / sz_X + "]");
					DumpMap();
					Debug.DebugBreak ();
				}
				In = Open_Tiles[lowest];     //Open tile room with the lowest cost will get stored in IN becuase it got backtracked to, may break hallway inside the middle of another room.
				Open_Tiles.RemoveAt(lowest); //Remove it from the Open_Tiles
			}
		}

		// The goal is found in the open list; its parent is the last closed tile, so tracing
		// starts one step before the goal and the goal tile is left unchanged.
		res = GetFromList(GetFromList(goal, Open_Tiles).Parent_Node, Closed_Tiles); //Start from closet most tile to the goal on the Closed_Tiles

		// For adjacent entrances there is no tile between them to carve.
		if (!NextToEachOther(e1, e2))
		{  //If two entrance is next to each other one edge case in A*
			while (true)
			{
				// Carves every tile on the path back to the origin, leaving the origin itself
				// unchanged.
				Dungeon[res.id] = 2;  //The is the main thing that generates hallways
				res = GetFromList(res.Parent_Node, Closed_Tiles); 	//Get parent node

				if (res.id == origin)			//Reached end of hallway
					break;
			}
		}
	}

	bool Calculate_Costs(List<Node> OpenList, List<Node> ClosedList, int testid, Node Parent, int goal)
	{ //Testid is surrounding id units
		Node flood;
		flood.id = testid;

		// Room floor and centre tiles are walls to the search, so corridors go around rooms.
		if (Dungeon[flood.id] != 1 && Dungeon[flood.id] != 4)
        { //1 = Floor tiles blocked - Stop from generating cost for room floor tiles
			if (!InList(flood.id, ClosedList))
            { //If its not in closed list then it might belong in the open list
				if (!InList(flood.id, OpenList))
                { //If its not in the open list then add it to the open list with the neccesary values.
					flood.Parent_Node = Parent.id; //find the parent
					flood.Cost = Parent.Cost + MovementCosts[Dungeon[flood.id]]; //Find the cost for this tile
					OpenList.Add(flood); //Once complete add it to the openlist
					// The search ends as soon as the goal is first added, not when it is expanded.
					if (flood.id == goal)
						return true;
				}
				else //Create an open list node. Then compares the values stored and keeps the ones the lowest value
				{
					flood = GetFromList(flood.id, OpenList); //Tile is stored in open list, so update the values.
					int currCost = Parent.Cost + MovementCosts[Dungeon[flood.id]];
					if (currCost < flood.Cost)
					{ //Current cost for going through this sell is less, so update the values.
						flood.Parent_Node = Parent.id;                 //Update the values.
						flood.Cost = Parent.Cost + MovementCosts[Dungeon[flood.id]]; //Update the values. Parent Node - Stores the id of parent
						OpenList[Find_ID(flood.id, OpenList)] = flood;
					}
				}
			}
		}
		return false;
	}




	int Find_ID(int id, List<Node> n)
	{                   //Give me a id I return the N Number
		for (int i = 0; i < n.Count; i++)
			if (n[i].id == id)
				return i;
		return -1;
	}

	int Find_Lowest_Cost(List<Node> n)
	{     
		// Ranks open tiles by cost so far plus distance estimate; ties keep the earliest found.
		if (H_Values.Count > 0)
        {       //Take the best guess or closest tile
			int lowest = n[0].Cost + H_Values[n[0].id];
			int lowest_found = 0;
			for (int i = 1; i < n.Count; i++)
			{
				// Strict < keeps the first tile of a tie, which avoids bias toward the last search
				// direction.
				if (n[i].Cost + H_Values[n[i].id] < lowest) //Must add if its < not <= or its picking the rightmost direction
				{
					lowest = n[i].Cost + H_Values[n[i].id];
					lowest_found = i;
				}
			}
			return lowest_found;
		}
		else return -1; //Default state for error
	}


	bool InList(int id, List<Node> n)
	{//Check if in list
		for (int i = 0; i < n.Count; i++)
		{
			if (n[i].id == id)
				return true;
		}
		return false;
	}

	Node GetFromList(int id, List<Node> n)
	{
		Node temp;
		for (int i = 0; i < n.Count; i++)
			if (n[i].id == id)
				return n[i];
		// Parent -666 marks a lookup that found nothing.
		temp.id = 0;
		temp.Cost = 0;
		temp.Parent_Node = -666;					
		return temp;
	}

	void Materialize()
	{
		Vector3 rot = new Vector3 (); //Used to store rotation from set
		Transform t = this.transform;
		for (int i = 0; i < sz_X * sz_Y; i++)
		{   //This will add in the direction it needs to search
			t = this.transform;       //Start the Search, X amt - Indivual Prefab setup; Parent gameobject start work here;

			switch (Dungeon[i])     //Add in different themes
			{
				case 1: //Room
					// Scan arguments are Up, Right, Down, Left; wall pieces are turned to face the
					// side with no matching tile.
					if (Scan(i, 1, 1, 1, 1)) {  //Basic: Up Right Down Left (U,R,D,L)
						t = Instantiate(mySet.RoomCenter.getRandomSection(ref rot, roomThemes [DungeonThemes [i]]), getPosition(i), getFullRotation(rot, 0));
						t.transform.parent = this.transform;
						if(db) t.name = roomThemes [DungeonThemes [i]] + " " + i;
					}
					else if (Scan(i, 1, 1, 1, 0)) {
						t = Instantiate(mySet.RoomWalls.getRandomSection(ref rot, roomThemes [DungeonThemes [i]]), getPosition(i), getFullRotation(rot, 90 * 3));
						t.transform.parent = this.transform;
						if(db) t.name = roomThemes [DungeonThemes [i]] + " " + i;
					}
					else if (Scan(i, 1, 1, 0, 1)) {
						t = Instantiate(mySet.RoomWalls.getRandomSection(ref rot, roomThemes [DungeonThemes [i]]), getPosition(i), getFullRotation(rot, 0));
						t.transform.parent = this.transform;
						if(db) t.name = roomThemes [DungeonThemes [i]] + " " + i;
					}
					else if (Scan(i, 1, 0, 1, 1)) {
						t = Instantiate(mySet.RoomWalls.getRandomSection(ref rot, roomThemes [DungeonThemes [i]]), getPosition(i), getFullRotation(rot, 90));
						t.transform.parent = this.transform;
						if(db) t.name = roomThemes [DungeonThemes [i]] + " " + i;
					}
					else if (Scan(i, 0, 1, 1, 1)) {
						t = Instantiate(mySet.RoomWalls.getRandomSection(ref rot, roomThemes [DungeonThemes [i]]), getPosition(i), getFullRotation(rot, 90 * 2));
						t.transform.parent = this.transform;
						if(db) t.name = roomThemes [DungeonThemes [i]] + " " + i;
					}
					else if (Scan(i, 1, 1, 0, 0)) {
						t = Instantiate(mySet.RoomCorners.getRandomSection(ref rot, roomThemes [DungeonThemes [i]]), getPosition(i), getFullRotation(rot, 90 * 3));
						t.transform.parent = this.transform;
						if(db) t.name = roomThemes [DungeonThemes [i]] + " " + i;
					}
					else if (Scan(i, 0, 1, 1, 0)) {
						t = Instantiate(mySet.RoomCorners.getRandomSection(ref rot, roomThemes [DungeonThemes [i]]), getPosition(i), getFullRotation(rot, 90 * 2));
						t.transform.parent = this.transform;
						if(db) t.name = roomThemes [DungeonThemes [i]] + " " + i;
					}
					else if (Scan(i, 0, 0, 1, 1)) {
						t = Instantiate(mySet.RoomCorners.getRandomSection(ref rot, roomThemes [DungeonThemes [i]]), getPosition(i), getFullRotation(rot, 90));
						t.transform.parent = this.transform;
						if(db) t.name = roomThemes [DungeonThemes [i]] + " " + i;
					}
					else if (Scan(i, 1, 0, 0, 1)) {
						t = Instantiate(mySet.RoomCorners.getRandomSection(ref rot, roomThemes [DungeonThemes [i]]), getPosition(i), getFullRotation(rot, 0));
						t.transform.parent = this.transform;
						if(db) t.name = roomThemes [DungeonThemes [i]] + " " + i;
					}

					break;
				case 2: //Hallway Start
					if (Scan(i, 2, 2, 2, 2)) {
						t = Instantiate(mySet.Fourways.getRandomSection(ref rot), getPosition(i), getFullRotation(rot,0));
						t.transform.parent = this.transform;
						if(db) t.name = i.ToString();
					}
					else if (Scan(i, 2, 2, 2, 0)) {
						t = Instantiate(mySet.Threeways.getRandomSection(ref rot), getPosition(i), getFullRotation(rot,90 * 2));
						t.transform.parent = this.transform;
						if(db) t.name = i.ToString();
					}
					else if (Scan(i, 2, 2, 0, 2)) {
						t = Instantiate(mySet.Threeways.getRandomSection(ref rot), getPosition(i), getFullRotation(rot,90 * 3));
						t.transform.parent = this.transform;
						if(db) t.name = i.ToString();
					}
					else if (Scan(i, 2, 0, 2, 2)) {
						t = Instantiate(mySet.Threeways.getRandomSection(ref rot), getPosition(i), getFullRotation(rot,90 * 0));
						t.transform.parent = this.transform;
						if(db) t.name = i.ToString();
					}
					else if (Scan(i, 0, 2, 2, 2)) {
						t = Instantiate(mySet.Threeways.getRandomSection(ref rot), getPosition(i), getFullRotation(rot,90 * 1));
						t.transform.parent = this.transform;
						if(db) t.name = i.ToString();
					}
					else if (Scan(i, 2, 2, 0, 0)) {
						t = Instantiate(mySet.Turns.getRandomSection(ref rot), getPosition(i), getFullRotation(rot,90 * 2));
						t.transform.parent = this.transform;
						if(db) t.name = i.ToString();
					}
					else if (Scan(i, 2, 0, 0, 2)) {
						t = Instantiate(mySet.Turns.getRandomSection(ref rot), getPosition(i), getFullRotation(rot,90 * 3));
						t.transform.parent = this.transform;
						if(db) t.name = i.ToString();
					}
					else if (Scan(i, 0, 0, 2, 2)) {
						t = Instantiate(mySet.Turns.getRandomSection(ref rot), getPosition(i), getFullRotation(rot,90 * 0));
						t.transform.parent = this.transform;
						if(db) t.name = i.ToString();
					}
					else if (Scan(i, 0, 2, 2, 0)) {
						t = Instantiate(mySet.Turns.getRandomSection(ref rot), getPosition(i), getFullRotation(rot,90 * 1));
						t.transform.parent = this.transform;
						if(db) t.name = i.ToString();
					}
					else if (Scan(i, 2, 0, 2, 0)) {
						t = Instantiate(mySet.Hallways.getRandomSection(ref rot), getPosition(i), getFullRotation(rot,90 * 0));
						t.transform.parent = this.transform;
						if(db) t.name = i.ToString();
					}
					else if (Scan(i, 0, 2, 0, 2)) {
						t = Instantiate(mySet.Hallways.getRandomSection(ref rot), getPosition(i), getFullRotation(rot,90 * 1));
						t.transform.parent = this.transform;
						if(db) t.name = i.ToString();
					}
					else if (Scan(i, 2, 0, 0, 0)) {
						t = Instantiate(mySet.Deadends.getRandomSection(ref rot), getPosition(i), getFullRotation(rot,90 * 2));
						t.transform.parent = this.transform;
						if(db) t.name = i.ToString();
					}
					else if (Scan(i, 0, 2, 0, 0)) {
						t = Instantiate(mySet.Deadends.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 90));
						t.transform.parent = this.transform;
						if(db) t.name = i.ToString();
					}
					else if (Scan(i, 0, 0, 2, 0)) {
						t = Instantiate(mySet.Deadends.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 90 * 0));
						t.transform.parent = this.transform;
						if(db) t.name = i.ToString();
					}
					else if (Scan(i, 0, 0, 0, 2)) {
						t = Instantiate(mySet.Deadends.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 90 * 3));
						t.transform.parent = this.transform;
						if(db) t.name = i.ToString();
					}

					break;
				case 3: //Deadend hallways do nothing
					break;
				case 4: //Entrance
					if (Scan(i, 4, 4, 4, 4)) {
						t = Instantiate(mySet.RoomCenter.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 0));
						t.transform.parent = this.transform;
					}
					else if (Scan(i, 4, 4, 4, 0)) {
						t = Instantiate(mySet.RoomWalls.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 90 * 3));
						t.transform.parent = this.transform;
					}
					else if (Scan(i, 4, 4, 0, 4)) {
						t = Instantiate(mySet.RoomWalls.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 0));
						t.transform.parent = this.transform;
					}
					else if (Scan(i, 4, 0, 4, 4)) {
						t = Instantiate(mySet.RoomWalls.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 90));
						t.transform.parent = this.transform;
					}
					else if (Scan(i, 0, 4, 4, 4)) {
						t = Instantiate(mySet.RoomWalls.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 90 * 2));
						t.transform.parent = this.transform;
					}
					else if (Scan(i, 4, 4, 0, 0)) {
						t = Instantiate(mySet.RoomCorners.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 90 * 3));
						t.transform.parent = this.transform;
					}
					else if (Scan(i, 0, 4, 4, 0)) {
						t = Instantiate(mySet.RoomCorners.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 90 * 2));
						t.transform.parent = this.transform;
					}
					else if (Scan(i, 0, 0, 4, 4)) {
						t = Instantiate(mySet.RoomCorners.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 90));
						t.transform.parent = this.transform;
					}
					else if (Scan(i, 4, 0, 0, 4)) {
						t = Instantiate(mySet.RoomCorners.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 0));
						t.transform.parent = this.transform;
					}
					break;
				case 7: //Enters
					if (Scan(i, 4, 2, 4, 4)) {
						t = Instantiate(mySet.RoomEnters.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 90));
						t.transform.parent = this.transform;
					}
					else if (Scan(i, 4, 4, 4, 2)) {
						t = Instantiate(mySet.RoomEnters.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 90 * 3));
						t.transform.parent = this.transform;
					}
					else if (Scan(i, 2, 4, 4, 4)) {
						t = Instantiate(mySet.RoomEnters.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 90 * 2));
						t.transform.parent = this.transform;
					}
					else if (Scan(i, 4, 4, 2, 4)) {
						t = Instantiate(mySet.RoomEnters.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 90 * 0));
						t.transform.parent = this.transform;
					}
					else if (Scan(i, 1, 2, 1, 1)) {
						t = Instantiate(mySet.RoomEnters.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 90));
						t.transform.parent = this.transform;
					}
					else if (Scan(i, 1, 1, 1, 2)) {
						t = Instantiate(mySet.RoomEnters.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 90 * 3));
						t.transform.parent = this.transform;
					}
					else if (Scan(i, 2, 1, 1, 1)) {
						t = Instantiate(mySet.RoomEnters.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 90 * 2));
						t.transform.parent = this.transform;
					}
					else if (Scan(i, 1, 1, 2, 1)) {
						t = Instantiate(mySet.RoomEnters.getRandomSection(ref rot), getPosition(i), getFullRotation(rot, 90 * 0));
						t.transform.parent = this.transform;
					}
					break;
			}
		}
	}


	bool Scan(int id, int up, int right, int down, int left)
	{  //Find surrounding sections
		// A neighbour matches when it has all the bits of the wanted code; a side off the grid
		// counts as a match.
		if (up != 0 && id - sz_X >= 0 && (Dungeon[id - sz_X] & up) != up)
			return false; //Bitwise AND operator, & to check if section above matches
		else if (right != 0 && id % sz_X != sz_X - 1 && (Dungeon[id + 1] & right) != right)
			return false;
		else if (down != 0 && id + sz_X < sz_X * sz_Y && (Dungeon[id + sz_X] & down) != down)
			return false;
		else if (left != 0 && id % sz_X != 0 && (Dungeon[id - 1] & left) != left)
			return false;
		else return true;
	}


	bool NextToEachOther(Entrance e1, Entrance e2)
	{
		// True only for tiles one step apart: neighbouring columns of one row, or neighbouring rows
		// of one column.
		if ((e1.y == e2.y && (e1.x + 1 == e2.x || e1.x - 1 == e2.x)) || (e1.x == e2.x && (e1.y + 1 == e2.y || e1.y - 1 == e2.y)))
			return true;
		return false;
	}

	Quaternion getFullRotation(Vector3 v, float r)
	{    //Used to get the rotation of the prefabs
		// Only the Y angle takes the per-piece turn r; X and Z add the fixed Rotation's angles and
		// the prefab's own offset.
		return Quaternion.Euler(0 + Rotation.eulerAngles.x + v.x, r + v.y, 0 + Rotation.eulerAngles.z + v.z);
	}

	Vector3 getPosition(int i)
	{
		return new Vector3(
			i % sz_X * Offset_Between_Prefabs + this.transform.position.x, //Used to place - Must account for parent object: dungeon
			this.transform.position.y,
			i / sz_X * Offset_Between_Prefabs + this.transform.position.z);
	}

}
