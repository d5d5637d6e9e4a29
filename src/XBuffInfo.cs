/*
 * Holds per-level buff descriptions and an icon prefab, and creates new buffs by name through the
 * buff manager. With several descriptions, each successful InstantiateBuff moves m_currentLevel up
 * by one, so repeated calls walk the entries in array order. IsLegal reports when that walk has
 * used every entry, and Initial sets the level back to the first. With a single description the
 * level is not advanced and IsLegal stays true.
 */
using System;
using UnityEngine;

public class XBuffInfo : MonoBehaviour
{
    [System.Serializable]
    public class XBuffDesc
    {
        public XBuff m_buff;
        public string m_message = "Buff info:";
    }

    public XBuffInfo.XBuffDesc[] m_buffDesc;
    public string message
    {
        get
        {
            // With more than one entry the text is prefixed by the current level index, so level 2
            // gives "Level 2", a line break, then that entry's message.
            if (m_buffDesc.Length > 1)
            {
                return "Level " + m_currentLevel + "\n" + m_buffDesc[m_currentLevel].m_message;
            }
            else
            {
                return m_buffDesc[0].m_message;
            }
        }
    }
    public PackedSprite m_icon;
    private int m_currentLevel;

    /***************************************************************************
    * funciton: arithmetic in battle will use this
    * description: use current level to instance
    ***************************************************************************/
    public XBuff InstantiateBuff()
    {
        if (m_buffDesc != null)
        {
            XBuff newBuff = null;
            if (m_buffDesc.Length == 1)
            {
				if(m_buffDesc[0].m_buff != null)
					newBuff = XMain.instance.buffManager.Create(m_buffDesc[m_currentLevel].m_buff.name);
            }
            else
            {
                if (m_buffDesc[m_currentLevel].m_buff != null)
                {
                    newBuff = XMain.instance.buffManager.Create(m_buffDesc[m_currentLevel].m_buff.name);
                    // The level advances after the buff is created, so the next call uses the next
                    // entry; with three entries it goes 0, 1, 2, 3 and stops at 3, the array
                    // length.
                    m_currentLevel = Mathf.Clamp(m_currentLevel + 1, 0, m_buffDesc.Length);
                }
            }
            return newBuff;
        }

        return null;
    }

    /***************************************************************************
    * funciton: gui ui will use this
    * description: instance a new one for showing
    ***************************************************************************/
    public PackedSprite InstantiateIcon()
    {
        if (m_icon != null)
        {
            // Each call clones the prefab, so every UI user gets its own sprite object.
            return Instantiate(m_icon) as PackedSprite;
        }

        return null;
    }

    public void Initial()
    {
        m_currentLevel = 0;
    }
    public bool IsLegal()
    {
        if (m_buffDesc.Length == 1)
            return true;
        // The level reaches the array length once every entry has been instantiated; Initial
        // resets it.
        if (m_currentLevel == m_buffDesc.Length)
            return false;
        return true;
    }
}
