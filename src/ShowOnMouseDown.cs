/*
 * Shows the assigned renderer only while the left mouse button is held.
 */
using UnityEngine;

public class ShowOnMouseDown : MonoBehaviour {

	public Renderer mr;
	
	void Update () {
		if(Input.GetMouseButton(0))
			mr.enabled = true;
		else
			mr.enabled = false;
	}
}
