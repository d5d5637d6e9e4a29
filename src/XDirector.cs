/*
 * Makes the XCamera rig follow a target unit on the x and z axes in LateUpdate, leaving y
 * unchanged. When a child XCameraRange is present, each axis follows only while the target lies
 * inside that axis's limits, and otherwise holds its last value.
 */
using UnityEngine;

public class XDirector : MonoBehaviour
{
    public XCamera m_camera;
    private XUnit _m_target;
    public XUnit takeTarget { get { return _m_target; } set { _m_target = value; } }
    private XCameraRange _m_cameraRange = null;

    private bool _m_enable = true;

    private Vector3 _m_targetPos = Vector3.zero;

    /// <summary>
    /// Only clears the follow flag when the unit differs; the target itself is not changed, and
    /// LateUpdate then stops moving the camera.
    /// </summary>
    public void SwitchTargetSmoothly(XUnit unit)
    {
        if (_m_target != unit)
        {
            _m_enable = false;
        }
    }

    protected void Awake()
    {
        _m_cameraRange = GetComponentInChildren<XCameraRange>();

        if (m_camera == null)
        {
            XDebug.LogError("XDirector::Awake: No camera is setted!!");
            // Deactivating the object stops the LateUpdate that would dereference the missing
            // camera.
            gameObject.active = false;
            return;
        }
    }

    protected void LateUpdate()
    {
        if (_m_enable && _m_target != null)
        {
            _m_targetPos = m_camera.thisTransform.position;

            if (_m_cameraRange != null)
            {
                Vector3 targetPos = _m_target.thisTransform.position;
                // With limits of -50 to 50 on x, a target at x 60 leaves the camera's x where it
                // was, while a target at x 20 moves the camera's x to 20.
                if (targetPos.x >= _m_cameraRange.m_cameraLimitedRangeMin.x &&
                    targetPos.x <= _m_cameraRange.m_cameraLimitedRangeMax.x)
                {
                    _m_targetPos.x = targetPos.x;
                }
                if (targetPos.z >= _m_cameraRange.m_cameraLimitedRangeMin.y &&
                    targetPos.z <= _m_cameraRange.m_cameraLimitedRangeMax.y)
                {
                    _m_targetPos.z = targetPos.z;
                }
            }

            m_camera.thisTransform.position = _m_targetPos;
        }
    }

}
