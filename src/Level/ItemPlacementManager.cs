/*
 * Places collectible items along generated block paths as the rider advances. GenerateItemsOnBlock
 * is the per-block entry point. It lays coins or score items along a spline built from the path's
 * pending coin points, then tries an energy item, and tries a timed power-up only when no energy
 * item was placed and no fast-start effect is active. Timers are play-time stamps compared against
 * IGameInformation, which SetGameInformation must supply before the first Update. Update advances
 * the wrench timer, and a running tutorial holds the energy and power-up timers at the current
 * play time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using PathologicalGames;
using Fenrivel.Items;
using Fenrivel.Factory;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Brooster;

namespace Fenrivel.Level
{
	public class ItemPlacementManager : MonoBehaviour
	{
		/// <summary>
		/// Source of played time, distance, difficulty and skill data; nothing in this class
		/// assigns it except SetGameInformation.
		/// </summary>
		private IGameInformation _gameInformaiton;
		public Transform m_coinPrefabs;
		public Transform m_blueCoinPrefab;
		public Transform m_redCoinPrefab;
		public Transform m_wrenchPrefab;
		public Transform m_energyItemPrefab;
		public Transform m_scoreItemPrefab;
		public Transform[] m_itemPrefabs;
		private float _lastCheckedDistance;
		private float _unusedDistance;
		/// <summary>
		/// Play time required between scheduled energy items; the energy stamp advances by exactly
		/// this step per placement.
		/// </summary>
		public float m_energySpawnDuration = 30.0f;
		/// <summary>
		/// Power-up window: below the minimum since the stamp nothing spawns, and from the maximum
		/// on every roll passes.
		/// </summary>
		public float m_minimumPlayTimeForPlaceItem = 30.0f;
		public float m_maximumPlayTimeForPlaceItem = 60.0f;
		public bool m_speacialItemDisable = false;
	    /// <summary>
	    /// Same kind of window for the wrench, measured on _totalPlayTimeSinceWrenchDropped instead
	    /// of a stamp.
	    /// </summary>
	    private float _minimumPlayTimeForPlaceWrench = 36000.0f;
		private float _maximumPlayTimeForPlaceWrench = 72000.0f;
		private bool _onTutorial = false;
		private float _lastPlayTime;
		private float _baseItemPlacedPlaytimeStamp;
		private float _baseEnergyPlacedPlaytimeStamp;
		/// <summary>
		/// Sum of positive play-time steps seen by Update; drops in m_playedTime add nothing, and
		/// only placing a wrench sets it back to zero.
		/// </summary>
		private float _totalPlayTimeSinceWrenchDropped = 0.0f;
		 
		enum EDataSectionType
		{
			EDST_INVALID = 0,
			EDST_ITEM_DATA = 1,
		}

		enum EColumnType
		{
			ECT_INVALID = 0,
			ECT_NAME = 1,
			ECT_DURATION1 = 2,
			ECT_DURATION2 = 3,
			ECT_DURATION3 = 4,
			ECT_DURATION4 = 5,
			ECT_DURATION5 = 6,
		};

		private const int START_UP_COIN_COUNT = 100000000;
		private const int MINIMUM_NUM_OF_COINS = 10;
		private const int MAX_COINS_PER_LINE = 10;
		private const float COIN_DISTANCE_RATIO = 0.5f;
		private const float COIN_GAP = 1.5f;

		/// <summary>
		/// Weight per coin type, filled once from the skill manager when the first coin is placed;
		/// _coinRandomMaxNumber holds the sum of the weights.
		/// </summary>
		private Dictionary<ItemCoin.ENutCoinType, int> _coinsRatio;
		private int _coinRandomMaxNumber;

		private SpawnPool _itemPool;

        public ItemPlacementManager()
		{

		}

		//- private methods-
		//- init state and Set State.

		public void SetGameInformation(IGameInformation gameInformation)
        {
             _gameInformaiton = gameInformation;   
        }

		public void OnTutorialStart()
		{
			_onTutorial = true;
		}

		public void OnTutorailEnd()
		{
			_onTutorial = false;
		}
		
		private void Awake()
		{
			// Every Spawn call in this class uses this pool, and coins, score items and power-ups
			// also receive it through Initialize.
			_itemPool = PoolManager.Pools.Create("ItemPool");
			_onTutorial = false;
		}
		
		private void Start()
		{
			Reset();
		}

		private void Update()
		{
			// During the tutorial the energy stamp follows played time, so the energy interval
			// counts from the tutorial's end.
			if (_onTutorial)
			{
				_baseEnergyPlacedPlaytimeStamp = _gameInformaiton.m_playedTime;
			}
			// If the total distance falls below the last checked value, nothing is added until it
			// grows past that value again.
			if (_gameInformaiton != null && _gameInformaiton.m_totalDistance >= _lastCheckedDistance)
			{
				_unusedDistance += _gameInformaiton.m_totalDistance - _lastCheckedDistance;
				_lastCheckedDistance = _gameInformaiton.m_totalDistance;

				// Trims at most 20 per frame: 23 becomes 3, but 45 becomes 25.
				if (_unusedDistance > 20.0f)
				{
					_unusedDistance -= 20.0f;
				}
			}


			float playTimeDiff = _gameInformaiton.m_playedTime - _lastPlayTime;
			if (playTimeDiff > 0.0f)
			{
				_totalPlayTimeSinceWrenchDropped += playTimeDiff;
			}

			_lastPlayTime = _gameInformaiton.m_playedTime;
		}

		/// <summary>
		/// Spawns the prefab from the pool, binds the coin to this manager and the pool, and resets
		/// it with the current difficulty; returns null for a null prefab.
		/// </summary>
		private Transform CreateCoin(Transform coinPrefab)
		{
			Transform newCoin = null;
			if (coinPrefab != null)
			{
			    newCoin = _itemPool.Spawn(coinPrefab);
			    
				ItemCoin coin = newCoin.GetComponent(typeof(ItemCoin)) as ItemCoin;
				
				coin.Initialize(this, _itemPool);
				coin.enabled = true;
				
                coin.m_gameDifficultyInfo = _gameInformaiton.m_difficultyInfo;

				coin.Reset();
			}
			return newCoin;
		}

		private Transform CreateScoreItem(Transform scoreItemPrefab)
		{
			Transform newScoreItem = null;
			if (scoreItemPrefab != null)
			{
			    newScoreItem = _itemPool.Spawn(scoreItemPrefab);

				ItemScore scoreItem = newScoreItem.GetComponent(typeof(ItemScore)) as ItemScore;

				scoreItem.Initialize(this, _itemPool);
				scoreItem.enabled = true;

				scoreItem.m_gameDifficultyInfo = _gameInformaiton.m_difficultyInfo;

				scoreItem.Reset();
			}
			return newScoreItem;
		}

        /// <summary>
        /// Score items are parented to m_blockTransform, while coins go under m_instance.transform.
        /// </summary>
        private void CreateScoreItemOnBlock(InstanceBlockInfo placingCoinsBlock, Vector3 position)
        {
            Transform scoreItemInstance = CreateScoreItem(m_scoreItemPrefab);
            if (scoreItemInstance != null)
            {
			scoreItemInstance.parent = placingCoinsBlock.m_blockTransform;
                scoreItemInstance.position = position;
            }
        }

		private void CreateCoinOnBlock(InstanceBlockInfo placingCoinsBlock, Vector3 position)
		{
            // laziness.....
            if (_coinsRatio == null)
            {
                int totalCoinNum = 1;

                _coinsRatio = new Dictionary<ItemCoin.ENutCoinType, int>();
                _coinRandomMaxNumber = 0;
                _gameInformaiton.m_skillManager.GetCoinSkillInfo(out totalCoinNum, _coinsRatio);
                foreach (KeyValuePair<ItemCoin.ENutCoinType, int> ratio in _coinsRatio)
                {
                    _coinRandomMaxNumber += ratio.Value;
                } 
            }

            Transform coinPrefab = null;
            // Weighted pick in enumeration order: with weights 70, 20 and 10 (sum 100) and a roll
            // of 85, subtracting 70 leaves 15 and subtracting 20 gives -5, so the second entry
            // wins.
            int randomNumber = UnityEngine.Random.Range(0, _coinRandomMaxNumber);
            foreach (KeyValuePair<ItemCoin.ENutCoinType, int> ratio in _coinsRatio)
            {
                randomNumber -= ratio.Value;
                if (randomNumber < 0)
                {
                    if (ratio.Key == ItemCoin.ENutCoinType.ENCT_1)
                    {
                        coinPrefab = m_coinPrefabs;
                    }
                    else if (ratio.Key == ItemCoin.ENutCoinType.ENCT_2)
                    {
                        coinPrefab = m_blueCoinPrefab;
                    }
                    else if (ratio.Key == ItemCoin.ENutCoinType.ENCT_3)
                    {
                        coinPrefab = m_redCoinPrefab;
                    }
                    break;
                }
            }
            // If the chosen key is none of the three handled types, coinPrefab stays null,
            // CreateCoin returns null and no coin is placed.
            Transform coinInstance = CreateCoin(coinPrefab);
            
			if (coinInstance)
			{
				coinInstance.parent = placingCoinsBlock.m_instance.transform;
				// Coins sit 0.25 above the spline point they were sampled from.
				position.y += 0.25f;
				coinInstance.position = position;
			}
		}


		private bool GenerateWrenchItem(BlockPath path)
		{
            if (_totalPlayTimeSinceWrenchDropped < _minimumPlayTimeForPlaceWrench || m_wrenchPrefab == null)
			{
				return false;
			}

			// With the 36000 to 72000 window and 54000 accumulated, the ratio is 0.5. Cubed and
			// scaled, that gives 12.5, so each roll passes only on 0 to 12 (13 in 100). All five
			// rolls together pass about 4 times in 100000.
			float exceedRatio = (_totalPlayTimeSinceWrenchDropped - _minimumPlayTimeForPlaceWrench) / (_maximumPlayTimeForPlaceWrench - _minimumPlayTimeForPlaceWrench);
			exceedRatio = exceedRatio * exceedRatio * exceedRatio * 100.0f;
			for (int j = 0; j < 5; j++)
			{
				int rand = UnityEngine.Random.Range(0, 100);
				if (rand > exceedRatio)
				{
					return false;
				}
			}


			// Uses the newest block. The timer resets only when a location exists, but true is
			// returned either way.
			InstanceBlockInfo item = path.m_blockInstanceList[path.m_blockInstanceList.Count - 1];
			if (item.m_specialItemLocations.Count > 0)
			{
                int index = UnityEngine.Random.Range(0, item.m_specialItemLocations.Count);
                // The wrench is instantiated directly, not taken from the pool.
                GameObject newWrenchObject = UnityEngine.Object.Instantiate(m_wrenchPrefab.gameObject) as GameObject;
				newWrenchObject.transform.parent = item.m_instance.transform;
                newWrenchObject.transform.position = item.m_specialItemLocations[index].position;
				_totalPlayTimeSinceWrenchDropped = 0.0f;
			}
			
			return true;
		}

		/// <summary>
		/// With a duration of 30 and a stamp of 60, played time 85 gives false and 90 gives true.
		/// </summary>
		public bool ShouldSpawnEnergyItem()
		{
			if (_gameInformaiton.m_playedTime - _baseEnergyPlacedPlaytimeStamp < m_energySpawnDuration || m_itemPrefabs == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Tutorial energy locations on the newest block take priority: each gets an item with
		/// m_energyTimes 5, and false is returned so the caller may still try a power-up.
		/// Otherwise, once the interval has elapsed and the block accepts special items at SCORE_0
		/// difficulty, an energy item goes on the last safe point, or on the last ordinary point
		/// when there are no safe points, and true is returned.
		/// </summary>
		private bool GenerateEnergyItem(BlockPath path)
		{
			if (path.m_blockInstanceList.Count <= 0)
			{
				return false;
			}

            InstanceBlockInfo item = path.m_blockInstanceList[path.m_blockInstanceList.Count - 1];

			if (item.m_tutorEnergyCanLocations.Count > 0)
			{
                for (int tutorEnergyIndex = 0; tutorEnergyIndex < item.m_tutorEnergyCanLocations.Count; tutorEnergyIndex++)
                {
                    Transform _tutorialEnergy = _itemPool.Spawn(m_energyItemPrefab);
                    _tutorialEnergy.parent = item.m_blockTransform;
                    _tutorialEnergy.position = item.m_tutorEnergyCanLocations[tutorEnergyIndex].position;

                    ItemEnergy energyScript = _tutorialEnergy.gameObject.GetComponent(typeof(ItemEnergy)) as ItemEnergy;

                    if (energyScript != null)
                    {
                        energyScript.m_energyTimes = 5.0f;
                    }
                }
                return false;
			}
            else if (ShouldSpawnEnergyItem() == false)
            {
                return false;
            }
			else if (BlockInfo.CanPlaceSpecialItems(item.m_blockType) && item.m_difficulty == EDifficultyScore.SCORE_0)
			{
			    Transform energy = _itemPool.Spawn(m_energyItemPrefab);
				energy.parent = item.m_blockTransform;
                
                if (item.m_safePoints.Count > 0)
                {
                    int n = item.m_safePoints.Count - 1;
                    energy.position = item.m_safePoints[n].position;
                }
                else
                {
                    int n = item.m_points.Count - 1;
                    energy.position = item.m_points[n].position;
                }

					// Elephant grass-field blocks get two more items at +2.5 and -2.5 local x
					// around the first, since newPosition moves +2.5 and then -5.0.
					if (item.m_blockCategory == BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT)
					{
            			Transform energy2 = _itemPool.Spawn(m_energyItemPrefab);
						energy2.parent = item.m_blockTransform;
						Vector3 newPosition = energy.localPosition;
						newPosition.x += 2.5f;
						energy2.localPosition = newPosition;

            			Transform energy3 = _itemPool.Spawn(m_energyItemPrefab);
						energy3.parent = item.m_blockTransform;
						newPosition.x -= 5.0f;
						energy3.localPosition = newPosition;
					}

				ItemEnergy energyScript = energy.gameObject.GetComponent(typeof(ItemEnergy)) as ItemEnergy;
				
				if (energyScript != null)
				{
					energyScript.m_energyTimes = 1.0f;
				}

                // The stamp moves by a fixed step, not to the current time. With stamp 0, played
                // time 100 and duration 30, the stamp becomes 30, so the next block qualifies
                // again at once.
                _baseEnergyPlacedPlaytimeStamp += m_energySpawnDuration;
                return true;
			}
            return false;
		}

		private bool GenerateSpecialItems(BlockPath path)
		{
			// Same tutorial hold as the energy stamp in Update.
			if (_onTutorial == true)
			{
				_baseItemPlacedPlaytimeStamp = _gameInformaiton.m_playedTime;
			}

			if (m_speacialItemDisable == true || _gameInformaiton.m_playedTime - _baseItemPlacedPlaytimeStamp < m_minimumPlayTimeForPlaceItem 
                || m_itemPrefabs == null)
			{
				return false;
			}

			// The numerator is the time past the minimum. With min 30 and max 60, elapsed 30
			// gives a ratio of 0 and elapsed 60 gives a ratio of 1, a 100% chance per roll.
			float exceedRatio = (_gameInformaiton.m_playedTime - _baseItemPlacedPlaytimeStamp - m_minimumPlayTimeForPlaceItem) / (m_maximumPlayTimeForPlaceItem - m_minimumPlayTimeForPlaceItem);
			exceedRatio = exceedRatio * exceedRatio * exceedRatio * 100.0f;
			for (int j = 0; j < 5; j++)
			{
				int rand = UnityEngine.Random.Range(0, 100);
				if (rand > exceedRatio)
				{
					return false;
				}
			}

			// Once the rolls pass, true is returned even when the newest block cannot take an
			// item, and the stamp is then left unchanged.
			if (path.m_blockInstanceList.Count == 0)
			{
				return false;
			}

            InstanceBlockInfo item = path.m_blockInstanceList[path.m_blockInstanceList.Count - 1];
            if (BlockInfo.CanPlaceSpecialItems(item.m_blockType) && item.m_prefabBlockInfo.m_difficultyScore == EDifficultyScore.SCORE_0)
			{
				// Picks a random prefab and a random block point; the item is lifted 0.1 and faces
				// from point 0 toward point 1 when at least two points exist.
				int index = UnityEngine.Random.Range(0, m_itemPrefabs.Length);
				int pointIndex = UnityEngine.Random.Range(0, item.m_points.Count);

                Transform itemTransform = _itemPool.Spawn(m_itemPrefabs[index]);
				itemTransform.parent = item.m_instance.transform;
				itemTransform.position = item.m_points[pointIndex].position + Vector3.up * 0.1f;

				if(item.m_points.Count >= 2)
				{
					Transform backPoint = item.m_points[0];
					Transform frontPoint = item.m_points[1];

					Vector3 direction = frontPoint.position - backPoint.position;
					direction.Normalize();
					itemTransform.rotation = Quaternion.LookRotation(direction);
				}

				ItemBase itemScript = (ItemBase)itemTransform.GetComponent(typeof(ItemBase));
				if (itemScript)
				{
					PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
					
					// The power-up duration is the boosted one if the booster is either available
					// or activated.
					float intervalScale = BikePlayer.PlayerProgressionInfo.ITEM_POWER_UP_DURATION;
					
					if (profile.IsBroosterAvailable(BroosterInfo.EBroosterType.EBT_POWER_UP_TIME)
						|| profile.IsBroosterActivated(BroosterInfo.EBroosterType.EBT_POWER_UP_TIME))
					{
						intervalScale = BikePlayer.PlayerProgressionInfo.ITEM_POWER_UP_DURATION_WITH_BROOST;
					}

					// Only armor, magnet and fast-forward items receive Initialize with the
					// duration; other ItemBase types stay as spawned.
					if (itemScript.GetItemType() == ItemBase.EItemtype.ESIT_ARMOR)
					{
						ItemArmor armorItem = (ItemArmor)itemScript;
						armorItem.Initialize(this, _itemPool, intervalScale);
					}
					else if (itemScript.GetItemType() == ItemBase.EItemtype.ESIT_MAGNET)
					{
						ItemMagnet magnetItem = (ItemMagnet)itemScript;
						magnetItem.Initialize(this, _itemPool, intervalScale);
					}
					else if (itemScript.GetItemType() == ItemBase.EItemtype.ESIT_FAST_FORWARD)
					{
						ItemFastForward fastForwardItem = (ItemFastForward)itemScript;
						fastForwardItem.Initialize(this, _itemPool, intervalScale);
					}

					
				}

				// With min 30 and max 60 and a stamp of 0, played time 45 moves the stamp to 60,
				// so no power-up comes before 90. Played time 70 sets the stamp to 70, so none
				// comes before 100.
				if (_gameInformaiton.m_playedTime - _baseItemPlacedPlaytimeStamp < m_maximumPlayTimeForPlaceItem)
			 	{
			 	  _baseItemPlacedPlaytimeStamp += m_maximumPlayTimeForPlaceItem;
                }
                else {
					_baseItemPlacedPlaytimeStamp = _gameInformaiton.m_playedTime;
				}
			}
			return true;
		}

		/// <summary>
		/// Appends the path's pending coin points to its coin spline. It then walks only the new
		/// segments, starting from the last existing node so the run continues from the previous
		/// block. The leftover distance (offset) carries into the next segment to keep spacing even
		/// across nodes. When no points are pending, the spline and count are cleared so the next
		/// run starts fresh.
		/// </summary>
		private void GenerateCommonItems(BlockPath path)
		{
			if (path.m_blockInstanceList.Count > 0)
			{
                if (path.m_unusedCoinPoints.Count > 0)
                {
                    InstanceBlockInfo item = path.m_blockInstanceList[path.m_blockInstanceList.Count - 1];
                    int initialIndex = Mathf.Max(0,path.m_coinSpline.m_nodeCount - 1);
                    foreach (Vector3 position in path.m_unusedCoinPoints)
                    {
                        if (path != null)
						{
                        	path.m_coinSpline.AddPoint(position);
						}
                    }
                    path.m_unusedCoinPoints.Clear();

                    int lastIndex = path.m_coinSpline.m_nodeCount - 1;
                    if (initialIndex >= 0 && lastIndex > initialIndex)
                    {
						float itemDistanceRatio;
						if (item.m_blockCategory == BlockInfo.EBlockCategory.FOREST_DOWNHILL && 
							(item.m_blockType == BlockInfo.EBlockType.TURN_LEFT || 
						     item.m_blockType == BlockInfo.EBlockType.TURN_RIGHT))
						{
							// Turns on downhill forest blocks space items at 2.25 instead of 1.5.
							itemDistanceRatio = (COIN_GAP * 1.5f);
						}
						else
						{
							itemDistanceRatio = COIN_GAP;
						}

                        float offset = 0.0f;
                        // With a segment 4 long and a gap of 1.5, items land at 0, 1.5 and 3. The
                        // loop ends at 4.5, so the next segment starts at 0.5.
                        for (int index = initialIndex; index <= lastIndex - 1; index++)
                        {
                            Vector3 currentPosition = path.m_coinSpline.GetPoint(index, 0f);
                            Vector3 nextPosition = path.m_coinSpline.GetPoint(index + 1, 0f);
                            float distance = (nextPosition - currentPosition).magnitude;
                            float currentDistance = offset;
                            while (currentDistance < distance)
                            {
                                float normalizedTime = currentDistance / distance;
                            // Coins are placed only while the count is 11 to 14. Every other item
                            // is a score item spaced at 0.75 of the gap (1.125 by default).
                            if (path.m_coinCount > MAX_COINS_PER_LINE && path.m_coinCount < 15)
								{
                                    CreateCoinOnBlock(item, path.m_coinSpline.GetPoint(index, normalizedTime));
                                    currentDistance += itemDistanceRatio;
                                }
                                else
                                {
                                    CreateScoreItemOnBlock(item, path.m_coinSpline.GetPoint(index, normalizedTime));
                                    currentDistance += itemDistanceRatio * 0.75f;
                                }
                                path.m_coinCount++;
                            }
                            offset = currentDistance - distance;
                        }
                    }

					// reset coiunt
					if (path.m_coinCount > MAX_COINS_PER_LINE && 
						BlockInfo.IsTurningBlock(item.m_blockType) == false)
					{
                        path.m_coinCount = 0;
						path.m_coinSpline.Clear();
						path.m_unusedCoinPoints.Clear();
					}
                }
                else
                {
                    path.m_unusedCoinPoints.Clear();
					path.m_coinSpline.Clear();

                    path.m_coinCount = 0;
                }
            }
		}
		// public methods.

		public void Reset()
		{
			_unusedDistance = 0.0f;
			_lastCheckedDistance = 0.0f;
			_lastPlayTime = 0.0f;
			_baseItemPlacedPlaytimeStamp = 0.0f;
			_baseEnergyPlacedPlaytimeStamp = 0.0f;
		}

		public void GenerateItemsFromSmashed(Vector3 position, Vector3 forwardVector, float speed, bool wrenchGenerated, 
		                                     Dictionary<ItemCoin.ENutCoinType, int> coinsRatio)
		{
			// Five coins start one unit above the point, with auto-collect delays of 0, 0.05, 0.1,
			// 0.15 and 0.2.
			position.y += 1.0f;
			forwardVector.y = 0;
			for (int i = 0; i < 5; ++i)
			{
			    Transform coinInstance = this.CreateCoin(m_coinPrefabs);
                coinInstance.position = position;

                ItemCoin coin = coinInstance.GetComponent(typeof(ItemCoin)) as ItemCoin;
                if (coin != null)
                {
                    coin.m_gameDifficultyInfo = _gameInformaiton.m_difficultyInfo;
                }
                coin.SetAutoCollect(i * 0.05f);
			}
		}

        /// <summary>
        /// Common items always come first. A placed energy item, or an active fast-start effect,
        /// skips the power-up attempt for this block.
        /// </summary>
        public void GenerateItemsOnBlock(BlockPath path)
		{

            GenerateCommonItems(path);
            bool isFromEnergy = GenerateEnergyItem(path);

			if (!_gameInformaiton.m_haveFastStartEffect && !isFromEnergy)
			{
                isFromEnergy = GenerateSpecialItems(path);
			}
		}

		//public serilalize and deserialize methods.

		public void Deserialize(Dictionary<string, object> serializeDictionary)
		{
			
		} 

		public void Serialize(Dictionary<string, object> serializeDictionary)
		{
			
		} 

		public void PrintItemDataInformation()
		{
			
		}
	}
}
