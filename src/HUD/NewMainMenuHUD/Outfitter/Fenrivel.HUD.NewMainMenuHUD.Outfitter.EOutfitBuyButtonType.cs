/*
 * Button kinds numbered 0 to 5; BUY_BY_COIN is 0, so it is the default.
 */
namespace Fenrivel.HUD.NewMainMenuHUD.Outfitter
{
	public enum EOutfitBuyButtonType
	{
		BUY_BY_COIN,
		BUY_BY_DIAMOND,
		BUY_WITH_REAL_MONEY,
		OWNED,
		WEAR,
		UPGRADE
	}
}
