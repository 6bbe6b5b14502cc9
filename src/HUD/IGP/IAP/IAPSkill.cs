/*
 * Data asset for an upgradable skill, where each SkillLevelInfo entry holds one level's
 * description key and its nut and wrench price tiers.
 */
using UnityEngine;

namespace Fenrivel.HUD.IGP.IAP
{
	[System.Serializable]
	public class SkillLevelInfo
	{
		public string m_description;
		public int m_nutPriceTier;
		public int m_wrenchPriceTier;
	}
	
	public class IAPSkill : ScriptableObject
	{
		[HideInInspector]public string m_id;
		[HideInInspector]public Texture2D m_icon;
		public SkillManager.ESkillTypes m_skillType;
		public string m_name;
		public SkillLevelInfo[] m_skillLevels;

	}
}
