/*
 * Stores the x/z rectangle that XDirector reads to limit camera following, and draws its outline
 * in the scene view on the y = 0 plane. In each Vector2, x is world x and y is world z.
 */
using UnityEngine;

public class XCameraRange : MonoBehaviour
{
    public Vector2 m_cameraLimitedRangeMin = new Vector2(-50, -200);	// x, y as x, z
    public Vector2 m_cameraLimitedRangeMax = new Vector2(50, 5);		// x, y as x, z

    protected void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Vector3 endPos_x = new Vector3(m_cameraLimitedRangeMax.x, 0, m_cameraLimitedRangeMax.y);
        // These two points form the far edge at z = max.y, running from max.x to min.x; the same
        // vectors are then reused for the near edge at z = min.y.
        Vector3 startPos_x = new Vector3(m_cameraLimitedRangeMin.x, 0, m_cameraLimitedRangeMax.y);
        Gizmos.DrawLine(endPos_x, startPos_x);
        endPos_x.x = m_cameraLimitedRangeMax.x;
        endPos_x.z = m_cameraLimitedRangeMin.y;
        startPos_x.x = m_cameraLimitedRangeMin.x;
        startPos_x.z = m_cameraLimitedRangeMin.y;
        Gizmos.DrawLine(endPos_x, startPos_x);

        // The two remaining draws give the side edges at x = max.x and x = min.x, which close the
        // rectangle.
        Vector3 endPos_y = new Vector3(m_cameraLimitedRangeMax.x, 0, m_cameraLimitedRangeMax.y);
        Vector3 startPos_y = new Vector3(m_cameraLimitedRangeMax.x, 0, m_cameraLimitedRangeMin.y);
        Gizmos.DrawLine(endPos_y, startPos_y);

        endPos_y.x = m_cameraLimitedRangeMin.x;
        endPos_y.z = m_cameraLimitedRangeMax.y;
        startPos_y.x = m_cameraLimitedRangeMin.x;
        startPos_y.z = m_cameraLimitedRangeMin.y;
        Gizmos.DrawLine(endPos_y, startPos_y);
    
    }
}
