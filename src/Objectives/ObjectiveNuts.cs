/*
 * Progress is the game's coin count over the target in m_intValue, capped at 1, or saved progress
 * when there is no game information; 30 of 50 gives 0.6.
 */
using UnityEngine;

namespace Fenrivel.Objectives
{
	public class ObjectiveNuts : ObjectiveBase
	{
		public ObjectiveNuts(IGameInformation gameInfomation, ObjectiveInfo objectiveInfo) : base(gameInfomation, objectiveInfo)
		{


		}

		int GetNutCount()
		{
			return _objectiveInfo.m_intValue;
		}

		public override float GetProgress()
		{
			float progress = 0f;
			if(_gameInfomation != null)
			{
				progress = Mathf.Min((float)_gameInfomation.m_coinCount/(float)GetNutCount(), 1f);
			}
			else
			{
				progress = Mathf.Min((float)(_objectiveInfo.m_intProgressValue) /(float)GetNutCount(), 1f);
			}
			return progress;
		}
	}
}
