/*
 * Makes a sun or god orbiter that registers with Game at start and becomes clickable once the
 * static gettable level reaches its kind. It can be dragged across a horizontal plane near the
 * player world and attaches to that world on release.
 */
using UnityEngine;
using System.Linq;

public class Sun : MonoBehaviour {
	
	public enum Orbiter {
		none,
		sun,
		god,
	}
	public static Orbiter gettable = Orbiter.none;
	
	public Orbiter orbiter;
	public Collider collider;
	
	void Start() {
		if (orbiter == Orbiter.sun)
			Game.stars.Add (gameObject);
		if (orbiter == Orbiter.god)
			Game.gods.Add (gameObject);
	}
	
	void Update() {
		// Enum order is none, sun, god, so raising gettable to god unlocks both kinds; nothing
		// here disables the collider again.
		if (gettable >= orbiter)
			collider.enabled = true;
	}
	
	void OnMouseDrag() {
		Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
		// The plane lies at the object's rounded height, so a y of 2.4 drags along y = 2.
		Plane yPlane = new Plane(Vector3.up, -Mathf.Round(transform.position.y));
		float distance;
		yPlane.Raycast(r, out distance);
		Vector3 update = r.GetPoint(distance);

		// A sun 10 or more units from the player world can't be moved, nor moved that far.
		if (Vector3.Distance(Game.player.transform.position, transform.position) < 10
			&& Vector3.Distance(Game.player.transform.position, update) < 10)
			transform.position = update;
	}
	
	void OnMouseUp() {
		if (Vector3.Distance(Game.player.transform.position, transform.position) > 10)
			return;
		// An already attached sun is skipped so a second release does not attach it again.
		if (Game.player.suns.Contains(gameObject))
			return;
		Game.player.AttachSun(gameObject, orbiter);
	}
}
