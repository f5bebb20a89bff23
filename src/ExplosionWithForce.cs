/*
 * Spawns an optional effect at this object's position, removes it after three seconds, then once
 * pushes every rigidbody whose collider overlaps a sphere of the given radius away from that
 * position.
 */
using UnityEngine;

public class ExplosionWithForce : MonoBehaviour
{
    public bool debug = false;
    public GameObject explosionGraphic;
    public float explosionForce;
    public float radius;

    void Start()
    {
        if (explosionGraphic != null)
        {
            GameObject impact = Instantiate(explosionGraphic, transform.position, transform.rotation);
            Destroy(impact, 3f);
        }
        else
        {
            if (debug)
                Debug.Log("Explosion graphic is null");
        }
        // Force is applied even when no graphic is set.
        knockback();
    }


    // Update is called once per frame
    void Update()
    {

    }

    void knockback()
    {
        Collider[] col = Physics.OverlapSphere(this.transform.position, radius);
        if (debug)
            Debug.Log("Knockback sees " + col.Length + " colliders to apply force to.");
        foreach (Collider c in col)
        {
            // Colliders without a Rigidbody on their own object get no push, and are only logged
            // when debug is on.
            Rigidbody rb = c.GetComponent<Rigidbody>();
            if (rb != null)
            {
                // Unity scales the push down with distance from the centre, fading to none at
                // radius.
                rb.AddExplosionForce(explosionForce, gameObject.transform.position, radius);
            }
            else
            {

                if (debug)
                    Debug.Log("Collider " + c.name + " does not have a rigidbody attached not applying force!");
            }
        }

    }
}
//referenced https://answers.unity.com/questions/1218751/legacy-particle-list-out-of-range-when-spawning-ef.html
