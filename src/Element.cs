public enum Element
{
	FIRE,
	WATER,
	WIND,
	LIGHT
}

// XBaseTreasure and XElementTreasure import this namespace; the enum itself is global, so the
// files without the using directive see the same type.
namespace ProjectX.Element
{
}
