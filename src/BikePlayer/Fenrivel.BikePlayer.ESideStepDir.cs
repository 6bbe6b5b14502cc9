/*
 * Side step directions numbered from 0; NONE is 0, then LEFT is 1 and RIGHT 2.
 */
namespace Fenrivel.BikePlayer
{
	public enum ESideStepDir
	{
		NONE,
		LEFT,
		RIGHT
	}
}
