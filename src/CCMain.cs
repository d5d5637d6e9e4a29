/*
 * Two small test behaviours. CCMain tints a child particle system red when A is pressed. Char
 * turns off collision detection on its CharacterController and logs the name of each object that
 * its own movement hits.
 */
using UnityEngine;

public class CCMain : MonoBehaviour
{
    public Animation    a;
	
	void Start ()
    {
    }
	
	void Update ()
    {
        if( Input.GetKeyDown( KeyCode.A ) )
        {
            // Searches the Animation's object and its children, and tints the first particle
            // system it finds.
            ParticleSystem ps = a.GetComponentInChildren<ParticleSystem>();
            if( ps != null )
            {
                ps.renderer.material.SetColor( "_TintColor", Color.red );
            }
            else
            {
                Debug.Log( "PS is null!!" );
            }
        }
	}
}

public class Char : MonoBehaviour
{
    private CharacterController _m_charController;

    void Start()
    {
        _m_charController = this.GetComponent<CharacterController>();
        // Other rigidbodies and controllers then pass through it, yet its own Move calls still
        // report hits to OnControllerColliderHit.
        _m_charController.detectCollisions = false;
    }

    void Update()
    {
    }

    protected void OnControllerColliderHit( ControllerColliderHit hit )
    {
        Debug.Log( "Char::OnControllerColliderHit " + hit.gameObject.name );
    }
}
