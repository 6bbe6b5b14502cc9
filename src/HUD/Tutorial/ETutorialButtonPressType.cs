/*
 * Identifies which tutorial button was pressed: JUMP (the zero default) or DUCK.
 */
namespace Fenrivel.HUD.Tutorial
{
	public enum ETutorialButtonPressType
	{
		JUMP,
		DUCK
	}
}
