using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FollowGravity : MonoBehaviour
{

    public float acceleration;
    float velocity;
    public float snapRange;

    [Header("Debug")]
    public Transform target;
    public World targetWorld;
    public World ourWorld;

    void Update()
    {
        // Speed grows each frame, so the pull gets faster while it lasts.
        velocity += acceleration * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, target.position, velocity * Time.deltaTime);
        bool collided = false;

        // Tiles are copied first, because attaching moves them out of ourWorld.grid during the
        // loop.
        List<Tile> ourTiles = new List<Tile>();
        foreach(var tile in ourWorld.grid.grid.Values)
        {
            ourTiles.Add(tile);
        }

        foreach(var tile in ourTiles)
        {
            foreach (var collider in Physics.OverlapSphere(tile.transform.position, snapRange))
            {
                if (collided)
                {
                    // Stops checking this tile's hits once attached; later tiles are still
                    // scanned.
                    break;
                }
                var otherTile = collider.GetComponentInParent<Tile>();
                if (otherTile == null || otherTile.world == null)
                {
                    continue;
                }
                if (otherTile.world == targetWorld)
                {
                    AttachToTarget();
                    enabled = false;
                    collided = true;
                }
            }
        }
    }

    void AttachToTarget()
    {
        transform.SetParent(target);
        Vector3 ourYRotation = transform.localRotation.eulerAngles;
        // Yaw snaps to 60° steps so the hex grids line up; 95° becomes 120°.
        ourYRotation.y = Mathf.Round(ourYRotation.y / 60f) * 60f;
        transform.localRotation = Quaternion.Euler(ourYRotation);

        // snap our local position to global grid
        Tile[] targetTiles = targetWorld.tiles;
        Tile[] ourTiles = ourWorld.tiles;
        // snap our origin to a point, so that we can safely use coordinates
        Int2 ourOriginCoords = HexGrid.Coordinates(new Vector2(transform.localPosition.x, transform.localPosition.z));

        // The origin is snapped to a hex centre so tile coordinates can be shifted by whole cells.
        Vector2 snappedLocalPosition = HexGrid.Position(ourOriginCoords);

        transform.localPosition = new Vector3(snappedLocalPosition.x, 0, snappedLocalPosition.y);

        Int2[] targetCoords = targetWorld.tileCoords;
        Int2[] ourCoords = ourWorld.tileCoords.Select(c => HexGrid.Rotate(c, Mathf.RoundToInt(ourYRotation.y)) + ourOriginCoords).ToArray();

        // Quickly find overlap by translating them so they're close together
        var pair = HexGrid.minDistancePair(targetCoords, ourCoords);
        // Starting shift is the difference between the closest pair of cells in the two worlds.
        Int2 translation = pair[1] - pair[0];
        foreach(var dir in HexGrid.Direction(pair[0], pair[1]))
        {
            // Pessimistic approach. We loop translating step by step in the direction of the target until we find a solution.
            // Maybe there is some simple consistent bug we're missing, but I do wonder if this is the optimal solution or if we shouldn't be less lazy.
            // The point is that this will be run once per possible transition so I don't think it matters too much.
            translation += dir;
            if (HexGrid.Overlap(targetCoords, ourCoords.Select(c => c + translation).ToArray()))
            {
                // If there is still overlap the step is undone and the next direction is tried.
                translation -= dir;
            }
            else
            {
                break;
            }

        }
        
        // A world caught on top of the target's tiles steps outward from the target's centre (along
        // the first direction if it sits on that centre) until clear.
        var outward = HexGrid.Direction(ourOriginCoords, new Int2(0, 0)).DefaultIfEmpty(HexGrid.directions2[0]).First();
        while (HexGrid.Overlap(targetCoords, ourCoords.Select(c => c + translation).ToArray()))
        {
            translation += outward;
        }

        // The coordinate shift is applied to the transform as a local position.
        Vector2 localTranslation = HexGrid.Position(translation);
        transform.localPosition += new Vector3(localTranslation.x, 0, localTranslation.y);

        bool isPlayerWorld = targetWorld.CompareTag("Player");

        // Tiles move into the target grid; they count as player tiles only when the target world
        // is tagged Player.
        foreach(var tile in ourTiles)
        {
            ourWorld.grid.Remove(tile);
            tile.transform.SetParent(target);
            targetWorld.grid.Add(tile);
            tile.isPlayerTile = isPlayerWorld;

        }

        // This component is removed, so a world attaches only once.
        Destroy(this);
    }
}
