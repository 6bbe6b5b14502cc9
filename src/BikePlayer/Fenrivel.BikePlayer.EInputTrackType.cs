/*
 * Three input track kinds numbered from 0; NONE is 0, so it is the default value.
 */
namespace Fenrivel.BikePlayer
{
	public enum EInputTrackType
	{
		NONE,
		JUMP,
		DUCK
	}
}
