using UnityEngine;

public class Warm : MonoBehaviour {
	
	public float radius = 20f;
	public float tmpPerSecTimesDistance = 2.5f;
	
	void Update () {
		Collider[] colliders = Physics.OverlapSphere(transform.position, radius);
		foreach(Collider col in colliders) {
			Tile tile = col.GetComponentInParent<Tile>();
			if(tile == null) continue;

			// Heating falls off with the squared distance: at 5 units the rate is 2.5/25 = 0.1 per
			// second.
			float squaredDistance = Vector3.SqrMagnitude(transform.position - tile.transform.position);
			
			// Suns only warm tiles below 0.4; they never cool them.
			if(tile.temperature < 0.4f)
				tile.temperature += tmpPerSecTimesDistance / squaredDistance * Time.deltaTime;

			tile.temperature = Mathf.Clamp(tile.temperature, -1, 1);
		}
	}
}
