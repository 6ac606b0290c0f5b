using UnityEngine;

public class IceCover : MonoBehaviour
{
    public Tile tile;
    public Renderer mr;
    public float temp = -0.5f;

	// Use this for initialization
	void Start () {
        // Non-player tiles never update their ice.
        if (!tile.isPlayerTile)
        {
            enabled = false;
        }
	}
	
	// Update is called once per frame
	void Update () {
        // Ice shows only while the tile is colder than temp.
        mr.enabled = tile.temperature < temp;
	}
}
