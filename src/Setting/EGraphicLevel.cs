/*
 * Graphics quality choices, ordered from LOW (the zero default) to HIGH.
 */
namespace Fenrivel.Setting
{
	public enum EGraphicLevel
	{
		LOW,
		MEDIUM,
		HIGH
	}
}
