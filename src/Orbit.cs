/*
 * Spins the object about its local up axis at one full turn per cycleTime seconds, and Quickie
 * swaps in a shorter cycle for a while and then restores the previous one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Orbit : MonoBehaviour {

	public static float defaultCycleTime = 60f;
	public float cycleTime = defaultCycleTime;
	
	private float degsPerSecond {
		get {
			return 360f / cycleTime;
		}
	}

	void Update () {
		transform.Rotate(Vector3.up, degsPerSecond * Time.deltaTime);
	}
	
	public IEnumerator Quickie(float temporaryCycleTime) {
		float oldTime = cycleTime;
		cycleTime = temporaryCycleTime;
		// The wait equals the temporary cycle time, so exactly one fast revolution happens before
		// the old cycle comes back.
		yield return new WaitForSeconds(temporaryCycleTime);
		cycleTime = oldTime;
	}
}
