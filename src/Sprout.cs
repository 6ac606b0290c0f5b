/*
 * Grows the object from zero scale to finalSize over animLength seconds, using a coroutine started
 * in Start.
 */
using UnityEngine;
using System.Collections;

public class Sprout : MonoBehaviour {
	
	public float animLength;
	public Vector3 finalSize = Vector3.one;
	
	void Start() {
		transform.localScale = Vector3.zero;
		StartCoroutine(Grow());
	}
	
	IEnumerator Grow() {
		float t = 0;
		while(t < animLength) {
			transform.localScale = Vector3.Lerp(Vector3.zero, finalSize, t / animLength);
			yield return new WaitForEndOfFrame();
			t += Time.deltaTime;
		}
		// Sets the exact final size because the loop exits before t reaches animLength; an
		// animLength of zero skips the loop.
		transform.localScale = finalSize;
	}
}
