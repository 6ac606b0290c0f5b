using UnityEngine;

public class God : Sun {

	// Update is called once per frame
	void Update () {
		
	}
}
