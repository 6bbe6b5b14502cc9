/*
 * Four screen corner choices, with TopLeft as the zero default.
 */
namespace Fenrivel.Utility
{
	public enum FPSPos
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}
}
