using UnityEngine;

class XEndGameRuleState : XGameRuleState
{
	private static XEndGameRuleState _m_instance = null;
	
	public static XEndGameRuleState instance
	{
		get
		{
			if (_m_instance == null)
			{
		        _m_instance = new XEndGameRuleState();
			}

			return _m_instance;
		}
	}

    /// <summary>
    /// Ends the current round; its time was already counted by Run.
    /// </summary>
    public override void Enter(XGameRuleManager ruleMgr)
	{
		ruleMgr.m_rounds[ruleMgr._m_currentRound].End();
	}

	/// <summary>
	/// Advances on the first Execute. PlayNextRound switches away from this state, either to the
	/// next round or to the finish state.
	/// </summary>
	public override void Execute(XGameRuleManager ruleMgr)
	{
		// go to next round
		ruleMgr.PlayNextRound();
	}

	public override void Exit(XGameRuleManager ruleMgr)
	{
	}
}
