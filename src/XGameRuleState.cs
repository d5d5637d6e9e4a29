/*
 * Base for round states; every hook is empty unless overridden.
 */
using UnityEngine;

abstract class XGameRuleState
{
    public virtual void Enter(XGameRuleManager ruleMgr) { }
    public virtual void Execute(XGameRuleManager ruleMgr) { }
	public virtual void Exit(XGameRuleManager ruleMgr) { }
}
