/*
 * Hit points. Damage takes from them, and at zero or below the object is destroyed.
 */
using UnityEngine;

public class Health : MonoBehaviour
{
    public float health = 100f;

    public void Damage(float amount)
    {
        health -= amount;
        if (health <= 0f)
        {
            Destroy(gameObject);
        }
    }
}
