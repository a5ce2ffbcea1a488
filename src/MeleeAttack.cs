/*
 * Damages whatever the melee ray hits first and briefly flashes a visual. OnFireAttack casts the
 * ray and resets a timer, and OnUpdate counts that timer up to hide the visual again.
 */
using UnityEngine;

public class MeleeAttack : Attack
{
    public float damage;
    public Transform origin;
    public float range;
    public LayerMask attackLayers;

    public GameObject visual;
    public float visualShowTime;
    /// <summary>
    /// The 0.2 start value is replaced in OnStart, so only visualShowTime matters.
    /// </summary>
    private float visualShowTimer = 0.2f;
    // Use this for initialization
    protected override void OnStart()
    {
        if ( visual != null )
        {
            visual.SetActive( false );
        }
        // Starting the timer at its limit means the visual counts as already expired, so OnUpdate
        // leaves it alone until the first attack.
        visualShowTimer = visualShowTime;
    }
    
    // Update is called once per frame
    protected override void OnUpdate()
    {
        if ( visual != null && visualShowTimer < visualShowTime )
        {
            visualShowTimer += Time.deltaTime;
            if ( visualShowTimer >= visualShowTime )
            {
                visual.SetActive( false );
            }
        }
    }

    protected override void OnFireAttack()
    {
        RaycastHit hit;

        // Only the first collider on attackLayers within range is tested, and Health must sit on
        // that collider's own GameObject.
        if ( Physics.Raycast( origin.position, origin.forward, out hit, range, attackLayers ) )
        {
            Health health = hit.collider.GetComponent<Health>();
            if ( health != null )
            {
                health.Damage( damage );
            }
        }

        // The visual shows on misses too. With visualShowTime 0.3, resetting to 0 keeps it on
        // until about 0.3 seconds of frames have added up.
        if ( visual != null )
        {
            visual.SetActive( true );
            visualShowTimer = 0;
        }
    }
}
