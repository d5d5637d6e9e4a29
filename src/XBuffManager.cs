/*
 * Spawns buff prefabs by name under this object and destroys them. Create instantiates a fresh
 * copy from Resources, parents it here and activates it, while ClearAll, which also runs when this
 * object is destroyed, removes every XBuff child.
 */
using UnityEngine;

public class XBuffManager : MonoBehaviour  {
  #region private
  private Transform               _m_thisTransform;
  #endregion
  
  #region public
  public int                      m_maxBuffInOneQueue = 10;
  #endregion
  
  #region interface
  public XBuff Create(string name)
  {
    XBuff buff = GetBuffObject(name);
    
    if(buff != null)
    {
      buff.gameObject.active = true;
      
      // A zero duration leaves the XBuff component disabled, so only its GameObject is switched
      // on.
      if(buff.m_durationTime != 0)
      {
        buff.enabled = true;
      }
    }
    
    return buff;
  }
  
  public void Delete(XBuff buff)
  {
    GameObject.Destroy(buff.gameObject);
  }

  public void ClearAll()
  {
    // The true argument includes inactive children.
    foreach(XBuff buff in GetComponentsInChildren<XBuff>(true))
    {
      Delete(buff);
    }
  }
  #endregion
  
  #region implement
  protected void Awake()
  {
    _m_thisTransform = base.transform;
    
    enabled = false;
  }
  
  protected void OnDestroy()
  {
    ClearAll();
  }

  private XBuff GetBuffObject(string name)
  {
    return CreateNewOne(name);
  }

  private XBuff CreateNewOne(string name)
  {
    XBuff buff = null;
    
    GameObject go  = Instantiate(Resources.Load(XResourcePaths.m_Buff + name)) as GameObject;
    
    if(go != null)
    {
      buff       = go.GetComponent<XBuff>();
      
      buff.transform.parent = _m_thisTransform;
    }
    
    return buff;
  }
  #endregion
}
