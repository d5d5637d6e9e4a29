/*
 * Moves this object to a given local position and back to the one it had at Start; with XYOnly
 * set, the origin's z is kept.
 */
using UnityEngine;

public class XDisplayObject : MonoBehaviour {
	
	public bool XYOnly = false;
	
	private Vector3 _m_originPos;
	
	void Start(){
		_m_originPos = gameObject.transform.localPosition;
	}

	// Update is called once per frame
	void Update () {
		
	}
	
	public void Display(Vector3 pos)
	{
		if(XYOnly){
			pos.z = _m_originPos.z;
		}
		gameObject.transform.localPosition = pos;
	}
	
	public void Dismiss()
	{
		gameObject.transform.localPosition = _m_originPos;
	}
}
