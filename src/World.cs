/*
 * Builds and holds one world of hex tiles. Generate grows a random connected shape from the origin
 * and creates a tile per cell, seeding ordinary tiles from neighbours already placed; non-player
 * worlds may also get weighted special prefabs. AttachSun parents an orbiter under a new pivot at
 * the world centre and starts an Orbit with a quick first revolution. tiles and tileCoords copy
 * the grid's values or keys into a new array on every access.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class World : MonoBehaviour {
	
	public SpecialWeight[] specialTiles;
	public float specialTileSpawnChance;
	
	public GameObject tilePrefab;
	
	[SerializeField] public HexGrid grid;
	
	public List<GameObject> suns;
	public List<GameObject> gods;

	public Tile.Intelligence allowedIntelligence;
	
	public Tile[] tiles { get { return new List<Tile>(grid.grid.Values).ToArray(); } }
	public Int2[] tileCoords { get { return new List<Int2>(grid.grid.Keys).ToArray(); } }

	void Start () {

	}

	public void Generate(ZoneData zone, bool isPlayer = false) {
		// Player worlds are a single tile; integer Random.Range excludes maxWorldSize.
		int worldSize = isPlayer ? 1 : UnityEngine.Random.Range(zone.minWorldSize, zone.maxWorldSize);
		
		// Place first tile
		var firstTile = Instantiate(tilePrefab);
		firstTile.transform.SetParent(transform);
		firstTile.transform.localPosition = Vector3.zero;
		Tile firstT = firstTile.GetComponent<Tile>();
		firstT.Generate(new Tile[]{}, isPlayer);			
		grid.Add(firstT);
		
		var placingCoord = new Int2(0,0);
		var placedCoords = new HashSet<Int2>();
		placedCoords.Add (placingCoord);
		
		// Generate rest of shape
		while (placedCoords.Count < worldSize) {
			var randPlaced = placedCoords.ToArray();
			var chosenCoord = randPlaced[UnityEngine.Random.Range (0, randPlaced.Length)];
			// Growing from a random placed cell into a free neighbour keeps the shape connected; a
			// fully surrounded cell just makes the loop try again.
			var possibleNeighbors = HexGrid.Neighbors(chosenCoord).Where (n => !placedCoords.Contains (n)).ToArray ();
			
			if (possibleNeighbors.Length == 0)
				continue;
			var newCoord = possibleNeighbors[UnityEngine.Random.Range(0, possibleNeighbors.Count())];
			placedCoords.Add (newCoord);
			
			bool isSpecial = isPlayer ? false : (UnityEngine.Random.Range (0f,1f) < specialTileSpawnChance);
			// The local variable shadows the field, which is reached as this.tilePrefab.
			var tilePrefab = isSpecial ? SpecialWeight.weightedRandom(specialTiles) : this.tilePrefab;

			var newTile = Instantiate(tilePrefab);
			newTile.transform.SetParent(transform);
			var pos = HexGrid.Position(newCoord);
			newTile.transform.localPosition = new Vector3(pos.x, 0, pos.y);
			var t = newTile.GetComponent<Tile>();
			grid.Add (t);
			// Adding to the grid first lets grid.Neighbors find the placed neighbours; special
			// prefabs keep their authored values.
			if (!isSpecial)
				t.Generate(grid.Neighbors(t).ToArray(), isPlayer);
		}
	}
	
	public void AttachSun(GameObject sun, Sun.Orbiter orbiter) {
		if (orbiter == Sun.Orbiter.sun)
			suns.Add (sun);
		if (orbiter == Sun.Orbiter.god)
			gods.Add (sun);

		// The pivot sits at the world centre, so rotating it swings the sun around the world at
		// its current offset.
		GameObject sunPivot = new GameObject("sun pivot");
		sunPivot.transform.SetParent(transform);
		sunPivot.transform.localPosition = Vector3.zero;
		
		sun.transform.SetParent(sunPivot.transform);
		
		Orbit orbit = sunPivot.AddComponent<Orbit>();
		// Quickie with 5 gives one 5-second revolution, then the Orbit's default 60-second cycle
		// returns.
		StartCoroutine(orbit.Quickie(5f));
	}
}
