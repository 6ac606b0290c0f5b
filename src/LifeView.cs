/*
 * Shows a tile's population and infrastructure as child objects. The number of units follows
 * tile.abundance scaled by maxLifeUnits, their prefab follows tile.intelligence, and one extra
 * child holds the prefab for tile.infrastructure. _currentlyDisplayedCount, _currentIntelligence
 * and _currentInfrastructure record what is shown, so Update rebuilds only on change. Tiles that
 * are not the player's are drawn once in Start and then stop updating.
 */
using System.Collections.Generic;
using UnityEngine;

public class LifeView : MonoBehaviour
{
    public GameObject dumbPrefab;
    public GameObject feralPrefab;
    public GameObject primitivePrefab;
    public GameObject advancedPrefab;
    public GameObject hutPrefab;
    public GameObject cityPrefab;
    private Dictionary<Tile.Intelligence, GameObject> prefabMap;
    private Dictionary<Tile.Infrastructure, GameObject> infraMap;

    private int _currentlyDisplayedCount;
    private Tile.Intelligence _currentIntelligence;
    private Tile _tile;
    /// <summary>
    /// Found lazily with GetComponentInParent, which also checks this object itself.
    /// </summary>
    private Tile tile
    {
        get
        {
            if (_tile == null)
            {
                _tile = GetComponentInParent<Tile>();
            }
            return _tile;
        }
    }

    private Tile.Infrastructure _currentInfrastructure = 0;
    private GameObject infrastructureGO;

    public int maxLifeUnits = 10;
    public float distanceFromCenter = 0.4f;

    private void Start()
    {
        // Any intelligence or infrastructure value missing from these maps makes the lookups below
        // throw KeyNotFoundException.
        prefabMap = new Dictionary<Tile.Intelligence, GameObject>
        {
            { Tile.Intelligence.Primordial, dumbPrefab },
            { Tile.Intelligence.Feral, feralPrefab },
            { Tile.Intelligence.Primitive, primitivePrefab },
            { Tile.Intelligence.Advanced, advancedPrefab },
        };
        infraMap = new Dictionary<Tile.Infrastructure, GameObject>
        {
            { Tile.Infrastructure.None, null },
            { Tile.Infrastructure.Farm, hutPrefab },
            { Tile.Infrastructure.City, cityPrefab }
        };
        if (tile.abundance > 0)
        {
            UpdateLife();
        }
        // Disabling the component stops Update, so non-player tiles keep the units drawn just
        // above.
        if (!tile.isPlayerTile)
        {
            enabled = false;
        }
    }
    private void Update()
    {
        // Also runs while units are still shown, so a drop to zero abundance clears them.
        if (tile.abundance > 0 || _currentlyDisplayedCount > 0)
        {
            UpdateLife();
        }
        if (tile.infrastructure != Tile.Infrastructure.None ||
            _currentInfrastructure != Tile.Infrastructure.None)
        {
            UpdateInfrastructure();
        }
    }

    private void UpdateLife()
    {
        // On an intelligence change, every child except the infrastructure object is destroyed,
        // and the same number of units is respawned with the new prefab at random spots within
        // distanceFromCenter.
        if (_currentIntelligence != tile.intelligence)
        {
            foreach (Transform child in transform)
            {
                if (child.gameObject == infrastructureGO)
                {
                    continue; 
                }
                Destroy(child.gameObject);
            }
            for (int i = 0; i < _currentlyDisplayedCount; i++)
            {
                GameObject newLife = Instantiate(prefabMap[tile.intelligence], transform);
                newLife.transform.localPosition = new Vector3(
                    Random.Range(-distanceFromCenter, distanceFromCenter),
                    0,
                    Random.Range(-distanceFromCenter, distanceFromCenter)
                );
                newLife.transform.Rotate(Vector3.forward, Random.Range(0, 360));
            }
            _currentIntelligence = tile.intelligence;
        }

        // Rounds up: abundance 0.35 with maxLifeUnits 10 gives 4 units, and any positive abundance
        // shows at least one.
        int newLifeCount = Mathf.CeilToInt(tile.abundance * maxLifeUnits);
        if (newLifeCount > _currentlyDisplayedCount)
        {
            for (int i = _currentlyDisplayedCount; i < newLifeCount; i++)
            {
                GameObject newLife = Instantiate(prefabMap[_currentIntelligence], transform);
                newLife.transform.localPosition = new Vector3(
                    Random.Range(-distanceFromCenter, distanceFromCenter),
                    0,
                    Random.Range(-distanceFromCenter, distanceFromCenter)
                );
                newLife.transform.Rotate(Vector3.forward, Random.Range(0, 360));
            }
            _currentlyDisplayedCount = newLifeCount;
        }
        if (newLifeCount < _currentlyDisplayedCount)
        {
            // Removes units from the last child backwards. When the loop meets the infrastructure
            // object, it undoes the decrement so that object is not counted, and childIndex stops
            // the loop when children run out. Destroy takes effect at frame end, so childCount
            // still includes objects destroyed earlier this frame.
            int childIndex = transform.childCount - 1;
            for (int i = _currentlyDisplayedCount; i > newLifeCount && childIndex >= 0; i--)
            {
                Transform lastChild = transform.GetChild(childIndex--);
                if (lastChild.gameObject == infrastructureGO)
                {
                    i++; // thats right baby its a biiit of a hack
                    continue;
                }
                Destroy(lastChild.gameObject);
            }
            _currentlyDisplayedCount = newLifeCount;
        }
    }

    private void UpdateInfrastructure()
    {
        // Rebuilds only on change. The old object is destroyed; None maps to a null prefab and
        // leaves no object, and any other value instantiates its prefab at the tile's centre,
        // tilted -90 degrees about x.
        if (tile.infrastructure == _currentInfrastructure)
        {
            return;
        }
        if (infrastructureGO != null)
        {
            Destroy(infrastructureGO);
        }
        GameObject infrastructurePrefab = infraMap[tile.infrastructure];
        if (infrastructurePrefab == null)
        {
            infrastructureGO = null;
            _currentInfrastructure = tile.infrastructure;
            return;
        }
        infrastructureGO = Instantiate(infrastructurePrefab);
        infrastructureGO.transform.SetParent(transform);
        infrastructureGO.transform.localPosition = Vector3.zero;
        infrastructureGO.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        _currentInfrastructure = tile.infrastructure;
    }
}
