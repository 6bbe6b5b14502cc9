/*
 * Lights the first points of a row of sprites to show a skill level and turns the rest off.
 */
using UnityEngine;

namespace Fenrivel.HUD.IGP.IAP
{
	public class IAPProgressPoint : MonoBehaviour 
	{
		public UISprite[] m_points;

		void Start () 
		{
		
		}
		
		void Update () 
		{
		
		}
		
		public void SetupProgressPoints(SkillManager.ESkillLevel skillLevel)
		{
			// Lights the enum value minus one points; a value of 3, for example, lights points 0
			// and 1. This count must not exceed m_points.Length.
			int levelNumber = (int)skillLevel - 1;
			
			for(int i = 0; i < m_points.Length; ++i)
			{
				m_points[i].enabled = false;
			}
			
			for(int i = 0; i < levelNumber; ++i )
			{
				m_points[i].enabled = true;
			}
		}
	}
}
