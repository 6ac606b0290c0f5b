/*
 * Each frame writes the assigned world's name into the text field, along with whether any tile has
 * life, the highest intelligence among its tiles and the average temperature.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class WorldInfo : MonoBehaviour {
	
	public Text text;
	public World world;

	void Update () {
		if (world == null)
			return;
		
		var averageTemp  =     world.tiles.           Average (t => t.temperature);
		var hasTileLife  =     world.tiles.             Any (t => t.abundance > 0);
		// The maximum covers every tile, including tiles with no abundance.
		var highestLife  =     world.tiles.             Max (t => t.intelligence);
		
		text.text  = "~  " + world.name + "  ~" + "\n";
		if (!hasTileLife)
			text.text += "Dead World";
		else
			text.text += "Life: " + highestLife;
		text.text += ". Average " + Tile.TempToString (averageTemp);
	}
}
