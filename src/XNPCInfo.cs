/*
 * Spawns an NPC from the prefab fields: it clones the unit, then a skin, and only once a skin is
 * equipped, a weapon. Any unit that was spawned starts at full HP and MP scale.
 */
using UnityEngine;

public class XNPCInfo : MonoBehaviour
{
    public string m_tag = "NPC Name";
    public XUnit m_unit = null;
    public XSkin m_skin = null;
    public XWeapon m_weapon = null;
    public XBaseTreasure m_treasure = null;

    public XUnit InstantiateUnit()
    {
        XUnit npc = Instantiate(m_unit) as XUnit;
        // With no skin prefab, the unit is returned bare, with no weapon and no warning.
        if (npc != null && m_skin != null)
        {
            // add skin
            XSkin skin = Instantiate(m_skin) as XSkin;
            if (skin != null)
            {
                npc.EquipSkin(skin);

                if (m_weapon != null)
                {
                    XWeapon weapon = Instantiate(m_weapon) as XWeapon;
                    if (weapon != null)
                    {
                        npc.EquipWeapon(weapon);
                    }
                }
                else
                {
                    XDebug.LogWarning("XNPC::InstanceUnit: This unit doesn't have any weapon!!");
                }
            }
            else
            {
                XDebug.LogWarning("XNPC::InstanceUnit: This unit doesn't have any skin!!");
            }
        }

        if (npc != null)
        {
            // A scale of 1.0 means full, and it is set whether or not equipping succeeded.
            npc.unitAttributeOp.currentHPScale = 1.0f;
            npc.unitAttributeOp.currentMPScale = 1.0f;
        }

        return npc;
    }
}
