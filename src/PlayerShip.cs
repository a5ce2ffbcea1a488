/*
 * The player's ship: the "Horizontal" axis flies it sideways, "Fire1" fires a projectile from the
 * fire point, and while isTiming it counts the seconds in time.
 */
using UnityEngine;

public class PlayerShip : MonoBehaviour
{
    public float speed = 5f;
    public GameObject projectilePrefab;
    public Transform firePoint;
    public bool isTiming;
    public float time;

    private void Update()
    {
        transform.position += transform.right * Input.GetAxis("Horizontal") * speed * Time.deltaTime;
        if (Input.GetButtonDown("Fire1"))
        {
            Instantiate(projectilePrefab, firePoint.position, firePoint.rotation);
        }
        if (isTiming)
        {
            time += Time.deltaTime;
        }
    }
}
