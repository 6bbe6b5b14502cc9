/*
 * Progress is the game's score over the target in m_intValue, capped at 1, or saved progress when
 * there is no game information; 5000 of 20000 gives 0.25.
 */
using UnityEngine;

namespace Fenrivel.Objectives
{
	public class ObjectiveScore : ObjectiveBase
	{
		int _score;

		public ObjectiveScore(IGameInformation gameInfomation, ObjectiveInfo objectiveInfo) : base(gameInfomation, objectiveInfo)
		{

		}

		int GetGoalScore()
		{
			return _objectiveInfo.m_intValue;
		}

		public override float GetProgress()
		{
			float progress = 0f;
			if(_gameInfomation != null)
			{
				progress = Mathf.Min((float)_gameInfomation.m_score/(float)GetGoalScore(), 1f);
			}
			else
			{
				progress = Mathf.Min((float)(_objectiveInfo.m_intProgressValue) /(float)GetGoalScore(), 1f);
			}
			return progress;
		}
	}
}
