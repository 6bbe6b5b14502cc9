/*
 * Base for objectives that wrap a shared ObjectiveInfo and a game information source, with
 * subclasses giving progress as a 0 to 1 fraction.
 */
using UnityEngine;

namespace Fenrivel.Objectives
{
	public abstract class ObjectiveBase
	{
		protected ObjectiveInfo _objectiveInfo;
		protected IGameInformation _gameInfomation;

		public ObjectiveBase(IGameInformation gameInformation, ObjectiveInfo objectiveInfo)
		{
			_objectiveInfo = objectiveInfo;
			_gameInfomation = gameInformation;
		}

		public abstract float GetProgress();

		/// <summary>
		/// A stored ACTIVE state reads as DONE once progress reaches 1; any other stored state is
		/// returned unchanged.
		/// </summary>
		public ObjectiveInfo.EState GetObjectiveState()
		{
			if(_objectiveInfo.m_state == ObjectiveInfo.EState.ACTIVE)
			{
				if(GetProgress() >= 1f)
				{
					return ObjectiveInfo.EState.DONE;
				}
				else
				{
					return ObjectiveInfo.EState.ACTIVE;
				}
			}
			return _objectiveInfo.m_state;
		}

		public virtual int GetPersistIntValue()
		{
			return 0;
		}

		/// <summary>
		/// Writes the derived state back into the shared info, so completion persists.
		/// </summary>
		public void UpdateStatus()
		{
			if(_objectiveInfo.m_state != GetObjectiveState())
			{
				_objectiveInfo.m_state = GetObjectiveState();
			}
		}

		public ObjectiveInfo.EState GetSavedState()
		{
			return _objectiveInfo.m_state;
		}

		public string GetName()
		{
			return _objectiveInfo.m_name;
		}

		public string GetDescription()
		{
			return _objectiveInfo.m_description;
		}

		public string GetIconName()
		{
			return _objectiveInfo.m_icon;
		}

		public int GetID()
		{
			return _objectiveInfo.m_id;
		}

		public ObjectiveInfo GetInfo()
		{
			return _objectiveInfo;
		}
	}
}
