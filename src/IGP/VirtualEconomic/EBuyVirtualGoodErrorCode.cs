/*
 * Outcomes of trying to buy a virtual good, with SUCCESS as the zero default, followed by payment
 * routes, pending states, coin shortfalls, limits and unknown ids.
 */
namespace Fenrivel.IGP.VirtualEconomic
{
	public enum EBuyVirtualGoodErrorCode
	{
		SUCCESS,
		CAN_BUY_WITH_VIRTUAL_CURRENCY,
		CAN_BUY_WITH_REAL_CURRENCY,
		WAITING_PURCHASE_FROM_IAP,
		CANNOT_BUY_WAITING_RESTORE_TRANSACTION,
		NOT_ENOUGH_NUT_COIN,
		NOT_ENOUGH_WRENCH_COIN,
		NOT_ENOUGH_NUT_WRENCH_COIN,
		REACH_MAXIMUM_LIMIT,
		GOOD_ID_NOT_EXISTS
	}
}
