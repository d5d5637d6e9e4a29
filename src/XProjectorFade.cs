/*
 * Runs in edit mode too. On Start it takes the Projector's material and, if the Projector or its
 * material is missing, logs an error and deactivates the object; each Update then writes
 * m_duration into that material color's alpha.
 */
using UnityEngine;

[AddComponentMenu ("ProjectX/ArtAsset/XProjectorFade")]
[ExecuteInEditMode]
public class XProjectorFade : MonoBehaviour
{
    public float m_duration = 1.0f;

    private Material m_material;

    protected void Start()
    {
        Projector p = GetComponent<Projector>();
        if (p == null)
        {
            Debug.LogError("projector is NULL!!");
            gameObject.active = false;
            return;
        }

        m_material = p.material;
        if (m_material == null)
        {
            Debug.LogError("m_material is NULL!!");
            gameObject.active = false;
            return;
        }
    }

    protected void Update()
    {
        if (m_material != null)
        {
            Color color = m_material.color;
            // The alpha is copied straight from m_duration each frame; nothing in this component
            // changes m_duration, so the alpha stays at its value.
            color.a = m_duration;
            m_material.color = color;
        }
    }
}
