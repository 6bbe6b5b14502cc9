/*
 * Marks whether a purchase uses virtual currency (the zero default) or real currency.
 */
namespace Fenrivel.IGP.VirtualEconomic
{
	public enum EUsedCurrency
	{
		VIRTUAL_CURRENCY,
		REAL_CURRENCY
	}
}
