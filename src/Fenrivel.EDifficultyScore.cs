/*
 * SCORE_MAX is set to 10, so it is an alias of SCORE_10 and both names compare equal.
 */
namespace Fenrivel
{
	public enum EDifficultyScore
	{
		SCORE_0,
		SCORE_1,
		SCORE_2,
		SCORE_3,
		SCORE_4,
		SCORE_5,
		SCORE_6,
		SCORE_7,
		SCORE_8,
		SCORE_9,
		SCORE_10,
		SCORE_MAX = 10
	}
}
