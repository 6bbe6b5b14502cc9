/*
 * Progress is the game's total distance over the target in m_intValue, capped at 1, or saved
 * progress when there is no game information; 250 of 1000 gives 0.25.
 */
using UnityEngine;

namespace Fenrivel.Objectives
{
	public class ObjectiveDistance : ObjectiveBase
	{
		public ObjectiveDistance(IGameInformation gameInfomation, ObjectiveInfo objectiveInfo) : base(gameInfomation, objectiveInfo)
		{
		}

		int GetGoalDistance()
		{
			return _objectiveInfo.m_intValue;
		}

		public override float GetProgress()
		{
			float progress = 0f;
			if(_gameInfomation != null)
			{
				progress = Mathf.Min(_gameInfomation.m_totalDistance/(float)GetGoalDistance(), 1f);
			}
			else
			{
				progress = Mathf.Min((float)(_objectiveInfo.m_intProgressValue) /(float)GetGoalDistance(), 1f);

			}
			return progress;
		}
	}
}
