/*
 * Keeps a sparse map from axial hex coordinates to Tile objects and supplies the static hex math
 * the rest of the game uses. Unity positions enter through Coordinates, which rounds to an odd-row
 * offset cell and converts it to axial, and leave through Position, which converts back. Rotation
 * and distance work in cube form, reached through AxialToCube and CubeToAxial. Add and Remove key
 * tiles by their local position, so a tile's cell is relative to its parent, and its grid entry
 * must be removed before the tile is reparented or moved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class HexGrid
{
    [SerializeField]
    public Dictionary<Int2, Tile> grid;

    public HexGrid()
    {
        grid = new Dictionary<Int2, Tile>();
    }

    #region first class citizen cubes for rotation

    /// <summary>
    /// Cube offsets of the six neighbours, whose components always sum to zero; entry i converts
    /// through CubeToAxial to directions2[i], e.g. (1, 0, -1) becomes (1, -1).
    /// </summary>
    public static Int3[] directions3 = {
        new Int3(1, -1, 0), new Int3(1, 0, -1), new Int3(0, 1, -1), 
        new Int3(-1, 1, 0), new Int3(-1, 0, 1), new Int3(0, -1, 1)
    };

    public static Int2[] directions2 = {
        new Int2(1, 0), new Int2(1, -1), new Int2(0, -1),
        new Int2(-1, 0), new Int2(-1, 1), new Int2(0, 1)
    };

    /// <summary>
    /// Layout of pointy-topped hexes: rows sit 3/4 of a tile height apart (0.75), and columns sit
    /// one tile width apart, sqrt(3)/2 ≈ 0.866 of the height.
    /// </summary>
    public static float tileHeight = 1f;
    public static float vertDist = (tileHeight / 4f) * 3f;
    public static float tileWidth = tileHeight * Mathf.Sqrt(3)/2f;
    public static float horizDist = tileWidth;

    #endregion

    #region core conversions

    // https://www.redblobgames.com/grids/hexagons/implementation.html#auxiliary
    private static Int2 CubeToAxial (Int3 cube) {
        // Drops y, which can be rebuilt because x + y + z = 0.
        return new Int2(cube.x, cube.z);
    }

    private static Int3 AxialToCube (Int2 axial) {
        // Rebuilds y from the zero-sum rule, e.g. axial (2, -1) becomes cube (2, -1, -1).
        return new Int3(axial.q, -axial.q - axial.r, axial.r);
    }

    #endregion

    #region doubleheight conversions

    // We use an inverted y axis here, and convert in/out of it everywhere that reads/writes to or from unity positions
    // we don't use this for rotations
    // The reason to do so is we can represent the grid using an int2 instead of a float2, which nicely plays into a dictionary
    private static Int2 OffsetToAxial(Int2 offset) {
        // Odd rows are shifted half a tile right. (y - (y & 1)) is always even, so the halving is
        // exact for negative rows too: offset (0, -1) gives axial (1, -1), and offset (3, 2) gives
        // axial (2, 2).
        int x = offset.q;
        int y = offset.r;
        return new Int2(
            x - (y - (y & 1)) / 2,
            y
        );
    }

    /// <summary>
    /// Inverse of OffsetToAxial, e.g. axial (2, 2) gives offset (3, 2).
    /// </summary>
    private static Int2 AxialToOffset (Int2 axial) {
        int q = axial.q;
        int r = axial.r;
        return new Int2(
            q + ((r - (r & 1)) / 2),
            r
        );
    }

    #endregion

    public static Int2[] Neighbors(Int2 coords) {
        Int2[] neighbors = new Int2[6];
        for (int i=0; i<6; ++i) {
            var direction = directions2[i];
            neighbors[i] = new Int2(
                coords.q + direction.q,
                coords.r + direction.r
            );
        }
        return neighbors;
    }
    

    /** transform **/
    public static Vector2 Position(Int2 coords) {
        // Odd rows add half a column. In C#, r % 2 is -1 for negative odd rows, which also fails
        // the == 0 test, so those rows shift as well. Example: axial (2, 2) is offset (3, 2), an
        // even row, giving (2.598, -1.5).
        var coordsOffset = AxialToOffset(coords);
        return new Vector2(
            horizDist * (coordsOffset.r % 2 == 0 ? coordsOffset.q : (coordsOffset.q + 0.5f)),
            vertDist * -coordsOffset.r
        );
    }

    public static Int2 Coordinates(Vector2 position) {
        // Scales to column and row units, rounds the row first (undoing the negated y), then
        // rounds the column after removing the half-column shift on odd rows. Example: (2.598,
        // -1.5) scales to (3, -2), giving row 2, column 3 and axial (2, 2).
        position.x /= horizDist;
        position.y /= vertDist;
        var i = -Mathf.RoundToInt(position.y);
        var j = (i % 2 == 0)? 
        Mathf.RoundToInt(position.x) :
        Mathf.RoundToInt(position.x - 0.5f);
        
        Int2 offset = new Int2(j, i);
        return OffsetToAxial(offset);
    }

    public static Int2 Coordinates(Tile tile) {
        // Local x and z are used, so the result is in the frame of the tile's parent, and Unity's
        // z becomes the 2D y.
        var pos3 = tile.transform.localPosition;
        var pos2 = new Vector2(pos3.x, pos3.z);
        return Coordinates(pos2);
    }
    /** transform **/

    public static Int3 Rotate(Int3 cube, int degrees) {
        // Each step maps (x, y, z) to (-z, -x, -y), a 60-degree turn; at 120, (1, -1, 0) goes
        // through (0, -1, 1) to (-1, 0, 1). The remainder keeps the sign of degrees, so negative
        // input gives zero or fewer steps and returns the cube unchanged.
        degrees %= 360;
        int rots = Mathf.RoundToInt(degrees / 60f);
        for (int i=0; i<rots; ++i) {
            cube = new Int3(-cube.z, -cube.x, -cube.y);
        }
        return cube;
    }

    public static Int2 Rotate(Int2 coords, int degrees) {
        var cube = AxialToCube(coords);
        cube = Rotate(cube, degrees);
        return CubeToAxial(cube);
    }

    public static int Distance(Int3 from, Int3 to) {
        // Hex distance is the largest cube component difference, e.g. (0, 0, 0) to (2, -1, -1) is
        // 2.
        return Mathf.Max(
            Mathf.Abs(to.x - from.x),
            Mathf.Abs(to.y - from.y),
            Mathf.Abs(to.z - from.z)
        );
    }

    public static int Distance(Int2 from, Int2 to) {
        var from3 = AxialToCube(from);
        var to3 = AxialToCube(to);
        return Distance(from3, to3);
    }

    public static int Distance(Int2[] coords) {
        // Reads only the first two entries, matching the pair minDistancePair returns.
        return Distance(coords[0], coords[1]);
    }

    /// <summary>
    /// Returns an empty array when the cells coincide. When the difference lies on a cube axis (one
    /// component zero) it returns one axial step, and otherwise two candidate steps; since the
    /// components sum to zero, every other non-zero difference matches one of the six sign patterns
    /// below.
    /// </summary>
    public static Int2[] Direction(Int2 from, Int2 to) {
        Int3 diff = AxialToCube(from - to); // order matters
        if (diff.x == 0 && diff.y == 0 && diff.z == 0) {
            return new Int2[0]; // no dir'n
        }
        if (diff.x == 0) {
            if (diff.y > 0) return new Int2[] {new Int2(0, -1)};
            else return new Int2[] {new Int2(0, 1)};
        }
        if (diff.y == 0) {
            if (diff.z > 0) return new Int2[] {new Int2(-1, 1)};
            else return new Int2[] {new Int2(1, -1)};
        }
        if (diff.z == 0) {
            if (diff.x > 0) return new Int2[] {new Int2(1, 0)};
            else return new Int2[] {new Int2(-1, 0)};
        }
        if (diff.x < 0 && diff.y > 0 && diff.z > 0) return new Int2[] {
            new Int2(-1, 0), new Int2(-1,1)
        };
        if (diff.x > 0 && diff.y < 0 && diff.z > 0) return new Int2[] {
            new Int2(0, 1), new Int2(1,0)
        };
        if (diff.x > 0 && diff.y > 0 && diff.z < 0) return new Int2[] {
            new Int2(0, -1), new Int2(1,-1)
        };
        if (diff.x > 0 && diff.y < 0 && diff.z < 0) return new Int2[] {
            new Int2(1, 0), new Int2(1, -1)
        };
        if (diff.x < 0 && diff.y > 0 && diff.z < 0) return new Int2[] {
            new Int2(0, -1), new Int2(-1,0)
        };
        if (diff.x < 0 && diff.y < 0 && diff.z > 0) return new Int2[] {
            new Int2(0, 1), new Int2(-1,1)
        };
        // should never be reached
        return new Int2[0];
    }

    public static bool Overlap(Int2[] set1, Int2[] set2) {
        return (
            set1.Intersect(set2).Any()
        );
    }

    public static Int2[] minDistancePair(Int2[] set1, Int2[] set2) {
        // Tries every pair of the cross product and keeps the first pair with a strictly smaller
        // distance, so ties go to the earliest pair. If either set is empty, the freshly allocated
        // two-element array comes back untouched.
        IEnumerable<Int2[]> pairs = set1.SelectMany(a => set2, (a, b) => new Int2[]{a, b});
        int minDistance = int.MaxValue;
        Int2[] minDistanceValue = new Int2[2];
        foreach (var pair in pairs) {
            int distance = Distance(pair[0], pair[1]);
            if (distance < minDistance) {
                minDistance = distance;
                minDistanceValue = pair;
            }
        }
        return minDistanceValue;
    }

    public IEnumerable<Tile> Neighbors(Tile tile) {
        // Only occupied neighbours are returned, in directions2 order.
        var coords = Coordinates(tile);
        List<Tile> tiles = new List<Tile>();
        var neighbors = Neighbors(coords);
        for (int i=0; i < 6; ++i) {
            if (grid.ContainsKey(neighbors[i])) {
                tiles.Add(grid[neighbors[i]]);
            }
        }
        return tiles;
    }



    public void Add(Tile tile) {
        Int2 coords = Coordinates(tile);
        grid[coords] = tile;
    }

    public void Remove(Tile tile) {
        // The cell comes from the tile's current local position, so after the tile moves or
        // changes parent this may name a different cell.
        Int2 coords = Coordinates(tile);
        grid.Remove(coords);
    }

    public void Remove(Int2 coords) {
        grid.Remove(coords);
    }

    public bool IsOccupied(Int2 coords) {
        return grid.ContainsKey(coords);
    }

    public Int2 nearestEmptyCoords(Vector2 pos) {
        // Breadth-first search from the cell under pos for the first empty cell that touches an
        // occupied one. An empty start cell next to the grid is returned at once; otherwise
        // neighbours are queued outward ring by ring.
        var toExplore = new Queue<Int2>();
        var explored = new HashSet<Int2>();
        toExplore.Enqueue(Coordinates(pos));
        while (toExplore.Any()) {
            var here = toExplore.Dequeue();
            explored.Add(here);
            var neighbors = Neighbors(here);
            if (!grid.ContainsKey(here) && neighbors.Any(n => grid.ContainsKey(n))) {
                return here;
            }
            foreach (var neighbor in neighbors) {
                toExplore.Enqueue(neighbor);
            }
        }
        return new Int2(0,0);
    }

    public Vector2 nearestEmptyPos(Vector2 pos) {
        var coords = nearestEmptyCoords(pos);
        // The cell is logged before it is converted to a 2D position in the grid's local frame.
        Debug.Log(coords + " pos: " + Position(coords));
        return Position(coords);
    }
}
