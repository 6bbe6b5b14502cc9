/*
 * Menu states numbered 0 to 8; NONE is 0, and the four trick shop states sit together at the end.
 */
namespace Fenrivel.HUD.NewMainMenuHUD
{
	public enum ENewMainMenuState
	{
		NONE,
		LEADERBOARD,
		UPGRADE,
		OUTFITSHOP,
		PROFILE,
		TRICKSHOP,
		TRICKSHOP_INVENTORY,
		TRICKSHOP_CHOOSE_DECK,
		TRICKSHOP_LEARN_CARD
	}
}
