/*
 * Builds a 3x3 grid of point IDs numbered row by row from 0 to 8, e.g. the middle cell is 1 * 3 +
 * 1 = 4. At Start it hands that grid, the cell spacing and the unlocked trick patterns to the
 * GestureHUD.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.Trick;
using Fenrivel.Factory;

namespace Fenrivel.HUD
{
	public class GestureManager : MonoBehaviour
	{
		#region Define Private Variable		
		
		List<GesturePattern> _patterns;
		int[,] _areaID;
		
		#endregion
		
		#region Define Public Variable
		
		public GestureHUD 						m_gestureHUD;
		public GestureRegconizer				m_gestureRegconizer;
		/// <summary>
		/// Spacing between grid cells in UI units, used for both point layout and progress bar
		/// placement.
		/// </summary>
		public Vector2							m_stepBetweenArea = new Vector2(193, 174);
		
		#endregion
		
		#region Define Unity's UnityEngine.MonoBehavior Event
		
		private void Awake ()
		{
			// Initialize Area ID
			_areaID  	= new int[3, 3];
			for (int i = 0; i < _areaID.GetLength(0); ++i)
			{
				for (int j = 0; j < _areaID.GetLength(1); ++j)
				{
					_areaID[i, j] = i * 3 + j;
				}
			}
		}
		
		private void Start()
		{
			TrickDataManager dataManager = ApplicationFactory.GetTrickDataManager();
			
			dataManager.GetUnlockedTricks(out _patterns);
			
			m_gestureHUD.Initialize(_areaID, m_stepBetweenArea, _patterns, ApplicationFactory.GetIRealTimeData(), GameSceneFactory.GetGameInfo());
		}
		#endregion
	}
}
