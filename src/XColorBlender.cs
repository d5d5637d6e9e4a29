/*
 * Holds a tint colour from m_ColorSet and then fades it toward the next colour, in a loop. Start
 * picks a random first colour. Update keeps the colour for m_blendingTime seconds, then lerps the
 * material's "_TintColor" over m_intervalTime seconds. After the fade it advances both indices
 * with wrap-around and resets both timers.
 */
using UnityEngine;

public class XColorBlender : MonoBehaviour
{
	public float m_blendingTime = 5.0f;
    public float m_intervalTime = 1.0f;
    public Color[] m_ColorSet = null;
    private int _m_next = 1;
    private int _m_current = 0;
    private float _m_timeCount = 0.0f;
    private float _m_changeTimeCount = 0.0f;

	protected void Start()
	{
		if (m_ColorSet != null && m_ColorSet.Length > 0)
		{
		    _m_current = Random.Range(0, m_ColorSet.Length);

            _m_next = _m_current + 1;
            // Past the last colour the next one wraps to 0, as in Update.
            if (_m_next >= m_ColorSet.Length) _m_next = 0;

            renderer.material.SetColor("_TintColor", m_ColorSet[_m_current]);
        }
	}
	protected void Update()
	{
        if (m_ColorSet == null || m_ColorSet.Length == 0)
            return;

        // The two counters share one cycle: _m_timeCount first counts the hold, then stops while
        // _m_changeTimeCount drives the fade. Both reset together when the fade finishes.
        if (_m_timeCount > m_blendingTime)
        {
            if (_m_changeTimeCount > m_intervalTime)
            {
                _m_current++;
                if (_m_current >= m_ColorSet.Length) _m_current = 0;

                _m_next = _m_current + 1;
                if (_m_next >= m_ColorSet.Length) _m_next = 0;

                _m_timeCount = 0.0f;
                _m_changeTimeCount = 0.0f;
            }
            else
            {
                _m_changeTimeCount += Time.deltaTime;
                // t runs from 0 to 1 over the fade, e.g. m_intervalTime 1 with 0.25 s elapsed
                // gives 0.25; Color.Lerp clamps anything past 1.
                float t = _m_changeTimeCount / m_intervalTime;

                Color rhs = m_ColorSet[_m_current];
                Color lhs = m_ColorSet[_m_next];

                Color lerp = Color.Lerp(rhs, lhs, t);

                renderer.sharedMaterial.SetColor("_TintColor", lerp);
            }
        }
        else
        {
             _m_timeCount += Time.deltaTime;
        }
	}
}
