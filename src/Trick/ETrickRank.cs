/*
 * Trick tiers from FREE, the zero default, through BASIC to ADVANCE.
 */
namespace Fenrivel.Trick
{
	public enum ETrickRank
	{
		FREE,
		BASIC,
		ADVANCE
	}
}
