/*
 * A data asset describing one booster: its type, display name, icon sprite, price tier, two
 * description keys and whether it activates automatically. EBT_NONE is the zero default.
 */
using UnityEngine;

namespace Fenrivel.Brooster
{
	public class BroosterInfo : ScriptableObject
	{
		public enum EBroosterType
		{
			EBT_NONE = 0,
			EBT_DOUBLE_XP,
			EBT_SECOND_CHANCE,
			EBT_FAST_START,
			EBT_POWER_UP_TIME
		}
		
		public string 				m_broosterName = null;
		public EBroosterType 		m_broosterType;
		public string               m_iconSpriteName = null;
		public bool                 m_autoActiavated = true;
		public int                  m_priceTier;
		public string				m_descriptionKey1;
		public string				m_descriptionKey2;
	}
}
