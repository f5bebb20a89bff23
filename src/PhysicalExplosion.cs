/*
 * Each frame, pushes every collider tagged CanDestroy within Radius away from this object's
 * position, adding a Rigidbody where one is missing, and the object removes itself shortly after.
 */
using UnityEngine;

public class PhysicalExplosion : MonoBehaviour
{
    public float Radius;
    public float Force;
    void Update()
    {
       Collider[] _cols = Physics.OverlapSphere(transform.position, Radius);
        foreach (var item in _cols)
        {
            if (   item.CompareTag("CanDestroy"))
            {
                if (!item.GetComponent<Rigidbody>())
                {
                    item.gameObject.AddComponent<Rigidbody>();
                }
                item.GetComponent<Rigidbody>().AddExplosionForce(Force, transform.position, Radius, 0f);
            }
        }
        // The first call sets removal 0.2 seconds away, so the push repeats on every frame until
        // then.
        Destroy(gameObject, 0.2f);

    }
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, Radius);
    }
}
