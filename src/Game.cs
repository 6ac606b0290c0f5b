/*
 * Sets up the run at Start. It generates and tags the player's first world from the innermost
 * zone, then walks a square grid of cells around the origin. Each cell gets a forced event prefab,
 * a special or generated world, or nothing, according to the zone its position falls in. The class
 * also provides lookups for the Game, player world and Hints objects and static collections that
 * other scripts read, and quits on Escape.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public struct SpecialWeight
{
    public GameObject prefab;
    [Range(0, 1)]
    public float weight;

    /// <summary>
    /// Draws a value in 0..total and returns the first item whose running weight sum reaches it;
    /// e.g. weights 0.2 and 0.5 with a draw of 0.4 pass the first (sum 0.2) and return the second
    /// (sum 0.7). An empty array returns null.
    /// </summary>
    public static GameObject weightedRandom(SpecialWeight[] items)
    {
        float total = items.Sum(i => i.weight);
        float result = Random.Range(0, total);
        float sum = 0;
        foreach(var item in items)
        {
            sum += item.weight;
            if( result <= sum)
            {
                return item.prefab;
            }
        }
        return null;
    }
}


[System.Serializable]
public struct ZoneData
{
    public int allowedTiles;
    public int minWorldSize;
    public int maxWorldSize;
    public int radius;
    public int radiusSquared { get { return radius * radius; } }
    public float worldFrequency;
    public GameObject border;
    public SpecialWeight[] specialWorlds;
    public float specialWorldFrequency;
    public GameObject[] forcedEvents;

}

public class Game : MonoBehaviour {

    /// <summary>
    /// Finds the object named Game on every access; nothing is cached.
    /// </summary>
    public static Game instance
    {
        get
        {
            return GameObject.Find("Game").GetComponent<Game>();
        }
    }

    public static List<GameObject> stars = new List<GameObject>();
    public static List<GameObject> gods = new List<GameObject>();

    static World _player;
    /// <summary>
    /// Cached after the first successful lookup by the Player tag; returns null until such an
    /// object exists.
    /// </summary>
    public static World player
    {
        get
        {
            if(_player == null)
            {
                var go = GameObject.FindWithTag("Player");
                if (go != null)
                {
                    _player = go.GetComponent<World>();
                }
            }
            return _player;
        }
    }

    static Hints _hints;
    public static Hints hints
    {
        get
        {
            if (_hints == null)
            {
                var go = GameObject.Find("Hints");
                if (go != null)
                {
                    _hints = go.GetComponent<Hints>();
                }
            }
            return _hints;
        }
    }

    public GameObject playerWorldPrefab;

    public GameObject worldPrefab;

    public ZoneData[] zones;

    public static ZoneData zone;

    /// <summary>
    /// Returns the first zone whose radius reaches pos's distance from the origin, or else the last
    /// zone, so zones are read as ordered by growing radius; e.g. radii 50 and 100 and a point 70
    /// away: 4900 exceeds 2500, so zones[1] is returned.
    /// </summary>
    public ZoneData ZoneAt(Vector3 pos)
    {
        float radiusSquared = Vector3.SqrMagnitude(pos);
        int i = 0;
        for(; zones.Length - 1 > i && zones[i].radiusSquared < radiusSquared; i++) { }
        return zones[i];
    }

    [Header("Spawn grid")]
    public int multiverseRadius = 128;
    public float gridSpacing = 10f;

    [Header("Runtime tracking")]
    public static HashSet<Tile> lifeContainingTiles = new HashSet<Tile>();
    void Start()
    {
        var firstWorld = Instantiate(playerWorldPrefab).GetComponent<World>();
        firstWorld.Generate(zones[0], true);
        firstWorld.tag = "Player";

        zone = zones[0];

        // The grid is n by n cells centred on the origin, and each cell is identified by the index
        // y * n + x.
        int n = multiverseRadius * 2 + 1;

        int totalCells = Mathf.FloorToInt(n * n / 2);

        int min = -totalCells;

        int totalEvents = zones.Sum(z => z.forcedEvents.Length);

        int[] forcedSpawns = new int[totalEvents];
        int indx = 0;
        for (int i = 0; i < zones.Length; i++)
        {
            // Zone radii are in world units, and dividing by gridSpacing turns them into cells
            // (radius 50 at spacing 10 gives 5). Each forced event lands on a random cell beyond
            // the previous zone's radius and within this one's.
            int radius = Mathf.RoundToInt(zones[i].radius / gridSpacing);
            int radiusSquared = radius * radius;

            int lastRadius = (i == 0 ? 0 : Mathf.RoundToInt(zones[i - 1].radius / gridSpacing));
            int lastRadiusSquared = lastRadius * lastRadius;
            for (int j = 0; j < zones[i].forcedEvents.Length; j++)
            {
                int x;
                int y;
                int mag;
                do
                {
                    x = Random.Range(-radius, radius + 1);
                    y = Random.Range(-radius, radius + 1);
                    mag = x * x + y * y;

                }
                while (mag > radiusSquared || mag <= lastRadiusSquared);

                // Encoded like the main loop's index so the two can be compared directly.
                forcedSpawns[indx++] = y * n + x;
            }
        }


        for (int indexFromMin = min; indexFromMin < totalCells; indexFromMin++)
        {
            // Index 0 is cell (0,0), which gets no spawn.
            if (indexFromMin == 0)
            {
                continue;
            }
            // C# % keeps the dividend's sign, so x is folded into
            // -multiverseRadius..multiverseRadius before y is recovered; e.g. with n = 3, index -2
            // gives x 1 and y -1.
            int x = indexFromMin % n;
            if (x < -multiverseRadius)
            {
                x += n;
            }
            if (x > multiverseRadius)
            {
                x -= n;
            }
            int y = (indexFromMin - x) / n;
            Vector3 pos = new Vector3(x * gridSpacing, 0, y * gridSpacing);
            var zoneData = ZoneAt(pos);
            GameObject forced = null;
            // forcedSpawns is flat across zones, so a hit at i is mapped back by subtracting each
            // zone's event count until it fits; e.g. counts 2 and 3 with i = 3 give the second
            // zone's event 1. If two events drew the same cell, the first wins.
            for (int i = 0; i < totalEvents; i++)
            {
                if (indexFromMin == forcedSpawns[i])
                {
                    foreach (var zone in zones)
                    {
                        if (zone.forcedEvents.Length <= i)
                        {
                            i -= zone.forcedEvents.Length;
                        }
                        else
                        {
                            forced = zone.forcedEvents[i];
                            break;
                        }
                    }
                    if (forced != null)
                    {
                        break;
                    }
                }
            }
            GameObject go = null;
            if (forced != null)
            {
                // Forced prefabs keep their own height; only x and z come from the grid.
                pos.y = forced.transform.position.y;

                go = Instantiate(forced);
                go.transform.position = pos;
            }
            else if (Random.Range(0f, 1f) < zoneData.worldFrequency)
            {
                // A special prefab is spawned without Generate; only the plain worldPrefab is
                // generated from the zone.
                bool isSpecial = Random.Range(0f, 1f) < zoneData.specialWorldFrequency;
                GameObject prefab = isSpecial ? SpecialWeight.weightedRandom(zoneData.specialWorlds) : worldPrefab;
                go = Instantiate(prefab);
                if (!isSpecial)
                {
                    go.GetComponent<World>().Generate(zoneData, false);
                }
                pos.y = go.transform.position.y;
                go.transform.position = pos;

            }
        }
    }



    public void Update()
    {
        if (Input.GetKey("escape"))
        {
            Application.Quit();
        }
    }
}
