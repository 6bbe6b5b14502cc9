/*
 * Holds a table of per-level difficulty rows parsed from an XML text asset and reports values for
 * the current level: obstacle interval, elephant speed and interval, level duration and the score
 * chance map. LoadXML fills the row list, using a header row that maps column positions to fields.
 * Every current-level property indexes that list through the clamped m_currentDifficultyLevel, so
 * at least one row must be loaded before they are read. Time in the current level is measured from
 * an anchor against IGameInformation.m_playedTime, and switching m_enableUpdateDifficultyInfo off
 * freezes that value until it is switched back on.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Collections.Generic;

namespace Fenrivel
{
	public class GameDifficultyManager : IGameDifficultyInfo
	{
		private enum EDataSectionType
		{
			DST_INVALID = 0,
			DST_DIFFICULTY,
			DST_ENVIRONMENT,
		}
		
		private enum EDifficultyColumnType
		{
			CT_NAME = 0,
			CT_LEVEL,
			CT_OBSTACLE_INTERVAL,
			CT_DURATION,
			CT_ELEPHANT_SPEED,
			CT_ELEPHANT_INTERVAL,
			/// <summary>
			/// The four difficulty columns must stay consecutive, because LoadXML turns them into
			/// score keys 1 to 4 by subtracting CT_DIFFICULTY_1.
			/// </summary>
			CT_DIFFICULTY_1,
			CT_DIFFICULTY_2,
			CT_DIFFICULTY_3,
			CT_DIFFICULTY_4,
			CT_DIFFICULTY_5,
			CT_DIFFICULTY_6,
			CT_DIFFICULTY_7,
			CT_DIFFICULTY_8,
			CT_DIFFICULTY_9,
			CT_DIFFICULTY_10,
		}
		
		// Dependency
		private IGameInformation _gameInformation;
		
		// Misc
		private bool _debugDifficultyMode;
		
		// Level information 
		private float _lastLevelChangedPlaytime;
		/// <summary>
		/// Elapsed level time saved while updating is disabled; it becomes the starting offset when
		/// updating is enabled again.
		/// </summary>
		private float _cachPlayTimeForCurrentLevel;
		
		// Level/Difficulty DataBase 
		private Dictionary<int, EDifficultyColumnType> _columnDifficultyInfoLookUp;
		
		// Difficulty property
		private List<DifficultyInfo> _difficultyInfoList;
		/// <summary>
		/// Raw level, which may exceed the number of loaded rows; readers go through
		/// m_currentDifficultyLevel, which clamps it.
		/// </summary>
		private int _difficultyLevel;
		
		// Others
		private bool _enableUpdateDifficultyInfo;
		
		// Debug propety
		public int m_debugDifficultyLevel
		{
			// Writes the level directly and locks debug mode on, so later writes to
			// m_currentDifficultyLevel, including the one in Reset, are ignored.
			set 
			{ 
				_difficultyLevel = value; 
				_debugDifficultyMode = true; 
			}	
		}
		
		public float m_playedTimeForCurrentLevel 
		{ 
			get 
			{ 
				// While updating, elapsed time is live; otherwise the value cached when updating
				// was switched off is returned unchanged.
				if (_enableUpdateDifficultyInfo)
				{
					return _gameInformation.m_playedTime - _lastLevelChangedPlaytime;
				} else 
				{
					return _cachPlayTimeForCurrentLevel;
				}
			} 
		}
		
		public int m_currentDifficultyLevel 
		{ 
			get 
			{
				// Clamps only the upper end: with 5 rows, level 7 reads as 4. With no rows it
				// returns -1, and the properties that index the list then throw.
				if (_difficultyLevel < _difficultyInfoList.Count)
				{
					return _difficultyLevel;
				} else {
					return _difficultyInfoList.Count - 1;
				}
			} 
			set 
			{ 
				if (!_debugDifficultyMode)
				{
					_difficultyLevel = value;
				}
			} 
		}
		
		public float m_currentTimeDurationForNextObstacle
		{
			get{  return _difficultyInfoList[m_currentDifficultyLevel].m_obstacleInterval;		} 
		}
		
		public Dictionary<EDifficultyScore, int> m_currentDifficultyScoreChanceMap 
		{ 
			get{ return _difficultyInfoList[m_currentDifficultyLevel].m_difficultyMap;	} 
		}
		
		public float m_currentBikeSpeed
		{
			get{ return 9;		} 
		}
		
		public float m_currentElephantSpeed
		{
			get
			{
				DifficultyInfo diffInfo = _difficultyInfoList[m_currentDifficultyLevel];
				return diffInfo.m_elephantSpeed;
			} 
		}
		
		public float m_currentElephantInterval
		{
			get
			{
				DifficultyInfo diffInfo = _difficultyInfoList[m_currentDifficultyLevel];
				return diffInfo.m_elephantInterval;
			} 
		}
		
		public float m_currentLevelDuration
		{
			get { return _difficultyInfoList[m_currentDifficultyLevel].m_duration;}
		}
		
		/// <summary>
		/// Goes negative once elapsed time passes the duration: duration 30 with 35 elapsed gives
		/// -5.
		/// </summary>
		public float m_timeLeftBeforeNextLevel
		{
			get { return (m_currentLevelDuration - m_playedTimeForCurrentLevel); }
		}
		
		public bool m_enableUpdateDifficultyInfo 
		{ 
			get 
			{ 
				return _enableUpdateDifficultyInfo; 
			} 
			set
			{
				// Moves the anchor back by the cached time so counting resumes where it stopped:
				// cached 12 at playedTime 50 gives anchor 38, and elapsed reads 15 at playedTime
				// 53.
				if (value)
				{
					_lastLevelChangedPlaytime = _gameInformation.m_playedTime - _cachPlayTimeForCurrentLevel;
				} else {
					// Must run before the flag changes, because the getter still has to take the
					// live branch to capture the current elapsed time.
					_cachPlayTimeForCurrentLevel = m_playedTimeForCurrentLevel;
				}
				
				_enableUpdateDifficultyInfo = value;
			} 
		}
		
		public GameDifficultyManager(IGameInformation gameInfo, EventMonoBehavior parentEventMonoBehavior)
		{
			_gameInformation = gameInfo;

			_columnDifficultyInfoLookUp = new Dictionary<int, EDifficultyColumnType>();
			_difficultyInfoList = new List<DifficultyInfo>();
			
			// Reset reads _gameInformation through the enable setter, so the dependency has to be
			// assigned first.
			Reset();
		}
		
		/// <summary>
		/// Unlike the current-level properties, this does not clamp, so an index outside the list
		/// throws.
		/// </summary>
		public DifficultyInfo GetDifficultyInfo(int difficultyLevel)
		{
			return _difficultyInfoList[difficultyLevel];
		}
		
		public void LoadXML(string fileName)
		{
			_difficultyInfoList.Clear();
			_columnDifficultyInfoLookUp.Clear();
			
			// Resources.Load returns null when the asset is missing, and reading text from it then
			// throws.
			TextAsset txtAsset = Resources.Load("XML/" + fileName) as TextAsset;
	
			StringReader sReader = new StringReader(txtAsset.text);
	    	XmlTextReader reader = new XmlTextReader(sReader);
			
			string currentNodeName = string.Empty;
			
			// Starts at -2 so that the first Row in the difficulty section becomes -1, the header
			// row, and the second becomes 0, the first data row.
			int rowIndex = -2;
			int colIndex = 0;
			
			EDataSectionType currentSectionType = EDataSectionType.DST_INVALID;
			
			DifficultyInfo diffInfo = null;
			
			while(reader.Read())
			{
			    switch(reader.NodeType)
				{
				    case XmlNodeType.Attribute:
						    break;
				    case XmlNodeType.Element:
						    currentNodeName = reader.Name;
						
							if (currentSectionType == EDataSectionType.DST_DIFFICULTY && currentNodeName == "Row")
							{
								colIndex = 0;
								rowIndex += 1;
								
								if (rowIndex >= 0) 
								{
									// Instant new difficulty info into list
									diffInfo = new DifficultyInfo();
									_difficultyInfoList.Add(diffInfo);
								}
							}	
						    break;
				    case XmlNodeType.Text:
						
							// The start marker resets both counters, so a new section again begins
							// with its header row.
							if (reader.Value == "StartDifficultyData")
							{
								currentSectionType = EDataSectionType.DST_DIFFICULTY;
								
								rowIndex = -2;
								colIndex = 0;
							}
							else if (reader.Value == "EndDifficultyData")
							{
								// Drops the most recently added row, the one opened by the Row
								// element that holds this end marker.
								_difficultyInfoList.RemoveAt(_difficultyInfoList.Count - 1);
								
								currentSectionType = EDataSectionType.DST_INVALID;
								colIndex = 0;
							}
						
							// In the header row, any text node advances the column index, but only
							// Data cells with a known header are mapped. Adding the same column
							// index twice throws.
							if (rowIndex == -1)
							{
								
								switch (currentNodeName)
								{
								case "Data":
									switch (reader.Value.Trim())
									{
									case "Level":
										_columnDifficultyInfoLookUp.Add(colIndex, EDifficultyColumnType.CT_LEVEL);
										break;
									case "Name":
										_columnDifficultyInfoLookUp.Add(colIndex, EDifficultyColumnType.CT_NAME);
										break;
									case "Obstacle Interval":
										_columnDifficultyInfoLookUp.Add(colIndex, EDifficultyColumnType.CT_OBSTACLE_INTERVAL);
										break;
									case "Duration":
										_columnDifficultyInfoLookUp.Add(colIndex, EDifficultyColumnType.CT_DURATION);
										break;
									case "Elephant Speed":
										_columnDifficultyInfoLookUp.Add(colIndex, EDifficultyColumnType.CT_ELEPHANT_SPEED);
										break;
									case "Elephant Interval":
										_columnDifficultyInfoLookUp.Add(colIndex, EDifficultyColumnType.CT_ELEPHANT_INTERVAL);
										break;
									case "Difficulty 1":
										_columnDifficultyInfoLookUp.Add(colIndex, EDifficultyColumnType.CT_DIFFICULTY_1);
										break;
									case "Difficulty 2":
										_columnDifficultyInfoLookUp.Add(colIndex, EDifficultyColumnType.CT_DIFFICULTY_2);
										break;
									case "Difficulty 3":
										_columnDifficultyInfoLookUp.Add(colIndex, EDifficultyColumnType.CT_DIFFICULTY_3);
										break;
									case "Difficulty 4":
										_columnDifficultyInfoLookUp.Add(colIndex, EDifficultyColumnType.CT_DIFFICULTY_4);
										break;
									default:
										break;
									}
									break;
								}					
								colIndex += 1;
							}
							else if (rowIndex >= 0  && currentSectionType == EDataSectionType.DST_DIFFICULTY && currentNodeName == "Data") 
							{
								// Data cells whose column has no mapped header are skipped.
								if (_columnDifficultyInfoLookUp.ContainsKey(colIndex))
								switch (_columnDifficultyInfoLookUp[colIndex])
								{
								// Values are parsed with the current culture; text that cannot be
								// parsed throws and stops the load partway.
								case EDifficultyColumnType.CT_LEVEL:
									diffInfo.m_level = int.Parse(reader.Value);
									break;
								case EDifficultyColumnType.CT_OBSTACLE_INTERVAL:
									diffInfo.m_obstacleInterval = float.Parse(reader.Value);
									break;
								case EDifficultyColumnType.CT_DURATION:
									diffInfo.m_duration = float.Parse(reader.Value);
									break;
								case EDifficultyColumnType.CT_ELEPHANT_INTERVAL:
									diffInfo.m_elephantInterval = float.Parse(reader.Value);
									break;
								case EDifficultyColumnType.CT_ELEPHANT_SPEED:
									diffInfo.m_elephantSpeed = float.Parse(reader.Value);
									break;
								case EDifficultyColumnType.CT_DIFFICULTY_1:
								case EDifficultyColumnType.CT_DIFFICULTY_2:
								case EDifficultyColumnType.CT_DIFFICULTY_3:
								case EDifficultyColumnType.CT_DIFFICULTY_4:
									// Turns a column into a score key: CT_DIFFICULTY_3 gives 3 - 1
									// + 1 = 3.
									EDifficultyScore diffScore = (EDifficultyScore)((int)_columnDifficultyInfoLookUp[colIndex] - (int)EDifficultyColumnType.CT_DIFFICULTY_1 + 1);
									// Throws if two header columns map to the same difficulty
									// column, because the key would be added twice.
									diffInfo.m_difficultyMap.Add(diffScore, int.Parse(reader.Value));
									break;
								default:
									break;
								}
								// The column index advances only on text nodes, so a cell's
								// position is its count among text-bearing Data cells in the row.
								colIndex += 1;
							}
						
						    break;
				}
			}
		}
		
		public void Reset()
		{
			m_currentDifficultyLevel			= 0;
			_lastLevelChangedPlaytime 			= 0;
			_cachPlayTimeForCurrentLevel 		= 0;
			// The cached time is zeroed first, so enabling sets the anchor to the current
			// playedTime and elapsed level time restarts from zero.
			m_enableUpdateDifficultyInfo 		= true;
		}
		
		/// <summary>
		/// Writes every loaded row and the column mapping to the Unity console.
		/// </summary>
		private void PrintGameDifficultyMap()
		{
			Debug.Log("---------List Count ---------------" + _difficultyInfoList.Count);
			
			foreach (DifficultyInfo info in _difficultyInfoList)
			{
				Debug.Log(" Level = " + info.m_level);
				Debug.Log(" Speed = " + info.m_speed);
				Debug.Log(" Duration = " + info.m_duration);
				Debug.Log(" ObstacleInterval = " + info.m_obstacleInterval);
			
				foreach(KeyValuePair<EDifficultyScore, int> keyValue in info.m_difficultyMap)
				{
					Debug.Log("Difficulty = " + keyValue.Key + "  Score = " + keyValue.Value);
				}
				
				Debug.Log("------------------------");
			}
			
			Debug.Log("------------ Column Info Lookup ------------");
			
			foreach(KeyValuePair<int, EDifficultyColumnType> keyValue in _columnDifficultyInfoLookUp)
			{
				Debug.Log("Key = " + keyValue.Key + "  Value = " + keyValue.Value);
			}
			
			Debug.Log("------------------------");
		}
	}
}
