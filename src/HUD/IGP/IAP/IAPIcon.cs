/*
 * Data asset describing a coin pack: store id, icon, display name key and count.
 */
using UnityEngine;

namespace Fenrivel.HUD.IGP.IAP
{
	public class IAPIcon : ScriptableObject
	{
		[HideInInspector] public string m_id;
		[HideInInspector] public Texture2D m_icon;
		public string m_name;
		public int m_count;
	}
}
