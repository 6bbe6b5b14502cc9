/*
 * Trick identifiers; NONE is zero, so each TRICKn member has the value n, from TRICK1 at 1 to
 * TRICK30 at 30.
 */
namespace Fenrivel.Trick
{
	public enum ETrick
	{
		NONE,
		TRICK1,
		TRICK2,
		TRICK3,
		TRICK4,
		TRICK5,
		TRICK6,
		TRICK7,
		TRICK8,
		TRICK9,
		TRICK10,
		TRICK11,
		TRICK12,
		TRICK13,
		TRICK14,
		TRICK15,
		TRICK16,
		TRICK17,
		TRICK18,
		TRICK19,
		TRICK20,
		TRICK21,
		TRICK22,
		TRICK23,
		TRICK24,
		TRICK25,
		TRICK26,
		TRICK27,
		TRICK28,
		TRICK29,
		TRICK30,
	}
}
