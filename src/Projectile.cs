/*
 * Moves the object each frame along direction at velocity units per second, using +X when
 * direction is zero.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public Vector3 direction;
    public float velocity;

    void Start()
    {
        if (direction.magnitude == 0)
        {
            direction = new Vector3(1, 0, 0);
        }
    }

    void Update()
    {
        transform.position = transform.position + direction * velocity * Time.deltaTime;
    }
}
