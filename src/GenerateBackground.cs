/*
 * Scatters a random number of sprites over a spherical shell around this object at Start. Each
 * sprite gets a random radius, size and roll, faces the world origin, and hangs under its own
 * spinner object carrying SlowlyRotate.
 */
using UnityEngine;

public class GenerateBackground : MonoBehaviour
{

    public float minRadius;
    public float maxRadius;
    public float minSize;
    public float maxSize;
    public int minItems;
    public int maxItems;
    public Sprite[] sprites;

	// Use this for initialization
	void Start () {
        // Random.Range with ints excludes the upper bound, so n runs from minItems to maxItems -
        // 1.
        int n = Random.Range(minItems, maxItems);
		for(int i = 0; i < n; i++)
        {
            // A uniform x in [-1,1] plus a uniform angle gives points spread evenly over the unit
            // sphere.
            float xPosition = Random.Range(-1f, 1f);
            // Radius of that slice, sqrt(1 - x²); x = 0.6 gives 0.8.
            float radiusOfCircleInUnitSphere = Mathf.Sin(Mathf.Acos(xPosition));
            float randomRadianInCircleInUnitSphere = Random.Range(0f, 2 * Mathf.PI);
            float yPosition = Mathf.Sin(randomRadianInCircleInUnitSphere) * radiusOfCircleInUnitSphere;
            float zPosition = Mathf.Cos(randomRadianInCircleInUnitSphere) * radiusOfCircleInUnitSphere;
            Sprite sprite = sprites[Random.Range(0, sprites.Length)];
            GameObject spinner = new GameObject();
            spinner.AddComponent<SlowlyRotate>();
            GameObject item = new GameObject();
            SpriteRenderer mr = item.AddComponent<SpriteRenderer>();
            mr.sprite = sprite;
            item.transform.SetParent(spinner.transform);
            spinner.transform.SetParent(transform);
            // The unit-sphere direction is scaled by a radius between minRadius and maxRadius,
            // which places items in a shell.
            item.transform.localPosition = new Vector3(xPosition, yPosition, zPosition) * Random.Range(minRadius, maxRadius);
            // LookAt aims at the world origin, not the parent, and the roll that follows spins the
            // sprite about that line of sight.
            item.transform.LookAt(Vector3.zero);
            item.transform.Rotate(new Vector3(0, 0, 1), Random.Range(0f, 360f));
            float size = Random.Range(minSize, maxSize);
            item.transform.localScale = new Vector3(size, size, size);
        }
	}
}
