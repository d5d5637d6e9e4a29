/*
 * Turns a UIButton into an on-screen direction pad. Its input delegate moves a knob sprite toward
 * the touch, clamped to a radius, and replaces the pointer's inputDelta with a direction scaled 0
 * to 1 before forwarding it to the registered delegate. The last press or drag is remembered, so
 * frames without change keep reporting movement; release or tap recenters the knob.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
[AddComponentMenu("ProjectX/UI/XDirectionPad")]
public class XDirectionPad : XBaseButton {
	
	/// <summary>
	/// Maximum knob distance from the button centre in world units; also the divisor that scales
	/// inputDelta.
	/// </summary>
	public float				m_limitedSpriteMove = 70.0f;
	
	public PackedSprite			m_dirSprite;

	
	private POINTER_INFO.INPUT_EVENT _m_event = POINTER_INFO.INPUT_EVENT.PRESS;
	
	private bool				_m_repeat = false;
	
	private Transform			_m_dirSpriteTrans;
	private Transform			_m_dirButtonTrans;
	private UIButton			_m_dirButton;
	
	protected void Start()
	{
		m_gamePadType = XGamePadButtonType.DIRECTION_PAD;
		
		// Without the knob sprite the pad disables itself.
		if(m_dirSprite == null)
		{
			XDebug.LogError("XDirectionPad::Start: direction sprite is NULL!!");
			gameObject.SetActiveRecursively(false);
			return;
		}
		
		_m_dirSpriteTrans = m_dirSprite.transform;

		_m_dirButton = GetComponent<UIButton>();
		_m_dirButtonTrans = _m_dirButton.transform;
		_m_dirButton.AddInputDelegate(this.InputUIButtonDelegate);
	}

	protected override void InputUIButtonDelegate(ref POINTER_INFO ptr)
	{
		if(_m_inputDelegate != null)
		{
			// Cleared first so non-movement events forward a zero delta.
			ptr.inputDelta = Vector3.zero;
			
			if(ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE)
			{
				// Reusing the last event keeps a held, unmoving finger producing movement each
				// frame.
				ptr.evt = _m_event;
			}
			
			if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS || ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
			{
				_m_event = ptr.evt;
				_m_repeat = true;
			}
			else if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
			{
				_m_event = ptr.evt;
				_m_repeat = false;
				_m_dirSpriteTrans.localPosition = new Vector3(0.0f, 0.0f, -4.0f);
				ptr.inputDelta = Vector3.zero;
			}
			
			if(_m_repeat)
			{
				Vector3 touchPosInViewPort = _m_dirButton.renderCamera.ScreenToWorldPoint(ptr.devicePos);
				Vector2 touchWorldPos = new Vector2(touchPosInViewPort.x, touchPosInViewPort.y);
				
				Vector2 buttonWorldPos = new Vector2(_m_dirButtonTrans.position.x, _m_dirButtonTrans.position.y);
				Vector2 distance = touchWorldPos - buttonWorldPos;
				// With the limit of 70, a touch 140 units right of the centre leaves the knob 70
				// to the right, giving inputDelta (1,0,0).
				distance = Vector2.ClampMagnitude(distance, m_limitedSpriteMove);
				Vector2 spriteWorldPos = buttonWorldPos + distance;
				_m_dirSpriteTrans.position = new Vector3(spriteWorldPos.x, spriteWorldPos.y, -9.0f);
				
				// calculate inputDelta
				Vector3 spritePos = new Vector3(_m_dirSpriteTrans.position.x, _m_dirSpriteTrans.position.y, 0.0f);
				Vector3 buttonPos = new Vector3(_m_dirButtonTrans.position.x, _m_dirButtonTrans.position.y, 0.0f);
				Vector3 direction = spritePos - buttonPos;
				float magnitude = direction.magnitude / m_limitedSpriteMove;
				// Magnitude is the direction length over the limit, so it is at most 1.
				ptr.inputDelta = Vector3.Normalize(direction) * magnitude;
			}
			
			_m_inputDelegate(this, ref ptr);
		}
	}
}
