/*
 * Flies along its up axis at speed. On a collision it damages the Health it hit, if any, and
 * vanishes.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public float speed = 10f;
    public float damage = 1f;

    private void Update()
    {
        transform.position += transform.up * speed * Time.deltaTime;
    }

    private void OnCollisionEnter(Collision collision)
    {
        Health health = collision.collider.GetComponent<Health>();
        if (health != null)
        {
            health.Damage(damage);
        }
        Destroy(gameObject);
    }
}
