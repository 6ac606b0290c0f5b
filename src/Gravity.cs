/*
 * While the left mouse button is held, shows the ring and pulls in every other world that has a
 * tile collider within reach of this object. It does so by enabling that world's FollowGravity
 * with this transform and ourWorld as the target. Releasing the button hides the ring.
 */
using System.Collections.Generic;
using UnityEngine;

public class Gravity : MonoBehaviour
{
    public float reach;
    public GameObject UIring;
    public World ourWorld;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetMouseButton(0))
        {
            UIring.SetActive(true);
            UIring.transform.localScale = new Vector3(reach, reach, 1);
            var cols = Physics.OverlapSphere(transform.position, reach);
            // A set, so a world with many tiles in range is configured once.
            HashSet<World> worldsInRange = new HashSet<World>();
            foreach (var col in cols)
            {
                var tile = col.GetComponentInParent<Tile>();
                if (tile == null || tile.world == null || tile.world == ourWorld)
                {
                    continue;
                }
                worldsInRange.Add(tile.world);
            }

            foreach (var world in worldsInRange)
            {
                if (world == ourWorld)
                {
                    continue;
                }
                var gravity = world.GetComponent<FollowGravity>();
                gravity.enabled = true;
                gravity.target = transform;
                gravity.targetWorld = ourWorld;
            }
        }
        else
        {
            UIring.SetActive(false);
        }
	}
}
