/// <summary>
/// Which animation state an XAnimationController's current state object reports.
/// </summary>
public enum AnimState
{
	NORMAL,
	ATTACK,
	HIT,
	DEATH
}
