/*
 * A weapon attachment that exposes the XMotionTrail on its own GameObject as trail on/off plus
 * start and end offsets, which XWeapon's animation callbacks set on both hands. Without a trail
 * the setters do nothing and the getters return false or 0.
 */
using UnityEngine;

[AddComponentMenu("ProjectX/Unit/XWeaponSkin")]
public class XWeaponSkin : XAttachedItem 
{
    private XMotionTrail _m_trail = null;

    public bool turnOnTrail
    {
        get
        {
            if (_m_trail != null)
                return _m_trail.m_turnOn;

            return false;
        }
        set
        {
            if (_m_trail != null)
                _m_trail.m_turnOn = value;
        }
    }
    public float trailStartOffset
    {
        get
        {
            if (_m_trail != null)
                return _m_trail.m_trailStartOffset;

            return 0.0f;
        }
        set
        {
            if (_m_trail != null)
                _m_trail.m_trailStartOffset = value;
        }
    }
    public float trailEndOffset
    {
        get
        {
            if (_m_trail != null)
                return _m_trail.m_trailEndOffset;

            return 0.0f;
        }
        set
        {
            if (_m_trail != null)
                _m_trail.m_trailEndOffset = value;
        }
    }

    #region Mono
    protected void Awake()
    {
        // The lookup happens once here, so a trail added after Awake is not seen.
        _m_trail = GetComponent<XMotionTrail>();
    }
    #endregion
}
