/*
 * Floating joystick read from raw touches in Update. The first touch on the left 45% of the screen
 * that is not over UI is claimed and tracked by finger id. When it begins, both sprites jump to
 * the touch point and that screen point becomes the centre. As it moves, movingDir holds the
 * screen-space offset from the centre and the direction sprite follows, clamped to
 * m_limitedSpriteMove in world units. Losing the finger zeroes movingDir; when no touches remain
 * the sprites are hidden, except before first use after enable, and nothing runs while the battle
 * player controller has the game pad disabled.
 */
using UnityEngine;

[AddComponentMenu("ProjectX/UI/XDirectionPadEX")]
public class XDirectionPadEX : XBaseButton
{
    public float				m_limitedSpriteMove 	= 70.0f;
    
    public PackedSprite			m_dirSprite;
    public PackedSprite			m_centerSprite;
    
    /// <summary>
    /// Unnormalized screen pixel offset from where the finger landed; zero when idle.
    /// </summary>
    public Vector3 movingDir
    {
        get { return _m_directionPad; }
    }

    /// <summary>
    /// -1 means no finger is claimed; otherwise it is the fingerId followed across frames.
    /// </summary>
    private int preDirFingerId = -1;
    private Vector2 _m_centerPos = Vector2.zero;
    private Vector3 _m_directionPad = Vector3.zero;
    /// <summary>
    /// True until a finger is taken after enable, so the sprites stay visible at their rest
    /// positions until first use.
    /// </summary>
    private bool _m_firstOne = true;
    /// <summary>
    /// Rest positions captured in Awake and restored on each enable.
    /// </summary>
    private Vector3 _m_orgDirPos = Vector3.zero;
    private Vector3 _m_orgCenterPos = Vector3.zero;
    
    protected void Awake()
    {        
        if (m_dirSprite != null)
        {
            _m_orgDirPos = m_dirSprite.transform.position;
        }
        
        if (m_centerSprite != null)
        {
            _m_orgCenterPos = m_centerSprite.transform.position;
        }
        
        m_gamePadType = XGamePadButtonType.DIRECTION_PAD;        
    }

    protected void OnEnable()
    {
        if (m_dirSprite != null)
        {
            m_dirSprite.gameObject.active = true;
            m_dirSprite.transform.position = _m_orgDirPos;
        }
        
        if (m_centerSprite != null)
        {
            m_centerSprite.gameObject.active = true;
            m_centerSprite.transform.position = _m_orgCenterPos;
        }
    
        _m_firstOne = true;
    }

    protected void OnDisable()
    {
        // Clears movement so a disabled pad reports no direction.
        _m_directionPad = Vector3.zero;
    }
        
    protected void Update()
    {
        
        if (!XBattleRoot.instance.playerController.enableGamePad)
        {
         	return;   
        }
        
        if (Input.touchCount > 0)
        {
            bool getFinger = false;
            
            Touch directionTouch;
            directionTouch = new Touch();
            
            // get the finger
            foreach (Touch touch in Input.touches)
            {
                // With no claimed finger, the first touch in the left region wins and later
                // touches are ignored.
                if (preDirFingerId == -1)
                {
                    if (touch.position.x < (Screen.width * 0.45f))
                    {
                        directionTouch = touch;
                        getFinger = true;
                        break;
                    }
                }
                else if (preDirFingerId == touch.fingerId)
                {
                    directionTouch = touch;
                    getFinger = true;
                    break;
                }
            }
            
            // calculate the direction and move the sprite
            if (getFinger == true)
            {                
               // Touches over UI do not drive the pad and leave preDirFingerId unchanged.
               if (!XMain.instance.ui.uiManager.DidPointerHitUI(directionTouch.fingerId))
               {               
	                _m_firstOne = false;
	                // show the two sprite
	                // A finger newly taken starts the pad even if it slid in already moving.
	                if (directionTouch.phase == TouchPhase.Began || preDirFingerId == -1)
	                {
	                    _m_centerPos = directionTouch.position;
	                    _m_directionPad = Vector3.zero;                                       
	                    
	                    // Uses the centre sprite's camera before the null check below, so
	                    // m_centerSprite must be assigned.
	                    Vector3 centerWorldPos = m_centerSprite.renderCamera.ScreenToWorldPoint(new Vector3(_m_centerPos.x,_m_centerPos.y,0.0f));
	                    centerWorldPos.z = 0.0f;
	                    
	                    // control the center sprite
	                    if (m_centerSprite != null)
	                    {
	                        m_centerSprite.gameObject.active = true;
	                        m_centerSprite.transform.position = centerWorldPos;
	                    }
	                    
	                    // control the dir sprite
	                    if (m_dirSprite != null)
	                    {
	                        m_dirSprite.gameObject.active = true;
	                        m_dirSprite.transform.position = centerWorldPos;
	                    }
	                }
	                // move the sprite
	                else if (directionTouch.phase == TouchPhase.Moved)
	                {
	                    // The offset is in screen pixels, e.g. a start of (100,100) and a current
	                    // position of (130,60) gives (30,-40,0).
	                    Vector2 result = directionTouch.position - _m_centerPos;
	                    _m_directionPad = new Vector3(result.x, result.y, 0.0f);
	
	                    if (m_dirSprite != null)
	                    {
	                        // keep the sprite in a limit of zone
	                        Vector3 worldCurrentPos = m_centerSprite.renderCamera.ScreenToWorldPoint(new Vector3(directionTouch.position.x, directionTouch.position.y, 0.0f));
	                        Vector3 worldCenterPos = m_centerSprite.renderCamera.ScreenToWorldPoint(new Vector3(_m_centerPos.x, _m_centerPos.y, 0.0f));
	                        
	                        worldCurrentPos.z = 0.0f;
	                        worldCenterPos.z = 0.0f;
	                        
	                        Vector3 dir = worldCurrentPos - worldCenterPos;
	                        // Only the sprite is clamped; movingDir keeps the full pixel offset.
	                        dir = Vector3.ClampMagnitude(dir, m_limitedSpriteMove);
	                        Vector3 worldSpriteNewPos = worldCenterPos + dir;
	                        m_dirSprite.transform.position = worldSpriteNewPos;
	                    }
	                }
	                
	                // Remembering the finger lets later frames track it even after it leaves the
	                // left region.
	                preDirFingerId = directionTouch.fingerId;
	            }
            }
            else
            {
                // Touches exist but none qualifies, or the tracked finger is gone, so the claim is
                // released.
                _m_directionPad = Vector3.zero;
                preDirFingerId = -1;
            }
        }
        else
        {
            // Hides the sprites only after the pad has been used once since enable.
            if (!_m_firstOne)
            {           
                _m_directionPad = Vector3.zero;
                preDirFingerId = -1;
                
                // hide the gamepad
                if (m_centerSprite != null)
                {
                    m_centerSprite.gameObject.active = false;
                }
                
                if (m_dirSprite != null)
                {
                    m_dirSprite.gameObject.active = false;
                }
            }
        }
    }
}
