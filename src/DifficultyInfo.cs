/*
 * Plain data holder for one difficulty level's tuning numbers; the constructor only creates an
 * empty score map, so every other property starts at zero.
 */
using System.Collections.Generic;

namespace Fenrivel
{
	public class DifficultyInfo
	{
		public DifficultyInfo()
		{
			m_difficultyMap = new Dictionary<EDifficultyScore, int>();
		}
		public int m_level{get;set;}
		public float m_speed{get;set;}
		public float m_duration{get;set;}
		public float m_obstacleInterval{get;set;}
		public float m_elephantInterval{get;set;}
		public float m_elephantSpeed{get;set;}
		public Dictionary<EDifficultyScore,int> m_difficultyMap {get;set;}
	}
}
