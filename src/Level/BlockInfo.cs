/*
 * Describes one level block as a Unity component: its category, terrain type, difficulty, and the
 * connection types at its start and end. Static helpers map connection types and category names to
 * and from strings and sort terrain types into groups. Awake caches the transform, the fade
 * component and the optional detail children. Start then hides every item child, so items stay
 * hidden until m_activated is set true. ResetBlock restores trigger events and removes obstacles
 * flagged as placed by the obstacle placement manager. EnablePerformanceObject shows or hides the
 * detail children by graphics level.
 */
using UnityEngine;
using Fenrivel.Items;
using Fenrivel.Events.Trigger;


namespace Fenrivel.Level
{
	public class BlockInfo : MonoBehaviour
	{
		// Block's possible category
		public enum EBlockCategory
		{
			INVALID = -1,
			FOREST_FLAT = 0,
			GRASS_FIELD_ELEPHANT,
			FOREST_UPHILL,
			FOREST_DOWNHILL,
			CRATER,
			CAVE,
			CASTLE,
			CLIFF,
			TUTORIAL,
			STARTUP,
			CASTLE_INDOOR,
			
			USED_FOR_REVIVE, // NOT VALID BLOCK TYPE
		};

		// Block's terrain type
		public enum EBlockType
		{
			INVALID = -1,
			FLAT = 0,
			HILL_UP,
			JUNCTION,
			TURN_LEFT,
			TRICK,
			TURN_RIGHT,
			MINI_TURN,
			HILL_DOWN,
			NARROW_PATH,
			END_TYPE,
		};
		
		// The terrain type for the end point of the previous 
		// and begin point of the next blocks.
		public enum EConnectionType
		{
			FOREST_FLAT = 0,
			HILL_UP,
			SPACE_GAP,
			GRASS_FLAT,
			HILL_DOWN,
			CAVE_FLAT,
			
			PATH_CENTER,
			PATH_LEFT,
			PATH_RIGHT,
			
			CASTLE_FLAT,
			CASTLE_INDOOR_FLAT,
		};
		
		// public constants
		public const string START_POSITION_OBJECT_NAME			= "BeginPosition";
		public const string END_POSITION_OBJECT_NAME   			= "EndPosition";
		public const string SPLINE_POINT_OBJECT_NAME   			= "Point";
		public const string SPLINE_SAFE_POINT_OBJECT_NAME  		= "SafeLoc";
		public const string SPLINE_COIN_OBJECT_NAME   			= "Coin";
		public const string SPLINE_ITEM_OBJECT_NAME    			= "Item";
		public const string SPLINE_OBSTACLE_OBJECT_NAME    		= "Obstacle";
		public const string SPLINE_TUTOR_ENERGY_CAN_NAME		= "TutorEnergyCan";

        /// <summary>
        /// Starts as INVALID, so a block whose type is never set in the Inspector stays marked as
        /// unset.
        /// </summary>
        public BlockInfo.EBlockType m_blockType = BlockInfo.EBlockType.INVALID;
		public EDifficultyScore m_difficulty;
		public BlockInfo.EBlockCategory m_blockCategory;
		public Transform m_cachTransform { get; private set; }
        public BlockFading m_blockFading { get; private set; }
		/// <summary>
		/// These two connection types are what ToString prints, through GetStringFromType.
		/// </summary>
		public BlockInfo.EConnectionType m_begin;
		public BlockInfo.EConnectionType m_end;
		
		private Transform _highPerformanceTransform;
        private Transform _mediumPerformanceTransform;
		private bool _activated;

        /// <summary>
        /// FindChild searches only direct children by exact name and gives null when none matches.
        /// The detail objects are optional, and EnablePerformanceObject checks for null before
        /// using them.
        /// </summary>
        void Awake(){
            m_cachTransform = transform;
            m_blockFading = GetComponent(typeof(BlockFading)) as BlockFading;
			// Set to false here so that the m_activated setter sees a real change the first time
			// it is set true.
			_activated = false;
			_highPerformanceTransform = m_cachTransform.FindChild("hp_object");
            _mediumPerformanceTransform = m_cachTransform.FindChild("mp_object");
        }
        
        void Start () 
        {
            // Runs after every Awake, with _activated already false, so the block begins with all
            // active items hidden.
            DeactivateAllGameAgents();
        }
        
		/// <summary>
		/// Maps a connection type to a label. FOREST_FLAT gives "FLAT", not its own name.
		/// PATH_CENTER, PATH_LEFT, PATH_RIGHT and CASTLE_FLAT have no case and give string.Empty.
		/// </summary>
		public static string GetStringFromType(BlockInfo.EConnectionType type)
		{
			string output = string.Empty;

			switch ( type )
			{
				case BlockInfo.EConnectionType.FOREST_FLAT:
					output = "FLAT";
					break;
				
				case BlockInfo.EConnectionType.HILL_UP:
					output = "HILL_UP";
					break;

				case BlockInfo.EConnectionType.SPACE_GAP:
					output = "SPACE_GAP";
					break;
				
				case BlockInfo.EConnectionType.HILL_DOWN:
					output = "HILL_DOWN";
					break;
				
				case BlockInfo.EConnectionType.CAVE_FLAT:
					output = "CAVE_FLAT";
					break;
					
				case BlockInfo.EConnectionType.CASTLE_INDOOR_FLAT:
					output = "CASTLE_INDOOR_FLAT";
					break;
				
				case BlockInfo.EConnectionType.GRASS_FLAT:
					output = "GRASS_FLAT";
					break;
			};

			return output;
		}

		/// <summary>
		/// The match is exact and case-sensitive after trimming, so " Cave " gives CAVE, while
		/// "cave" or an unknown name gives INVALID. A null argument throws at Trim. TUTORIAL,
		/// STARTUP, CRATER, CLIFF and USED_FOR_REVIVE have no matching name here.
		/// </summary>
		public static BlockInfo.EBlockCategory GetCatetoryTypeFromString( string data )
		{
			BlockInfo.EBlockCategory returnCategory = BlockInfo.EBlockCategory.INVALID;

			switch (data.Trim())
			{
				case "Forest_Flat":
					returnCategory = BlockInfo.EBlockCategory.FOREST_FLAT;
					break;
				
				case "Forest_UpHill":
					returnCategory = BlockInfo.EBlockCategory.FOREST_UPHILL;
					break;
				
				case "Forest_DownHill":
					returnCategory = BlockInfo.EBlockCategory.FOREST_DOWNHILL;
					break;
				
				case "Grass_Field":
					returnCategory = BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT;
					break;
				
				case "Castle":
					returnCategory = BlockInfo.EBlockCategory.CASTLE;
					break;
				
				case "Cave":
					returnCategory = BlockInfo.EBlockCategory.CAVE;
					break;
					
				case "Castle_Indoor":
					returnCategory = BlockInfo.EBlockCategory.CASTLE_INDOOR;
					break;
			};

			return returnCategory;
		}
		
		public static bool CanPlaceSpecialItems(BlockInfo.EBlockType blockType)
		{
			// Only the common blocks and terrains on hil can 
			// contain special items:
			return blockType == BlockInfo.EBlockType.FLAT || 
				   blockType == BlockInfo.EBlockType.HILL_DOWN||
				   blockType == BlockInfo.EBlockType.HILL_UP;
		}
		
		public static bool IsBlockedLineOfSightBlock(BlockInfo.EBlockType blockType)
		{
			// HILL_UP, JUNCTION, TURN_LEFT, TURN_RIGHT and MINI_TURN count as blocking line of
			// sight.
			return blockType == BlockInfo.EBlockType.HILL_UP ||
				   blockType == BlockInfo.EBlockType.JUNCTION||
				   blockType == BlockInfo.EBlockType.TURN_LEFT||
				   blockType == BlockInfo.EBlockType.TURN_RIGHT||
				   blockType == BlockInfo.EBlockType.MINI_TURN;
		}
		
		public static bool IsTurningBlock(BlockInfo.EBlockType blockType)
		{
			// The turning types are JUNCTION, TURN_LEFT and TURN_RIGHT. MINI_TURN blocks line of
			// sight but is not counted as turning here.
			return blockType == BlockInfo.EBlockType.JUNCTION||
				   blockType == BlockInfo.EBlockType.TURN_LEFT||
				   blockType == BlockInfo.EBlockType.TURN_RIGHT;
		}

		public void AdjustGameObjectPoints()
		{
			// Adjust item position:
			Component[] itemPos = GetComponentsInChildren(typeof(SplinePoint));
			foreach( SplinePoint itemPoint in itemPos ) 
			{
				itemPoint.AdjustPosition();
			}
			
			// Adjust obstacleMarkPos position:
			Component[] obstaclePos = GetComponentsInChildren(typeof(ObstacleMarkPos));
			foreach( ObstacleMarkPos obstacleMarkPos in obstaclePos ) 
			{
				obstacleMarkPos.AdjustPosition();
			}
		}

		// This function will be called when moving current block 
		// to next block and revert current traveled block after 
		// it revives. 
		public void ResetBlock() 
		{
			// Reset all trigger events
			Component[] triggerEvents = gameObject.GetComponentsInChildren(typeof(TriggerEventBehaviour));
			for (int c = 0; c < triggerEvents.Length; ++c) 
			{
				TriggerEventBehaviour triggerEvent = triggerEvents[ c ] as TriggerEventBehaviour;
				if (triggerEvent != null)
				{
					triggerEvent.Reset();
				}
			}

            // Destroy all obstacles that were spawned by the obstacle placement manager
            Component[] obstacles = gameObject.GetComponentsInChildren(typeof(ObstacleInfo));
			for (int c = 0; c < obstacles.Length; ++c) 
			{
                ObstacleInfo obstacle = obstacles[c] as ObstacleInfo;
                // Obstacles not flagged as spawned by the manager stay on the block.
                if (obstacle != null && obstacle.m_spawnedByObstaclePlacementManager)
                {
                    // Destroy takes effect only at the end of the frame. Detaching first removes
                    // the obstacle from this block's hierarchy at once, so searches later in the
                    // same frame no longer find it.
                    obstacle.gameObject.transform.parent = null;
                    Object.Destroy(obstacle.gameObject);
                }
			}
		}

        /// <summary>
        /// Both checks rely on the declared order of EGraphicLevel: the high detail object shows
        /// only at HIGH or above, and the medium one at MEDIUM or above, so
        /// a high setting shows both.
        /// </summary>
        public void EnablePerformanceObject(Fenrivel.Setting.EGraphicLevel graphicsLevel)
        {
            if (_highPerformanceTransform != null)
            {
                _highPerformanceTransform.gameObject.SetActive (graphicsLevel >= Fenrivel.Setting.EGraphicLevel.HIGH);
            }
            
            if (_mediumPerformanceTransform != null)
            {
                _mediumPerformanceTransform.gameObject.SetActive (graphicsLevel >= Fenrivel.Setting.EGraphicLevel.MEDIUM);
            }
        }
        
        public override string  ToString()
		{
            // Unmapped connection types print as empty, e.g. "Start=FLAT End=" when m_end is
            // PATH_LEFT.
            return string.Format("Start={0} End={1}", GetStringFromType(m_begin), GetStringFromType(m_end));
		}

		/// <summary>
		/// 	Activate/dactivate block's all game agents
		/// 	such as items, coins, etc.
		/// </summary>
		public bool m_activated
		{
			get { return _activated; }
			set
			{
				// Setting the current value again does nothing, so items are only toggled when the
				// state actually changes.
				if( value != _activated )
				{
					_activated = value;
					if( _activated )
					{
						ActivateAllGameAgents();
					}
					else
					{
						DeactivateAllGameAgents();
					}
				}
			}
		}

		private void DeactivateAllGameAgents()
		{
			// The default search finds only active items. Items that are already inactive need no
			// change.
			Component[] itemCoins = GetComponentsInChildren(typeof(ItemBase));
			for (int c = 0; c < itemCoins.Length; ++c)
			{
				itemCoins[c].gameObject.SetActive(false);
			}
		}

		private void ActivateAllGameAgents()
		{
			// includeInactive is true because the items were switched off before. Without it, the
			// earlier search would miss them and they would stay hidden.
			Component[] itemCoins = GetComponentsInChildren(typeof(ItemBase), true);
			for (int c = 0; c < itemCoins.Length; ++c)
			{
				itemCoins[c].gameObject.SetActive(true);
			}
		}

		void OnDrawGizmos()
		{
		}
	}
}
