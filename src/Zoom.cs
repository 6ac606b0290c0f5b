/*
 * The scroll wheel moves the object down and forward at twice that rate, or back the other way, so
 * zooming follows a fixed slope.
 */
using UnityEngine;

public class Zoom : MonoBehaviour {
	
	public float speed = 200;
	
	void Update () {
		float spin = Input.GetAxis("Mouse ScrollWheel");
		Vector3 pos = transform.localPosition;
		pos.y -= spin * speed * Time.deltaTime;
		pos.z += spin * 2 * speed * Time.deltaTime;
		transform.localPosition = pos;
	}
}
