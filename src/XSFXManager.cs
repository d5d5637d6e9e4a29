/*
 * Pools effect objects by prefab name. Create takes an idle instance from that name's queue or
 * loads a new one, then activates and plays it and gives it a death handler. When the effect's
 * death play ends, RecycleSFX deactivates it and queues it again. Pool keys add the "(Clone)"
 * suffix that Unity appends to instantiated object names, so a returning instance finds its queue
 * by its own name.
 */
using UnityEngine;
using System.Collections.Generic;
[AddComponentMenu("ProjectX/Manager/XSFXManager")]
public class XSFXManager : MonoBehaviour
{
	public int				m_maxSFXInOneQueue = 10;
	private Transform		_m_thisTransform;
	private Dictionary<string, Queue<XSFX>>	_m_sfxMapQueue = new Dictionary<string, Queue<XSFX>>();
	
	#region SFX Manager function description
	public XSFX Create(string name, Vector3 pos, float speed)
	{
		XSFX sfx = GetSFXObject(name);
		if(sfx != null)
		{
			sfx.gameObject.active = true;
		     sfx.transform.position = pos;
			sfx.Play(speed);
		}
		
		return sfx;
	}
	
	public XSFX Create(string name, XUnit unit, XAttachedRefPoint refPoint, float speed)
	{
		XSFX sfx = GetSFXObject(name);
		if(sfx != null)
		{
			unit.skin.AttachObject(refPoint, sfx);
			sfx.gameObject.active = true;
			sfx.Play(speed);
		}
		
		return sfx;
	}
	
	public XSFX Create(string name, XBullet bullet, float speed)
	{
		XSFX sfx = GetSFXObject(name);
		if(sfx != null)
		{
			bullet.AttachObject(XAttachedRefPoint.Body, sfx);
			sfx.gameObject.active = true;
			sfx.Play(speed);
		}
		
		return sfx;
	}
	
	/// <summary>
	/// Only starts the death play; the object returns to the pool through RecycleSFX. This overload
	/// also clears the caller's reference.
	/// </summary>
	public void Delete(ref XSFX sfx)
	{
		sfx.PlayDeath();
		sfx = null;
	}
	
	public void Delete(XSFX sfx)
	{
		sfx.PlayDeath();
	}
	
	/// <summary>
	/// Destroys only idle pooled instances; effects that are still playing are in no queue.
	/// </summary>
	public void ClearAll()
	{
		foreach(Queue<XSFX> queue in _m_sfxMapQueue.Values)
		{
			foreach(XSFX sfx in queue)
			{
				Destroy(sfx.gameObject);
			}
		
			queue.Clear();
		}
	}
	#endregion
	
	#region MonoBehavior functions
	protected void	Awake()
	{
		_m_thisTransform = transform;
	}
	
	protected void OnDestroy()
	{
		ClearAll();
	}
	#endregion
	
	#region internal using functions
	private XSFX GetSFXObject(string name)
	{
		XSFX sfx = null;
		
		Queue<XSFX> queue = null;
		// A missing key gets an empty queue at once, so later recycles of that name find a queue.
		bool result = _m_sfxMapQueue.TryGetValue(name + "(Clone)", out queue);
		if(!result)
		{
			queue = new Queue<XSFX>();
			_m_sfxMapQueue.Add(name + "(Clone)", queue);
		}
		
		if(queue != null)
		{
			if(queue.Count > 0)
			{
				sfx = queue.Dequeue();
			}
			else
			{
				// there's no more sfx in pool!
				sfx = CreateNewOne(name);
			}
		}
		
		if(sfx != null)
		{
			sfx.SetTempOnDeathHandler(RecycleSFX);
		}
		
		return sfx;
	}
	
	private XSFX CreateNewOne(string name)
	// preload this sfx to pool
	{
		XSFX sfx = null;
		
		GameObject go = (GameObject)Instantiate(Resources.Load(XResourcePaths.m_SFX + name));
		if(go != null)
		{
			sfx = go.GetComponent<XSFX>();
		}
		
		return sfx;
	}
	#endregion
	
	#region Delegate callback function description
	private void RecycleSFX(XSFX sfx)
	// recycle sfx to queue
	{
		Queue<XSFX> queue = null;
		// An effect whose name matches no key is not pooled again and is left as it is.
		if(_m_sfxMapQueue.TryGetValue(sfx.name, out queue))
		{
			sfx.gameObject.SetActiveRecursively(false);
			// A pooled effect comes back under the manager, so it outlives the unit it was attached
			// to and the next Create starts from a neutral pose.
			sfx.transform.parent = _m_thisTransform;
			sfx.transform.localPosition = Vector3.zero;
			sfx.transform.localRotation = Quaternion.identity;
			
			queue.Enqueue(sfx);
		}
	}
	#endregion
}
