/*
 * Each frame casts a ray from the mouse into the scene and hides the panel when nothing is hit.
 * Otherwise it shows the panel and, if the hit collider sits under a Tile, fills in that tile's
 * name, temperature, humidity and life and points WorldInfo at its world.
 */
using UnityEngine;
using UnityEngine.UI;

public class TileInfo : MonoBehaviour {
	
	public GameObject panel;
	public WorldInfo worldInfo;
	
	public Text temperatureDisplay;
	public Text humidityDisplay;
	public Text lifeDisplay;
	public Text nameDisplay;
	
	public string[] humidityText;
	
	void Update () {
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
	  	RaycastHit hit = new RaycastHit();
	  	Physics.Raycast(ray, out hit);
	  	Collider other = hit.collider;
	  	
	  	if(other == null) {
  			panel.SetActive(false);
  			return;
	  	}
  		panel.SetActive(true);

	  	Tile hoveringTile = other.GetComponentInParent<Tile>();
  		// A hit on a non-tile object keeps the panel visible with the previous tile's text.
  		if(hoveringTile == null) return;

  		worldInfo.world = hoveringTile.world;

  		nameDisplay.text = hoveringTile.name;
  		temperatureDisplay.text = Tile.TempToString(hoveringTile.temperature);
  		// humidityText needs one entry for each humidity value from 0 to 3.
  		humidityDisplay.text = humidityText[hoveringTile.humidity];
  		lifeDisplay.text = "Life: ";
  		if (hoveringTile.abundance <= 0)
  			lifeDisplay.text += "None.";
  		else
  			lifeDisplay.text += hoveringTile.intelligence;
	}
}
