/*
 * Moves its object each frame: the horizontal axis turns it, the vertical axis moves it forward
 * and the Diagonal axis strafes, all relative to its facing, with the zone radius as a leash.
 */
using UnityEngine;

public class Movement : MonoBehaviour
{
    public float movementSpeed = 1.0f;
    public float strafeSpeed = 0.5f;
    public float turnSpeed = 1.0f;

    void Start()
    {
        
    }

    void Update()
    {
        float rot = Input.GetAxis("Horizontal") * turnSpeed * Time.deltaTime;
        transform.Rotate(Vector3.up, rot);

        Vector3 movement = new Vector3();
        movement.z += Input.GetAxis("Vertical") * movementSpeed * Time.deltaTime;
        movement.x += Input.GetAxis("Diagonal") * strafeSpeed * Time.deltaTime;
        movement = transform.rotation * movement;
        transform.position += movement;
        int radius = Game.zone.radius;
        float dist = Vector3.Magnitude(transform.position);
        if (dist > radius) {
            Game.hints.ShowError("Do not travel too far until you've gained in strength");
            // Steps one unit back toward the origin, since position / dist has length 1; the error
            // repeats every frame spent outside.
            transform.position -= transform.position / dist;
        }
    }
}
