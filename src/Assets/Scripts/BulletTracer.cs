/*
 * Moves a tracer toward the world point in `direction` at `speed` units per second, facing it, and
 * removes it on arrival or after 2 seconds.
 */
using UnityEngine;

public class BulletTracer : MonoBehaviour {

    public float speed;
    public Vector3 direction;

    void Start() {
        Destroy(gameObject, 2);
    }

    void Update() {
        transform.position = Vector3.MoveTowards(transform.position, direction , speed * Time.deltaTime);
        transform.LookAt(direction);

        // MoveTowards returns the target exactly once it is within one step, so exact equality
        // ends the flight.
        if (transform.position == direction) {
            Destroy(gameObject);
        }
    }
}
