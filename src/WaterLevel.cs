/*
 * Places the water at the height listed for its tile's humidity, and for player tiles only,
 * follows humidity changes each frame.
 */
using UnityEngine;

public class WaterLevel : MonoBehaviour {

	public Tile tile;
	public float[] heightPerHumidity;

	private int _displayHumidity;

	void Start () {
		transform.localPosition = new Vector3(0, heightPerHumidity[tile.humidity], 0);

		if (!tile.isPlayerTile)
			enabled = false;
	}
	
	void Update () {
		// _displayHumidity starts at 0, so a tile with nonzero humidity repositions on its first
		// Update.
		if (tile.humidity != _displayHumidity) {
			_displayHumidity = tile.humidity;
			transform.localPosition = new Vector3(0, heightPerHumidity[_displayHumidity], 0);
		}
	}
}
