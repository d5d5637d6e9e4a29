/*
 * Serializable per-attack settings that the combat code reads when a hit lands. XUnit's melee
 * OnHit multiplies its computed damage by m_hurtPercentage and uses m_punchStrength and
 * m_forcePunch to set knockback and pick the hit animation.
 */
using UnityEngine;

[System.Serializable]
public class XAttackData
{
	[System.Serializable]
	public class SFXSpec
	{
		public string				m_playSFX = string.Empty;
		public XAttachedRefPoint	m_playSFXat = XAttachedRefPoint.Body;
	}
	
	public int m_score = 0;
	public float m_MPCost = 0.0f;
	public float m_attackInterval = 0.0f;
	/// <summary>
	/// When true, the defender plays the hit_back reaction even if m_punchStrength is below 2.
	/// </summary>
	public bool m_forcePunch = false;
	public bool m_movable = false;
	public bool m_rotatable = false;
	public bool m_invincible = false;
	public bool m_vibrate = false;
	public bool m_hitFreeze = false;
	public float m_shakeCameraTime = 0.0f;
	
	public string m_tag = string.Empty;
	public string m_command = string.Empty;
	/// <summary>
	/// Multiplier on the computed damage; 0.5 halves it.
	/// </summary>
	public float m_hurtPercentage = 1.0f;
	public float m_attackDist = 3.0f;
	public float m_attackRange = 60;
	/// <summary>
	/// Knockback distance along the attacker's flattened forward; values of 2 or more select the
	/// fast hit_back reaction.
	/// </summary>
	public float m_punchStrength = 0.5f;
	
	public bool m_sliding = true;
	public float m_slidingScale = 1.0f;
	public float m_slidingSpeed = 1.0f;
	public bool m_slidingCollison = true;
	
	public AnimationClip m_clip = null; 
	public float m_animationSpeed = 1.0f;
	public SFXSpec[] m_attackSFX = null;
	public string m_hitSFX = string.Empty;
	public SFXSpec[] m_specSFX = null;
	public XBulletEmitter m_bulletEmitter = null;
	internal XBulletEmitter _m_bulletEmitterInst = null;
}
