/*
 * Turns the object without stopping about a random axis at a random speed, both picked once in
 * Start.
 */
using UnityEngine;

public class SlowlyRotate : MonoBehaviour {
	
	static float minRotPerSec = 0.2f;
	static float maxRotPerSec = 1.5f;
	
	private float rotPerSec;
	private Vector3 axis;
	
    void Start () {
    	// Rotate takes degrees, so this is 0.2 to 1.5 degrees per second.
    	rotPerSec = Random.Range(minRotPerSec, maxRotPerSec);
    	axis = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
    	axis.Normalize();
	}
	void Update () {
    	transform.Rotate(axis, rotPerSec * Time.deltaTime);
	}
}
