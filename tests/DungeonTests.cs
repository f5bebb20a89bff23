/*
 * Runs the dungeon generator in a fresh scene and reads back the map it logs, one 75-character row
 * per line, indexed map[row][column]. Generate fills every piece list through Pieces, sets the
 * seed and any forced dead ends, and keeps only the log lines that pass its row filter. Joined
 * then searches that grid for a path. The tilt field is read by each Generate call, so setting it
 * partway through a test affects only generators built afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DungeonTests : SceneTest
{
    /// <summary>
    /// Rows are kept only at exactly this length, and Joined uses it as the bound on both axes.
    /// </summary>
    const int size = 75;
    /// <summary>
    /// World distance between neighbouring tiles: tile (36, y) is expected at the generator's
    /// position plus (36 × 4.5, 0, y × 4.5).
    /// </summary>
    const float offset = 4.5f;
    Quaternion tilt;

    /// <summary>Builds and plays a generator; returns it and the map it dumped, row by row.</summary>
    (Dungeon_Generator generator, List<string> map) Generate(int seed, params int[] forcedDeadends)
    {
        // Each call gets a new scene and an empty log because one test generates several times;
        // otherwise rows from an earlier run would pass the filter and join this map.
        Host.NewScene();
        log.Clear();
        GameObject go = new GameObject("Dungeon");
        go.transform.position = new Vector3(10, 0, -5);
        Dungeon_Generator generator = go.AddComponent<Dungeon_Generator>();
        generator.roomThemes = new List<string> { "stone", "wood" };
        generator.FORCED_SEED = seed;
        // Each forced entry is a flat tile index x + y × size. For example, column 36 on row 10 is
        // 36 + 10 × 75 = 786.
        generator.forcedDeadend = forcedDeadends;
        generator.dumpmap = true;
        generator.Rotation = tilt;
        generator.mySet = new DungeonSet
        {
            Deadends = Pieces("Deadend"), Hallways = Pieces("Hallway"), Turns = Pieces("Turn"),
            Threeways = Pieces("Threeway"), Fourways = Pieces("Fourway"), RoomEnters = Pieces("RoomEnter"),
            RoomWalls = Pieces("RoomWall", "stone", "wood"), RoomCorners = Pieces("RoomCorner", "stone", "wood"),
            RoomCenter = Pieces("RoomCenter", "stone", "wood"),
        };
        Host.Load();
        Host.Frame();
        // A line counts as a map row only if its length is exactly size and every character is
        // '#', '.', ' ', '4' or '7'. Other output, such as the seed line, is dropped.
        List<string> map = log.Select(l => l.text).Where(t => t.Length == size && t.All(c => "#. 47".Contains(c))).ToList();
        return (generator, map);
    }

    static SectionManager Pieces(string kind, params string[] themes)
    {
        SectionManager manager = new SectionManager();
        // With no themes, one section with an empty theme is added, so every list holds at least
        // one piece, each with chance 1.
        foreach (string theme in themes.Length > 0 ? themes : new[] { "" })
            manager.sections.Add(new DungeonSection { theme = theme, t = Host.Prefab(kind).transform, chance = 1 });
        return manager;
    }

    /// <summary>
    /// Breadth-first search over the four neighbours that steps only onto ' ' or '7' tiles inside
    /// the grid; the start tile itself is not checked. seen.Add returns false for a tile already
    /// reached, so no tile is queued twice.
    /// </summary>
    static bool Joined(List<string> map, int fromX, int fromY, int toX, int toY)
    {
        HashSet<(int, int)> seen = new HashSet<(int, int)> { (fromX, fromY) };
        Queue<(int x, int y)> open = new Queue<(int, int)>(seen);
        while (open.Count > 0)
        {
            (int x, int y) = open.Dequeue();
            if (x == toX && y == toY) return true;
            foreach ((int nx, int ny) in new[] { (x + 1, y), (x - 1, y), (x, y + 1), (x, y - 1) })
                if (nx >= 0 && ny >= 0 && nx < size && ny < size && " 7".Contains(map[ny][nx]) && seen.Add((nx, ny)))
                    open.Enqueue((nx, ny));
        }
        return false;
    }

    [Theory]
    [InlineData(1234)]
    [InlineData(99)]
    public void ForcedDeadendBesideTheStartColumnIsJoinedToTheStartDoorway(int seed)
    {
        List<string> plain = Generate(seed).map;
        Assert.Contains("SEED = " + seed, log.Select(l => l.text));
        Assert.Equal(size, plain.Count);
        Assert.Equal('7', plain[38][37]);
        Assert.Equal("444", plain[36].Substring(36, 3));
        // The empty tile of column 36 farthest from the start doorway's row.
        int y = Enumerable.Range(1, size - 2).Where(r => plain[r][36] == '#').OrderByDescending(r => System.Math.Abs(r - 38)).First();

        (Dungeon_Generator generator, List<string> map) = Generate(seed, 36 + y * size);

        Assert.Equal(' ', map[y][36]);
        Assert.True(Joined(map, 36, y, 37, 38));
        // Every doorway is joined to the start doorway too.
        for (int r = 0; r < size; r++)
            for (int c = 0; c < size; c++)
                if (map[r][c] == '7') Assert.True(Joined(map, c, r, 37, 38), "doorway " + c + "," + r);

        // The dead end's placeholder sits at its tile, turned toward the hallway it opens on.
        Transform piece = Enumerable.Range(0, generator.transform.childCount).Select(generator.transform.GetChild)
            .Single(t => Vector3.Distance(t.position, generator.transform.position + new Vector3(36 * offset, 0, y * offset)) < 0.01f);
        Assert.Equal("Deadend(Clone)", piece.name);
        // Chooses the expected yaw from the first open neighbour in this order: row y-1 gives 180,
        // column 37 gives 90, row y+1 gives 0, otherwise 270. For example, if row y-1 is closed
        // and (37, y) is open, the expected yaw is 90.
        float turn = map[y - 1][36] == ' ' ? 180 : map[y][37] == ' ' ? 90 : map[y + 1][36] == ' ' ? 0 : 270;
        Assert.Equal(turn, piece.eulerAngles.y, 1);

        // One placeholder for each room, hallway and doorway tile it matched; the same seed, the same map.
        Assert.InRange(generator.transform.childCount, map.Sum(r => r.Count(c => c == '7' || c == '4')), map.Sum(r => r.Count(c => c != '#')));
        Assert.Equal(map, Generate(seed, 36 + y * size).map);

        // A tilt of 90 degrees about X lays every piece on its side.
        tilt = Quaternion.Euler(90, 0, 0);
        // Rotating up by 90° about X gives a horizontal vector, so its y is 0 to three places.
        Assert.Equal(0f, (Generate(seed).generator.transform.GetChild(0).rotation * Vector3.up).y, 3);
    }

    [Fact]
    public void ThemedLookupPicksOnlyAmongSectionsOfThatTheme()
    {
        SectionManager walls = Pieces("RoomWall", "stone", "wood", "moss");
        Vector3 correction = Vector3.zero;
        // Pieces adds sections in theme order, so sections[1] is the wood one; all 50 draws must
        // return it.
        Assert.All(Enumerable.Range(0, 50), i => Assert.Same(walls.sections[1].t, walls.getRandomSection(ref correction, "wood")));
    }
}
