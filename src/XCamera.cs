/*
 * Keeps a child camera at a fixed pitch and distance from this rig transform, rebuilding its pose
 * every LateUpdate, and adds a random jitter while a shake timer runs. Other components move the
 * rig through thisTransform or Move, and the camera follows.
 */
using UnityEngine;

[AddComponentMenu("ProjectX/SystemModule/XCamera")]
[ExecuteInEditMode]
public class XCamera : MonoBehaviour
{
    public float m_cameraAng = 45.0f;
    public float m_cameraDistance = -200.0f;
	private Camera _m_camera;
	private Transform _m_camTrans;
	private Transform _m_thisTrans;
    private bool _m_cameraShake = false;
    private float _m_shakeTimeCount = 0.0f;

	public Transform thisTransform { get { return _m_thisTrans; } }
	
    /// <summary>
    /// A new call overwrites any running shake, so the timer restarts rather than adding time.
    /// </summary>
    public void ShakeCamera(float sec)
    {
		_m_cameraShake = true;
		_m_shakeTimeCount = sec;
    }
	
    public void Move(Vector3 dir, float delta)
    {
        if (dir != Vector3.zero)
        {
            _m_thisTrans.TransformDirection(dir);
            dir.Normalize();
        }
		
        _m_thisTrans.Translate(dir * delta);
    }
	
	protected void Awake()
	{
		_m_camera = GetComponentInChildren<Camera>();
		_m_camTrans = _m_camera.transform;
		_m_thisTrans = transform;
	}
	
    protected void Update()
    {
    }

    protected void LateUpdate()
    {
        _m_camTrans.rotation = Quaternion.Euler(m_cameraAng, 0, 0);

        // With the defaults, Euler(45,0,0) gives a forward of (0, -0.707, 0.707); multiplied by
        // -200, this places the camera about 141 units above the rig and 141 behind it.
        Vector3 vect = _m_camTrans.forward * m_cameraDistance;
        _m_camTrans.position = _m_thisTrans.position + vect;
    
        if (_m_cameraShake)
        {
            if (_m_shakeTimeCount > 0.0f)
            {
                // The pose is rebuilt from the rig each frame, so these offsets of length 0.25 do
                // not accumulate.
                Vector3 shakeOffset = Random.onUnitSphere * 0.25f;
                _m_camTrans.position += shakeOffset;
                _m_shakeTimeCount -= Time.deltaTime;
            }
            else
            {
                _m_cameraShake = false;
            }
        }
    }
}
