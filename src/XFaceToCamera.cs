/*
 * Billboard: each LateUpdate copies a target's up and right axes, using the main camera when no
 * target is set.
 */
using UnityEngine;

public class XFaceToCamera : MonoBehaviour
{
    public Transform m_target = null;
    protected void Start()
    {
        if( m_target == null )
        {
            m_target = Camera.main.transform;
        }
    }

    protected void LateUpdate()
    {
        // Runs in LateUpdate, so the target's movement for this frame has already been applied.
        transform.up = m_target.up;
        transform.right = m_target.right;
    }
}
