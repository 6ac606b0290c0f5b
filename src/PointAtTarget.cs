/*
 * Each frame picks the nearest object of the selected kind: a non-player tile within 10 units, a
 * life-containing tile outside the player's world, a star or a god. It turns this transform to
 * face that object and slides the arrow toward it. With none selected or none found, the renderer
 * is hidden.
 */
using UnityEngine;

public class PointAtTarget : MonoBehaviour
{
    public enum Target
    {
        none, tile, life, star, god
    }

    public float maxArrowDistanceFromPlayer;
    public float minArrowDistanceFromTarget;
    public Target target;
    public Renderer mr;
    public Transform arrowTransform;

    void Update()
    {
        Transform targetTransform = null;
        switch (target)
        {
            case Target.none:
                break;
            case Target.tile:
                {
                    float closestTileDistance = 100;
                    // Candidates come from colliders within 10 units, measured to their parent
                    // Tile's position; tiles of Game.player are skipped, and a tile reached
                    // through several colliders is simply compared again.
                    foreach (var collider in Physics.OverlapSphere(transform.position, 10))
                    {
                        var tile = collider.GetComponentInParent<Tile>();
                        if (tile == null)
                        {
                            continue;
                        }
                        float distance = Vector3.Distance(tile.transform.position, transform.position);
                        if (tile != null && tile.world != Game.player && distance < closestTileDistance)
                        {
                            closestTileDistance = distance;
                            targetTransform = tile.transform;
                        }
                    }
                }
                break;
            case Target.life:
                {
                    float closestTileDistance = float.MaxValue;
                    // Scans the shared set of tiles marked as holding life, skipping those in the
                    // player's world.
                    foreach (var child in Game.lifeContainingTiles)
                    {
                            float distance = Vector3.Distance(child.transform.position, transform.position);
                            if (child.world != Game.player && distance < closestTileDistance)
                            {
                                closestTileDistance = distance;
                                targetTransform = child.transform;
                            }
                        
                    }
                }
                break;
            case Target.star: // NOT OPTIMIZED
                {
                    float closestTileDistance = float.MaxValue;
                    // Stars and gods come from the static lists on Game and are compared by plain
                    // distance, with nothing excluded.
                    foreach (var star in Game.stars)
                    {
                        float distance = Vector3.Distance(star.transform.position, transform.position);
                        if (distance < closestTileDistance)
                        {
                            closestTileDistance = distance;
                            targetTransform = star.transform;
                        }
                    }
                }
                break;
            case Target.god: // NOT OPTIMIZED
                {
                    float closestTileDistance = float.MaxValue;
                    foreach (var star in Game.gods)
                    {
                        float distance = Vector3.Distance(star.transform.position, transform.position);
                        if (distance < closestTileDistance)
                        {
                            closestTileDistance = distance;
                            targetTransform = star.transform;
                        }
                    }
                }
                break;
        }

        if (targetTransform == null)
        {
            mr.enabled = false;
            return;
        }
        mr.enabled = true;
        transform.LookAt(targetTransform);
        // The arrow sits along local z at the target distance minus minArrowDistanceFromTarget,
        // capped at maxArrowDistanceFromPlayer; e.g. with 5 and 10, a target 30 away gives 10, one
        // 8 away gives 3, and one 3 away gives -2.
        arrowTransform.localPosition = new Vector3(0, 0, Mathf.Min(Vector3.Distance(transform.position, targetTransform.position) - minArrowDistanceFromTarget, maxArrowDistanceFromPlayer));
    }
}
