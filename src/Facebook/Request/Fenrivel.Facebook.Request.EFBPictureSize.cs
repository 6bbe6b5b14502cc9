/*
 * Picture sizes numbered from 0; NONE is 0, then SQUARE through LARGE take 1 to 4.
 */
namespace Fenrivel.Facebook.Request
{
	public enum EFBPictureSize
	{
		NONE,
		SQUARE,
		SMALL,
		NORMAL,
		LARGE
	}
}
