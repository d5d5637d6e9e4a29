/// <summary>
/// Six attack kinds, valued 0 to 5 in the order declared.
/// </summary>
public enum XAttackType
{
	LIGHT_ATTACK,
	HEAVY_ATTACK,
	HOLD,
	SKILL_1,
	SKILL_2,
	SKILL_3
}
