/*
 * Builds a fading ribbon mesh behind two moving reference points. Each LateUpdate records their
 * world positions as a new section when either has moved more than m_minDistance, then drops
 * sections older than m_time or beyond m_MaxSections. The remaining sections are smoothed with
 * Catmull-Rom into m_MaxSegments pieces per gap and written as a triangle strip to a child "Trail"
 * object's mesh. The newest section sits at index 0, and UV x and color follow each section's age.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

internal class XTrailSection
{
	public Vector3 pointS;
	public Vector3 pointE;
    public float  time;

    /// <summary>
    /// Uniform Catmull-Rom with the basis doubled and the sum halved; t = 0 returns p1 exactly and
    /// t = 1 returns p2, and timestamps are interpolated the same way as positions.
    /// </summary>
    public static XTrailSection Catmull_Rom(XTrailSection p0,XTrailSection p1,XTrailSection p2,XTrailSection p3,float t)
    {
        XTrailSection dest = new XTrailSection();
        float t2 = t * t;
        float t3 = t2 * t;
        float b0 = -t3 + 2 * t2 - t;
        float b1 = 3 * t3 - 5 * t2 + 2;
        float b2 = -3 * t3 + 4 * t2 + t;
        float b3 = t3 - t2;

        dest.pointS = (b0 * p0.pointS + b1 * p1.pointS + b2 * p2.pointS + b3 * p3.pointS) * 0.5f;
        dest.pointE = (b0 * p0.pointE + b1 * p1.pointE + b2 * p2.pointE + b3 * p3.pointE) * 0.5f;
        dest.time = (b0 * p0.time + b1 * p1.time + b2 * p2.time + b3 * p3.time) * 0.5f;

        return dest;
    }
}

/// <summary>
/// Parallel arrays for one mesh, two vertices per section (start and end).
/// </summary>
internal class XTrailMesh
{
    public Vector3[] vertices;
    public Color[] colors;
    public Vector2[] uv;
    public int[] triangles;
}


[AddComponentMenu("ProjectX/ArtAsset/XMotionTrail")]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class XMotionTrail : MonoBehaviour
{
	public float m_trailStartOffset;
	public float m_trailEndOffset;
	public Material m_material;
	private Mesh _m_mesh;

	private GameObject _m_GO;
	private Transform _m_GO_trans;

    public Vector3 m_refStartPoint = Vector3.zero;
    public Vector3 m_refEndPoint = Vector3.zero;
    public bool m_turnOn = true;
    public float m_time = 2.0f;
    public float m_minDistance = 0.1f;
    public Color m_startColor = Color.white;
    public Color m_endColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    public float m_trailScale = 1.0f;
    public int m_MaxSections = 10;
    public int m_MaxSegments = 3;

    /// <summary>
    /// Raw samples, newest first; pruning removes from the tail.
    /// </summary>
    private List<XTrailSection> _m_sections = new List<XTrailSection>();
    /// <summary>
    /// Reused buffer of interpolated sections, resized in place to avoid reallocating each frame.
    /// </summary>
    private List<XTrailSection> _m_sectionsT = new List<XTrailSection>();

	protected void Awake()
	{
		_m_GO = new GameObject("Trail");
		_m_GO_trans = _m_GO.transform;
		_m_GO_trans.parent = transform;
		// The trail lives on its own child object, with its own renderer using m_material.
		_m_mesh = _m_GO.AddComponent<MeshFilter>().mesh;
		MeshRenderer meshRenderer = _m_GO.AddComponent<MeshRenderer>();
		meshRenderer.material = m_material;
	}

	protected void LateUpdate()
	{
		Matrix4x4 localToWorld = _m_GO_trans.localToWorldMatrix; 
		
		Vector3 localStartPoint = m_refStartPoint;
		localStartPoint.z += m_trailStartOffset;
		Vector3 localEndPoint = m_refEndPoint;
		localEndPoint.z += m_trailEndOffset;
		
		// The offset reference points are converted to world space with the Trail child's matrix,
		// so sections are stored in world coordinates.
		Vector3 refStartPoint = localToWorld.MultiplyPoint(localStartPoint);
		Vector3 refEndPoint = localToWorld.MultiplyPoint(localEndPoint);
		
		float time = Time.time;
		if (m_turnOn)
		{
			// A section is added when the list is empty or either endpoint has moved more than
			// m_minDistance from the newest one; comparing squared lengths avoids a square root.
			if(_m_sections.Count == 0 || (_m_sections[0].pointS - refStartPoint).sqrMagnitude > (m_minDistance * m_minDistance)
                || (_m_sections[0].pointE - refEndPoint).sqrMagnitude > (m_minDistance * m_minDistance) )
			{
				XTrailSection section = new XTrailSection();
				section.pointS = refStartPoint;
				section.pointE = refEndPoint;
				section.time = time;
				_m_sections.Insert(0,section);
			}
		}
		
		// Removes from the oldest end until every section is within m_time seconds and the count
		// is at most m_MaxSections.
		while(_m_sections.Count > 0 && (time > _m_sections[_m_sections.Count - 1].time + m_time || _m_sections.Count > m_MaxSections) )
		{
			_m_sections.RemoveAt(_m_sections.Count-1);
		}

        // The mesh is cleared every frame, so with fewer than four sections nothing is drawn.
        _m_mesh.Clear();

        if (_m_sections.Count < 4)
        {
            return;
        }

        XTrailMesh trailMesh = GenerateTrailMesh();
        if (trailMesh != null)
        {
            _m_mesh.vertices = trailMesh.vertices;
            _m_mesh.colors = trailMesh.colors;
            _m_mesh.uv = trailMesh.uv;
            _m_mesh.triangles = trailMesh.triangles;
        }

	}

	protected void OnDrawGizmosSelected()
	{
		Matrix4x4 localToWorld = transform.localToWorldMatrix; 
		localToWorld.m00 = 1;
		localToWorld.m11 = 1;
		localToWorld.m22 = 1;
		localToWorld.m33 = 1;
		
		Vector3 p1 = localToWorld.MultiplyPoint(m_refStartPoint);
		Vector3 p2 = localToWorld.MultiplyPoint(m_refEndPoint);
		
		Gizmos.DrawWireSphere(p1, 0.02f);
		Gizmos.DrawWireSphere(p2, 0.02f);
		Gizmos.DrawLine(p1, p2);
	}

    private XTrailMesh GenerateTrailMesh()
    {
        List<XTrailSection> interpolateSections = InterpolateTrailMesh();

        XTrailMesh trailMesh = new XTrailMesh();
        // Two vertices, colors and UVs per interpolated section.
        trailMesh.vertices = new Vector3[interpolateSections.Count * 2];
        trailMesh.colors = new Color[interpolateSections.Count * 2];
        trailMesh.uv = new Vector2[interpolateSections.Count * 2];

        XTrailSection section = interpolateSections[0];

        Matrix4x4 worldToLocal = _m_GO_trans.worldToLocalMatrix; 

        Vector2 uv1 = Vector2.zero;
        Vector2 uv2 = Vector2.zero;

        // Generate Vertex, Color, UV
        for (int i = 0; i < interpolateSections.Count; i++)
        {
            section = interpolateSections[i];
            float time = 0;
            if (i != 0)
            {
                // Age as a fraction of m_time; with m_time 2 and an age of 1 second it is 0.5. The
                // newest entry is forced to 0 so it always gets m_startColor.
                time = Mathf.Clamp01((Time.time - section.time) / m_time);
            }
            // mul grows from 0 at the newest section to 0.5 * m_trailScale at the oldest. Both
            // endpoints move toward each other by mag * mul, so with scale 1 the oldest section
            // shrinks to a point at its midpoint; these in-place edits are safe because the buffer
            // is rebuilt each frame.
            float mul = 1.0f / (interpolateSections.Count - 1) *i *0.5f*m_trailScale;
            Vector3 dir = section.pointS - section.pointE;
            float mag = dir.magnitude;
            dir.Normalize();
            section.pointS += mag * mul * -dir;
            section.pointE += mag * mul * dir;

            // Converted back into the Trail child's local space, where the mesh lives.
            trailMesh.vertices[i * 2] = worldToLocal.MultiplyPoint(section.pointS);
            trailMesh.vertices[i * 2 + 1] = worldToLocal.MultiplyPoint(section.pointE);

            uv1.x = time;
            uv1.y = 0;
            uv2.x = time;
            uv2.y = 1;
            trailMesh.uv[i * 2] = uv1;
            trailMesh.uv[i * 2 + 1] = uv2;

            Color color = Color.Lerp(m_startColor, m_endColor, time);
            trailMesh.colors[i * 2] = color;
            trailMesh.colors[i * 2 + 1] = color;
        }

        // Generate Mesh Triangles
        trailMesh.triangles = new int[(interpolateSections.Count - 1) * 2 * 3];
        for (int i = 0; i < trailMesh.triangles.Length / 6; i++)
        {
            // Each quad uses sections i and i+1 as (0,1,2) and (2,1,3) in pair-relative vertex
            // order.
            trailMesh.triangles[i * 6 + 0] = i * 2;
            trailMesh.triangles[i * 6 + 1] = i * 2 + 1;
            trailMesh.triangles[i * 6 + 2] = i * 2 + 2;
            trailMesh.triangles[i * 6 + 3] = i * 2 + 2;
            trailMesh.triangles[i * 6 + 4] = i * 2 + 1;
            trailMesh.triangles[i * 6 + 5] = i * 2 + 3;
        }

        return trailMesh;
    }

    private List<XTrailSection> InterpolateTrailMesh()
    {
        // The value is clamped to at least 1 and written back to the public field.
        if (m_MaxSegments <= 0)
        {
            m_MaxSegments = 1;
        }

        // For example, 10 sections with 3 segments give 27 entries. Only t in [0, 1) is sampled,
        // so the oldest raw section itself never appears.
        int interpolateCount = (_m_sections.Count - 1) * m_MaxSegments;

        // Extra entries are trimmed from the front; missing ones are appended in the loop below.
        while (_m_sectionsT.Count > interpolateCount)
        {
            _m_sectionsT.RemoveAt(0);
        }

        for (int i = 0; i < _m_sections.Count - 1; i++)
        {
            XTrailSection p0;
            // At both ends the missing neighbour is replaced by the end section itself.
            if (i == 0)
            {
                p0 = _m_sections[i];
            }
            else
            {
                p0 = _m_sections[i - 1];
            }
            XTrailSection p1 = _m_sections[i];
            XTrailSection p2 = _m_sections[i + 1];
            XTrailSection p3;
            if (i + 2 >= _m_sections.Count)
            {
                p3 = _m_sections[i + 1];
            }
            else
            {
                p3 = _m_sections[i + 2];
            }

            for (int j = 0; j < m_MaxSegments; j++)
            {
                float delta = (float)j / (float)m_MaxSegments;
                int index = i * m_MaxSegments + j;

                if (index < _m_sectionsT.Count)
                {
                    _m_sectionsT[index] = XTrailSection.Catmull_Rom(p0, p1, p2, p3, delta);
                }
                else
                {
                    _m_sectionsT.Add(XTrailSection.Catmull_Rom(p0, p1, p2, p3, delta));
                }
            }
        }

        return _m_sectionsT;
    }

}
