/*
 * Scrolls the renderer's _MainTex offset continuously along m_direction at m_speed units per
 * second.
 */
using UnityEngine;

[AddComponentMenu("ProjectX/ArtAsset/XFlowTextureUV")]
public class XFlowTextureUV : MonoBehaviour {

    public Vector2 m_speed = new Vector2(1.0f,1.0f);
    public Vector2 m_direction = new Vector2(1.0f,1.0f);

    private Vector2 m_offset = Vector2.zero;

	protected void Update()
	{
        //设置移动速度
        //注意：速度尽量不大于1，因为贴图的OFFSET系统值不大于1

        Vector2 direction = m_direction.normalized;

        // Signs are stripped so that only m_direction decides which way each axis scrolls.
        m_speed.x = Mathf.Abs(m_speed.x);
        m_speed.y = Mathf.Abs(m_speed.y);

        m_offset.x += direction.x * m_speed.x * Time.deltaTime;
        m_offset.y += direction.y * m_speed.y * Time.deltaTime;

        // Past ±1 the offset snaps to 0 rather than wrapping; 1.02, for example, becomes 0, not
        // 0.02.
        if (m_offset.x > 1 || m_offset.x < -1)
        {
            m_offset.x = 0;
        }
        if (m_offset.y > 1 || m_offset.y < -1)
        {
            m_offset.y = 0;
        }
		
        renderer.material.SetTextureOffset("_MainTex", m_offset);
	}
}
