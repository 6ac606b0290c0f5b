/*
 * Relays mouse events from a collider object to the Tile on its parent and to a MouseDragAndAttach
 * on its grandparent; holding the right button while hovering repeats the tile click, so sweeping
 * the cursor reaches several tiles.
 */
using UnityEngine;

public class PassMouseClick : MonoBehaviour {

	public void OnMouseDown() {
		Transform model = transform.parent;
		// Expects a two-level hierarchy of collider, then model, then rotator above it.
		Transform rotator = model.parent;
		
		Tile tile = model.GetComponent<Tile>();
		if(tile != null) tile.OnClick();
		
		MouseDragAndAttach script = rotator.GetComponent<MouseDragAndAttach>();
		if(script != null) script.OnTileClick();
	}
	
	public void OnMouseOver() {
		if(Input.GetMouseButton(1)) {
			Transform model = transform.parent;
			Tile tile = model.GetComponent<Tile>();
			if(tile != null) tile.OnClick();
		}
	}
	
	public void OnMouseUp() {
		Transform model = transform.parent;
		Transform rotator = model.parent;
		MouseDragAndAttach script = rotator.GetComponent<MouseDragAndAttach>();
		if(script != null) script.onTileRelease();
	}
}
