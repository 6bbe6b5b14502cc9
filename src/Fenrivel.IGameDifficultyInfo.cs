/*
 * A contract exposing the current difficulty level, a map from difficulty score to an int, bike
 * speed, obstacle timing and the time left before the next level.
 */
using System.Collections.Generic;

namespace Fenrivel
{
	public interface IGameDifficultyInfo
	{
		int m_currentDifficultyLevel{ get; }

		Dictionary<EDifficultyScore, int> m_currentDifficultyScoreChanceMap{ get; }

		float m_currentBikeSpeed{ get; }

		float m_currentTimeDurationForNextObstacle{ get; }

		float m_timeLeftBeforeNextLevel{ get; }

		/// <summary>
		/// This is the only settable member, so callers can switch difficulty updating on or off
		/// through it.
		/// </summary>
		bool m_enableUpdateDifficultyInfo{ get;set; }
	}
}
