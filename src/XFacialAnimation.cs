/*
 * Animates a face texture laid out as a 2x2 cell grid on a skinned mesh's material, choosing cells
 * from m_facial each frame. HAPPY and PAIN each show one fixed cell in the second row, while
 * NORMAL mostly holds the first cell and periodically shows the second. The component disables
 * itself in Awake when no mesh is assigned.
 */
using UnityEngine;

[AddComponentMenu("ProjectX/ArtAsset/XFacialAnimation")]
public class XFacialAnimation : MonoBehaviour
{
    public enum Facial
    {
        NORMAL,
        HAPPY,
        PAIN
    }

    public SkinnedMeshRenderer m_skinFacialMesh;
    public Facial m_facial;

    private int _m_preIndex = -1;
    private int _m_normalLoop = 0;

    private int _m_colCount = 2;
    private int _m_rowCount = 2;
    private int _m_rowNumber = 0;
    private int _m_colNumber = 0;

    private int _m_totalCells = 2;
    private int _m_fps = 2;
    private Vector2 offset;

    protected void Awake()
    {
        if (m_skinFacialMesh == null)
        {
            XDebug.LogWarning("XFacialAnimation::Awake: m_skinFacialMesh is null!!");
            enabled = false;
            return;
        }
    }

    // Update is called once per frame
    protected void Update()
    {
        // Maps each expression to its first grid cell and cell count; only NORMAL uses two cells.
        switch (m_facial)
        {
            case Facial.NORMAL:
                _m_rowNumber = 0;
                _m_colNumber = 0;
                _m_totalCells = 2;
                break;
            case Facial.HAPPY:
                _m_rowNumber = 1;
                _m_colNumber = 0;
                _m_totalCells = 1;
                break;
            case Facial.PAIN:
                _m_rowNumber = 1;
                _m_colNumber = 1;
                _m_totalCells = 1;
                break;
        }

        SetSpriteAnimation(_m_colCount, _m_rowCount, _m_rowNumber, _m_colNumber, _m_totalCells, _m_fps);
    }

    protected void SetSpriteAnimation(int colCount, int rowCount, int rowNumber, int colNumber, int totalCells, int fps)
    {
        int index = (int)(Time.time * fps);
        index = index % totalCells;

        // At fps 2 the raw index flips between 0 and 1 every half second. NORMAL shows cell 0 and
        // counts those flips in _m_normalLoop; at six flips it shows cell 1 until the next flip,
        // then sets the count to -1 so the cycle restarts.
        if (m_facial == Facial.NORMAL)
        {
            if (_m_normalLoop == 6)
            {
                if (_m_preIndex != index)
                {
                    _m_normalLoop = -1;
                }
                else 
                { 
                    index = 1;
                }
            }
            else
            {
                if (_m_preIndex != index)
                {
                    _m_normalLoop ++;
                }
 
                // _m_preIndex is updated only in this branch, so while the count sits at 6 the
                // comparison is made against the index from the sixth flip.
                _m_preIndex = index;
                index = 0;

            }
        }

        Vector2 size = new Vector2(1.0f / colCount, 1.0f / rowCount);

        int u = index % colCount;
        int v = index / colCount;

        // Same cell-to-UV mapping as the flipbook: the column steps right and the row steps down
        // from the top.
        offset = new Vector2((u + colNumber) * size.x, 1.0f - size.y - (v + rowNumber) * size.y);

        m_skinFacialMesh.material.SetTextureOffset("_MainTex", offset);
        m_skinFacialMesh.material.SetTextureScale("_MainTex", size);
    }
}
