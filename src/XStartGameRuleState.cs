/*
 * Starts the current round on entry and plays a first-round or next-round banner. When the banner
 * ends, the callback switches the stored manager to the run state and clears the reference, so a
 * repeated callback does nothing. The manager is kept in a field because the message board
 * callback takes no arguments.
 */
using UnityEngine;

class XStartGameRuleState : XGameRuleState
{
	private XGameRuleManager	_m_gameRuleMgr = null;

	private static XStartGameRuleState _m_instance = null;
	
	public static XStartGameRuleState instance
	{
		get
		{
			if (_m_instance == null)
			{
		        _m_instance = new XStartGameRuleState();
			}

			return _m_instance;
		}
	}
	
    public override void Enter(XGameRuleManager ruleMgr)
	{    
		// start current round
		ruleMgr.m_rounds[ruleMgr._m_currentRound].Start();

		// show round banner
		XMessageBoard messageboard = XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud.messageBoard;
		if(ruleMgr._m_currentRound == 0)
		{
			messageboard.Play(XMessageBoard.XMessage.Round1);
			messageboard.SetTempTheEndDelegate(MessageBoardTheEndCallback);

			_m_gameRuleMgr = ruleMgr;
		}
		else
		{
			messageboard.Play(XMessageBoard.XMessage.NextRound);
			messageboard.SetTempTheEndDelegate(MessageBoardTheEndCallback);

			_m_gameRuleMgr = ruleMgr;
		}
	}

	public override void Execute(XGameRuleManager ruleMgr)
	{
	}

	public override void Exit(XGameRuleManager ruleMgr)
	{
	}
	
	private void MessageBoardTheEndCallback()
	{
		if(_m_gameRuleMgr != null)
		{
			_m_gameRuleMgr.SwitchState(XRunGameRuleState.instance);
			_m_gameRuleMgr = null;
		}
	}
}
