/*
 * Shows a win or lose banner when the game stops, based on whether the current round's win check
 * holds, then registers a callback that the message board runs when the banner finishes; that
 * callback opens the result window unless it is already shown. Execute and Exit do nothing, so the
 * state stays idle until another state is switched in.
 */
using UnityEngine;

class XFinishGameRuleState : XGameRuleState
{
	private static XFinishGameRuleState _m_instance = null;
	
	public static XFinishGameRuleState instance
	{
		get
		{
			if (_m_instance == null)
			{
		        _m_instance = new XFinishGameRuleState();
			}

			return _m_instance;
		}
	}
	
    public override void Enter(XGameRuleManager ruleMgr)
	{
		// print game result
		XMessageBoard messageboard = XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud.messageBoard;
		XRound	round = ruleMgr.m_rounds[ruleMgr._m_currentRound];
		if(round.WinningCondition())
		{
			messageboard.Play(XMessageBoard.XMessage.YouWin);
		}
		else
		{
			messageboard.Play(XMessageBoard.XMessage.YouLose);
		}
		
		// set delegate
		messageboard.SetTempTheEndDelegate(MessageBoardTheEndCallback);
	}

	public override void Execute(XGameRuleManager ruleMgr)
	{
	}

	public override void Exit(XGameRuleManager ruleMgr)
	{
	}
	
	private void MessageBoardTheEndCallback()
	{
		XGameResultWindow resultW = XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud.gameResultWindow;
		if(!resultW.isWindowShow)
		{
			resultW.Show(true);
		}
	}
}
