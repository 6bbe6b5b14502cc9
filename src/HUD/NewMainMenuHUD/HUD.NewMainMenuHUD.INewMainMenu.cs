/*
 * A contract for changing the menu state, reporting not enough coins or diamonds, showing a popup
 * by string key and getting the popup manager.
 */
namespace Fenrivel.HUD.NewMainMenuHUD
{
	public interface INewMainMenu
	{
		void ChangeState ( ENewMainMenuState state );

		void OnNotEnoughCoins ();

		void OnNotEnoughDiamonds ();

		void ShowPopupMessage ( string stringKey );

		PopupManager GetPopupManager ();
	}
}
