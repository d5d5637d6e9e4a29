/*
 * Base for components on an object that has a UIPanelManager and whose parent carries a UIPanel.
 * Awake caches both, and the properties expose the manager's current panel and its transition
 * state. A subclass that overrides Awake must call the base version before it uses these
 * properties.
 */
using UnityEngine;

[AddComponentMenu("ProjectX/UI/XBasePanelOperator")]
public class XBasePanelOperator : MonoBehaviour 
{
    public PackedSprite[] m_backgroundSprites;
    public EZScreenPlacement[] m_screenPlacement;

    protected UIPanelManager _m_panelManager;
    protected UIPanel _m_parentPanel;

    public int currentPanelIndex
    {
        get
        {
            // Reports -1 while no panel is current, so callers can tell that case from index 0.
            if (_m_panelManager.CurrentPanel == null)
            {
                return -1;
            }
            
            return _m_panelManager.CurrentPanel.index;
        }
    }

    public UIPanelBase currentPanelInstance
    {
        get
        {
            return _m_panelManager.CurrentPanel;
        }
    }

    public bool isTransiting
    {
        get
        {
            if (_m_panelManager.TransitioningPanelCount == 0)
            {
                return false;
            }
            return true;
        }
    }

    public int transitionPanelCount
    {
        get
        {
            return _m_panelManager.TransitioningPanelCount;
        }
    }

    public UIPanelManager panelManager
    {
        get { return _m_panelManager; }
    }

    public UIPanel parentPanel
    {
        get { return _m_parentPanel; }
    }

    public virtual void Init()
    {
    }

    protected virtual void Awake() 
    {
        _m_panelManager = GetComponent<UIPanelManager>();
        // Needs a parent transform, because GetComponent is called on transform.parent.
        _m_parentPanel = transform.parent.GetComponent<UIPanel>();
    }
}
