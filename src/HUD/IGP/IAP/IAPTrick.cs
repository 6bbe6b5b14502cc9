/*
 * Data asset for a shop trick: icon, name key, trick and its nut and wrench price tiers.
 */
using UnityEngine;
using Fenrivel.Trick;

namespace Fenrivel.HUD.IGP.IAP
{
	public class IAPTrick : ScriptableObject
	{
		[HideInInspector]
		public Texture2D m_icon;
		public string m_name;
		public ETrick m_trick;
		public int m_nutPrice;
		public int m_wrenchPrice;
	}
}
