using UnityEngine;

// Shoots copies of m_bullet from its own position. The units a bullet hits are reported through
// m_attackBulletEvent with m_attackData.
[AddComponentMenu("ProjectX/Unit/XBulletEmitter")]
public class XBulletEmitter : MonoBehaviour
{
	public delegate void AttackBulletHandler( ref XBullet bullet, ref XUnit[] enemies, ref XBulletAttackData data );

	public XBullet m_bullet;
	public XBulletAttackData m_attackData = new XBulletAttackData();

	public event AttackBulletHandler m_attackBulletEvent;

	private Transform _m_thisTransform;

	public Transform thisTransform
	{
		get { return _m_thisTransform; }
	}

	public void ShootBullet( Vector3 dir )
	{
		if( m_bullet == null )
		{
			return;
		}

		XBullet bullet = Object.Instantiate( m_bullet, _m_thisTransform.position, Quaternion.identity ) as XBullet;
		bullet.thisTransform.forward = dir;
		bullet.Shoot( this, TargetTag() );
	}

	internal void OnBulletHit( XBullet bullet, XUnit[] enemies )
	{
		if( m_attackBulletEvent != null )
		{
			m_attackBulletEvent( ref bullet, ref enemies, ref m_attackData );
		}
	}

	protected void Awake()
	{
		_m_thisTransform = transform;
	}

	// Like a weapon's attack: a Player unit shoots at Enemy units, any other unit at the Player.
	private string TargetTag()
	{
		for( Transform t = _m_thisTransform.parent; t != null; t = t.parent )
		{
			XUnit unit = t.GetComponent< XUnit >();
			if( unit != null )
			{
				return unit.tag == "Player" ? "Enemy" : "Player";
			}
		}

		return "Player";
	}
}
