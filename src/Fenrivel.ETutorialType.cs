/*
 * Tutorial kinds numbered from 0; NONE is 0, then HUD is 1 and TILT 2.
 */
namespace Fenrivel
{
	public enum ETutorialType
	{
		NONE,
		HUD,
		TILT
	}
}
