using UnityEngine;

class XRunGameRuleState : XGameRuleState
{
	private static XRunGameRuleState _m_instance = null;
	
	public static XRunGameRuleState instance
	{
		get
		{
			if (_m_instance == null)
			{
		        _m_instance = new XRunGameRuleState();
			}

			return _m_instance;
		}
	}

    public override void Enter(XGameRuleManager ruleMgr)
	{
	}

	/// <summary>
	/// Each frame either runs the round or, once it is won, handles the between-rounds buff choice.
	/// </summary>
	public override void Execute(XGameRuleManager ruleMgr)
	{
		XRound curRound = ruleMgr.m_rounds[ruleMgr._m_currentRound];
		if(curRound.WinningCondition())
		{
			if(false == ruleMgr.isFinalRound)
			{
				XHUD hud = XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud;
				
				// Shows the buff window on the first winning frame. Later frames wait until a buff
				// is picked, and the round no longer runs meanwhile.
				if(!hud.buffWindow.isWindowShow)
				{
					// show buff window
					hud.buffWindow.Show(true);
					// disable player auto reover hp and mp while player choosing buff
					ruleMgr.player.unitAttributeOp.enableReoverValue = false;
				}
				else
				{
					// BUT!!!, we have to wait player choose one of the buff!!
					if(hud.buffWindow.isBuffChoose)
					{
						hud.buffWindow.Show(false); // hide window again
						// enable player auto reover
						ruleMgr.player.unitAttributeOp.enableReoverValue = true;
						// The final round skips the buff window and goes straight to the end
						// state.
						ruleMgr.SwitchState(XEndGameRuleState.instance);
					}
				}
			}
			else
				ruleMgr.SwitchState(XEndGameRuleState.instance);
		}
		else
		{
			curRound.Run();
		}
	}

	public override void Exit(XGameRuleManager ruleMgr)
	{
	}
}
