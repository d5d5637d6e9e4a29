/*
 * Drives one enemy unit with three states: a run state that closes on the nearest Player-tagged
 * object or flees it, an attack state that issues a burst of light attacks, and a wait state that
 * pauses before running again. The controller owns one instance of each state, and SwitchState
 * calls Exit on the old state and Enter on the new one, which stores the controller so Execute can
 * read its tuning fields and target. Update runs the current state's Execute each frame and, while
 * an npc is set and isLegal, raises m_onCreateVassalEvent every m_timeForCallVassal seconds.
 * SetTarget binds a unit and returns the previous one; when the bound unit is recycled, the
 * machine stops and the dead-target handlers run once and are cleared.
 */
using System;
using UnityEngine;

/// <summary>
/// Base for the AI states; the base Enter does nothing, so each subclass must store the controller
/// in _m_ai itself or the ai property stays null.
/// </summary>
internal abstract class XAIState
{
    /// <summary>
    /// Null until the first Enter; every Execute reads the controller through it, so a state must
    /// be entered before it is executed.
    /// </summary>
    protected XAIController _m_ai;

    protected XAIState()
    {

    }

    public XAIController ai
    {
        get { return _m_ai; }
    }

    public virtual void Enter(XAIController ai)
    {

    }

    public virtual void Execute()
    {

    }

    public virtual void Exit()
    {

    }
}


/// <summary>
/// Idles for m_waitTime seconds, then hands control to the run state; callers set m_waitTime before
/// switching in (2.5 from the run state, m_attackToRunInterval from the attack state).
/// </summary>
internal class XAIWaitState : XAIState
{
    public float m_waitTime;

    private float _m_timeCount = 0;

    public XAIWaitState()
    {
    }

    public override void Enter(XAIController ai)
    {
        _m_ai = ai;
        // Reset on every Enter, so each wait starts from zero even though the same instance is
        // reused.
        _m_timeCount = 0;
    }

    public override void Execute()
    {
        // The check comes before the increment, so a wait time of 0 switches on the first Execute;
        // 2.5 at 60 fps takes about 150 frames.
        if(_m_timeCount >= m_waitTime)
        {
            ai.SwitchState(ai._m_runState);
        }
        else
        {
            _m_timeCount += Time.deltaTime;
        }
    }

    public override void Exit()
    {

    }

}


/// <summary>
/// Moves the target toward the nearest player and slows it as it gets close, or, when isFear
/// succeeds, moves it away for a time.
/// </summary>
internal class XAIRunState : XAIState
{
    /// <summary>
    /// Seconds spent in the current fear period; Enter does not reset it, so time left over from an
    /// earlier visit carries into the next.
    /// </summary>
    private float _m_fearTimeCount = 0;

    private int _m_multiple = 2;
    private bool _m_isRun = true;

    public XAIRunState()
    {

    }

    public override void Enter(XAIController ai)
    {
        _m_ai = ai;
        // Integer Random.Range excludes its maximum, so the multiplier is 2, 3 or 4.
        _m_multiple = UnityEngine.Random.Range(2, 5);
        // The mode is chosen once on entry: approach unless isFear succeeds.
        _m_isRun = !isFear();
    }

    public override void Execute()
    {
        if (ai.target != null && ai.target.animaitonController.currentState != AnimState.DEATH)
        {
            XUnit recentUnit;
            float distance = ai.CalPriorityOne(out recentUnit);
            // No Player-tagged object exists, so there is nothing to approach or flee this frame.
            if (recentUnit == null)
            {
                return;
            }

            // Outer edge of the slow-down band; for example maxAttackDist 2 with multiple 3 gives
            // 6.
            float backDist = ai.target.weapon.maxAttackDist * _m_multiple;

            if (_m_isRun)
            {
                if (distance > backDist)
                {
                    // Outside the band the target moves only while its animation is NORMAL, and
                    // only a direction is passed to MoveRotate.
                    if (ai.target.animaitonController.currentState == AnimState.NORMAL)
                    {
                        Vector3 dir = Vector3.Normalize(recentUnit.thisTransform.position - ai.target.thisTransform.position);
                        dir.y = 0.0f;
                        ai.target.MoveRotate(dir);
                    }
                }
                else if (distance <= backDist && distance > ai.target.weapon.maxAttackDist)
                {
                    // Inside the band, speed scales with how deep the target is in it; with
                    // maxAttackDist 2, backDist 6 and distance 3, per is 0.25, which the floor
                    // raises to 0.4, giving 40 percent of Speed.
                    float per = (distance - ai.target.weapon.maxAttackDist) / (backDist - ai.target.weapon.maxAttackDist);
                    per = Mathf.Max(per, 0.4f);

                    Vector3 dir = Vector3.Normalize(recentUnit.thisTransform.position - ai.target.thisTransform.position);
                    dir.y = 0.0f;
                    ai.target.MoveRotate(dir,ai.target.unitAttributeOp.Speed() * Time.deltaTime * per);
                }
                else
                {
                    // Within weapon range, the roll of 0..99 against m_issuseAttackPercentage
                    // decides; with 40, the values 0 to 39 (40 percent) start an attack and the
                    // rest wait 2.5 seconds.
                    if (UnityEngine.Random.Range(0, 100) < ai.m_issuseAttackPercentage)
                    {
                        ai.SwitchState(ai._m_attackState);
                    }
                    else
                    {
                        // The wait time must be set before SwitchState, because the wait state's
                        // Enter resets only its counter.
                        ai._m_waitState.m_waitTime = 2.5f;
                        ai.SwitchState(ai._m_waitState);
                    }
                }
            }
            else
            {
                // Fleeing moves the target directly away from the nearest player at
                // m_runAwaySpeedMultiple of its speed, but only while that player is inside
                // m_fearDistance and the animation is NORMAL.
                if (distance < ai.m_fearDistance && ai.target.animaitonController.currentState == AnimState.NORMAL)
                {
                    Vector3 dir = Vector3.Normalize(ai.target.thisTransform.position - recentUnit.thisTransform.position);
                    dir.y = 0.0f;

                    ai.target.MoveRotate(dir, ai.target.unitAttributeOp.Speed() * Time.deltaTime * ai.m_runAwaySpeedMultiple);
                }

                // After each m_keepFearTime seconds of fear, isFear is rolled again; if it fails,
                // the state returns to approaching.
                if (_m_fearTimeCount < ai.m_keepFearTime)
                {
                    _m_fearTimeCount += Time.deltaTime;
                }
                else
                {
                    _m_isRun = !isFear();
                    _m_fearTimeCount = 0;
                }
            }
        }
    }

    public override void Exit()
    {

    }

    /// <summary>
    /// All three conditions must hold: a player inside m_fearDistance, currentHPScale below
    /// m_fearHPCondition, and the roll. Random.Range(1, 100) gives 1..99, so with 15 the values 1
    /// to 14 pass (14 in 99). With no players the distance is infinity, and the result is false.
    /// </summary>
    private bool isFear()
    {
        XUnit recentUnit;
        float distance = ai.CalPriorityOne(out recentUnit);

        if (distance < ai.m_fearDistance && ai.target.unitAttributeOp.currentHPScale < ai.m_fearHPCondition 
            && UnityEngine.Random.Range(1, 100) < ai.m_toFearPercentage)
        {
            return true;
        }
        return false;
    }

}


/// <summary>
/// Issues a combo of light attacks, then waits m_attackToRunInterval before running again; being
/// hit cuts the combo short.
/// </summary>
internal class XAIAttackState : XAIState
{
    /// <summary>
    /// Light attacks still to issue in this combo.
    /// </summary>
    private int _m_comboAttack = 0;

    public XAIAttackState()
    {

    }

    public override void Enter(XAIController ai)
    {
        _m_ai = ai;

        if (ai.m_issuseCombo)
        {
            // The exclusive maximum makes the range 1..Length; with three attack entries the combo
            // is 1, 2 or 3 attacks.
            _m_comboAttack = UnityEngine.Random.Range(1, ai.target.weapon.m_attackData.Length + 1);
        }
        else
        {
            _m_comboAttack = 1;
        }
    }

    public override void Execute()
    {
        if (ai.target != null && ai.target.animaitonController.currentState != AnimState.DEATH)
        {
            XUnit recentUnit;
            ai.CalPriorityOne(out recentUnit);

            // A hit animation aborts the remaining combo and sends the unit back to the run state.
            if (ai.target.animaitonController.currentState != AnimState.HIT)
            {
                if (_m_comboAttack > 0)
                {
                    // The count drops only when the order is accepted, so a refused order is
                    // retried on the next frame.
                    if (ai.target.IssueAttackOrder(XAttackType.LIGHT_ATTACK))
                    {
                        _m_comboAttack--;
                    }
                }
                else
                {
                    ai._m_waitState.m_waitTime = ai.m_attackToRunInterval;
                    ai.SwitchState(ai._m_waitState);
                }
            }
            else
            {
                ai.SwitchState(ai._m_runState);
            }
        }
    }

    public override void Exit()
    {

    }
}


[AddComponentMenu("ProjectX/AI/XAIController")]
public class XAIController : MonoBehaviour
{
    public delegate void OnTargetDeadHandler(XAIController ai);
    public delegate void OnCreateValassHandler(ref XRound.XNPC npc);

    /// <summary>
    /// Invoked from Update with the npc by reference, so a handler can replace the stored npc.
    /// </summary>
    public OnCreateValassHandler m_onCreateVassalEvent;

    public bool m_showHPInfo = true;

    public bool m_issuseCombo = true;
    public float m_attackToRunInterval = 2;
    /// <summary>
    /// Percent chance, out of 100, that reaching weapon range starts an attack rather than a
    /// 2.5-second wait.
    /// </summary>
    public int m_issuseAttackPercentage = 40;

    /// <summary>
    /// Compared against currentHPScale; below it, fear can trigger.
    /// </summary>
    public float m_fearHPCondition = 0.3f;
    public int m_toFearPercentage = 15;
    public float m_keepFearTime = 3;
    public float m_fearDistance = 3;
    public float m_runAwaySpeedMultiple = 0.3f;
    public float m_timeForCallVassal = 2.0f;

    /// <summary>
    /// Multicast handlers added by SetTarget; RecycleCharacter invokes them once, then clears them.
    /// </summary>
    private OnTargetDeadHandler _m_onTargetDead;

    private XUnit _m_target = null;
    private XNPCInfo _m_npcInfo = null;
    private XRound.XNPC _m_npc = null;
    private XProgressBar _m_progressBar = null;

    private float _m_callForVassalTimeCount = 0;

    /// <summary>
    /// Shared state instances, reused on every switch, so fields such as m_waitTime and the fear
    /// counter persist between visits.
    /// </summary>
    internal XAIWaitState _m_waitState = new XAIWaitState();
    internal XAIRunState _m_runState = new XAIRunState();
    internal XAIAttackState _m_attackState = new XAIAttackState();

    /// <summary>
    /// Null before Start and after the target is recycled; Update then skips Execute.
    /// </summary>
    private XAIState _m_currentState = null;

    public XUnit target
    {
        get
        {
            return _m_target;
        }
    }

    public XNPCInfo npcInfo
    {
        get
        {
            return _m_npcInfo;
        }
        set
        {
            _m_npcInfo = value;
        }
    }

    public XRound.XNPC npc
    {
        set
        {
            _m_npc = value;
        }
    }

    public XProgressBar progressBar
    {
        get
        {
            return _m_progressBar;
        }
    }

    /// <summary>
    /// Swaps the controlled unit: it unbinds the old one, binds unti, and returns the old one so
    /// the caller can take it back.
    /// </summary>
    public XUnit SetTarget(XUnit unti, OnTargetDeadHandler tempDele)
    {
        if (tempDele != null)
        {
            // The handler is added even when unti is null, and handlers from repeated calls
            // accumulate until RecycleCharacter clears them.
            _m_onTargetDead += tempDele;
        }

        if (_m_target != null)
        {
            // The old unit loses its Enemy tag and layer, stops reporting recycle and HP changes
            // here, has its HP bar hidden, and is handed to gameRuleManager.
            _m_target.gameObject.tag = "Untagged";
            _m_target.gameObject.layer = 0;
            _m_target.m_recycleEvent -= RecycleCharacter;

            if (m_showHPInfo)
            {
                _m_target.unitAttributeOp.m_changeHPEvent -= _m_progressBar.ChangeValueCallback;
                _m_progressBar.gameObject.SetActiveRecursively(false);
            }

            XBattleRoot.instance.gameRuleManager.AddChild(_m_target.gameObject);
        }

        XUnit ret = _m_target;

        _m_target = unti;
        if (_m_target != null)
        {
            _m_target.gameObject.tag = "Enemy";
            _m_target.gameObject.layer = (int)XCommonData.XLayer.ENEMY_RANGE;
            // The new unit is parented under this controller, tagged Enemy and put on the
            // enemy-range layer.
            _m_target.transform.parent = transform;
            _m_target.m_recycleEvent += RecycleCharacter;

            if (m_showHPInfo)
            {
                _m_progressBar.show = true;
                _m_target.unitAttributeOp.m_changeHPEvent += _m_progressBar.ChangeValueCallback;
                _m_progressBar.transform.parent = _m_target.thisTransform;

                Vector3 pos;
                // The HP bar is anchored at the unit's head attachment point, or at the unit's
                // origin if that point is missing.
                if (_m_target.skin.TryGetAttachedPointLocalPos(XAttachedRefPoint.Head, out pos))
                {
                    _m_progressBar.transform.localPosition = pos;
                }
                else
                {
                    _m_progressBar.transform.localPosition = Vector3.zero;
                }
            }

            // Writes currentHP back through its setter only after the bar has subscribed to
            // m_changeHPEvent; that order matters if the setter raises the event.
            _m_target.unitAttributeOp.currentHP = _m_target.unitAttributeOp.currentHP;
        }

        return ret;
    }

    protected void Awake()
    {
        // The bar is created once, in Awake, hidden and parked under this controller until
        // SetTarget shows it.
        if (m_showHPInfo && _m_progressBar == null)
        {
            XHUD hud = XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud;
            _m_progressBar = hud.CreateProgressBar();
            if (_m_progressBar != null)
            {
                _m_progressBar.show = false;
                _m_progressBar.transform.parent = transform;
            }
        }
    }

    // Use this for initialization
    protected void Start()
    {
        // The run state's Enter calls isFear, which reads the target's position and HP whenever
        // players exist, so a target should be bound before Start.
        SwitchState(_m_runState);
    }

    // Update is called once per frame
    protected void Update()
    {
        if (_m_currentState != null)
        {
            _m_currentState.Execute();
        }

        // The vassal timer advances only while an npc is set and legal, and it keeps its count
        // when the npc stops being legal.
        if (_m_npc != null && _m_npc.isLegal())
        {
            if (_m_callForVassalTimeCount >= m_timeForCallVassal)
            {
                if (m_onCreateVassalEvent != null)
                {
                    m_onCreateVassalEvent(ref _m_npc);
                }

                // The timer resets even when no handler is subscribed.
                _m_callForVassalTimeCount = 0;
            }
            else
            {
                _m_callForVassalTimeCount += Time.deltaTime;
            }
        }
    }

    protected void OnDestroy()
    {
        // Returns the bar to the HUD that created it.
        if (_m_progressBar != null)
        {
            XHUD hud = XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud;
            hud.DeletProgressBar(ref _m_progressBar);
        }
    }

    /// <summary>
    /// Passing null stops the machine; passing the current state runs its Exit and then its Enter,
    /// restarting it.
    /// </summary>
    internal void SwitchState(XAIState state)
    {
        if (_m_currentState != null)
        {
            _m_currentState.Exit();
        }

        _m_currentState = state;
        if (_m_currentState != null)
        {
            _m_currentState.Enter(this);
        }
    }

    /// <summary>
    /// Finds the closest Player-tagged object to the target and returns its distance; with
    /// no players it returns infinity and a null unit.
    /// </summary>
    internal float CalPriorityOne(out XUnit u)
    {
        // Starting at infinity lets the first player found win; on equal distances the earlier
        // object in the array is kept.
        float distant= float.PositiveInfinity;
        XUnit recentUnit = null;

        GameObject[] heros = GameObject.FindGameObjectsWithTag("Player");
        foreach (var go in heros)
        {
            // Every Player-tagged object is expected to carry an XUnit, and _m_target must be set.
            var unit = go.GetComponent<XUnit>();
            Vector3 dist = unit.thisTransform.position - _m_target.thisTransform.position;
            if (dist.magnitude < distant)
            {
                distant = dist.magnitude;
                recentUnit = unit;
            }
        }

        u = recentUnit;
        return distant;
    }

    /// <summary>
    /// Acts only for the current target: it stops the machine, notifies the dead-target handlers,
    /// and clears both delegates; _m_target itself stays set.
    /// </summary>
    private void RecycleCharacter(XUnit sender)
    {
        if (target == sender)
        {
            SwitchState(null);

            if (_m_onTargetDead != null)
            {
                _m_onTargetDead(this);
            }

            _m_onTargetDead = null;
            m_onCreateVassalEvent = null;
        }
    }
}
