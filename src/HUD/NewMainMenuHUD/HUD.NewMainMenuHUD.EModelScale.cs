/*
 * Two implicit values: NORMAL is 0, so it is the default, and BIG is 1.
 */
namespace Fenrivel.HUD.NewMainMenuHUD
{
	public enum EModelScale
	{
		NORMAL,
		BIG
	}
}
