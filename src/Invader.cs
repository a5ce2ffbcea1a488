/*
 * Moves steadily along its negative local up axis. On any collision it plays an optional sound and
 * destroys itself unless the other collider has a Projectile component.
 */
using UnityEngine;

public class Invader : MonoBehaviour {
    public float speed;
    //Sound clip that plays on attacking
    public AudioClip attackClip;

    // Update is called once per frame
    void Update () {
        // Scaling by deltaTime makes speed a distance per second.
        transform.position -= transform.up*speed*Time.deltaTime;
	}

    void OnCollisionEnter(Collision collision)
    {
        if(attackClip != null)
        {
            //Plays the sound on point in time
            AudioSource.PlayClipAtPoint(attackClip, transform.position);
        }

        //Checks if the thing I collided with is an instance of Projectile script, if not, it destroys the object
        if (collision.collider.GetComponent<Projectile>() == null)
        {
            Destroy(gameObject);
        }        
    }
}
