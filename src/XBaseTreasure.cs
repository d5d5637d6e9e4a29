/*
 * Runs a pickup that lives for m_lifeTime seconds and reacts to units entering its trigger sphere.
 * Start spawns an optional effect and calls the Initial hook. Each Update calls Run, then advances
 * the lifetime and, once the pickup is used, the text timer. OnTriggerEnter routes Player- or
 * Enemy-tagged units to the Process hooks, which return true to consume the pickup. The base hooks
 * return false, so subclasses decide what is picked up and by whom.
 */
using UnityEngine;
using ProjectX.Element;

[AddComponentMenu("ProjectX/SystemModule/XBaseTreasure")]
[RequireComponent (typeof (SphereCollider))]
public class XBaseTreasure : MonoBehaviour 
{
	public float m_lifeTime = 5.0f;
	public float m_showTextTime = 1.0f;
	public Vector3 m_textFlyDirection = new Vector3(0, 2, 1);

	public XSFX m_sfx;
	protected SpriteText _m_text;
	protected XSFX _m_sfx;

    public Transform thisTransform { get { return _m_thisTrans; } }

    private bool _m_isUsed;
    private bool _m_startTimeCount;
    private bool _m_startLifeCount;
    private float _m_lifeTimeCount;
    private float _m_showTextTimeCount;

    private Collider _m_collider;
    private Transform _m_thisTrans;
    private XFaceToCamera _m_textFaceToCam;

	protected void Awake() 
	{
        _m_collider = GetComponent<SphereCollider>();
        // Forced to a trigger so that units pass through it and OnTriggerEnter fires instead of a
        // collision.
        _m_collider.isTrigger = true;

        _m_thisTrans = transform;

        _m_text = GetComponentInChildren<SpriteText>();
        if (_m_text != null)
        {
            // Assumes that the SpriteText child also has an XFaceToCamera component and that a
            // main camera exists.
            _m_textFaceToCam = _m_text.GetComponent<XFaceToCamera>();
            _m_textFaceToCam.m_target = Camera.main.transform;

            // The label stays hidden until a unit uses the pickup.
            _m_text.enabled = false;
        }
	}

    protected void Start()
    {
        // Overwrites the inspector value, so the label later drifts to a point half a unit above
        // the spawn position.
        m_textFlyDirection = thisTransform.position + new Vector3(0, 0.5f, 0);

        _m_startLifeCount = true;

        if (m_sfx != null)
        {
            // The effect is created from the prefab's name through the shared sfx manager, and it
            // is released through that same manager.
            _m_sfx = XMain.instance.sfxManager.Create(m_sfx.name , thisTransform.position, 1f);
        }

        Initial();
    }

    protected virtual void Initial()
    {
    }

    protected void Update()
    {
        Run();
        
        // Lifetime only counts until a unit uses the pickup; after that it disappears through the
        // text timer.
        if (_m_startLifeCount)
        {
            if (_m_lifeTimeCount >= m_lifeTime)
            {
                Destroy(gameObject);
                if (_m_sfx != null)
                {
                    _m_sfx.mute = true;
                    XMain.instance.sfxManager.Delete(ref _m_sfx);
                }
            }
            else
            {
                _m_lifeTimeCount += Time.deltaTime;
            }
        }

        if (_m_startTimeCount && _m_text != null)
        {
            if (_m_showTextTimeCount >= m_showTextTime)
            {
                Destroy(gameObject);
                _m_startTimeCount = false;
                _m_showTextTimeCount = 0;
            }
            else
            {
                _m_showTextTimeCount += Time.deltaTime;

                Vector3 vel = Vector3.zero;
                // vel starts at zero each frame, so no speed carries over between frames and each
                // step depends only on the remaining distance and Time.deltaTime.
                thisTransform.position = Vector3.SmoothDamp(thisTransform.position, m_textFlyDirection, ref vel, 0.05f);
            }
        }
    }

	protected void OnTriggerEnter(Collider other)
	{
        // Ignores further contacts once the pickup is consumed, so one pickup cannot apply twice.
        if (_m_isUsed)
        {
            return;
        }

        XUnit unit = other.gameObject.GetComponent<XUnit>();
        if (unit != null)
        {
            bool isUsed = false;
            if (unit.tag == "Player")
            {
                isUsed = ProcessPlayerDefine(ref unit);
            }
            else if (unit.tag == "Enemy")
            {
                isUsed = ProcessEnemyDefine(ref unit);
            }

            // Only a unit that uses the pickup stops its lifetime. The text timer then removes it, or
            // at once without a SpriteText child.
            if (isUsed)
            {
                _m_isUsed = true;
                _m_startLifeCount = false;
                if (_m_sfx != null)
                {
                    XMain.instance.sfxManager.Delete(ref _m_sfx);
                }
                if (_m_text != null)
                {
                    _m_text.enabled = true;
                    _m_startTimeCount = true;
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }
	}

    protected virtual bool ProcessPlayerDefine(ref XUnit unit)
    {
        return false;
    }

    protected virtual bool ProcessEnemyDefine(ref XUnit unit)
    {
        return false;
    }

    protected virtual void Run()
    {
    }
}
