/*
 * Enables the assigned component once its tile raises becamePlayerTile.
 */
using UnityEngine;

public class ActivateIfPlayer : MonoBehaviour
{
    public Tile tile;
    public Behaviour component;

	void Start()
    {
        tile.becamePlayerTile += () =>
        {
            component.enabled = true;
        };
	}

}
