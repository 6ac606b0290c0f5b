/*
 * Lets the player pick up a loose World with the mouse, drag it over the y = 0 plane and merge it
 * into the player's world. OnTileClick starts the drag, Update keeps the world under the cursor,
 * and onTileRelease tries AttachToPlayer. AttachToPlayer snaps rotation and position to the hex
 * grid, checks capacity, overlap and adjacency, and then moves every tile into the player's grid.
 * Failures are reported through ShowError or the static OnFailedConnect event.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class MouseDragAndAttach : MonoBehaviour
{
    private World world;
    private bool isAttachedToMouse;
    public float reach = 10f;
    public float snapDistance = 1.5f;

    public enum ConnectionFailedReason {
        distance,
        overlap
    }
    public delegate void connectionFailedDelegate(ConnectionFailedReason reason);
    public static event connectionFailedDelegate OnFailedConnect;

    static Plane plane = new Plane(Vector3.up, Vector3.zero);

    void Start()
    {
        world = GetComponent<World>();
        isAttachedToMouse = false;
    }

    public void OnTileClick()
    {
        // Dragging starts only if some tile of this world lies within reach of the player; squared
        // lengths avoid a square root.
        if (world.tiles.Any(t => (t.transform.position - Game.player.transform.position).sqrMagnitude < reach * reach))
        {
            this.isAttachedToMouse = true;
        }
    }

    public void onTileRelease()
    {
        // Only a world that was picked up is dropped.
        if (!this.isAttachedToMouse)
        {
            return;
        }
        this.isAttachedToMouse = false;
        // The drop is attempted only when some tile of each world lies within snapDistance;
        // otherwise the world stays where it was released.
        var closeEnough = world.tiles.Any(t => 
            Game.player.tiles.Any(u => (t.transform.position - u.transform.position).sqrMagnitude < snapDistance * snapDistance)
        );
        if (closeEnough)
        {
            AttachToPlayer();
        }
    }

    private void Update()
    {
        if (!isAttachedToMouse)
        {
            return;
        }
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        float distance = 0;

        if (!plane.Raycast(ray, out distance))
        {
            return;
        }

        transform.position = ray.GetPoint(distance);
    }

    private void AttachToPlayer()
    {
        if (Game.player.tiles.Count() + world.tiles.Count() > Game.zone.allowedTiles) {
            transform.SetParent(null);
            Game.hints.ShowError("You can only carry so much.\nRight click may ease your burden, until you gain in strength.");
            return;
        }
        transform.SetParent(Game.player.transform);

        Vector3 localRot = transform.localRotation.eulerAngles;
        // Snaps the yaw to a multiple of 60, so 100 becomes 120. HexGrid.Rotate then applies it to
        // every tile's coordinates and treats 360 as 0.
        localRot.y = Mathf.Round(localRot.y / 60) * 60;
        transform.localRotation = Quaternion.Euler(localRot);
        int rotation = Mathf.RoundToInt(localRot.y);
        
        Int2 origin = HexGrid.Coordinates(new Vector2(transform.localPosition.x, transform.localPosition.z));
        Vector2 snappedPosition = HexGrid.Position(origin);
        transform.localPosition = new Vector3(snappedPosition.x, 0, snappedPosition.y);

        Int2[] playerTiles = Game.player.tileCoords;
        // Each tile's cell is rotated and then offset by the snapped origin, giving its cell in
        // the player's grid.
        Int2[] moveTiles = (from t in world.tileCoords select HexGrid.Rotate(t, rotation) + origin).ToArray();
        if (HexGrid.Overlap(moveTiles, playerTiles)) {
            transform.SetParent(null);
            // Invoke throws if nothing is subscribed; Hints subscribes while it exists.
            OnFailedConnect.Invoke(ConnectionFailedReason.overlap);
            return;
        }

        if (HexGrid.Distance(HexGrid.minDistancePair(moveTiles, playerTiles)) > 1) {
            transform.SetParent(null);
            OnFailedConnect.Invoke(ConnectionFailedReason.distance);
            return;
        }

        Tile[] moveTileObjects = world.tiles.ToArray();
        foreach (var tile in moveTileObjects)
        {
            // Removed before reparenting, because the grid key comes from the local position under
            // the old parent; Add then keys the tile in the player's frame.
            world.grid.Remove(tile);
            tile.transform.SetParent(Game.player.transform);
            Game.player.grid.Add(tile);
            tile.isPlayerTile = true;
        }
        // Removing this component ends its drag handling for the merged world.
        Destroy(this);
    }

}
