/*
 * Keeps this object on the Player-tagged object's position and turns its yaw toward the target's
 * yaw, taking the shorter way round.
 */
using UnityEngine;

public class Chase : MonoBehaviour {

    public Transform target;
    public float turnSpeed;

	// Update is called once per frame
	void Update () {
		if(target == null)
        {
            var go = GameObject.FindWithTag("Player");
            if (go == null)
            {
                return;
            }
            target = go.transform;
        }
        transform.position = target.position;
        float targetYaw = target.rotation.eulerAngles.y;
        float ourYaw = transform.rotation.eulerAngles.y;
        float dist1 = targetYaw - ourYaw;
        // dist1 is the gap wrapped into 0..360 and dist2 the other way round; e.g. target 10 and
        // ours 350 give dist1 20 and dist2 340, so the step stays positive and is capped to avoid
        // overshoot.
        while(dist1 < 0)
        {
            dist1 += 360;
        }
        while (dist1 > 360)
        {
            dist1 -= 360;
        }
        float dist2 = 360 - dist1;
        float step = turnSpeed * Time.deltaTime;
        step = Mathf.Min(step, dist1, dist2);

        if (dist2 < dist1)
        {
            step = -step;
        }
        transform.Rotate(Vector3.up, step);
	}
}
