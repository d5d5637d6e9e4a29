/*
 * Switches a character screen between creating and selecting a character. CreateCharMode shows the
 * create and scroll buttons and previews characters from m_charLoader.m_NewChars as the list
 * scrolls. SelectCharMode shows the play and delete buttons and loads the character for the slot
 * index held in XMain.instance.commonData. SetCharAttr fills the five attribute labels for
 * whichever unit is shown.
 */
using UnityEngine;

[RequireComponent(typeof(UIScrollList))]
public class XCharBoardOperator : MonoBehaviour 
{
    public GameObject m_CreateButton;
    public GameObject m_PlayButton;
    public GameObject m_DeleteButton;
    public GameObject m_RightScrollButton;
    public GameObject m_LeftScrollButton;
    public GameObject m_SelectBoard;
    public UIScrollList m_scrollScript;
    public GameObject[] m_ListItems;
    public XCharLoader m_charLoader;
    public SpriteText[] attr;

    public void CreateCharMode()
    {
        m_CreateButton.active = true;
        m_RightScrollButton.active = true;
        m_LeftScrollButton.active = true;
        m_PlayButton.active = false;
        m_DeleteButton.active = false;
        m_SelectBoard.SetActiveRecursively(false);
        // Snaps to the first item in zero time so that the list matches the preview of
        // m_NewChars[0].
        m_scrollScript.ScrollToItem(0, 0);
        m_charLoader.ShowNewCharater(0);
        SetCharAttr(m_charLoader.m_NewChars[0]);
    }

    public void SelectCharMode()
    {
        m_CreateButton.active = false;
        m_RightScrollButton.active = false;
        m_LeftScrollButton.active = false;
        m_PlayButton.active = true;
        m_DeleteButton.active = true;
        m_SelectBoard.SetActiveRecursively(true);

        // The slot index comes from shared data and must be a valid index into m_SlotChar.
        int index = XMain.instance.commonData.m_currentSlotDataIndex;
        m_charLoader.LoadSlotChar(index);
        m_charLoader.ShowSelectedChar(index);
        SetCharAttr(m_charLoader.m_SlotChar[index]);
    }

    public void SetCharAttr(XUnit unit)
    {
        // attr needs at least five labels, in the order HP, MP, CRT, SPO, DEF.
        attr[0].Text = unit.unitAttributeOp.attribute.GetHP().ToString();
        attr[1].Text = unit.unitAttributeOp.attribute.GetMP().ToString();
        attr[2].Text = unit.unitAttributeOp.attribute.GetCRT().ToString();
        attr[3].Text = unit.unitAttributeOp.attribute.GetSPO().ToString();
        attr[4].Text = unit.unitAttributeOp.attribute.GetDEF().ToString();
    }

    public void OnScrollRight()
    {
        int index = m_scrollScript.SnappedItem.Index;
        // The preview reads SnappedItem again after the scroll call instead of using index + 1.
        m_scrollScript.ScrollToItem(index + 1, 1);
        m_charLoader.ShowNewCharater(m_scrollScript.SnappedItem.Index);
        SetCharAttr(m_charLoader.m_NewChars[m_scrollScript.SnappedItem.Index]);
    }

    public void OnScrollLeft()
    {
        int index = m_scrollScript.SnappedItem.Index;
        m_scrollScript.ScrollToItem(index - 1, 1);
        m_charLoader.ShowNewCharater(m_scrollScript.SnappedItem.Index);
        SetCharAttr(m_charLoader.m_NewChars[m_scrollScript.SnappedItem.Index]);
    }
    void Awake()
    {
        // GetLength(0) of a one-dimensional array equals its Length.
        for (int i = 0; i < m_ListItems.GetLength(0); i++)
        {
            m_scrollScript.AddItem(m_ListItems[i]);
        }
        m_scrollScript.ScrollToItem(0, 0f);
    }
    void OnDisable()
    {
        if (m_charLoader != null)
        {
            m_charLoader.HideAllChars();
        }
        // Disabling this component hides the loaded characters and then deactivates its whole
        // object tree.
        gameObject.SetActiveRecursively(false);
    }
}
