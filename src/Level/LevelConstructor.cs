/*
 * Builds and keeps up an endless track of prefab block groups along a main BlockPath, plus short
 * alternative BlockPaths that branch off when the main path ends in a junction block. Awake loads
 * the prefabs and works out the layer indices and masks. Initialize lays the startup or tutorial
 * groups and then a weighted random fill. Each AddNewBlockThenRemoveLastBlock call drops the first
 * main-path block and refills the paths, and Update spawns obstacles into blocks that have none
 * yet. SetGameInformation, SetGameDifficultyInfo and SetEnvironmentManager must be called before
 * Start and Initialize, which read those references.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.Events;
using Fenrivel.Enviroment;
using Fenrivel.Factory;
using Fenrivel.Items;
using Fenrivel.Setting;

namespace Fenrivel.Level{
	public class LevelConstructor : EventMonoBehavior, ILevelInfo{
		protected enum EState {
			INITIAILIZE,
			RUN
		}

		/// <summary>
		/// When true, Awake registers only m_debugBlockGroupList as group prefabs; when false it
		/// loads every BlockGroup prefab under the Resources folder "BlockPrefabs".
		/// </summary>
		public bool m_debugMode = true;
		/// <summary>
		/// Size of the window of main-path blocks kept activated around the player by
		/// RefreshActiveBlockList.
		/// </summary>
		public const uint NUM_ACTIVE_BLOCKS = 3;
		public const string OBSTACLE_TAG = "Obstacle";
		public const string TRIGGER_EVENT_TAG = "TriggerEvent";
		public const string ITEM_TAG = "Item";

		public const string PLAYER_GROUND_LAYER_STR	= "PlayerGround";
		public const string PLAYER_UNPASSABLE_OBSTACLE_LAYER_STR = "NoPassObstacle";
		public const string PLAYER_OBSTACLE_LAYER_STR = "PlayerObstacle";
		public const string TRIGGER_EVENT_LAYER_STR = "TriggerEvent";
		public const string INVINCIBLE_HELPER_LAYER_STR = "InvincibleHelper";
		public const string ITEM_LAYER_STR = "Item";

		/// <summary>
		/// Reviving groups, one per environment family; OnRevived picks one from the current
		/// environment category.
		/// </summary>
		[SerializeField]
		private GameObject _revivingForestBlockGroupPrefab;
		[SerializeField]
		private GameObject _revivingCaveBlockGroupPrefab;
		[SerializeField]
		private GameObject _revivingCastleBlockGroupPrefab;
		[SerializeField]
		private GameObject _revivingIndoorCastleBlockGroupPrefab;
		[SerializeField]
		private GameObject _revivingOpenFieldBlockGroupPrefab;
		public GameObject[] m_debugBlockList;
		public GameObject[] m_debugBlockGroupList;
		public GameObject[] m_tutorialBlockGroupList;
		public GameObject m_backupBlock;

		/// <summary>
		/// Single-block prefabs that Awake registers and Initialize appends to the main path before
		/// any group is added.
		/// </summary>
		public GameObject[] m_startupBlockList;
		public BlockGroup[] m_startupBlockGroupList;

		/// <summary>
		/// Bounds for the random delay, in played time, between trick blocks;
		/// GetNextPlayTimeTillNextTrickBlock draws a value between them.
		/// </summary>
		public float m_minPlayedTimeBeforeNextTrickBlock;
		public float m_maxPlayedTimeBeforeNextTrickBlock;

		public ObstacleMapping[] m_obstacleTable;

		public bool m_alllowDebugInput;

		private PrefabBlockManager 		_prefabBlockManager;

		private BlockPath _mainBlockPath;
		public int GetCurrentBlockIndex(){
			return _currentBlockIndex;
		}
		private int _currentBlockIndex;

		/// <summary>
		/// Blocks currently activated; RefreshActiveBlockList diffs this list against the new
		/// window so it only activates or deactivates blocks that change.
		/// </summary>
		private List<InstanceBlockInfo> _activeInstanceBlockList;

		/// <summary>
		/// Assigning a different point index moves the activation window first and then re-marks
		/// the begin and end spline points; assigning the same value does nothing.
		/// </summary>
		public int m_currentPointIndex{
			set{
				if(_currentPointIndex != value){
					_currentPointIndex = value;
					RefreshActiveBlockList();
					RefreshActiveSplinePoints();
				}
			}
			get{
				return _currentPointIndex;
			}
		}

		private int _currentPointIndex;

		public SplinePoint m_endCurrentSplinePoint{
			get{
				return _endCurrentSplinePoint;
			}
		}

		public SplinePoint m_beginCurrentSplinePoint{
			get{
				return _beginCurrentSplinePoint;
			}
		}

		private SplinePoint _endCurrentSplinePoint;
		private SplinePoint _beginCurrentSplinePoint;

		private SplinePoint _firstPoint;
		private SplinePoint _secondPoint;

		private Fenrivel.Setting.GraphicsSetting _graphicsSetting;

		/// <summary>
		/// Branches created from the end transforms of a junction block; an empty list means the
		/// main path is not branching.
		/// </summary>
		private List<BlockPath> _alternativePathList;

		private EState _state;

		private ObstaclePlacementManager _obstaclePlacementManager;

		public LayerMask m_groundMask{
			get{
				return _groundMask;
			}
		}

		public LayerMask m_obstacleMask{
			get{
				return _obstacleMask;
			}
		}

		public int m_groundLayerIndex{
			get{
				return _groundLayerIndex;
			}
		}

		public int m_obstacleLayerIndex{
			get{
				return _obstacleLayerIndex;
			}
		}

		public int m_unpassableObstacleLayerIndex{
			get{
				return _unpassableObstacleLayerIndex;
			}
		}

		public int m_triggerEventLayerIndex{
			get{
				return _triggerEventLayerIndex;
			}
		}

		public int m_invincibleHelperLayerIndex{
			get{
				return _invincibleHelperLayerIndex;
			}
		}
		/// <summary>
		/// Category of the newest block on the main path, or INVALID when the path or its last
		/// block is null.
		/// </summary>
		public BlockInfo.EBlockCategory m_lastInstanceBlockCategory{
			get{
				if(_mainBlockPath != null && _mainBlockPath.m_lastInstanceBlock != null){
					return _mainBlockPath.m_lastInstanceBlock.m_blockCategory;
				}
				return BlockInfo.EBlockCategory.INVALID;
			}
		}

		public int m_itemLayerIndex{
			get{
				return _itemLayerIndex;
			}
		}

		/// <summary>
		/// Looks up the block that holds the current point index on the main path; the path must
		/// already exist, which Awake guarantees.
		/// </summary>
		public InstanceBlockInfo m_currentInstantBlockInfo{
			get{
				return _mainBlockPath.GetBlockFromPointIndex(m_currentPointIndex);
			}
		}

		public ItemPlacementManager m_itemPlacementManager{
			get{
				return _itemPlacementManager;
			}
		}

		private LayerMask  _groundMask;
		private LayerMask _obstacleMask;

		private int _groundLayerIndex;
		private int _obstacleLayerIndex;
		private int _unpassableObstacleLayerIndex;
		private int _triggerEventLayerIndex;
		private int _itemLayerIndex;
		private int _invincibleHelperLayerIndex;

		private IGameInformation _gameInformation;
		private IGameDifficultyInfo _gameDifficultyInfo;
		private IEnvironmentManager _environmentManager;

		/// <summary>
		/// Obstacle spacing in seconds, read from the difficulty info at each use, so difficulty
		/// changes take effect on the next pick.
		/// </summary>
		private float _timeForNextObstacle{
			get{
				return _gameDifficultyInfo.m_currentTimeDurationForNextObstacle;
			}
		}

		private BlockPathPoolDecorator _pool;

		/// <summary>
		/// Category of the first main-path block as of the last step; a change triggers
		/// OnEnterNewEnvironment once per transition.
		/// </summary>
		private BlockInfo.EBlockCategory _currentBlockCategoryPlayerIn;

		#region Item Placement

		private ItemPlacementManager _itemPlacementManager;

		#endregion

		#region For Level Generation
		/// <summary>
		/// Refill target for a path; it depends on the main path's last block and the graphics
		/// level, e.g. a non-elephant last block on HIGH gives 12 and on any other level gives 9.
		/// </summary>
		private int MININUM_TOTAL_BLOCKS_COUNT{
			get{
				int blocksMuchNeed, blocksLessNeed;
				InstanceBlockInfo instanceBlockInfo = _mainBlockPath.m_lastInstanceBlock;
				if(instanceBlockInfo != null && instanceBlockInfo.m_blockCategory == BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT){
					blocksMuchNeed = 9;
					blocksLessNeed = 4;
				}
				else{
					blocksMuchNeed = 12;
					blocksLessNeed = 9;
				}
				return _graphicsSetting.m_currentGraphicLevel == EGraphicLevel.HIGH?blocksMuchNeed:blocksLessNeed;
			}
		}
		/// <summary>
		/// Block count for the first fill, based on the current environment instead of the last
		/// block, e.g. GRASS_FIELD_ELEPHANT on HIGH gives 6, otherwise 3.
		/// </summary>
		private int INITIAL_NUM_OF_BLOCKS{
			get{
				int blocksMuchNeed, blocksLessNeed;
				EnvironmentInfo environmentInfo = _environmentManager.GetCurrentEnvironmentInfo();
				if(environmentInfo.m_environmentCategory == BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT){
					blocksMuchNeed = 6;
					blocksLessNeed = 3;
				}
				else{
					blocksMuchNeed = 10;
					blocksLessNeed = 6;
				}
				return _graphicsSetting.m_currentGraphicLevel == EGraphicLevel.HIGH?blocksMuchNeed:blocksLessNeed;
			}
		}
		#endregion

		#region Trick Block

		private bool _initializeWithTutorial;

		/// <summary>
		/// Played time at which NeedToSpawnTrickBlock starts returning true.
		/// </summary>
		private float _playedTimeForNextTrickBlock;
		/// <summary>
		/// Remainder of the previous draw up to m_maxPlayedTimeBeforeNextTrickBlock; it is added to
		/// the next schedule so that a short gap is followed by a longer one.
		/// </summary>
		private float _additionalTimeForNextTrickBlock;

		#endregion

		#region need code clean up
		/// <summary>
		/// Total weight of the non-zero difficulty scores, set by SetNewDifficultyLevel and used as
		/// the range of GetRandomDifficultyScore.
		/// </summary>
		private int _maxRandomNonZeroBlockNumber;
		/// <summary>
		/// Total weight of the environment's category map, set by SetNewEnvironment and used as the
		/// range of GetRandomBlockCategory.
		/// </summary>
		private int _maxRandomBlockCategoryNumber;
		#endregion

		public bool IsCheckPointModeEnabled(){
			return _mainBlockPath.m_checkPointModeEnabled;
		}

		/// <summary>
		/// Restricts the prefab manager to the new environment's blocks and recomputes the category
		/// weight total, e.g. weights 3 and 7 give 10. It then calls ClearAllUnspawnedBlocks on the
		/// main path and on each alternative path.
		/// </summary>
		public void SetNewEnvironment(EnvironmentInfo environmentInfo){
			_prefabBlockManager.SelectEnvironmentBlocks(environmentInfo.m_environmentRandomMap);
			_maxRandomBlockCategoryNumber = 0;
			foreach(KeyValuePair<BlockInfo.EBlockCategory, int> dic in environmentInfo.m_environmentRandomMap){
				_maxRandomBlockCategoryNumber += dic.Value;
			}
			_mainBlockPath.ClearAllUnspawnedBlocks();
			foreach(BlockPath path in _alternativePathList){
				path.ClearAllUnspawnedBlocks();
			}
		}

		/// <summary>
		/// Sums every weight in the difficulty map except SCORE_0, e.g. SCORE_0=5, SCORE_1=3,
		/// SCORE_2=2 gives 5.
		/// </summary>
		public void SetNewDifficultyLevel(DifficultyInfo difficultyInfo){
			_maxRandomNonZeroBlockNumber = 0;
			foreach(KeyValuePair<EDifficultyScore, int> dic in difficultyInfo.m_difficultyMap){
				if(dic.Key != EDifficultyScore.SCORE_0){
					_maxRandomNonZeroBlockNumber += dic.Value;
				}
			}
		}

		public BlockPath GetMainBlockPath(){
			return _mainBlockPath;
		}

		/// <summary>
		/// Takes effect on the next Initialize, which lays the tutorial groups; while it is set,
		/// trick blocks are never requested.
		/// </summary>
		public void SetStartWithTutorial(){
			_initializeWithTutorial = true;
		}

		/// <summary>
		/// Schedules the first trick block relative to the current played time, e.g. with a min of
		/// 30 and a max of 60, a draw of 40 schedules it 40 seconds ahead and leaves an additional
		/// 20 for the following one.
		/// </summary>
		public void UnsetStartWithTutorial(){
			float nextTrickBlockPlayTime = GetNextPlayTimeTillNextTrickBlock();
			_additionalTimeForNextTrickBlock = m_maxPlayedTimeBeforeNextTrickBlock - nextTrickBlockPlayTime;
			_playedTimeForNextTrickBlock = _gameInformation.m_playedTime + nextTrickBlockPlayTime;
			_initializeWithTutorial = false;
		}

		/// <summary>
		/// Resets the main path and schedules the first trick block. It then appends the startup
		/// blocks, selects the environment blocks and resets the prefab manager, then appends the
		/// tutorial or startup groups.
		/// </summary>
		public void Initialize(){
			_mainBlockPath.m_active = true;
			_mainBlockPath.Reset();

			_playedTimeForNextTrickBlock = GetNextPlayTimeTillNextTrickBlock();
			_additionalTimeForNextTrickBlock = m_maxPlayedTimeBeforeNextTrickBlock - _playedTimeForNextTrickBlock;
			foreach(GameObject prefab in m_startupBlockList){
				PrefabBlockInfo prefabBlockInfo = _prefabBlockManager.GetPrefabBlockInfo(prefab);
				if( prefabBlockInfo != null ){
					_mainBlockPath.AddNewBlock(prefabBlockInfo, false);
				}
			}
			if(_initializeWithTutorial){
				_environmentManager.OnTutorialStart();
				_itemPlacementManager.OnTutorialStart();
				_prefabBlockManager.SelectEnvironmentBlocks(_environmentManager.GetCurrentEnvironmentInfo().m_environmentRandomMap);
			}
			else{
				EnvironmentInfo environmentInfo = _environmentManager.GetCurrentEnvironmentInfo();
				_prefabBlockManager.SelectEnvironmentBlocks(environmentInfo.m_environmentRandomMap);
			}
			_prefabBlockManager.Reset();
			// Junctions stay excluded throughout the first fill, so the initial track never
			// branches; the exclusion is lifted at the end of this method.
			_prefabBlockManager.AddExcludedBlockType(BlockInfo.EBlockType.JUNCTION);
			if(_initializeWithTutorial){
				foreach(GameObject prefab in m_tutorialBlockGroupList){
					PrefabBlockGroupInfo prefabBlockInfo = _prefabBlockManager.GetPrefabBlockGroupInfo(prefab);
					if(prefabBlockInfo != null){
						// Tutorial and startup groups are added as duplicates, while the random
						// picks below are added as returned.
						_mainBlockPath.AddNewGroupBlock(prefabBlockInfo.CreateDuplicate());
					}
				}
			}
			else{
				foreach(BlockGroup group in m_startupBlockGroupList){
					PrefabBlockGroupInfo prefabBlockInfo = _prefabBlockManager.GetPrefabBlockGroupInfo(group.gameObject);
					if(prefabBlockInfo != null){
						_mainBlockPath.AddNewGroupBlock(prefabBlockInfo.CreateDuplicate());
					}
				}
			}
			// Fills with weighted random groups until INITIAL_NUM_OF_BLOCKS is reached; a null
			// pick stops the loop early, so the path may end up shorter.
			while(_mainBlockPath.GetTotalBlockCountBothActiveAndInactive() < INITIAL_NUM_OF_BLOCKS){
				PrefabBlockGroupInfo prefabBlockInfo = 
					_prefabBlockManager.RandomPickPrefabBlockGroupInfo(_mainBlockPath.GetLastPrefabBlockInfo(),
					                                                    GetRandomDifficultyScore(_mainBlockPath),
					                                                    GetRandomBlockCategory());
				if(prefabBlockInfo != null ){
					_mainBlockPath.AddNewGroupBlock(prefabBlockInfo);
					if(prefabBlockInfo.m_difficultyScore>=EDifficultyScore.SCORE_1){
						// For scored groups, the distance passed is bike speed times obstacle
						// interval, e.g. 20 × 2.5 = 50.
						_mainBlockPath.OnSpawnObstacleBlock(_gameDifficultyInfo.m_currentBikeSpeed * _timeForNextObstacle);
					}
				}
				else{
					break;
				}
			}
			// Items and obstacles are generated only after the path is marked initialized, and
			// over the whole initial path at once.
			_mainBlockPath.OnFinishInitialized();
			GenerateItemsOnPath(_mainBlockPath);
			FillInGameObjectsToPath(_mainBlockPath);
			_prefabBlockManager.RemoveExcludedBlockType(BlockInfo.EBlockType.JUNCTION);
		}

		/// <summary>
		/// Handler for the tutorial-success event: it ends the tutorial state in the environment
		/// and item managers, leaves checkpoint mode and applies the current environment.
		/// </summary>
		private void OnTutorialEnd(){
			GA.API.Design.NewEvent("Tutorial:ECPN_SUCCESS");
			_environmentManager.OnTutorialEnd();
			_itemPlacementManager.OnTutorailEnd();
			_mainBlockPath.EndCheckPointMode();
			SetNewEnvironment(_environmentManager.GetCurrentEnvironmentInfo());
		}

		public void SetGameDifficultyInfo(IGameDifficultyInfo difficultyInformation){
			_gameDifficultyInfo = difficultyInformation;
		}

		public void SetEnvironmentManager(IEnvironmentManager environmentManager){
			_environmentManager = environmentManager;
		}

		public void SetGameInformation(IGameInformation gameInformation){
			_gameInformation = gameInformation;
		}

		public int GetBlockIndexFromPointIndex(int index){
			return _mainBlockPath.GetBlockIndexFromPointIndex(index);
		}

		/// <summary>
		/// Clears the active list without deactivating its blocks, then lets the path rebuild from
		/// its checkpoint blocks.
		/// </summary>
		public void ReconstructPathWithCheckPoint(){
			_activeInstanceBlockList.Clear();
			_mainBlockPath.ReconstructPathWithCheckPointBlocks();
		}

		/// <summary>
		/// Calls AddNewBlock until the main path holds m_maximumNumOfInstanceBlocks; the count cap
		/// stops the loop when a call adds nothing.
		/// </summary>
		public void CreateNewBlocksTillFull(){
			int count = 0;
			while(_mainBlockPath.GetTotalBlockCountBothActiveAndInactive() < _mainBlockPath.m_maximumNumOfInstanceBlocks && count < _mainBlockPath.m_maximumNumOfInstanceBlocks){
				count++;
				AddNewBlock();
			}
		}

		/// <summary>
		/// Chooses a reviving group by the current environment category; any other category leaves
		/// it null, and then nothing after the switch runs.
		/// </summary>
		public void OnRevived(){
			_activeInstanceBlockList.Clear();
			PrefabBlockGroupInfo prefabGroupInfo = null;
			switch(_environmentManager.GetCurrentEnvironmentInfo().m_environmentCategory){
			case BlockInfo.EBlockCategory.CASTLE:
				prefabGroupInfo = _prefabBlockManager.GetPrefabBlockGroupInfo(_revivingCastleBlockGroupPrefab.gameObject);
				break;
			case BlockInfo.EBlockCategory.CASTLE_INDOOR:
				prefabGroupInfo = _prefabBlockManager.GetPrefabBlockGroupInfo(_revivingIndoorCastleBlockGroupPrefab.gameObject);
				break;
			case BlockInfo.EBlockCategory.CAVE:
				prefabGroupInfo = _prefabBlockManager.GetPrefabBlockGroupInfo(_revivingCaveBlockGroupPrefab.gameObject);
				break;
			case BlockInfo.EBlockCategory.FOREST_FLAT:
			case BlockInfo.EBlockCategory.FOREST_UPHILL:
			case BlockInfo.EBlockCategory.FOREST_DOWNHILL:
				prefabGroupInfo = _prefabBlockManager.GetPrefabBlockGroupInfo(_revivingForestBlockGroupPrefab.gameObject);
				break;
			case BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT:
				prefabGroupInfo = _prefabBlockManager.GetPrefabBlockGroupInfo(_revivingOpenFieldBlockGroupPrefab.gameObject);
				break;
			}
			if(prefabGroupInfo != null){
				PrefabBlockGroupInfo prefabInfo = prefabGroupInfo.CreateDuplicate();
				// Without branches, the main path is rebuilt from the current point, starting with
				// the duplicated safe group.
				if(!HasAlternativePaths()){
					_mainBlockPath.ReconstructPathStartWithSafeBlocks(prefabInfo, m_currentPointIndex);
				}
				else if(HasAlternativePaths() && _mainBlockPath.m_active){
					_prefabBlockManager.RemoveExcludeAllTurningBlocks();
					foreach(BlockPath path in _alternativePathList){
						path.ClearBlockList(true);
					}
					_alternativePathList.Clear();
					_mainBlockPath.RemoveBlocksTillAlternativePath();
					_mainBlockPath.ReconstructPathStartWithSafeBlocks(prefabInfo, m_currentPointIndex);
					CreateNewBlocksTillFull();
				}
				else if(HasAlternativePaths() && _mainBlockPath.IsLastBlockAlternativePath()){
					_prefabBlockManager.RemoveExcludeAllTurningBlocks();
					foreach(BlockPath path in _alternativePathList){
						path.ClearBlockList(true);
					}
					_alternativePathList.Clear();
					_mainBlockPath.m_active = false;
					_mainBlockPath.ReconstructAlternativePathStartWithSafeBlocks(prefabInfo);
					CreateNewBlocksTillFull();
				}
				GenerateItemsOnPath(_mainBlockPath);
			}
		}

		/// <summary>
		/// Destroys the GameObjects of the activated blocks and clears every branch, leaving the
		/// main path reset but empty.
		/// </summary>
		public void Reset(){
			if(_itemPlacementManager != null){
				_itemPlacementManager.Reset();
			}
			_mainBlockPath.Reset();
			foreach(InstanceBlockInfo info in _activeInstanceBlockList){
				Destroy(info.m_instance);
				info.m_instance = null;
			}
			_activeInstanceBlockList.Clear();
			if(HasAlternativePaths()){
				foreach(BlockPath path in _alternativePathList){
					path.ClearBlockList(true);
				}
				_alternativePathList.Clear();
			}
		}

		/// <summary>
		/// Float Random.Range, so either bound can be returned.
		/// </summary>
		private float GetNextPlayTimeTillNextTrickBlock(){
			return Random.Range(m_minPlayedTimeBeforeNextTrickBlock, m_maxPlayedTimeBeforeNextTrickBlock);
		}

		private bool HasAlternativePaths(){
			return _alternativePathList.Count > 0;
		}

		/// <summary>
		/// Weighted pick. It draws a value in [0, _maxRandomNonZeroBlockNumber) and subtracts each
		/// weight in map order until the value goes negative, e.g. weights A=2 and B=3 map draws
		/// 0–1 to A and 2–4 to B. It returns SCORE_0 when no obstacle is due or the loop runs out.
		/// </summary>
		private EDifficultyScore GetRandomDifficultyScore(BlockPath blockPath){
			if(HaveToPickObstacleBlock(blockPath)){
				int randomValue =  Random.Range(0, _maxRandomNonZeroBlockNumber);
				foreach(KeyValuePair<EDifficultyScore, int> dic in _gameDifficultyInfo.m_currentDifficultyScoreChanceMap){
					randomValue -= dic.Value;
					if(randomValue < 0){
						return dic.Key;
					}
				}
			}
			return EDifficultyScore.SCORE_0;
		}

		/// <summary>
		/// Same weighted scheme over the environment's category map; FOREST_FLAT is the fallback
		/// when no weight makes the draw negative.
		/// </summary>
		private BlockInfo.EBlockCategory GetRandomBlockCategory(){
			EnvironmentInfo environmentInfo = _environmentManager.GetCurrentEnvironmentInfo();
			int randomValue =  Random.Range(0, _maxRandomBlockCategoryNumber);
			foreach(KeyValuePair<BlockInfo.EBlockCategory, int> dic in environmentInfo.m_environmentRandomMap){
				randomValue -= dic.Value;
				if(randomValue < 0){
					return dic.Key;
				}
			}
			return BlockInfo.EBlockCategory.FOREST_FLAT;
		}

		/// <summary>
		/// A trick block is due when the scheduled time has passed or the path asks for one, but
		/// never during the tutorial or while the fast-start effect is on.
		/// </summary>
		private bool NeedToSpawnTrickBlock(){
			if(!_initializeWithTutorial && !_gameInformation.m_haveFastStartEffect){
				if( _playedTimeForNextTrickBlock < _gameInformation.m_playedTime || _mainBlockPath.m_needToSpawnTrickBlock){
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Walks back from the last activated block and returns true only if 3 blocks in a row do
		/// not block the line of sight; a blocking block found first stops the walk with false.
		/// </summary>
		private bool NeedALineOfSightToBeBlocked(BlockPath blockPath){
			bool needHideLineOfSight = false;
			int neededBlockCountToBeChecked = 0;
			for( int i = blockPath.m_activatedBlockCount - 1; i >= 0; i-- ){
				if(blockPath.m_blockInstanceList[i].IsBlockedLineOfSight()){
					break;
				}
				neededBlockCountToBeChecked++;
				if(neededBlockCountToBeChecked >= 3){
					needHideLineOfSight = true;
					break;
				}
			}
			return needHideLineOfSight;
		}

		/// <summary>
		/// Adds at most 10 groups while the path is below MININUM_TOTAL_BLOCKS_COUNT. Each round
		/// tries a trick group when one is due, then a turning group with the environment's percent
		/// chance, then a plain random group with turning groups excluded.
		/// </summary>
		private void RefillPathWithNewBlocks(BlockPath blockPath){
			if(blockPath.GetTotalBlockCountBothActiveAndInactive() < MININUM_TOTAL_BLOCKS_COUNT){
				int count = 0;
				while(blockPath.GetTotalBlockCountBothActiveAndInactive() < MININUM_TOTAL_BLOCKS_COUNT&& count < 10){
					count++;
					PrefabBlockInfo info = blockPath.GetLastPrefabBlockInfo();
					int before = blockPath.GetTotalBlockCountBothActiveAndInactive();
					EDifficultyScore randomDifficultyScore = GetRandomDifficultyScore(blockPath);
					BlockInfo.EBlockCategory randomBlockCategory = GetRandomBlockCategory();
					PrefabBlockGroupInfo prefabBlockInfo = null;
						if(NeedToSpawnTrickBlock()){
							prefabBlockInfo = _prefabBlockManager.PickOnlyTrickBlockGroup(blockPath.GetLastPrefabBlockInfo(), randomDifficultyScore, randomBlockCategory);
							if(prefabBlockInfo != null){
								float nextPlayTimeTillNextCoin = GetNextPlayTimeTillNextTrickBlock();
								// Reschedules the next trick as now plus the new draw plus the
								// carried remainder, e.g. a draw of 35 with 20 carried gives 55,
								// and 60 − 35 = 25 is carried forward.
								_playedTimeForNextTrickBlock = _gameInformation.m_playedTime + nextPlayTimeTillNextCoin + _additionalTimeForNextTrickBlock;
								_additionalTimeForNextTrickBlock = m_maxPlayedTimeBeforeNextTrickBlock - nextPlayTimeTillNextCoin;
							}
						}

						// Integer Random.Range(0, 101) yields 0–100, so a percent of 30 passes on
						// 30 of the 101 values.
						if(prefabBlockInfo == null && Random.Range(0, 101) < _environmentManager.m_percentOfTurningBlock){
							prefabBlockInfo = _prefabBlockManager.PickOnlyTurningGroupBlock(info, randomDifficultyScore, randomBlockCategory);
						}

						if(prefabBlockInfo == null){
							// Exclusion is set only around this pick so that this fallback never
							// returns a turning group.
							_prefabBlockManager.AddExcludeAllTurningBlocks();
							prefabBlockInfo = _prefabBlockManager.RandomPickPrefabBlockGroupInfo(info, randomDifficultyScore, randomBlockCategory);
							_prefabBlockManager.RemoveExcludeAllTurningBlocks();
						}
					if(prefabBlockInfo != null){
						blockPath.AddNewGroupBlock(prefabBlockInfo);
					}
					if(prefabBlockInfo != null){
						// A trick group passes full bike speed and a scored non-trick group passes
						// 0 to OnSpawnObstacleBlock.
						if(prefabBlockInfo.m_difficultyScore>=EDifficultyScore.SCORE_1 || prefabBlockInfo.m_blockType == BlockInfo.EBlockType.TRICK){
							float playerBikeSpeedRatio = 0;
							if(prefabBlockInfo.m_blockType == BlockInfo.EBlockType.TRICK){
								playerBikeSpeedRatio = 1;
							}
							blockPath.OnSpawnObstacleBlock(_gameDifficultyInfo.m_currentBikeSpeed * playerBikeSpeedRatio);
						}
					}
					// Stops once the path ends in a branch point or when a round added no block,
					// so a failed pick does not loop.
					if(blockPath.IsLastBlockAlternativePath() ||
					   before == blockPath.GetTotalBlockCountBothActiveAndInactive()){
						break;
					}
				}
			}
		}

		/// <summary>
		/// Fresh list of lateral offsets handed to obstacle placement for each block.
		/// </summary>
		private List<int> CreateObstacleRandomIndexList(){
			List<int> indexList = new List<int>();
			indexList.Add(-1);
			indexList.Add(0);
			indexList.Add(1);
			return indexList;
		}

		private void GenerateItemsOnPath(BlockPath blockPath){
			_itemPlacementManager.GenerateItemsOnBlock(blockPath);
		}

		private void FillInGameObjectsToPath(BlockPath path){
			foreach(InstanceBlockInfo instanceBlockInfo in path.m_blockInstanceList){
				if(!(instanceBlockInfo.m_hasSpawnedObstacles)){
					FillInGameObjectsToBlock(instanceBlockInfo);
				}
			}
		}

		/// <summary>
		/// Places the block's regular obstacles and, while invincible without fast start, the extra
		/// invincible-mode obstacles, which are recorded so OnInvincibleEffectOff can destroy them.
		/// The flag stops Update from filling the block again.
		/// </summary>
		private void FillInGameObjectsToBlock(InstanceBlockInfo instanceBlockInfo){
			List<int> randomIndexList = CreateObstacleRandomIndexList();

			foreach(ObstacleMarkPos markPos in instanceBlockInfo.m_obstaclePoints){
				PlaceObstacle(markPos, randomIndexList);
			}
			if(_gameInformation.m_haveInvincibleEffect && !_gameInformation.m_haveFastStartEffect){
				randomIndexList = CreateObstacleRandomIndexList();
				foreach(ObstacleMarkPos markPos in instanceBlockInfo.m_obstaclePointsForInvincibleEffect){
					GameObject obstacle = PlaceObstacle(markPos, randomIndexList);
					instanceBlockInfo.m_obstaclesForInvincible.Add(obstacle);
				}
			}
			instanceBlockInfo.m_hasSpawnedObstacles = true;
		}

		/// <summary>
		/// Three cases. With branches, it refills the active main path and the active branches, and
		/// drops the branches once none holds a block. When the main path ends in a junction, it
		/// creates one 3-block branch per end transform. Otherwise it refills the main path.
		/// </summary>
		private void AddNewBlock(){
			if(HasAlternativePaths()){
				if(_mainBlockPath.m_active is bool && _mainBlockPath.m_active){
					RefillPathWithNewBlocks(_mainBlockPath);
				}
				if(_mainBlockPath.GetTotalBlockCountBothActiveAndInactive() > _mainBlockPath.m_activatedBlockCount){
					GenerateItemsOnPath(_mainBlockPath);
				}
				bool havePathToSpawn = false;
				foreach(BlockPath path in _alternativePathList){
					if(path.m_active is bool && path.m_active){
						RefillPathWithNewBlocks(path);
						GenerateItemsOnPath(path);
					}
					// A branch counts as spawnable if it holds any block, active or not.
					havePathToSpawn = havePathToSpawn || path.GetTotalBlockCountBothActiveAndInactive()>0;
				}
				if(!havePathToSpawn){
					_alternativePathList.Clear();
					_prefabBlockManager.RemoveExcludeAllTurningBlocks();
				}
			}
			else if(_mainBlockPath.IsLastBlockAlternativePath()){
				if(_mainBlockPath.GetTotalBlockCountBothActiveAndInactive() > _mainBlockPath.m_activatedBlockCount){
					GenerateItemsOnPath(_mainBlockPath);
				}
				int count = _mainBlockPath.m_blockInstanceList.Count;
				InstanceBlockInfo lastElement = _mainBlockPath.m_blockInstanceList[count-1];
				if(lastElement.IsJunction()){
					List<Transform> endTransList = lastElement.GetEndTransformList();
					foreach(Transform trans in endTransList){
						BlockPath blockPath = new BlockPath(_pool, trans, _graphicsSetting);
						blockPath.m_maximumNumOfInstanceBlocks = 3;
						blockPath.m_parentPath = _mainBlockPath;
						blockPath.m_active = true;
						_alternativePathList.Add(blockPath);
					}
					// The main path stops growing while branches exist, and turning groups stay
					// excluded until the branches are cleared.
					_mainBlockPath.m_active = false;
					_prefabBlockManager.AddExcludeAllTurningBlocks();
				}
			}
			else{
				RefillPathWithNewBlocks(_mainBlockPath);
				GenerateItemsOnPath(_mainBlockPath);
			}
		}
		
		/// <summary>
		/// Removes the first main-path block, then trims the branches' last blocks while the main
		/// path is active. With one block left on an inactive main path, a random branch is chosen;
		/// an empty list makes the range 0 and the choice does nothing.
		/// </summary>
		public void AddNewBlockThenRemoveLastBlock(){
			_mainBlockPath.RemoveFirstBlock();
			if(_mainBlockPath.m_active){
				foreach(BlockPath path in _alternativePathList){
					path.RemoveLastBlock();
				}
			}
			else if(_mainBlockPath.m_activatedBlockCount == 1){
				SelectAlternativePathWithIndex(Random.Range(0, _alternativePathList.Count));
			}
			AddNewBlock();
			InstanceBlockInfo checkBlockInfo = _mainBlockPath.m_firstInstanceBlock;
			// Signals a new environment only when the first main-path block changes category.
			if(checkBlockInfo != null && checkBlockInfo.m_blockCategory != _currentBlockCategoryPlayerIn){
				_currentBlockCategoryPlayerIn = checkBlockInfo.m_blockCategory;		
				_environmentManager.OnEnterNewEnvironment();
			}
		}

		/// <summary>
		/// Places with the ground mask, the obstacle layer and the obstacle tag.
		/// </summary>
		public GameObject PlaceObstacle(ObstacleMarkPos obstaclePositioning, List<int> randomIndexList){
			return _obstaclePlacementManager.PlaceObstacle(_groundMask, _obstacleLayerIndex, OBSTACLE_TAG, obstaclePositioning, randomIndexList);
		}
		private void OnSelectLeftJuctionPath(){
			SelectAlternativePathWithIndex(0);
		}

		private void OnSelectRightJuctionPath(){
			SelectAlternativePathWithIndex(1);
		}
		
		/// <summary>
		/// Only proceeds when the index is in range and every branch is still active, so a second
		/// selection after a choice is ignored. The main path's coin data is cleared, and the
		/// chosen exit's points are appended to the junction block and both splines with width 2.
		/// </summary>
		private void SelectAlternativePathWithIndex(int index){
			if(index <= _alternativePathList.Count -1){
				for(int i=0; i<_alternativePathList.Count; i++){
					if(!_alternativePathList[i].m_active){
						return;
					}
				}
				BlockPath pickedPath = _alternativePathList[index];
				_mainBlockPath.m_unusedCoinPoints.Clear();
				_mainBlockPath.m_coinCount = 0;
				_mainBlockPath.m_coinSpline.Clear();
				if(_mainBlockPath.m_blockInstanceList.Count > 0){
					InstanceBlockInfo junctionInstanceBlockInfo = _mainBlockPath.m_blockInstanceList[_mainBlockPath.m_blockInstanceList.Count - 1];
					List<Transform> transformList = _mainBlockPath.m_alternativePointsList[index];
					foreach(Transform trans in transformList){
						junctionInstanceBlockInfo.m_points.Add(trans);
						_mainBlockPath.m_roadSpline.AddPointWithWidth(trans.position, 2.0f);
						_mainBlockPath.m_safeRoadSpline.AddPointWithWidth(trans.position, 2.0f);
					}
					_mainBlockPath.m_alternativePointsList.Clear();
				}
				// Items are regenerated after each moved block, so coins follow the grown main
				// path.
				for(int i=0; i<pickedPath.m_blockInstanceList.Count; i++){
					_mainBlockPath.AddNewBlock(pickedPath.m_blockInstanceList[i]);
					GenerateItemsOnPath(_mainBlockPath);
				}
				_mainBlockPath.m_active = true;
				// The picked branch's list is cleared with false, after its blocks were moved to
				// the main path; the other branches are detached and deactivated, and their
				// unspawned blocks are dropped.
				pickedPath.ClearBlockList(false);
				pickedPath.m_active = false;
				pickedPath.m_parentPath = null;
				for(int i=0; i<_alternativePathList.Count; i++){
					if(i != index){
						_alternativePathList[i].m_parentPath = null;
						_alternativePathList[i].m_active = false;
						_alternativePathList[i].ClearAllUnspawnedBlocks();
					}
				}
			}
		}
		
		/// <summary>
		/// Clears the marks on the previous begin and end points before marking the points at
		/// index−1 and index; either may be null at the ends of the path.
		/// </summary>
		private void RefreshActiveSplinePoints(){
			int nextBlockIndex = GetBlockIndexFromPointIndex(m_currentPointIndex);
			if(nextBlockIndex != _currentBlockIndex){
				_currentBlockIndex = nextBlockIndex;
			}
			
			if(_beginCurrentSplinePoint != null){
				_beginCurrentSplinePoint.ResetState();
			}
			
			if(_endCurrentSplinePoint != null){
				_endCurrentSplinePoint.ResetState();
			}
			
			_beginCurrentSplinePoint = _mainBlockPath.GetSplinePoint(m_currentPointIndex - 1);
			_endCurrentSplinePoint = _mainBlockPath.GetSplinePoint(m_currentPointIndex);
			
			if(_beginCurrentSplinePoint != null){
				_beginCurrentSplinePoint.SetAsBeginCurrent();
			}
			
			if(_endCurrentSplinePoint != null){
				_endCurrentSplinePoint.SetAsEndCurrent();
			}
		}
		
		/// <summary>
		/// The window starts at the block that holds the point before the current one, clamped to
		/// 0, e.g. a head index of 4 covers blocks 4–6. Blocks still in the window stay active,
		/// blocks that left are deactivated, and new ones are activated.
		/// </summary>
		private void RefreshActiveBlockList(){
			int firstPointIndex = m_currentPointIndex - 1;
			int headIndex = _mainBlockPath.GetBlockIndexFromPointIndex(firstPointIndex);
			
			headIndex = Mathf.Max(headIndex, 0);
			
			List<InstanceBlockInfo> nextBlockList = new List<InstanceBlockInfo>();

			for(int i=0; i<NUM_ACTIVE_BLOCKS; i++){
				InstanceBlockInfo block = _mainBlockPath.GetBlockInstance(headIndex + i);
				if(block!=null){
					nextBlockList.Add(block);
				}
			}
			
			int j=0;
			while(j < _activeInstanceBlockList.Count){
				InstanceBlockInfo instanceBlock = _activeInstanceBlockList[j];
				if(nextBlockList.Contains(instanceBlock)){
					nextBlockList.Remove(instanceBlock);
					j++; //don't remove the block from the 'active' list
				}
				else{ //deactivate the block, remove it from the list
					instanceBlock.Deactivate();
					_activeInstanceBlockList.RemoveAt(j);
				}
			}
			for(int i=0; i<nextBlockList.Count; i++){
				InstanceBlockInfo blockToActivate = nextBlockList[i];
				blockToActivate.Activate();
				_activeInstanceBlockList.Add(blockToActivate);
			}
		}

		#region InnerMonoBehaviour
		/// <summary>
		/// Masks combine layer bits; for example, ground layer 8 and helper layer 9 give a ground
		/// mask of 768.
		/// </summary>
		void Awake(){
			_graphicsSetting = ApplicationFactory.GetGraphicSetting();
			_pool = new BlockPathPoolDecorator("BlockPathPool");

			_mainBlockPath = new BlockPath(_pool, _graphicsSetting);
			_mainBlockPath.m_active = true;
			_groundLayerIndex = LayerMask.NameToLayer(PLAYER_GROUND_LAYER_STR);
			_obstacleLayerIndex = LayerMask.NameToLayer(PLAYER_OBSTACLE_LAYER_STR);
			_unpassableObstacleLayerIndex = LayerMask.NameToLayer(PLAYER_UNPASSABLE_OBSTACLE_LAYER_STR);
			_obstacleMask =  (1 << _obstacleLayerIndex) | (1 << _unpassableObstacleLayerIndex);
			_triggerEventLayerIndex = LayerMask.NameToLayer(TRIGGER_EVENT_LAYER_STR);
			_itemLayerIndex = LayerMask.NameToLayer(ITEM_LAYER_STR);
			_invincibleHelperLayerIndex = LayerMask.NameToLayer(INVINCIBLE_HELPER_LAYER_STR);
			_groundMask = (1 << _groundLayerIndex) | (1 << _invincibleHelperLayerIndex);

			_activeInstanceBlockList = new List<InstanceBlockInfo>();
			_alternativePathList = new List<BlockPath>();

			_prefabBlockManager = new PrefabBlockManager();

			_itemPlacementManager = GetComponent(typeof(ItemPlacementManager)) as ItemPlacementManager;	

			foreach(GameObject prefab in m_startupBlockList){
				_prefabBlockManager.AddPrefab(prefab);
			}

			if(m_debugMode){
				if(m_debugBlockGroupList != null && m_debugBlockGroupList.Length > 0){
					foreach(GameObject prefab in m_debugBlockGroupList){
						_prefabBlockManager.AddGroupPrefab(prefab);
					}
				}
			}
			else{
				Object[] prefabs = Resources.LoadAll("BlockPrefabs");
				if(prefabs != null){
					// Only loaded prefabs that carry a BlockGroup component are registered.
					foreach(GameObject prefab in prefabs){
						BlockGroup group = prefab.GetComponent(typeof(BlockGroup)) as BlockGroup;
						if(group){
							_prefabBlockManager.AddGroupPrefab(prefab);
						}
					}
				}
			}
			// The pool is warmed after every prefab is registered, so it sees the full set.
			_pool.WarmUpPool(_prefabBlockManager);

			_obstaclePlacementManager = new ObstaclePlacementManager(m_obstacleTable);
		}
		
		// Use this for initialization
		void Start (){
			// Event callbacks are registered here, and _gameInformation is handed to the item
			// manager, so SetGameInformation must already have been called.
			InitializeEventClient();
			RegisterCallBackForEvent(new OnEventWithNoArgument(OnSelectLeftJuctionPath), EMTBEventType.JUNCTION_SELECT_LEFT);
			RegisterCallBackForEvent(new OnEventWithNoArgument(OnSelectRightJuctionPath), EMTBEventType.JUNCTION_SELECT_RIGHT);
			RegisterCallBackForVector3fEvent(new OnEventWithVector3Argument(OnItemsGeneratedOnSmashedRequest), EMTBEventType.GENERATE_ITEMS_ON_SMASHED);
			RegisterCallBackForEvent(new OnEventWithNoArgument(OnInvincibleEffectOn), EMTBEventType.INVINCIBLE_EFFECT_ON);
			RegisterCallBackForEvent(new OnEventWithNoArgument(OnInvincibleEffectOff), EMTBEventType.INVINCIBLE_EFFECT_OFF);
			RegisterCallBackForEvent(new OnEventWithNoArgument(OnTutorialEnd), EMTBEventType.TURTORIAL_SUCCESSFUL);
			RegisterCallBackForEvent(new OnEventWithNoArgument(OnCheckPointEnd), EMTBEventType.CHECK_POINT_END);
			RegisterCallBackForIntEvent(new OnEventWithIntArgument(OnCheckPointStart), EMTBEventType.CHECK_POINT_START);
			_itemPlacementManager.SetGameInformation(_gameInformation);
			_state = EState.INITIAILIZE;
		}

		private void OnCheckPointStart(int checkPointInt){
			_mainBlockPath.StartCheckPointMode();
		}

		private void OnCheckPointEnd(){
			_mainBlockPath.EndCheckPointMode();
		}

		/// <summary>
		/// Adds invincible-mode obstacles to every main-path block except the one the player is in.
		/// </summary>
		private void OnInvincibleEffectOn(){
			foreach(InstanceBlockInfo info in _mainBlockPath.m_blockInstanceList){
				if(info != m_currentInstantBlockInfo){
					List<int> randomIndexList = CreateObstacleRandomIndexList();
					foreach(ObstacleMarkPos markPos in info.m_obstaclePointsForInvincibleEffect){
						info.m_obstaclesForInvincible.Add(PlaceObstacle(markPos, randomIndexList));
					}
				}
			}
		}
		/// <summary>
		/// Destroys the invincible-mode obstacles on the main path and on every branch and empties
		/// their lists.
		/// </summary>
		private void OnInvincibleEffectOff(){
			foreach(InstanceBlockInfo info in _mainBlockPath.m_blockInstanceList){
				foreach(GameObject obj in info.m_obstaclesForInvincible){
					Destroy(obj);
				}
				info.m_obstaclesForInvincible.Clear();
			}
			foreach(BlockPath blockPath in _alternativePathList){
				foreach(InstanceBlockInfo info in blockPath.m_blockInstanceList){
					foreach(GameObject obj in info.m_obstaclesForInvincible){
						Destroy(obj);
					}
					info.m_obstaclesForInvincible.Clear();
				}
			}
		}

		/// <summary>
		/// Smashed items use the invincible skill's state and coin counts together with the current
		/// tangent direction and bike speed.
		/// </summary>
		private void OnItemsGeneratedOnSmashedRequest(Vector3 position){
			float playingSpeed;
			bool invincibleSkillIsActive;
			Dictionary<ItemCoin.ENutCoinType, int> numOfCoinsForEachEnum = new Dictionary<ItemCoin.ENutCoinType, int>();
			_gameInformation.m_skillManager.GetInvincibleSkillInfo(out playingSpeed, out invincibleSkillIsActive, numOfCoinsForEachEnum);
			_itemPlacementManager.GenerateItemsFromSmashed(position, _gameInformation.m_currentTangentDirection.normalized, _gameDifficultyInfo.m_currentBikeSpeed,
			                                               invincibleSkillIsActive, numOfCoinsForEachEnum);
		}

		/// <summary>
		/// Converts distance since the last obstacle into time, e.g. 60 units at speed 20 is 3
		/// seconds, which meets an interval of 2.5.
		/// </summary>
		private bool HaveToPickObstacleBlock(BlockPath blockPath){
			float timeSinceLastObstacle = blockPath.m_distanceSinceLastObstacle / _gameDifficultyInfo.m_currentBikeSpeed; 
			return (timeSinceLastObstacle >= _timeForNextObstacle);
		}

		// Update is called once per frame
		void Update (){
			// The first frame only switches to RUN; later frames update the main path and the
			// active branches and place obstacles into blocks that have none yet.
			switch(_state){
			case EState.INITIAILIZE:
				_state = EState.RUN;
				break;
			case EState.RUN:
				_mainBlockPath.Update();
				FillInGameObjectsToPath(_mainBlockPath);
				foreach(BlockPath path in _alternativePathList){
					if(path.m_active){
						path.Update();
						FillInGameObjectsToPath(path);
					}
				}
				break;
			}
			// Debug keys: N advances one block, R selects branch 0 and L selects branch 1.
			if(m_alllowDebugInput){
				if(Input.GetKeyDown(KeyCode.N)){
					AddNewBlockThenRemoveLastBlock();
				}
                else if(Input.GetKeyDown(KeyCode.R))
				{
					SelectAlternativePathWithIndex(0);
				}
				else if(Input.GetKeyDown(KeyCode.L))
				{
					SelectAlternativePathWithIndex(1);
				}
			}
		}
		#endregion
	}
}
