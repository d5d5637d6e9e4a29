/// <summary>
/// Gamepad button kinds, valued 0 to 4; NON, the default value, is 0.
/// </summary>
public enum XGamePadButtonType
{
	NON,
	DIRECTION_PAD,
	ATTACK,
	SKILL_1,
	MENU
}
