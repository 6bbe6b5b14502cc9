/*
 * Classifies virtual goods by kind and by whether they are consumable.
 */
namespace Fenrivel.IGP.VirtualEconomic
{
	public enum EVirtualGoodType
	{
		MODEL,
		COLOR,
		SLOT,
		POWER,
		ABILITY
	}

	public enum EVirtualGoodUsedType
	{
		NONCONSUMEABLE,
		CONSUMEABLE
	}
}
