/*
 * Deactivates this object and all its children whenever the component is disabled.
 */
using UnityEngine;

public class XDataSlotPanelOperator : MonoBehaviour {
	
	protected void OnDisable()
	{
		gameObject.SetActiveRecursively(false);
	}
}
