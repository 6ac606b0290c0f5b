/*
 * Drives the loaded scene the way a player would, advancing the engine in fixed steps and setting
 * simulated keys and mouse positions around those steps. It also builds worlds and tiles from the
 * scene's prefab templates. Start must run first, because it loads the scene that Prefab,
 * WorldsNear and Game.player read from. The engine, input and scene are shared static state, so
 * the assembly attribute below makes the tests run one at a time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's scene as a player would: frames, keys and the mouse through the engine.
/// </summary>
public static class Play
{
    public static void Start(int seed = 1)
    {
        // Reloading with a fixed seed lets every test begin from the same scene, and half a second
        // of frames runs before the test acts.
        Scene.Load(seed);
        Frames(0.5f);
    }

    public static void Frames(float seconds)
    {
        // The frame count is seconds divided by the engine step, rounded to the nearest whole
        // frame: with a step of 0.02, 0.5 s gives 25 steps. Zero, negative or very short durations
        // give no frames at all.
        for (int i = 0; i < Mathf.RoundToInt(seconds / Engine.step); i++)
        {
            Engine.Step();
        }
    }

    public static void Hold(string key, float seconds)
    {
        // The key stays down for every frame of the duration and is released afterwards, so it is
        // up again when Hold returns.
        Input.SetKey(key, true);
        Frames(seconds);
        Input.SetKey(key, false);
    }

    public static void Point(Vector3 at)
    {
        // The world point is projected through the main camera. One step then lets the new
        // position be seen before any button changes.
        Input.mousePosition = Camera.main.WorldToScreenPoint(at);
        Engine.Step();
    }

    public static void Click(string button, Vector3 at)
    {
        Point(at);
        // Press and release fall on separate frames, so code that reads the button on either edge
        // sees one frame of each.
        Input.SetKey(button, true);
        Engine.Step();
        Input.SetKey(button, false);
        Engine.Step();
    }

    public static void Drag(Vector3 from, Vector3 to)
    {
        Point(from);
        Input.SetKey("mouse0", true);
        Engine.Step();
        // Point steps once more with the button still held, so the move happens while dragging and
        // the release comes on the frame after.
        Point(to);
        Input.SetKey("mouse0", false);
        Engine.Step();
    }

    public static GameObject Prefab(string name)
    {
        // This searches only the direct children of the prefabs holder and returns the template
        // itself, which callers instantiate. First throws if no child has the name.
        return Scene.prefabs.transform.Cast<Transform>().First(t => t.name == name).gameObject;
    }

    public static List<World> WorldsNear(Vector3 at, float radius)
    {
        // Each collider is mapped to its parent tile. Tiles not found and the player's own world
        // are dropped, and each world is listed once.
        return Physics.OverlapSphere(at, radius).Select(c => c.GetComponentInParent<Tile>())
            .Where(t => t != null && t.world != Game.player).Select(t => t.world).Distinct().ToList();
    }

    /// <summary>
    /// A world far from everything, for tiles that nothing else warms or touches.
    /// </summary>
    public static World FarWorld()
    {
        var world = Object.Instantiate(Prefab("world")).GetComponent<World>();
        world.transform.position = new Vector3(500, 0, 500);
        return world;
    }

    /// <summary>
    /// Tiles as they stand once joined: low, humid, 20 °C, updated every frame as player tiles are.
    /// </summary>
    public static Tile[] AddTiles(World world, params Int2[] coordinates)
    {
        // Each tile is parented and placed at its grid position, with the grid's 2D y mapped to
        // world z, then added to the world's grid before its starting values are set.
        return coordinates.Select(c =>
        {
            var tile = Object.Instantiate(Prefab("tile")).GetComponent<Tile>();
            tile.transform.SetParent(world.transform);
            var position = HexGrid.Position(c);
            tile.transform.localPosition = new Vector3(position.x, 0, position.y);
            world.grid.Add(tile);
            tile.height = 0.1f;
            tile.humidity = 1;
            tile.isPlayerTile = true;
            return tile;
        }).ToArray();
    }

    public static Int2[] Ring(int from, int count)
    {
        var ring = new List<Int2>();
        // Each pass starts at directions2[4] times the radius and takes radius steps along each of
        // the six directions, adding 6 × radius cells. The centre cell is never added. With from 6
        // and count 3, radius 1 gives 6 cells and radius 2 brings the total to 18, so cells 6 to 8
        // are returned.
        for (int radius = 1; ring.Count < from + count; radius++)
        {
            var cell = HexGrid.directions2[4] * radius;
            for (int side = 0; side < 6; side++)
            {
                for (int step = 0; step < radius; step++)
                {
                    ring.Add(cell);
                    cell = cell + HexGrid.directions2[side];
                }
            }
        }
        return ring.Skip(from).Take(count).ToArray();
    }
}
