/*
 * Each frame sweeps a sphere of the given radius from p1 toward p2 and logs the first collider it
 * hits. Gizmos show both end spheres and the path between them.
 */
using UnityEngine;

public class CollisionMain : MonoBehaviour
{
    public float    radius = 0.0f;

    public float    distance = 0.0f;

    public Vector3  p1 = Vector3.zero;

    public Vector3  p2 = Vector3.zero;

    public Vector3  direction = Vector3.zero;

    protected void Update()
    {
        RaycastHit hitInfo;
        Vector3 normD = p2 - p1;
        normD.Normalize();
        // The cast length equals the p1 to p2 distance, so nothing beyond p2 is reported.
        float dist = ( p2 - p1 ).magnitude;
        if( Physics.SphereCast( p1, radius, normD, out hitInfo, dist ) )
        {
            Debug.Log( "HIT HIT HIT!!!" + hitInfo.transform.name );
        }
    }

    protected void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere( p1, radius );
        Gizmos.DrawWireSphere( p2, radius );
        Gizmos.DrawLine( p1, p2 );
    }
}
