/*
 * Runs one round of spawning and cleanup. Start resets its timers, and the run state then calls
 * Run every frame. Run adds whole seconds of play to the manager's totals, spawns one NPC every
 * m_duration seconds while under the on-screen cap, and removes queued dead NPCs and vassals one
 * at a time. Dying units reach those queues through the recycle callbacks given to their AI
 * controllers. Leader NPCs can spawn vassals, which raise the death count needed to win.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class XRound
{
    public string					m_tag = "Round";
	/// <summary>
	/// Seconds between spawn attempts in Run.
	/// </summary>
	public float					m_duration = 5.0f;
	public int						m_totalEnemyOnScreen = 10;
	public XNPC[]					m_npcs;
	/// <summary>
	/// Chance from 0 to 100 of a random table drop, used only for NPCs without a fixed treasure.
	/// </summary>
	public int						m_giveTreasurePercentage = 100;
	public XSFX						m_deathSFX;
	
	private float					_m_startTime = 0.0f;
	private float					_m_timeCount = 0.0f;
	private XGameRuleManager		_m_gameRuleManager = null;
	private float					_m_gogogoTimeCount = 0.0f;
	private int						_m_currentEnemyOnScreen = 0;
	private int						_m_deathEnemyCount = 0;
	/// <summary>
	/// Vassals spawned this round; added to the number of deaths needed to win.
	/// </summary>
	private int						_m_gogogoExtCount = 0;
	/// <summary>
	/// One timer is shared by both death queues, so a removal from either queue restarts the wait
	/// for both.
	/// </summary>
	private float					_m_processDeathTimeCount = 0.0f;
	private int						_m_index = 0;
	
	private Queue<XAIController>	_m_deathNPCQueue = new Queue<XAIController>();
	private Queue<XAIController>	_m_deathVassalQueue = new Queue<XAIController>();

	#region Parameters
	internal XGameRuleManager gameRuleManager
	{
		get
		{
			return _m_gameRuleManager;
		}
		set
		{
			_m_gameRuleManager = value;	
		}
	}
	#endregion
	
	#region XRound Methods
	/// <summary>
	/// With 5 NPCs and 2 spawned vassals, the round is won at 7 deaths. A death counts only once
	/// Run removes it from a queue, not when the unit is recycled.
	/// </summary>
	public virtual bool WinningCondition()
	{
		if(_m_deathEnemyCount == (m_npcs.Length + _m_gogogoExtCount))
			return true;
		return false;
	}
	
	public virtual void Start()
	{
		// initial some variables
		_m_startTime = Time.time;
		_m_index = 0;
		_m_timeCount = 0.0f;

		XHUD hud = XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud;
		hud.enemyCount = 0;
		hud.totalEnemy = m_npcs.Length;
	}

	public virtual void Run()
	{
		_m_timeCount += Time.deltaTime;
		// A frame sum of 1.02 counts one second and carries 0.02 forward; exactly 1.0 waits for
		// the next frame.
		if(_m_timeCount > 1.0f)
		{
			_m_timeCount = _m_timeCount - 1.0f;
			gameRuleManager.m_gameResult.totalTime += 1; // /s
		}
		
		_m_gogogoTimeCount += Time.deltaTime;
		if(_m_gogogoTimeCount >= m_duration)
		{
			GoGoGo();
			_m_gogogoTimeCount = 0.0f;
		}
		
		// At most one NPC is removed each 0.15 s; between removals the shared timer accumulates.
		if(_m_deathNPCQueue.Count != 0)
		{
			if(_m_processDeathTimeCount >= 0.15f)
			{
				XAIController ai = _m_deathNPCQueue.Dequeue();
				
				if(m_deathSFX != null)
				{
					XMain.instance.sfxManager.Create(m_deathSFX.name, ai.target.thisTransform.position, 1.0f);
				}
				else if(gameRuleManager.m_deathSFX != null)
				{
					XMain.instance.sfxManager.Create(gameRuleManager.m_deathSFX.name, ai.target.thisTransform.position, 1.0f);
				}
				
				XBaseTreasure treasure = null;
				// check if the npc can give treasure
				if(ai.npcInfo.m_treasure != null)
				{
					treasure = gameRuleManager.InstTreasure(ref ai.npcInfo.m_treasure);
				}
				// give random treasure
				else
				{
					int percentage = Random.Range(0, 100);
					// Range(0, 100) yields 0..99, so 0 never drops and 100 always drops.
					if(percentage < m_giveTreasurePercentage)
						treasure = gameRuleManager.CreateTreasure();
				}
				
				if(treasure != null)
				{
					treasure.thisTransform.position = ai.target.thisTransform.position;
				}
				
				// reset ai and npc info
				ai.npcInfo = null;
				// The unit returned by SetTarget is destroyed along with the AI object, after
				// npcInfo has been cleared.
				XUnit unit = ai.SetTarget(null, null);
				Object.Destroy(unit.gameObject);
				Object.Destroy(ai.gameObject);
				
				_m_currentEnemyOnScreen--;
				_m_deathEnemyCount++;
				_m_processDeathTimeCount = 0.0f;
			}
			else
			{
				_m_processDeathTimeCount += Time.deltaTime;
			}
		}
		
		if(_m_deathVassalQueue.Count != 0)
		{
			if(_m_processDeathTimeCount >= 0.15f)
			{
				XAIController vassalAI = _m_deathVassalQueue.Dequeue();
				
				if(m_deathSFX != null)
				{
					XMain.instance.sfxManager.Create(m_deathSFX.name, vassalAI.target.thisTransform.position, 1.0f);
				}
				else if(gameRuleManager.m_deathSFX != null)
				{
					XMain.instance.sfxManager.Create(gameRuleManager.m_deathSFX.name, vassalAI.target.thisTransform.position, 1.0f);
				}
				
				vassalAI.npcInfo = null;
				XUnit vassalUnit = vassalAI.SetTarget(null, null);
				Object.Destroy(vassalUnit.gameObject);
				Object.Destroy(vassalAI.gameObject);
				
				_m_currentEnemyOnScreen--;
				_m_deathEnemyCount++;
				_m_processDeathTimeCount = 0.0f;
			}
			else
			{
				_m_processDeathTimeCount += Time.deltaTime;
			}
		}
	}

	public virtual void End()
	{
	}
	
	/// <summary>
	/// Spawns at most one NPC per call, because the loop always breaks after its first pass. The
	/// index and on-screen count advance even when the unit fails to instantiate. Leaders also get
	/// the vassal event hooked and their progress bar shown.
	/// </summary>
	private void GoGoGo()
	{
		if( _m_currentEnemyOnScreen >= m_totalEnemyOnScreen )
			return;
		
		while(_m_index < m_npcs.Length)
		{
			XNPC npc = m_npcs[_m_index];
			XUnit unit = npc.m_info.InstantiateUnit();
			if(unit != null)
			{
				XAIController ai = Object.Instantiate(npc.m_ai) as XAIController;
				XBattleRoot.instance.gameRuleManager.AddChild(ai.gameObject);
				ai.SetTarget(unit, RecycleNPC);
				ai.npcInfo = m_npcs[_m_index].m_info;

				ai.name = unit.name + "_AI" + _m_index;
				if(npc.m_isLeader)
				{
					ai.m_onCreateVassalEvent += GoGoGoVassal;
					ai.npc = npc;
					
					// show progress bar
					ai.progressBar.showFlag = true;
				}
				
				// Places the unit on a random waypoint if any exist, otherwise at a random point
				// within 1.5 units of the origin on the ground plane.
				if(gameRuleManager.m_wayPoints.Length > 0)
				{
					int rand = Random.Range(0, gameRuleManager.m_wayPoints.Length);
					unit.thisTransform.position = gameRuleManager.m_wayPoints[rand].position;
				}
				else
				{
					Vector2 posInCircle = Random.insideUnitCircle * 1.5f;
					unit.thisTransform.position	= new Vector3(posInCircle.x, 0, posInCircle.y);
				}
			}
			
			_m_index++;
			_m_currentEnemyOnScreen++;
			break;
		}
	}
	
	/// <summary>
	/// Called through a leader's event and bound by the same on-screen cap. Unlike GoGoGo, it
	/// changes the counts only when the unit was actually created.
	/// </summary>
	private void GoGoGoVassal(ref XNPC npc)
	{
		if(_m_currentEnemyOnScreen >= m_totalEnemyOnScreen )
			return;
		
		XUnit unit = npc.m_vassalInfo.InstantiateUnit();
		if(unit != null)
		{
			XAIController ai = Object.Instantiate(npc.m_vassalAI) as XAIController;
			XBattleRoot.instance.gameRuleManager.AddChild(ai.gameObject);
			ai.SetTarget(unit, RecycleVassal);
			ai.npcInfo = npc.m_vassalInfo;
			
			ai.name = unit.name + "_AI" + _m_index;
			
			if(gameRuleManager.m_wayPoints.Length > 0)
			{
				int rand = Random.Range(0, gameRuleManager.m_wayPoints.Length);
				unit.thisTransform.position = gameRuleManager.m_wayPoints[rand].position;
			}
			else
			{
				Vector2 posInCircle = Random.insideUnitCircle * 1.5f;
				unit.thisTransform.position	= new Vector3(posInCircle.x, 0, posInCircle.y);
			}
			
			_m_gogogoExtCount++;
			_m_currentEnemyOnScreen++;
		}
	}
	
	/// <summary>
	/// Untagging marks the unit as dead at once, while removal, drops and the death count wait for
	/// Run. Only NPCs raise the HUD kill count; vassals do not.
	/// </summary>
	private void RecycleNPC(XAIController ai)
	{
		// flag that this gameobject is death now!
		ai.target.tag = "Untagged";
		
		_m_deathNPCQueue.Enqueue(ai);
		
		XHUD hud = XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud;
		hud.enemyCount += 1;
	}
	
	private void RecycleVassal(XAIController ai)
	{
		// flag that this gameobject is death now!
		ai.target.tag = "Untagged";
		
		_m_deathVassalQueue.Enqueue(ai);
	}
	#endregion
	
	#region xml struct
	/// <summary>
	/// Spawn entry; isLegal holds only for a leader with both vassal info and vassal AI set.
	/// </summary>
	[System.Serializable]
	public class XNPC
	{
		public XNPCInfo m_info;
		public XAIController m_ai;
		
		public bool isLegal()
		{
			if(m_isLeader && m_vassalInfo != null && m_vassalAI != null)
					return true;
			return false;
		}

		#region leader NPC vassal info
		public bool m_isLeader;
		public XNPCInfo m_vassalInfo;
		public XAIController m_vassalAI;
		#endregion
	}
	#endregion
}
