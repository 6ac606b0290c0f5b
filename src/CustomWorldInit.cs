/*
 * Builds a hand-placed world at Start. Each TileSpawnData entry instantiates its prefab and places
 * it under this object at the hex position of its axial coordinates. The tile is then added to
 * world.grid, optionally run through Generate against its neighbours, and given any values flagged
 * to be forced.
 */
using UnityEngine;
using System.Linq;

public class CustomWorldInit : MonoBehaviour
{
    public World world;
    public TileSpawnData[] tileSpawnData;
	// Use this for initialization
	void Start () {

		foreach(var spawnData in tileSpawnData)
        {
            var tile = Instantiate(spawnData.prefab).GetComponent<Tile>();
            // Prefabs without a Tile component are skipped, but the instantiated object stays in
            // the scene.
            if(tile == null)
            {
                continue;
            }
            Vector2 pos = HexGrid.Position(spawnData.coordinates);
            tile.transform.SetParent(transform);
            tile.transform.localPosition = new Vector3(pos.x, 0, pos.y);
            world.grid.Add(tile);

            // Only tiles already added can be neighbours, so array order decides what Generate
            // sees; forced values are applied afterwards, so they override generated ones.
            if (spawnData.generate)
            {
                tile.Generate(world.grid.Neighbors(tile).ToArray(), false);
            }
            if (spawnData.forceHeight)
            {
                tile.height = spawnData.height;
            }
            if (spawnData.forceTemperature)
            {
                tile.temperature = spawnData.temperature;
            }
            if (spawnData.forceHumidity)
            {
                tile.humidity = spawnData.humidity;
            }
            if (spawnData.forceAbundance)
            {
                tile.abundance = spawnData.abundance;
            }
			if(spawnData.constantTemp){
				tile.temperatureConstant = true;
			}
        }

	}

    [System.Serializable]
    public class TileSpawnData
    {
        public GameObject prefab;
        [Header("Config. coords are axial.")]
        public Int2 coordinates;
        public bool generate = true;

        public bool forceHeight;
        public float height = 0.1f;

		public bool forceAbundance;
		public float abundance;

		public bool constantTemp;

		public bool forceTemperature;
        public float temperature;

        public bool forceHumidity;
        public int humidity;
    }
}
