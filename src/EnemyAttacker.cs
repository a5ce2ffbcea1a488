/*
 * Each frame, casts a ray from origin along its forward axis and fires the attached Attack
 * whenever the first thing hit within range carries the target tag.
 */
using UnityEngine;

public class EnemyAttacker : MonoBehaviour {
    public Attack attack;

    public Transform origin;
    public float range;

    public string targetTag = "Player";
    /// <summary>
    /// ~0 sets every bit, so all layers are tested by default.
    /// </summary>
    public LayerMask attackLayers = ~0;

    void Update()
    {
        RaycastHit hit;
        if(Physics.Raycast(origin.position, origin.forward, out hit, range, attackLayers))
        {
            if (hit.collider.tag == targetTag)
            {
                attack.FireAttack();
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        // The sphere marks the range, though the test itself is a single ray.
        Gizmos.DrawWireSphere(origin.position, range);
    }
}
