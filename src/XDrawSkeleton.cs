/*
 * Draws m_root's transform hierarchy in the editor as gizmo lines from each node to its children,
 * with a wire sphere of m_radius at every node.
 */
using UnityEngine;

[AddComponentMenu("ProjectX/ArtAsset/XDrawSkeleton")]
public class XDrawSkeleton : MonoBehaviour 
{
    public Transform m_root;
    public float m_radius = 0.02f;
    public Color m_color = Color.yellow;

	protected void OnDrawGizmos()
	{
        if (m_root != null)
        {
            Gizmos.color = m_color;
            trversChild(m_root);
        }
	}

    /// <summary>
    /// Recurses depth-first, drawing each parent-to-child line before descending into that child.
    /// </summary>
    private void trversChild(Transform node)
    {
        foreach (Transform child in node)
        {
            Gizmos.DrawLine(node.position, child.position);
            trversChild(child);
        }
        Gizmos.DrawWireSphere(node.position, m_radius);
    }
}
