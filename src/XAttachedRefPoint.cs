// XUnit indexes its three adornment slots by Eye, Back and Tail.
public enum XAttachedRefPoint
{
	Eye = 0,
	Back = 1,
	Tail = 2,
	LHand,
	RHand,
	Head,
	Body
}
