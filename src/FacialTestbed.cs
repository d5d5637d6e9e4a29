/*
 * Switches the assigned facial animation between normal, happy and pain with F1, F2 and F3; the
 * else-if chain applies at most one key per frame.
 */
using UnityEngine;

public class FacialTestbed : MonoBehaviour
{
    public XFacialAnimation m_monkeyFacial;
	
	protected void Update()
    {
        if( Input.GetKeyDown( KeyCode.F1 ) )
        {
            m_monkeyFacial.m_facial = XFacialAnimation.Facial.NORMAL;
        }
        else if( Input.GetKeyDown( KeyCode.F2 ) )
        {
            m_monkeyFacial.m_facial = XFacialAnimation.Facial.HAPPY;
        }
        else if( Input.GetKeyDown( KeyCode.F3 ) )
        {
            m_monkeyFacial.m_facial = XFacialAnimation.Facial.PAIN;
        }
	}
}
