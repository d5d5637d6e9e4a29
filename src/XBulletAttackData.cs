using UnityEngine;

// What a bullet's hit does; read by XUnit.OnHit and by the weapon or skill whose emitter shot it.
[System.Serializable]
public class XBulletAttackData
{
	public int m_score = 0;
	public bool m_vibrate = false;
	public bool m_hitFreeze = false;
	public float m_shakeCameraTime = 0.0f;
	public float m_hurtPercentage = 1.0f;
	public float m_punchStrength = 0.5f;
	public XSFX m_hitSFX = null;
}
