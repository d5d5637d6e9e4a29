/// <summary>
/// Four skill point kinds, CON = 0 through STR = 3, in declared order.
/// </summary>
public enum SkillPointType
{
	CON,
	DEX,
	INT,
	STR
}
