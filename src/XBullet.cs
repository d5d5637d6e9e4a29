using System.Collections.Generic;
using UnityEngine;

// A shot bullet: flies along its forward at m_speed and hits the first units of the target tag
// within m_radius on the ground plane, or is gone after m_lifeTime. Its effect rides on its Body
// point and is let go where the bullet ends: it plays its death there and goes back to the pool.
[AddComponentMenu("ProjectX/Unit/XBullet")]
public class XBullet : XAttachedPoint
{
	public float m_speed = 10.0f;
	public float m_lifeTime = 1.0f;
	public float m_radius = 0.5f;
	public XSFX m_sfx;

	private Transform _m_thisTransform;
	private XBulletEmitter _m_emitter;
	private string _m_targetTag = string.Empty;
	private float _m_lifeTimeCount = 0.0f;
	private XSFX _m_playingSFX;

	public Transform thisTransform
	{
		get { return _m_thisTransform; }
	}

	internal void Shoot( XBulletEmitter emitter, string targetTag )
	{
		_m_emitter = emitter;
		_m_targetTag = targetTag;

		if( m_sfx != null )
		{
			_m_playingSFX = XMain.instance.sfxManager.Create( m_sfx.name, this, 1.0f );
		}
	}

	protected void Awake()
	{
		_m_thisTransform = transform;

		if( m_refPointList == null || m_refPointList.Length == 0 )
		{
			XAttachedPointData body = new XAttachedPointData();
			body.m_transform = _m_thisTransform;
			m_refPointList = new XAttachedPointData[] { body };
		}
	}

	protected void Update()
	{
		_m_thisTransform.position += _m_thisTransform.forward * m_speed * Time.deltaTime;

		List<XUnit> hits = new List<XUnit>();
		foreach( GameObject go in GameObject.FindGameObjectsWithTag( _m_targetTag ) )
		{
			XUnit unit = go.GetComponent< XUnit >();
			if( unit != null && unit.enableOnHit )
			{
				Vector2 dist = new Vector2( unit.thisTransform.position.x - _m_thisTransform.position.x, unit.thisTransform.position.z - _m_thisTransform.position.z );
				if( dist.magnitude < m_radius )
				{
					hits.Add( unit );
				}
			}
		}

		_m_lifeTimeCount += Time.deltaTime;
		if( hits.Count > 0 )
		{
			if( _m_emitter != null )
			{
				_m_emitter.OnBulletHit( this, hits.ToArray() );
			}
			DestroyBullet();
		}
		else if( _m_lifeTimeCount >= m_lifeTime )
		{
			DestroyBullet();
		}
	}

	private void DestroyBullet()
	{
		if( _m_playingSFX != null )
		{
			_m_playingSFX.transform.parent = null;
			XMain.instance.sfxManager.Delete( _m_playingSFX );
			_m_playingSFX = null;
		}
		Destroy( gameObject );
	}
}
