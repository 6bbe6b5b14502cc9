/*
 * Plain record for one objective; the loader, the objective and the save code share one instance,
 * so a write through any of them is seen by all.
 */
using UnityEngine;

namespace Fenrivel.Objectives
{
	public class ObjectiveInfo
	{
		public enum EObjectiveType
		{
			EOT_DISTANCE,
			EOT_NUT,
			EOT_SCORE,
		}

		public enum EState
		{
			NOT_ACTIVE,
			ACTIVE,
			DONE,
		}

		public int m_id;
		public string m_name;
		public string m_icon;
		public string m_description;
		public int m_intProgressValue;//for save
		public int m_intValue;//target progress
		public ObjectiveInfo.EState m_state;
		public ObjectiveInfo.EObjectiveType m_type;

		public ObjectiveInfo()
		{

		}
	}
}
