/*
 * Camera modes numbered from 0; DEFAULT is 0, then LEFT, RIGHT and BEHIND follow as 1 to 3.
 */
namespace Fenrivel.Camera
{
	public enum ECameraMode
	{
		DEFAULT,
		LEFT,
		RIGHT,
		BEHIND
	}
}
