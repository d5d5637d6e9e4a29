/*
 * Folder prefixes, each ending in a slash, for loading resources by path. The fields are static
 * and writable, so any change applies everywhere.
 */
using UnityEngine;

public class XResourcePaths
{
    public static string m_Buff = "Buff/";
	public static string m_Adornment = "Adornment/";
	public static string m_SFX = "Sfx/";
    public static string m_Audio = "Audio/";
    public static string m_Unit = "Unit/";
    public static string m_UnitSkin = "UnitSkin/";
    public static string m_Weapon = "Weapon/";
    public static string m_panel = "Panel/";
}
