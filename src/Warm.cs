using UnityEngine;

public class Warm : MonoBehaviour {
	
	public float radius = 20f;
	public float tmpPerSecTimesDistance = 2.5f;
	
	void Update () {
		Collider[] colliders = Physics.OverlapSphere(transform.position, radius);
		foreach(Collider col in colliders) {
			Tile T = col.GetComponentInParent<Tile>();
			if(T == null) continue;

			// This is the squared distance, so heating falls off with the square: at 5 units the
			// rate is 2.5/25 = 0.1 per second.
			float distance = Vector3.SqrMagnitude(transform.position - T.transform.position);
			
			// Suns only warm tiles below 0.4; they never cool them.
			if(T.temperature < 0.4f)
				T.temperature += tmpPerSecTimesDistance / distance * Time.deltaTime;

			T.temperature = Mathf.Clamp(T.temperature, -1, 1);
		}
	}
}
