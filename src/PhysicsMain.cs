/*
 * Camera and movement pieces for a top-down view. Controller turns horizontal and vertical input
 * into CharacterController moves on the ground plane. Director keeps a CameraPivot over its target
 * within a rectangle, and CameraPivot places its child camera at a fixed pitch and distance from
 * itself. Director writes the pivot position in LateUpdate, and CameraPivot derives the camera
 * position from the pivot in its own LateUpdate. EventTestbed cross-fades an animation on F1, and
 * T is a small serializable name and id pair.
 */
using UnityEngine;

[System.Serializable]
public class T : Object
{
    public string m_name;
    public int m_id;
}

public class EventTestbed : MonoBehaviour
{
    public void PrintF( T t )
    {
        // Logs the name of the object this component is on.
        Debug.Log( this.name );
    }
    
	protected void Start()
    {
    }
	
	protected void Update()
    {
        if( Input.GetKeyDown( KeyCode.F1 ) )
        {
            // Blends to the clip "A2" over one second.
            this.animation.CrossFade( "A2", 1.0f );
        }
	}
}

/// <summary>
/// ExecuteInEditMode makes camera placement update in the editor as well.
/// </summary>
[ExecuteInEditMode]
public class CameraPivot : MonoBehaviour
{
    private Camera _m_camera = null;

    private Transform _m_camTrans = null;

    private Transform _m_thisTrans = null;

    /// <summary>
    /// Pitch around the world X axis, in degrees.
    /// </summary>
    public float m_cameraAng = 45.0f; // degree

    /// <summary>
    /// A negative value moves the camera backward, against its forward direction.
    /// </summary>
    public float m_cameraDistance = -200.0f;

    public Transform thisTransform
    {
        get
        {
            return _m_thisTrans;
        }
    }

    public void Move( Vector3 dir, float delta )
    {
        // A zero direction skips Normalize, so the distance travelled comes from delta alone.
        if( dir != Vector3.zero )
        {
            _m_thisTrans.TransformDirection( dir );
            dir.Normalize();
        }

        _m_thisTrans.Translate( dir * delta );
    }

    protected void Awake()
    {
        _m_camera = this.GetComponentInChildren<Camera>();
        _m_camTrans = _m_camera.transform;

        _m_thisTrans = this.transform;
    }

    protected void Update()
    {

    }

    protected void LateUpdate()
    {
        // Example: 45 degrees and a distance of -200 give a forward of (0, -0.707, 0.707), so the
        // camera sits about 141 above and 141 behind the pivot, looking down at it.
        _m_camTrans.rotation = Quaternion.Euler( m_cameraAng, 0.0f, 0.0f );

        Vector3 diff = _m_camTrans.forward * m_cameraDistance;
        _m_camTrans.position = _m_thisTrans.position + diff;
    }
}

public class Controller : MonoBehaviour
{
    public CharacterController m_target;

    public float m_movingSpeed = 10.00f;

    protected void Start()
    {
    }
	
	protected void Update()
    {
        Vector3 dir = Vector3.zero;

        // These are the magnitudes of the axis inputs, which means their absolute values.
        float horSOM = new Vector3( Input.GetAxis("Horizontal"), 0.0f, 0.0f ).magnitude;
        float verSOM = new Vector3( 0.0f, Input.GetAxis("Vertical"), 0.0f ).magnitude;
        if( horSOM > 0.0f ||  verSOM > 0.0f )
        {
            dir.x = Input.GetAxis("Horizontal");
            dir.y = Input.GetAxis("Vertical");
		
            // When both axes are active, the direction is normalized and then scaled to the
            // average of the two magnitudes. Full diagonal input (1, 1) therefore moves at length
            // 1 instead of 1.41, and input (0.5, 1) gives length 0.75.
            if( horSOM > 0.0f && verSOM > 0.0f )
            {
                dir.Normalize();
                dir *= ( horSOM + verSOM ) * 0.5f;
            }
        }

        float magnitude = dir.magnitude;
        if( magnitude > 0.0f )
        {
            // Vertical input maps to world Z so that movement stays on the ground plane.
            Vector3 v3 = new Vector3( dir.x, 0.0f, dir.y );
            MoveRotate( v3, m_movingSpeed * Time.deltaTime * magnitude );
        }
	}

    public void MoveRotate( Vector3 dir, float delta )
    {
        MoveRotate( dir, delta, false, false );
    }

    public void MoveRotate( Vector3 dir, float delta, bool inverseDir )
    {
        MoveRotate( dir, delta, inverseDir, false );
    }

    public void MoveRotate( Vector3 dir, float delta, bool inverseDir, bool free )
    {
        if( dir != Vector3.zero )
        {
            m_target.transform.TransformDirection( dir );
            // After normalizing, delta alone sets the distance moved.
            dir.Normalize();
        }

        m_target.Move( dir * delta );
    }
}

public class Director : MonoBehaviour
{
    public CharacterController _m_target;

    public CameraPivot  m_camera;

    public Vector2 m_cameraLimitedRangeMin = new Vector2( -50.0f, -200f );

    public Vector2 m_cameraLimitedRangeMax = new Vector2( 50.0f, 5.0f );
    
    private bool        _m_enable = true;

    private Vector3     _m_targetPos = Vector3.zero;

    public CharacterController takeTarget
    {
        get
        {
            return _m_target;
        }
        set
        {
            _m_target = value;
        }
    }

    protected void Awake()
    {
        // Without a camera, the whole object is deactivated in Awake, so LateUpdate never runs.
        if( m_camera == null )
        {
            Debug.LogError( "Director::Awake: No camera is setted!!" );
            this.gameObject.active = false;
            return;
        }
    }

    protected void LateUpdate()
    {
        if( _m_enable && _m_target != null )
        {
            // Starts from the pivot's current position. An axis whose target value is out of range
            // keeps its last value, and Y is never changed.
            _m_targetPos = m_camera.thisTransform.position;

            Vector3 tarTransPoint = _m_target.transform.position;
            // Example with the defaults: a target at x 60 leaves the camera's x where it was,
            // while z 0 lies inside -200..5 and is followed.
            if( tarTransPoint.x >= m_cameraLimitedRangeMin.x && tarTransPoint.x <= m_cameraLimitedRangeMax.x )
            {
                _m_targetPos.x = tarTransPoint.x;
            }

            if( tarTransPoint.z >= m_cameraLimitedRangeMin.y && tarTransPoint.z <= m_cameraLimitedRangeMax.y )
            {
                _m_targetPos.z = tarTransPoint.z;
            }

            m_camera.thisTransform.position = _m_targetPos;
        }
    }

    protected void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        // Draws the allowed rectangle on the y = 0 plane: first the far edge, then the near edge,
        // then the right and left sides.
        Vector3 start = new Vector3( m_cameraLimitedRangeMax.x, 0.0f, m_cameraLimitedRangeMax.y );
        Vector3 end = new Vector3( m_cameraLimitedRangeMin.x, 0.0f, m_cameraLimitedRangeMax.y );
        Gizmos.DrawLine( start, end );

        start.x = m_cameraLimitedRangeMax.x;
        start.z = m_cameraLimitedRangeMin.y;
        end.x = m_cameraLimitedRangeMin.x;
        end.z = m_cameraLimitedRangeMin.y;
        Gizmos.DrawLine( start, end );

        start.x = m_cameraLimitedRangeMax.x;
        start.z = m_cameraLimitedRangeMax.y;
        end.x = m_cameraLimitedRangeMax.x;
        end.z = m_cameraLimitedRangeMin.y;
        Gizmos.DrawLine( start, end );

        start.x = m_cameraLimitedRangeMin.x;
        start.z = m_cameraLimitedRangeMax.y;
        end.x = m_cameraLimitedRangeMin.x;
        end.z = m_cameraLimitedRangeMin.y;
        Gizmos.DrawLine( start, end );
    }
}
