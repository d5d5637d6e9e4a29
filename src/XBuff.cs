using UnityEngine;

// A buff prefab: its XBuffAttribute becomes a layer of the unit's attribute chain and its effect
// plays on the unit's skin while it is plugged. A buff with a duration removes itself when the
// time is up.
[AddComponentMenu("ProjectX/Unit/XBuff")]
[RequireComponent(typeof(XBuffAttribute))]
public class XBuff : MonoBehaviour
{
	#region public data
	public int m_limitedStackCount = 0;							// 同名 buff 可疊加數量, 0 為不限
	public XBuff[] m_exclusiveBuff = new XBuff[0];				// 互斥的 buff (prefab)
	public float m_durationTime = 0.0f;							// 持續時間, 0 為永久
	public XSFX m_sfx;											// buff 效果
	public XAttachedRefPoint m_sfxAt = XAttachedRefPoint.Body;	// 效果掛載點
	#endregion
	#region private data
	private XUnit _m_unit;
	private XBuffAttribute _m_buffAttribute;
	private XSFX _m_playingSFX;
	private float _m_timeCount = 0.0f;
	#endregion
	#region public function
	public void PlugUnit( XUnit unit )
	{
		if( _m_unit != null )
		{
			UnPlugUnit();
		}

		_m_unit = unit;
		_m_timeCount = 0.0f;

		if( _m_unit != null )
		{
			_m_unit.unitAttributeOp.AddAttribute( _m_buffAttribute );
			PlaySFX();
		}
	}

	public void UnPlugUnit()
	{
		StopSFX();

		if( _m_unit != null )
		{
			_m_unit.unitAttributeOp.RemoveAttribute( _m_buffAttribute );
			_m_unit = null;
		}
	}

	// Plays the effect again on the unit's current skin, e.g. after a skin swap.
	public void PlaySFX()
	{
		StopSFX();

		if( m_sfx != null && _m_unit != null && _m_unit.skin != null )
		{
			_m_playingSFX = XMain.instance.sfxManager.Create( m_sfx.name, _m_unit, m_sfxAt, 1.0f );
		}
	}
	#endregion
	#region private function
	// Starts disabled; XBuffManager.Create enables the buffs that have a duration, so only they
	// count down.
	protected void Awake()
	{
		_m_buffAttribute = GetComponent< XBuffAttribute >();
		enabled = false;
	}

	protected void Update()
	{
		if( _m_unit != null && m_durationTime > 0.0f )
		{
			_m_timeCount += Time.deltaTime;
			if( _m_timeCount >= m_durationTime )
			{
				_m_unit.UnEquipBuff( this );
				XMain.instance.buffManager.Delete( this );
			}
		}
	}

	private void StopSFX()
	{
		if( _m_playingSFX != null )
		{
			XMain.instance.sfxManager.Delete( _m_playingSFX );
			_m_playingSFX = null;
		}
	}
	#endregion
}
