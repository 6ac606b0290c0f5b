/*
 * Simulates one hex tile of a world. Start gives it a random name and starts two endless
 * coroutines: one caches neighbours from the world's grid every five seconds, and the other steps
 * height, temperature, humidity, toxicity, abundance and intelligence from those neighbours. Each
 * step scales its rates by the real time since the previous step. Player tiles step every frame,
 * and other tiles wait longer the farther they are from the player. Tiles with life are listed in
 * Game.lifeContainingTiles, and a right-click removes an empty tile from the player world.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Tile : MonoBehaviour {
	
	public enum Intelligence {
		Primordial,
		Feral,
		Primitive,
		Advanced,
	}
	
	public enum Infrastructure {
		None,
		Farm,
		City,
	}
	public delegate void voidDelegate();
	
	public event voidDelegate becamePlayerTile;

	public World world {
		get { return gameObject.GetComponentInParent<World>(); }
	}
	
	private bool _isPlayerTile;
	public bool isPlayerTile {
		get { return _isPlayerTile; }
		// The event fires before the field is stored, and on every assignment of true, even when
		// the tile already was a player tile.
		set { if (value && becamePlayerTile != null) becamePlayerTile(); _isPlayerTile = value; }
	}
	
	/// <summary>
	/// Starts empty rather than null, so the neighbour checks in UpdateTile are simply skipped
	/// until the grid is known.
	/// </summary>
	private Tile[] neighbors = new Tile[0];

	private static Transform _playerTransform;
	private static Transform playerTransform {
		get {
			// Cached on first use; it stays null while Game.player is unset.
			if (_playerTransform == null && Game.player != null)
				_playerTransform = Game.player.transform;
			return _playerTransform;
		}
	}

	[Header("Child objects")]
	public GameObject groundObj;
	public GameObject lifeObj;
	
	
	[Header("Env Config")]
	public float temperatureChangePerSec;
	public float coolingPerSecPerHeight;
	[Header("Favorable conditions for life")]
	public Vector2 temperatureRange;
	public Vector2 humidityRange;
	[Header("Life Config")]
	[Range(0, 1)] public float abundanceGrowthPerSec;
	[Range(0, 1)] public float abundanceShrinkPerSec;
	[Range(0, 1)] public float minAbundanceForMigration;
	[Range(0, 1)] public float migratedAbundancePerSec;

	[Header("Names")]
	public string[] prefixes;
	public string[] middles;
	public string[] suffixes;

	
	[Header("Geography")]
	public float height;

	[Header("Environment")]
	public bool temperatureConstant;
	[Range(-1, 1)] public float temperature;
	[Range(0, 3)] public int humidity;
	public bool toxic;

	[Header("Life")]
	[Range(0, 1)] public float abundance;
	public uint ferocity;
	
	public Intelligence intelligence;
	
	[Header("Infrastructure")]
	public Infrastructure infrastructure;

	/// <summary>
	/// Seconds since the tile's previous update; distant tiles update only every few seconds.
	/// </summary>
	private float elapsed;

	/// <summary>
	/// Moves toward the target by at most maxStepPerSec times the elapsed time and never overshoots it.
	/// </summary>
	private float Lerp(float current, float target, float maxStepPerSec) {
		// Example: maxStepPerSec 0.5 with elapsed 0.2 allows a step of 0.1, so 0.3 heading for 1
		// becomes 0.4, while 0.95 snaps to 1.
		float maxStep = maxStepPerSec * elapsed;
		if (current > target) {
			var diff = current - target;
			if (diff < maxStep) return target;
			return current - maxStep;
		} else if (current < target) {
			var diff = target - current;
			if (diff < maxStep) return target;
			return current + maxStep;
		} else
			return target;
	}
	
	private static bool InRange(float value, Vector2 range) {
		return value >= range[0] && value <= range[1];
	}
	public static string TempToString(float temperature) {
		// Maps the -1..1 scale linearly onto -60..100 °C; 0.25 gives 40 °C.
		return Mathf.RoundToInt((temperature * 80) + 20) + "°C";
	}
	
	public bool FavorableForLife() {
		if (!InRange (temperature, temperatureRange))
			return false;
		// The int humidity is widened to float and checked against the inclusive range.
		if (!InRange (humidity, humidityRange))
			return false;
		if (toxic)
			return false;
		return true;
	}
	
	public void Start() {
		name = string.Empty;
		// Integer Random.Range excludes its upper bound, so each index is valid for a non-empty
		// array.
		name += prefixes[Random.Range(0, prefixes.Length)];
		name += middles[Random.Range(0, middles.Length)];
		name += suffixes[Random.Range(0, suffixes.Length)];
		
		// Update neighbors periodically
		StartCoroutine(UpdateNeighbors());
		
		// Update temperature, humidity periodically
		StartCoroutine(UpdateTile());
	}
	
	/* Called as part of procedural classes */
	public void Generate(Tile[] adjacentTiles, bool isStartingTile = false) {
		toxic = false;
		
		// The starting tile is fixed cold, dry and low.
		if (isStartingTile) {
			temperature = -1;
			humidity = 0;
			height = 0.1f;
		}
		else if (adjacentTiles.Length == 0) {
			temperature = Random.Range(-1f, -0.5f);
			// The integer range excludes 3, so lone tiles get humidity 0 to 2, while tiles with
			// neighbours below get 0 to 3.
			humidity = Random.Range(0, 3);
			// 10^u / 10 with u in 0..1 gives heights from 0.1 to 1, skewed toward the low end.
			height = Mathf.Pow(10, Random.Range(0f, 1f)) / 10;
		}
		else {
			temperature = adjacentTiles.Average (t => t.temperature) + Random.Range(-.2f,.2f);
			humidity = Random.Range(0, 4);
			
			// Adds 0.02 to 0.2 to the neighbours' mean height, so tiles placed later tend to sit
			// higher.
			height = adjacentTiles.Average (
				t => t.height
			) + Mathf.Pow(10, Random.Range(0f, 1f)) / 50;
		}

		// Life settings
		abundance = 0;
		ferocity = 0;
		intelligence = Intelligence.Primordial;
		// Goes through the property, so a starting tile raises becamePlayerTile.
		isPlayerTile = isStartingTile;
	}
	
	
	/* Updaters */
	private IEnumerator UpdateNeighbors() { // every 5 seconds
		while (true) {
			neighbors = world == null ? new Tile[0] : world.grid.Neighbors (this).ToArray();
			yield return new WaitForSeconds (5);
		}
	}
	
	private IEnumerator UpdateTile() {
		// Seeds lastUpdate so the first step's elapsed is one frame, not the whole time since
		// startup.
		float lastUpdate = Time.time - Time.deltaTime;
		while (true) {
			elapsed = Time.time - lastUpdate;
			lastUpdate = Time.time;

			Vector3 localPos = transform.localPosition;
			localPos.y = height;
			transform.localPosition = localPos;

			// The ground object's depth follows height on its local z axis.
			groundObj.transform.localScale = new Vector3(1, 1, height);
			
			// Update temperature based on height
			if (!temperatureConstant)
				temperature -= coolingPerSecPerHeight  * height * elapsed;

			// Environment updates based on neighbors
			if (neighbors.Any()) {
				
				// Climate aligns with neighbors
				if (!temperatureConstant) {
					var target = neighbors.Average(t => t.temperature);
					// The allowed rate scales with the gap, so convergence slows near the target:
					// a gap of 0.4 with temperatureChangePerSec 0.5 allows 0.2 per second.
					temperature = Lerp(temperature, target, temperatureChangePerSec * Mathf.Abs(temperature - target));
				}
				
				// Humidity spreads to lowlands
				var higherNeighbors = neighbors.Where(t => t.height > height);
				// Humidity ends up one below the wettest higher neighbour.
				if (higherNeighbors.Any()) {
					var maxHigherHumidity = higherNeighbors.Max (t => t.humidity);
					if (maxHigherHumidity > 0) {
						// This only raises humidity; a tile already at or above that level keeps
						// its value.
						if (maxHigherHumidity - 1 > humidity)
							humidity = maxHigherHumidity - 1;
					}
				}

				// Propagates toxicity
				if (neighbors.All(t => t.toxic) && neighbors.Count () == 6)
					toxic = true;
			}
			
			// Hot steppe
			if (temperature == 1 && humidity > 0)
				humidity--;

			// Clamping for safety
			temperature = Mathf.Clamp (temperature, -1, 1);
			// Humidity must stay within 0..3 because WaterLevel and TileInfo use it as an array
			// index.
			humidity    = Mathf.Clamp (humidity,    0, 3);

			if (intelligence == Intelligence.Primitive)
				infrastructure = Infrastructure.Farm;
			if (intelligence == Intelligence.Advanced)
				infrastructure = Infrastructure.City;


			// Abundance may change based on circumstances
			if (abundance > 0 && FavorableForLife())
				abundance += abundanceGrowthPerSec * elapsed;
			else abundance -= abundanceShrinkPerSec * elapsed;
			// A tile at zero abundance never grows on its own; only migration from a neighbour can
			// seed it.
			abundance = Mathf.Clamp (abundance, 0, 1);
			
			// Abundant life propagates (migrates)
			if (abundance > minAbundanceForMigration && neighbors.Any()) {
				// Only neighbours with favourable conditions receive life.
				Migrate(neighbors.Where(t => t.FavorableForLife()));
			}

			// With abundance, Intelligence settles and updates
			if (abundance > 0) {
				if (neighbors.Where(t => t.abundance > 0).Count() > 3) {
					var maximumLocalIntelligence = Intelligence.Primordial;
					// Scans from Advanced downward for the highest level held by more than three
					// neighbours, falling back to Primordial.
					for (var i = Intelligence.Advanced; i > Intelligence.Primordial; i-- )
						if (neighbors.Where (t => t.intelligence >= i).Count() > 3) {
							maximumLocalIntelligence = i;
							break;
						}
					// Climbs one level per step while the neighbours' level is at least this
					// tile's and below the world cap: with cap Primitive, a Feral tile among four
					// Feral neighbours becomes Primitive, then the check can no longer pass.
					if (maximumLocalIntelligence >= intelligence && maximumLocalIntelligence < world.allowedIntelligence)
						intelligence = (Intelligence)Mathf.Min((int)intelligence + 1, (int)Intelligence.Advanced);
				}
			}
			
			// Global listing for event processing
			if (abundance > 0) {
				// Membership is refreshed on every step, so a tile drops out once its abundance
				// reaches zero.
				Game.lifeContainingTiles.Add(this);
			} else {
				Game.lifeContainingTiles.Remove(this);
			}
			
			if (isPlayerTile) {
				yield return new WaitForEndOfFrame ();
			} else {
				// The wait is squared distance over 100: a tile 20 units away steps every 4
				// seconds, and one 5 units away every 0.25 seconds.
				yield return new WaitForSeconds (Vector3.SqrMagnitude(transform.position - playerTransform.position) / 100);
			}
		}
	}
	
	void Migrate (IEnumerable<Tile> destinations) {
		
		// Near-empty neighbours share this step's outflow evenly.
		var unabundant = destinations.Where (t => t.abundance <= 0.1f);
		var primitives = destinations.Where (t => t.intelligence < intelligence);
		
		var totalMigration = migratedAbundancePerSec * elapsed;
		// With no such neighbour the float share becomes infinite, but the loop below then visits
		// nothing.
		var individualMigration = totalMigration / unabundant.Count ();
		
		foreach (var dest in unabundant) {
			// Each transfer is capped so the destination never exceeds 1.
			float migratedAmount = Mathf.Min(1.0f - dest.abundance, individualMigration);
			dest.abundance += migratedAmount;
			abundance -= migratedAmount;
		}
		foreach (var dest in primitives) {
			// A nearly full, less advanced neighbour drops to 0.2 abundance and rises one level,
			// never past this tile's own level.
			if (dest.abundance > 0.9f) {
				dest.abundance = 0.2f;
				dest.intelligence++;
			}
		}
	}
	public void OnClick() {
		// Acts only with the right button held, matching the hover relay in PassMouseClick.
		if (!Input.GetMouseButton(1)) return;
		
		if (abundance > 0) {
			Game.hints.ShowError("Life is precious. Do not destroy it.");
			return;
		}
		if (world.tiles.Length == 1) {
			Game.hints.ShowError("Do not destroy all you have.");
			return;
		}
		// The checks run in order, so the hints about life and the last tile appear even for tiles
		// on other worlds.
		if (world != Game.player)
			return;

		// The grid entry goes at once, while Destroy takes effect at the end of the frame.
		world.grid.Remove(this);
		Destroy(gameObject);
	}
}
