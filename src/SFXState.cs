/// <summary>
/// Four states, NonState = 0 through DeathState = 3, in declared order.
/// </summary>
public enum SFXState
{
	NonState,
	BirthState,
	StandState,
	DeathState
}
