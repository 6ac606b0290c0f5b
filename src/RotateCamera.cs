using UnityEngine;

/// <summary>
/// Orbital Camera control script attached to camera parent.
/// </summary>
public class RotateCamera : MonoBehaviour {
	public float minVert;
	public float horizontalRotSpeed = 15;
	public float verticalRotSpeed = 15;
	public float maxVert = 80;

	/// <summary>
	/// The parent turns around the vertical axis and this hinge tilts, so yaw and pitch stay
	/// separate.
	/// </summary>
	void Update () {
	    if (Input.GetMouseButton(2)) {
			// !Invert Y to make control less confusing!
			Vector3 localRot = transform.parent.localRotation.eulerAngles;
			localRot.y += Input.GetAxis("Mouse X") * horizontalRotSpeed * Time.deltaTime;
			transform.parent.localRotation = Quaternion.Euler(localRot);
			
			Vector3 hingeRot = transform.localRotation.eulerAngles;
			// eulerAngles returns 0 to 360, so a negative minVert never matches after the clamp.
			hingeRot.x -= Input.GetAxis("Mouse Y") * verticalRotSpeed * Time.deltaTime;
			hingeRot.x = Mathf.Clamp(hingeRot.x, minVert, maxVert);
			transform.localRotation = Quaternion.Euler(hingeRot);
		}
	}
}
