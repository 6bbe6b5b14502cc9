/*
 * Builds an endless road out of pooled block prefabs. Pending prefabs are queued one by one or in
 * groups, and InstiateBlocks (run from Update and OnFinishInitialized) spawns them from the
 * SpawnPool until m_maximumNumOfInstanceBlocks are live. Each new block is snapped onto the
 * previous block's end transform. While a block is added, its named child transforms are parsed
 * into road points, safe points, coin lines and obstacle marks. These extend a road spline, a
 * parallel safe-road spline and a list of lane-shifted coin positions, and a running left/right
 * turn state is updated. Blocks leave from the front through RemoveFirstBlock, which can save them
 * for checkpoint replay, and the Reconstruct methods despawn the live blocks, requeue them behind
 * new ones and rebuild everything from the begin transform.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.BikePlayer;
using Fenrivel.Utility;
using PathologicalGames;

namespace Fenrivel.Level
{
	public class BlockPath	
	{		
		/// <summary>
		/// Individual prefabs waiting to be spawned; GetNextBlockToBeCreated drains this list from
		/// the front before touching any group, and the Reconstruct methods refill it.
		/// </summary>
		private List<PrefabBlockInfo>		_usingBlockInfoList;
		/// <summary>
		/// Queued block groups; the front group hands out its blocks one at a time and is dropped
		/// once End() reports it finished.
		/// </summary>
		private List<PrefabBlockGroupInfo>	_usingBlockGroupInfoList;
		/// <summary>
		/// Scratch set of candidate coin lane indices in -1..1, cleared and refilled on every
		/// GetRandomOffset call.
		/// </summary>
		private HashSet<int>				_randomOffsetIndexSet;
		/// <summary>
		/// Distance mark set by OnSpawnObstacleBlock; m_distanceSinceLastObstacle measures
		/// m_totalDistance against it.
		/// </summary>
		private float						_lastObstacleDistanceStamp;
		/// <summary>
		/// Turn state advanced by AddNewBlock; while LEFT or RIGHT, _currentDirectionValue counts
		/// how far the road has turned that way and decays on straight blocks.
		/// </summary>
		private EDirectionType				_currentDirection;
		private float						_currentDirectionValue;
		/// <summary>
		/// Prefabs of blocks removed from the front while checkpoint mode is on, in removal order,
		/// so ReconstructPathWithCheckPointBlocks can spawn them again.
		/// </summary>
		private List<PrefabBlockInfo>		_savedCheckPointsBlocks;
		/// <summary>
		/// Every block is spawned from and despawned back into this pool, taken from the decorator
		/// at construction.
		/// </summary>
		private SpawnPool					_pool;
		private bool						_alreadyWarmingUp;
		private Fenrivel.Setting.GraphicsSetting _graphicsSetting;
		private static Dictionary<string, int> kk;
		
		//*************************************
		// Constructors
		//*************************************
		
		public BlockPath(BlockPathPoolDecorator poolDecorator, Fenrivel.Setting.GraphicsSetting graphicsSetting){
			// This constructor leaves m_beginTransform null, so the first spawned block is not
			// moved from where the pool placed it; later blocks snap to the previous block's end.
			_roadSpline 				= new RoadSpline();
			_coinSpline					= new CatmulSpline();
			_safeRoadSpline				= new RoadSpline();
			_unusedCoinPoints 			= new List<Vector3>();
			_usingBlockGroupInfoList	= new List<PrefabBlockGroupInfo>();
			_usingBlockInfoList			= new List<PrefabBlockInfo>();
			_savedCheckPointsBlocks		= new List<PrefabBlockInfo>();
			m_active					= true;
			_blockInstanceList 			= new List<InstanceBlockInfo>();
			m_beginTransform			= null;
			_currentDirection			= EDirectionType.DIRECT;
			_currentDirectionValue		= 0;
			m_randomCoinLineIndex		= 0;
			m_coinCount					= 0;
			m_maximumNumOfInstanceBlocks = 5;
			m_checkPointModeEnabled		= false;
			_randomOffsetIndexSet		= new HashSet<int>();
			_pool = poolDecorator.m_spawnPool;
			_graphicsSetting = graphicsSetting;
		}
		
		/// <summary>
		/// Unlike the other constructor, this one does not set m_maximumNumOfInstanceBlocks, so it
		/// stays 0 and InstiateBlocks spawns nothing until a caller sets it. The direction starts
		/// at the enum default DIRECT with value 0.
		/// </summary>
		public BlockPath(BlockPathPoolDecorator poolDecorator, Transform beginTransform, Fenrivel.Setting.GraphicsSetting graphicsSetting){
			_roadSpline 				= new RoadSpline();
			_coinSpline					= new CatmulSpline();
			_safeRoadSpline				= new RoadSpline();
			_unusedCoinPoints 			= new List<Vector3>();
			m_active 					= true;
			_blockInstanceList 			= new List<InstanceBlockInfo>();
			_usingBlockGroupInfoList	= new List<PrefabBlockGroupInfo>();	
			_usingBlockInfoList			= new List<PrefabBlockInfo>();
			m_beginTransform			= beginTransform;
			_savedCheckPointsBlocks		= new List<PrefabBlockInfo>();
			_randomOffsetIndexSet		= new HashSet<int>();
			m_coinCount					= 0;
			m_needToSpawnTrickBlock		= false;
			_pool = poolDecorator.m_spawnPool;
			_graphicsSetting = graphicsSetting;
		}		
		
		//*************************************
		// Properties
		//*************************************		
		
		public bool						m_active						{ get; set; }
		/// <summary>
		/// When set, GetLastPrefabBlockInfo and the block totals fall back to or add in the parent,
		/// and OffsetingCoinPositions produces no coins for this path.
		/// </summary>
		public BlockPath				m_parentPath					{ get; set; }
		public int						m_maximumNumOfInstanceBlocks	{ get; set; }

		/// <summary>
		/// Alternative route points parsed from children named PointA_B: list A-1 holds the route,
		/// slot B-1 the point. It is built lazily, shared by all blocks of this path, and not
		/// cleared by ClearBlockList or Reset.
		/// </summary>
		private List<List<Transform>> _alternativePointsList;
		public List<List<Transform>>	m_alternativePointsList			{ get { return _alternativePointsList; } private set { _alternativePointsList = value; } }
		public bool						m_needToSpawnTrickBlock			{ get; private set; }

		private List<InstanceBlockInfo>	_blockInstanceList;
		public List<InstanceBlockInfo> m_blockInstanceList{ get { return _blockInstanceList; } }

		public InstanceBlockInfo		m_lastInstanceBlock				{ get { if (m_blockInstanceList.Count > 0) { return m_blockInstanceList[m_blockInstanceList.Count - 1]; } else { return null; } } }
		public InstanceBlockInfo		m_firstInstanceBlock			{ get { if (m_blockInstanceList.Count > 0) { return m_blockInstanceList[0]; } else { return null; } } }

		private RoadSpline _roadSpline;
		public RoadSpline m_roadSpline		{ get { return _roadSpline; } }
		
		private RoadSpline _safeRoadSpline;
		public RoadSpline m_safeRoadSpline	{ get { return _safeRoadSpline; } }
		
		private CatmulSpline _coinSpline;
		public CatmulSpline m_coinSpline	{ get { return _coinSpline; } }

        /// <summary>
        /// World positions for coins, filled by OffsetingCoinPositions with the lane offset already
        /// applied.
        /// </summary>
        private List<Vector3> _unusedCoinPoints;
		public List<Vector3> m_unusedCoinPoints	{ get { return _unusedCoinPoints; } }
		
		/// <summary>
		/// Grows only in AddNewGroupBlock when a SCORE_0 group is queued, so it counts queued
		/// rather than spawned distance.
		/// </summary>
		public float					m_totalDistance					{ get; private set; }
		/// <summary>
		/// Negative right after OnSpawnObstacleBlock: with m_totalDistance 100 and a buffer of 30,
		/// the stamp is 130, giving -30 until 30 more distance is queued.
		/// </summary>
		public float					m_distanceSinceLastObstacle		{ get { return m_totalDistance - _lastObstacleDistanceStamp; } }
		
		public int						m_coinCount						{ get; set; }
		
		public void GetDirectionInfo(out EDirectionType direction, out float directionValue) {
			direction = _currentDirection;
			directionValue = _currentDirectionValue;
		}

		public Transform				m_beginTransform				{ get; private set; }
		public int						m_randomCoinLineIndex			{ get; set; }

		/// <summary>
		/// End transforms of the newest live block; the private AddNewBlock snaps the next block
		/// onto the first of them. Null when no block is live.
		/// </summary>
		public List<Transform>			m_endTransfrom					{ get { if (_blockInstanceList.Count > 0) { return _blockInstanceList[_blockInstanceList.Count - 1].GetEndTransformList(); } else { return null; } } }
		
		public int						m_activatedBlockCount			{ get { return _blockInstanceList.Count; } }
		
		public bool						m_checkPointModeEnabled			{ get; private set; }		
		
		/// <summary>
		/// From now on, blocks removed by RemoveFirstBlock are recorded; any earlier saved blocks
		/// are discarded.
		/// </summary>
		public void StartCheckPointMode() {
			m_checkPointModeEnabled = true;
			_savedCheckPointsBlocks.Clear();
		}
		
		public void EndCheckPointMode() {
			m_checkPointModeEnabled = false;
			_savedCheckPointsBlocks.Clear();
		}
		
		/// <summary>
		/// Drops every queued group whose m_countLeft is at least m_count. Removing by index
		/// without advancing keeps the scan correct as the list shrinks. Dropping a TRICK group
		/// raises m_needToSpawnTrickBlock, which AddNewGroupBlock lowers when the next TRICK group
		/// is queued.
		/// </summary>
		public void ClearAllUnspawnedBlocks() {
			int idx = 0;
			while (idx < _usingBlockGroupInfoList.Count) {
				if (_usingBlockGroupInfoList[idx].m_countLeft >= _usingBlockGroupInfoList[idx].m_count) {
					PrefabBlockGroupInfo blockGroupInfo = _usingBlockGroupInfoList[idx];
					// spawn trick block if necessary
					if (blockGroupInfo != null && blockGroupInfo.m_blockType == BlockInfo.EBlockType.TRICK) {
						m_needToSpawnTrickBlock = true;
					}
					_usingBlockGroupInfoList.RemoveAt(idx);
				} else {
					idx++;
				}
			}
		}
		
		public void PrintAllBlockNameInUsingList() {
			Debug.Log ("---- All Block Group In Path ----");
			foreach(PrefabBlockGroupInfo blockGroup in _usingBlockGroupInfoList) {
				Debug.Log(blockGroup.m_gameObject.name);
			}
			Debug.Log ("----------------------------------");
		}
		
		/// <summary>
		/// True when the block that GetLastPrefabBlockInfo reports is a JUNCTION; false when it
		/// reports none.
		/// </summary>
		public bool IsLastBlockAlternativePath() {
			if (GetLastPrefabBlockInfo() == null)
				return false;			
			return (GetLastPrefabBlockInfo().m_blockType == BlockInfo.EBlockType.JUNCTION);
		}
		
		/// <summary>
		/// Indices at or past the live block count return false.
		/// </summary>
		public bool IsBlockIndexAJunction(int index) {
			if (index < _blockInstanceList.Count) {
				return _blockInstanceList[index].IsJunction();
			}
			return false;
		}
		
		public InstanceBlockInfo GetBlockInstance(int index) {
			return (index >= 0 && index < _blockInstanceList.Count) ? _blockInstanceList[index] : null;	
		}
		
		/// <summary>
		/// Treats pointIndex as a position in the concatenation of all live blocks' m_points, in
		/// list order. With blocks of 3 and 4 points, index 5 skips the first block (5-3=2) and
		/// returns point 2 of the second block. Returns null for negative or past-the-end indices,
		/// or when that transform has no SplinePoint.
		/// </summary>
		public SplinePoint GetSplinePoint(int pointIndex) {
			if (pointIndex >= 0) {
				for(int i = 0; i < _blockInstanceList.Count; i++) {
					InstanceBlockInfo blockInstance = _blockInstanceList[i];	
					if (pointIndex < blockInstance.m_points.Count) {
						Transform pointTransform = blockInstance.m_points[pointIndex];
						return (SplinePoint)pointTransform.GetComponent(typeof(SplinePoint));	
					}
					pointIndex -= blockInstance.m_points.Count;	
				}
			}
			return null;
		}
		
		/// <summary>
		/// Same walk as GetSplinePoint, but it subtracts first. With blocks of 3 and 4 points,
		/// index 5 becomes 2 after block 0 and -2 after block 1, so block 1 is returned.
		/// </summary>
		public InstanceBlockInfo GetBlockFromPointIndex(int index) {
			if (index >= 0) {
				for(int i = 0; i < _blockInstanceList.Count; i++) {
					index -= _blockInstanceList[i].m_points.Count;
					if (index < 0) {
						return _blockInstanceList[i];	
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Index form of GetBlockFromPointIndex; returns -1 when the point lies outside every live
		/// block.
		/// </summary>
		public int GetBlockIndexFromPointIndex(int index) {
			if (index >= 0) {
				for(int i = 0; i < _blockInstanceList.Count; i++) {
					index -= _blockInstanceList[i].m_points.Count;
					if (index < 0) {
						return i;	
					}
				}
			}
			return -1;	
		}
		
		//*************************************
		// Methods
		//*************************************		
		public void Reset() {
			ClearBlockList(true);
			m_active = true;
			m_checkPointModeEnabled = false;
			m_needToSpawnTrickBlock = false;
			_lastObstacleDistanceStamp = 0;
			m_totalDistance = 0;
		}
		
		/// <summary>
		/// With false, the spawned instances stay in the scene and are only forgotten by this path;
		/// with true they go back to the pool first. Both splines, both queues and the coin data
		/// are emptied either way.
		/// </summary>
		public void ClearBlockList(bool destroyInstances) {
			if (destroyInstances) {
				foreach(InstanceBlockInfo blockInstanceInfo in _blockInstanceList) 
				{
					_pool.Despawn(blockInstanceInfo.m_blockTransform);
					blockInstanceInfo.m_instance = null;
				}
			}
			_roadSpline.Clear();
			_safeRoadSpline.Clear();
			_blockInstanceList.Clear();
			_usingBlockGroupInfoList.Clear();
			_usingBlockInfoList.Clear();
			_unusedCoinPoints.Clear();
			_coinSpline.Clear();
		}
		
		/// <summary>
		/// Moves the obstacle mark ahead of the current distance by the buffer; see
		/// m_distanceSinceLastObstacle.
		/// </summary>
		public void OnSpawnObstacleBlock(float nextObstacleSpawnedBuffer) {
			_lastObstacleDistanceStamp = m_totalDistance + nextObstacleSpawnedBuffer;
		}
		
		/// <summary>
		/// Pops the newest block and trims its nodes from the end of both splines. It removes one
		/// road node per entry in m_points. On the safe spline it removes one node per safe point,
		/// or per road point when the block had none, following the same rule AddNewBlock uses to
		/// pick the safe spline's points.
		/// </summary>
		public void RemoveLastBlock() {
			if (_blockInstanceList.Count > 0) {
				
				InstanceBlockInfo blockInstance = _blockInstanceList[_blockInstanceList.Count - 1];
				
				_blockInstanceList.RemoveAt(_blockInstanceList.Count - 1);
				
				
				for(int i = 0; i < blockInstance.m_points.Count; i++) {
					_roadSpline.Remove(_roadSpline.m_nodeCount - 1);
				}
				if (blockInstance.m_safePoints.Count > 0) {
					for(int i = 0; i < blockInstance.m_safePoints.Count; i++) {
						_safeRoadSpline.Remove(_safeRoadSpline.m_nodeCount - 1);
					}	
				} else {
					for(int i = 0; i < blockInstance.m_points.Count; i++) {
						_safeRoadSpline.Remove(_safeRoadSpline.m_nodeCount - 1);
					}						
				}
				
				_pool.Despawn(blockInstance.m_blockTransform);
				blockInstance.m_instance = null;
			}
		}
		
		/// <summary>
		/// Finds the first live JUNCTION block and drops blocks from the front up to it; when there
		/// is none, the path is left untouched.
		/// </summary>
		public void RemoveBlocksTillAlternativePath() {
			bool foundJunction = false;
			int indexOfFirstJunction = 0;
			for (int i = 0; i < _blockInstanceList.Count; i++) {
				if (_blockInstanceList[i].m_blockType == BlockInfo.EBlockType.JUNCTION) {
					foundJunction = true;
					indexOfFirstJunction = i;
					break;
				}
			}
			
			if (foundJunction) {
				// The loop uses <=, so the first junction block is despawned too. The spline nodes
				// of each removed block go with it, as in RemoveFirstBlock.
				for (int i = 0; i <= indexOfFirstJunction; i++) {
						
					// The index is fixed at 0: each pass removes the current front block, so the
					// list shifts under the loop.
					InstanceBlockInfo removingBlockInstance = _blockInstanceList[0];
					
					for(int j = 0; j < removingBlockInstance.m_points.Count; j++) {
						_roadSpline.Remove(0);
					}
					if (removingBlockInstance.m_safePoints.Count > 0) {
						for(int j = 0; j < removingBlockInstance.m_safePoints.Count; j++) {
							_safeRoadSpline.Remove(0);
						}
					} else {
						for(int j = 0; j < removingBlockInstance.m_points.Count; j++) {
							_safeRoadSpline.Remove(0);
						}
					}
					_pool.Despawn(removingBlockInstance.m_blockTransform);
					removingBlockInstance.m_instance = null;
					_blockInstanceList.RemoveAt(0);
					
					Debug.Log ("RemoveBlocksTillAlternativePath : index = " + i);
				}
			}
		}
		
		/// <summary>
		/// Drops the blocks before the first JUNCTION, keeping the junction itself, and then
		/// rebuilds. The appended group's blocks are queued first and the surviving live blocks'
		/// prefabs after them; every live block is despawned and the splines and coin data are
		/// cleared. Because the block list is then empty, InstiateBlocks anchors the first new
		/// block at m_beginTransform, not at the old road's end.
		/// </summary>
		public void ReconstructAlternativePathStartWithSafeBlocks(PrefabBlockGroupInfo appendingBlockGroupInfo) {
			
			bool foundJunction = false;
			int indexOfFirstJunction = 0;
			for (int i = 0; i < _blockInstanceList.Count; i++) {
				if (_blockInstanceList[i].m_blockType == BlockInfo.EBlockType.JUNCTION) {
					foundJunction = true;
					indexOfFirstJunction = i;
					break;
				}
			}
			
			if (foundJunction) {
				// Splines are not trimmed here because they are cleared wholesale below.
				for (int i = 0; i < indexOfFirstJunction; i++) {
						
					InstanceBlockInfo removingBlockInstance = _blockInstanceList[0];
					
					_pool.Despawn(removingBlockInstance.m_blockTransform);
					removingBlockInstance.m_instance = null;
					_blockInstanceList.RemoveAt(0);
				}
			}
			
			// Drains the group until it yields null. Entries already waiting in
			// _usingBlockInfoList stay ahead of these, and that whole list is spawned before any
			// queued group.
			for(PrefabBlockInfo pb = appendingBlockGroupInfo.GetNextPrefabBlockInfo(); pb != null; pb = appendingBlockGroupInfo.GetNextPrefabBlockInfo()) {
				_usingBlockInfoList.Add(pb);	
			}
			
			// push back current blocks
			foreach(InstanceBlockInfo blockInstance in _blockInstanceList) {
				_usingBlockInfoList.Add(blockInstance.m_prefabBlockInfo);
			}
			
			// remove and add current blocks
			foreach(InstanceBlockInfo blockInstance in _blockInstanceList) {
				_pool.Despawn(blockInstance.m_blockTransform);
				blockInstance.m_instance = null;
			}

			_roadSpline.Clear();
			_safeRoadSpline.Clear();
			_blockInstanceList.Clear();
			_unusedCoinPoints.Clear();
			_coinSpline.Clear();
			
			// Spawns at most 10 blocks now, up to m_maximumNumOfInstanceBlocks; the rest of the
			// requeued list follows on later Update calls.
			InstiateBlocks();
		}
		
		/// <summary>
		/// Drops the block holding splinePointIndex and all blocks before it, then keeps dropping
		/// front blocks until one has SCORE_0 difficulty. The rest are rebuilt behind the appended
		/// group as in ReconstructAlternativePathStartWithSafeBlocks. With blocks of 3 and 4
		/// points, index 5 maps to block 1, so two blocks go first. An index outside the live
		/// points gives -1, which skips the first removal.
		/// </summary>
		public void ReconstructPathStartWithSafeBlocks(PrefabBlockGroupInfo appendingBlockGroupInfo, int splinePointIndex) {
			int indexOfBlockInstance = GetBlockIndexFromPointIndex(splinePointIndex);
			for (int i = 0; i <= indexOfBlockInstance; i++) {
				if (_blockInstanceList.Count > 0) {
					InstanceBlockInfo removingBlockInstance = _blockInstanceList[0];
					
					_pool.Despawn(removingBlockInstance.m_blockTransform);
					removingBlockInstance.m_instance = null;
					_blockInstanceList.RemoveAt(0);
				}
			}
			
			// Remove all blocks with specifically difficulty until hit a exploding area
			for(int i = 0; i < _blockInstanceList.Count;) {
				// Only the front block is checked each time, and the loop stops at the first
				// SCORE_0-difficulty block. The loop variable is never raised, because the list
				// shrinks instead.
				if (_blockInstanceList[0].m_difficulty != EDifficultyScore.SCORE_0) {
					InstanceBlockInfo removingBlockInstance = _blockInstanceList[0];

					_pool.Despawn(removingBlockInstance.m_blockTransform);
					removingBlockInstance.m_instance = null;
					_blockInstanceList.RemoveAt(0);
				} else {
					break;	
				}
			}
			
			for(PrefabBlockInfo pb = appendingBlockGroupInfo.GetNextPrefabBlockInfo(); pb != null; pb = appendingBlockGroupInfo.GetNextPrefabBlockInfo()) {
				_usingBlockInfoList.Add(pb);	
			}			
			
			// push back current blocks
			foreach(InstanceBlockInfo blockInstance in _blockInstanceList) {
				_usingBlockInfoList.Add(blockInstance.m_prefabBlockInfo);
			}
			
			// remove and add current blocks
			foreach(InstanceBlockInfo blockInstance in _blockInstanceList) 
			{
				_pool.Despawn(blockInstance.m_blockTransform);
				blockInstance.m_instance = null;
			}
			
			_roadSpline.Clear();
			_safeRoadSpline.Clear();
			_blockInstanceList.Clear();
			_unusedCoinPoints.Clear();
			_coinSpline.Clear();
			
			InstiateBlocks();
		}
		
		/// <summary>
		/// Queues the blocks saved by RemoveFirstBlock ahead of the live blocks and rebuilds from
		/// m_beginTransform, so the road restarts from the first block removed since checkpoint
		/// mode began. Checkpoint mode stays on, with an empty saved list.
		/// </summary>
		public void ReconstructPathWithCheckPointBlocks() {
			// push back all CheckpointBlocks
			foreach(PrefabBlockInfo pb in _savedCheckPointsBlocks) {
				_usingBlockInfoList.Add(pb);	
			}
			// push back current blocks
			foreach(InstanceBlockInfo blockInstance in _blockInstanceList) {
				_usingBlockInfoList.Add(blockInstance.m_prefabBlockInfo);
			}
			_savedCheckPointsBlocks.Clear();

			
			// remove and add current blocks
			foreach(InstanceBlockInfo blockInstance in _blockInstanceList) 
			{
				_pool.Despawn(blockInstance.m_blockTransform);
				blockInstance.m_instance = null;
			}
			
			_roadSpline.Clear();
			_safeRoadSpline.Clear();
			_blockInstanceList.Clear();
			_unusedCoinPoints.Clear();
			_coinSpline.Clear();
			
			InstiateBlocks();
		}
		
		/// <summary>
		/// Front counterpart of RemoveLastBlock: spline nodes are removed at index 0 with the same
		/// counts.
		/// </summary>
		public void RemoveFirstBlock() {
			if (_blockInstanceList.Count > 0) {
				InstanceBlockInfo removingBlockInstance = _blockInstanceList[0];

				_blockInstanceList.RemoveAt(0);
				
				for(int i = 0; i < removingBlockInstance.m_points.Count; i++) {
					_roadSpline.Remove(0);
				}				
				if (removingBlockInstance.m_safePoints.Count > 0) {
					for(int i = 0; i < removingBlockInstance.m_safePoints.Count; i++) {
						_safeRoadSpline.Remove(0);
					}	
				} else {
					for(int i = 0; i < removingBlockInstance.m_points.Count; i++) {
						_safeRoadSpline.Remove(0);
					}						
				}
				

				// save first block
				if (m_checkPointModeEnabled) {
					_savedCheckPointsBlocks.Add(removingBlockInstance.m_prefabBlockInfo);
				}
				
				// Despawns through the block record, which was built with this path's pool.
				removingBlockInstance.Despawn();

			}
		}
		
		/// <summary>
		/// Answers with the last block of the newest queued group. Without queued groups it asks
		/// the parent path, and only a path with neither returns its newest live block's prefab.
		/// Blocks in _usingBlockInfoList are not considered.
		/// </summary>
		public PrefabBlockInfo GetLastPrefabBlockInfo() {
			if (_usingBlockGroupInfoList.Count > 0) {
				PrefabBlockGroupInfo blockGroupInfo = _usingBlockGroupInfoList[_usingBlockGroupInfoList.Count - 1];
				return blockGroupInfo.m_lastBlockInfo;
				}
			if (m_parentPath != null) {
				return m_parentPath.GetLastPrefabBlockInfo();
			}

			if (m_lastInstanceBlock != null) {
				return m_lastInstanceBlock.m_prefabBlockInfo;	
			}
			
			return null;
		}
		
		/// <summary>
		/// Counts live blocks here and in every ancestor path.
		/// </summary>
		public int GetTotalActiveBlocks() {
			int total = m_activatedBlockCount;
			if (m_parentPath != null) {
				total += m_parentPath.GetTotalActiveBlocks();	
			}
			return total;
		}
		
		/// <summary>
		/// Sums the blocks still left in queued groups, here and in ancestors; individually queued
		/// prefabs are not counted.
		/// </summary>
		public int GetTotalInactiveBlock() {
			int total = 0;
			for(int i = 0; i < _usingBlockGroupInfoList.Count; i++) {
				total += _usingBlockGroupInfoList[i].m_countLeft;	
			}
			if (m_parentPath != null) {
				total += m_parentPath.GetTotalInactiveBlock();	
			}
			
			return total;
		}
		
		/// <summary>
		/// Like GetTotalInactiveBlock, plus live blocks and individually queued prefabs, summed up
		/// the parent chain.
		/// </summary>
		public int GetTotalBlockCountBothActiveAndInactive() {
			int total = m_activatedBlockCount + _usingBlockInfoList.Count;
			for(int i = 0; i < _usingBlockGroupInfoList.Count; i++) {
				total += _usingBlockGroupInfoList[i].m_countLeft;	
			}
			if (m_parentPath != null) {
				total += m_parentPath.GetTotalBlockCountBothActiveAndInactive();	
			}
			
			return total;
		}
		
		/// <summary>
		/// Individually queued prefabs take priority over groups. The front group is removed when
		/// End() is true after a block is taken from it. The result may be null, in which case
		/// CreateNextBlock does nothing.
		/// </summary>
		private PrefabBlockInfo GetNextBlockToBeCreated() {
			PrefabBlockInfo nextPrefabBlockInfo = null;
			if (_usingBlockInfoList.Count > 0) {
				nextPrefabBlockInfo = _usingBlockInfoList[0];
				_usingBlockInfoList.RemoveAt(0);
			} else if (_usingBlockGroupInfoList.Count > 0) {	
				PrefabBlockGroupInfo blockGroupInfo = _usingBlockGroupInfoList[0];
				nextPrefabBlockInfo = blockGroupInfo.GetNextPrefabBlockInfo();
				if (blockGroupInfo.End()) {
					_usingBlockGroupInfoList.RemoveAt(0);	
				} 
			} 
			return nextPrefabBlockInfo;
		}
		
		public void CreateNextBlock() {
			PrefabBlockInfo nextPrefabBlockInfo = GetNextBlockToBeCreated();

			if (nextPrefabBlockInfo != null) {
				AddNewBlock(nextPrefabBlockInfo, true);				
			}
		}

		
		/// <summary>
		/// Queues a group for spawning; queuing a TRICK group clears m_needToSpawnTrickBlock.
		/// </summary>
		public void AddNewGroupBlock(PrefabBlockGroupInfo groupBlockInfo) {
			// Only SCORE_0-difficulty groups add to the total distance.
			if (groupBlockInfo.m_difficultyScore == EDifficultyScore.SCORE_0) {
				m_totalDistance += groupBlockInfo.m_distance;			
			}
			
			if (groupBlockInfo.m_blockType == BlockInfo.EBlockType.TRICK) {
				m_needToSpawnTrickBlock = false;
			}
			
			_usingBlockGroupInfoList.Add(groupBlockInfo);
		}

		// ****************************************************************
		// Addinging Block
		// ****************************************************************	
		private int GetRandomOffset(SplinePoint.EOffsetRandomType randomType, int currentIdx) {
			_randomOffsetIndexSet.Clear();
			_randomOffsetIndexSet.Add(currentIdx);
			_randomOffsetIndexSet.Add(Mathf.Max(currentIdx - 1, -1));
			_randomOffsetIndexSet.Add(Mathf.Min(currentIdx + 1, 1));
	
			switch (randomType)
			{
			case SplinePoint.EOffsetRandomType.EORT_3_NO_LEFT:
				// remove left
				_randomOffsetIndexSet.Remove(1);
				break;
				
			case SplinePoint.EOffsetRandomType.EORT_3_NO_CENTER:
				// remove center
				_randomOffsetIndexSet.Remove(0);
				break;
				
			case SplinePoint.EOffsetRandomType.EORT_3_NO_RIGHT:
				// remove right
				_randomOffsetIndexSet.Remove(-1);
				break;
			}

			// Integer Random.Range excludes the upper bound, so key is a valid position in the
			// set.
			int key = UnityEngine.Random.Range(0, _randomOffsetIndexSet.Count);
			foreach (int value in _randomOffsetIndexSet) {
				if (key == 0) {
					return value;	
				}
				key--;
			}
			return 0;			
		}
		
		/// <summary>
		/// Copies a coin line into _unusedCoinPoints, shifting the whole line sideways by one lane
		/// choice. It needs at least two points to get a direction and runs only on a path without
		/// a parent. Width and whether random shifting is allowed come from the second point's
		/// SplinePoint; FIXED_COIN types keep offset 0.
		/// </summary>
		private void OffsetingCoinPositions(List<Transform> coinPoints, bool canOffset) {
			if (coinPoints.Count >= 2 && m_parentPath == null) {
				// Setup coin Param
				Vector3 coinPosition = coinPoints[0].position;
				float 	width = 2.0f;
				bool 	canRandom = true;
				SplinePoint splinePoint = coinPoints[1].GetComponent(typeof(SplinePoint)) as SplinePoint;
				if (splinePoint != null) {
					width = splinePoint.m_width;
					canRandom = (
						splinePoint.m_pointType != SplinePoint.EPointType.FIXED_COIN && 
						splinePoint.m_pointType != SplinePoint.EPointType.FIXED_COIN_2X_HEIGHT);
				}
				
				Vector3 	forwardVector = coinPoints[1].position - coinPosition;
				forwardVector.Normalize();
				
				// With forward along +z, this cross product is (-1, 0, 0), so a positive lane
				// index moves coins toward -x, the lane GetRandomOffset calls left.
				Vector3 	rightVector = Vector3.Cross(forwardVector, Vector3.up);
				float 	offset = 0f;
				
				if (canRandom && canOffset) {			
					int rd = GetRandomOffset(splinePoint.m_offsetRandomType, m_randomCoinLineIndex);
					
					m_randomCoinLineIndex = rd;
					// The offset is half the road width per lane: width 4 and lane -1 give an
					// offset of -2.
					offset = m_randomCoinLineIndex * width * 0.5f;
				}	
				
				foreach(Transform coinPoint in coinPoints) {
					_unusedCoinPoints.Add(coinPoint.position + rightVector * offset);
				}
			}
		}
		
		/// <summary>
		/// Appends a parsed block. Its points extend the road spline, with the width from
		/// SplinePoint or else 2. Its safe points, or its road points if it has none, extend the
		/// safe spline. Its CL_1 coin line becomes coin positions, and the turn state advances.
		/// Null point transforms are skipped.
		/// </summary>
		public void AddNewBlock(InstanceBlockInfo blockInstance) {	
			bool blockHasSafePointInfo = (blockInstance.m_safePoints.Count > 0);
			if (blockHasSafePointInfo) {
				foreach(Transform safePoint in blockInstance.m_safePoints) {
					if (safePoint != null) {								
						SplinePoint safeSplinePoint = (SplinePoint)safePoint.GetComponent(typeof(SplinePoint));
						if (safeSplinePoint != null) {
							_safeRoadSpline.AddPointWithWidth(safePoint.position, safeSplinePoint.m_width);
						} else {
							_safeRoadSpline.AddPointWithWidth(safePoint.position, 2.0f);
						}
					}
				}
			}

			foreach(Transform point in blockInstance.m_points) {
				if (point != null) {
					SplinePoint splinePoint = (SplinePoint)point.GetComponent(typeof(SplinePoint));
					if (splinePoint != null) {
						_roadSpline.AddPointWithWidth(point.position, splinePoint.m_width);
						if (!blockHasSafePointInfo) {
							_safeRoadSpline.AddPointWithWidth(point.position, splinePoint.m_width);
						}
					} else {
						_roadSpline.AddPointWithWidth(point.position, 2.0f);
						if (!blockHasSafePointInfo) {
							_safeRoadSpline.AddPointWithWidth(point.position, 2.0f);
						}
					}					
				}
			}

			// Only coin line CL_1 is turned into coin points. Turning blocks keep their coins on
			// the center lane.
			foreach(var item in blockInstance.m_coinLines) {
				if (item.Key == SplinePoint.ECoinLineNo.CL_1) {
					OffsetingCoinPositions(item.Value, !BlockInfo.IsTurningBlock(blockInstance.m_blockType));
				}
			}
			
			// update current block direction
			{
				// A turn in the current direction adds 1, a turn the other way switches direction
				// with value 1, and a straight block decays the value by 0.25. One left turn
				// followed by four straight blocks goes 1, 0.75, 0.5, 0.25, 0 and returns to
				// DIRECT; quarter steps are exact in floating point, so the equality test is met.
				// JUNCTION has no case, so that state is not changed here.
				switch (_currentDirection) {
					case EDirectionType.LEFT:
					{
						if (blockInstance.IsLeftTurn()) {
							_currentDirectionValue++;	
						}
						else if (blockInstance.IsRightTurn()) {
							_currentDirection = EDirectionType.RIGHT;
							_currentDirectionValue = 1f;	
						}
						else {
							_currentDirectionValue -= 0.25f;	
						}
						if (_currentDirectionValue == 0f) {
							_currentDirection = EDirectionType.DIRECT;	
						}
						break;
					}
					case EDirectionType.RIGHT:
					{
						if (blockInstance.IsRightTurn()) {
							_currentDirectionValue++;	
						}
						else if (blockInstance.IsLeftTurn()) {
							_currentDirection = EDirectionType.LEFT;
							_currentDirectionValue = 1;	
						}
						else {
							_currentDirectionValue -= 0.25f;	
						}
						if (_currentDirectionValue == 0f) {
							_currentDirection = EDirectionType.DIRECT;	
						}
						break;
					}
					case EDirectionType.DIRECT:
					{
						if (blockInstance.IsRightTurn()) {
							_currentDirection = EDirectionType.RIGHT;
							_currentDirectionValue =  1f;
						}
						else if (blockInstance.IsLeftTurn()) {
							_currentDirection = EDirectionType.LEFT;
							_currentDirectionValue =  1f;
						}
						break;
					}
				}
			}

			_blockInstanceList.Add(blockInstance);
			
			// Resets the lane, so the next block's coin line chooses from all three lanes around
			// the centre.
			m_randomCoinLineIndex = 0;
		}		
		

		/// <summary>
		/// Takes an instance from the pool, resets it and enables the objects for the current
		/// graphics level before parsing. It optionally starts the fade-in and returns the record
		/// added to the path.
		/// </summary>
		public InstanceBlockInfo AddNewBlock(PrefabBlockInfo prefabBlockInfo, bool startFadeIn) {
			var blockTransform = _pool.Spawn(prefabBlockInfo.m_prefabTransform);
			GameObject blockObject = blockTransform.gameObject;
            var blockInfo = blockObject.GetComponent(typeof(BlockInfo)) as BlockInfo;
			blockInfo.ResetBlock();
			blockInfo.EnablePerformanceObject(_graphicsSetting.m_currentGraphicLevel);
			blockInfo.AdjustGameObjectPoints();
			if (startFadeIn) {
				BlockFading blockFading = blockInfo.m_blockFading;
				blockFading.StartFadeIn();
			}
			
			return AddNewBlock(blockObject, prefabBlockInfo);
		}
		
		/// <summary>
		/// Builds the InstanceBlockInfo by sorting the block's children by name, then places the
		/// block. Children are bucketed into SortedDictionaries keyed by the number in the name, so
		/// Point10 follows Point9 numerically rather than in string order. A repeated number makes
		/// Add throw, and a non-numeric suffix makes int.Parse throw.
		/// </summary>
		private InstanceBlockInfo AddNewBlock(GameObject blockInstance, PrefabBlockInfo prefabBlockInfo) {
			// The new block attaches to the first end transform of the newest live block, or to
			// m_beginTransform when none is live.
			Transform endTransform = m_beginTransform;
			if (m_endTransfrom != null && m_endTransfrom.Count > 0) {
				endTransform = m_endTransfrom[0];
			}
			
			InstanceBlockInfo newBlockInfo = new InstanceBlockInfo(prefabBlockInfo, _pool);
			newBlockInfo.m_instance = blockInstance;
			newBlockInfo.m_points = new List<Transform>(10);
			
			SortedDictionary<int, Transform> childPointZ			= new SortedDictionary<int, Transform>();
			SortedDictionary<int, Transform> safeLocations			= new SortedDictionary<int, Transform>();
			SortedDictionary<int, Transform> coinLinesPos				= new SortedDictionary<int, Transform>();

			foreach(Transform child in newBlockInfo.m_instance.transform) {
				
				switch(child.name) {
				case "BeginPosition" :
					
					newBlockInfo.m_beginTransform = child.transform;
				
					break;
				default :
					
					if (child.name.Contains("EndPosition")) {
						// add to option One
						newBlockInfo.AddEndTransform(child.transform);
					}
					
					
					// Point names are tested before SafeLoc, Coin and the rest, so a name
					// containing Point never reaches those branches. PointN is a main road point,
					// and PointA_B is slot B of alternative route A, both counted from 1.
					if (child.name.Contains("Point")) {
						string nameNumber = child.name.Replace("Point", string.Empty);
						string[] splittedName = nameNumber.Split('_');
						if (splittedName.Length == 1) {
							// option 1
							childPointZ.Add(int.Parse(splittedName[0]), child);
						} else if (splittedName.Length == 2) {
							// alternative path
							if (m_alternativePointsList == null) {
								m_alternativePointsList = new List<List<Transform>>();	
							}
							int index0 = int.Parse(splittedName[0]);
							int index1 = int.Parse(splittedName[1]);
							
							// Example: Point2_3 grows the outer list to two routes, pads route 2
							// with nulls to three slots and stores the child at slot index 2.
							for(int i = m_alternativePointsList.Count; i < index0; i++) {
								m_alternativePointsList.Add(new List<Transform>());
							}
							List<Transform> list = m_alternativePointsList[index0 - 1];
							
							for (int i = list.Count; i < index1; i++) {
								list.Add(null);
							}
							list[index1 - 1] = child;
						}
					} else if (child.name.Contains("SafeLoc")) {
						// add to option two
						string nameNumber = child.name.Replace("SafeLoc", string.Empty);
						safeLocations.Add(int.Parse(nameNumber), child);
					} else if (child.name.Contains("Coin") && child.gameObject.GetComponent(typeof(SplinePoint)) != null) {
						// add to option three
						string nameNumber = child.name.Replace("Coin", string.Empty);
						coinLinesPos.Add(int.Parse(nameNumber), child);
					} else if (child.name.Contains("Item") && child.gameObject.GetComponent(typeof(SplinePoint)) != null) {
						newBlockInfo.m_specialItemLocations.Add(child.transform);
					} else if (child.name.Contains("Obstacle")) {
						// Obstacle marks without an ObstacleMarkPos are ignored; the rest are
						// split by UsedForInvincible.
						ObstacleMarkPos ostaclePosComponent = child.GetComponent(typeof(ObstacleMarkPos)) as ObstacleMarkPos;
						if (ostaclePosComponent != null) {
							if (ostaclePosComponent.UsedForInvincible) {
								newBlockInfo.m_obstaclePointsForInvincibleEffect.Add(ostaclePosComponent);
							} else {
								newBlockInfo.m_obstaclePoints.Add(ostaclePosComponent);	
							}
						}
					} else if (child.name.Contains("TutorEnergyCan")) {
						newBlockInfo.m_tutorEnergyCanLocations.Add(child.transform);
					}
					
					break;
				}
			}
			
			// Par lines
			foreach(KeyValuePair<int, Transform> item in childPointZ) {
				newBlockInfo.m_points.Add(item.Value);
			}
			
			// Coin Lines
			foreach(KeyValuePair<int, Transform> item in coinLinesPos) {
				SplinePoint splinePoint = item.Value.gameObject.GetComponent(typeof(SplinePoint)) as SplinePoint;
				// Add the points to two list
				if (!newBlockInfo.m_coinLines.ContainsKey(splinePoint.m_coinLineNo)) {
					newBlockInfo.m_coinLines.Add(splinePoint.m_coinLineNo, new List<Transform>());
				}
				newBlockInfo.m_coinLines[splinePoint.m_coinLineNo].Add(item.Value);
			}
			
			// SafeLine
			foreach(KeyValuePair<int, Transform> item in safeLocations) {
				newBlockInfo.m_safePoints.Add(item.Value);
			}
			
			// Rotates the block by the anchor's Euler angles, moves its root onto the anchor, then
			// shifts it back by BeginPosition's local offset along the block's own axes. This puts
			// BeginPosition on the anchor when the block is unscaled. With no anchor, the block
			// keeps the pool's placement.
			if (endTransform != null) {
				Vector3 localPosition = newBlockInfo.m_beginTransform.localPosition;
					
				newBlockInfo.m_instance.transform.Rotate(endTransform.eulerAngles);
				newBlockInfo.m_instance.transform.position = endTransform.position;
				newBlockInfo.m_instance.transform.Translate(-localPosition);
			}
				
			// block setup well, add intot list
			AddNewBlock(newBlockInfo);
			return newBlockInfo;
		}
		
		/// <summary>
		/// True when both paths spawn from the same pool.
		/// </summary>
		private static bool CompareBlockPathPool(BlockPath a, BlockPath b) {
			return a._pool == b._pool;	
		}
		
		/// <summary>
		/// Stops once m_maximumNumOfInstanceBlocks blocks are live or both queues are empty. A pass
		/// whose next block turns out null still counts toward the per-call limit, so such a call
		/// cannot loop forever.
		/// </summary>
		private void InstiateBlocks() {
			int num = 0;
			// Maximum 10 blocks are created per update
			while (m_activatedBlockCount < m_maximumNumOfInstanceBlocks && num < 10)
			{
				num++;			
				
				if (_usingBlockGroupInfoList.Count == 0 && _usingBlockInfoList.Count == 0) {
					break;
				}

				// Instantiate next block in sequence
				CreateNextBlock();
			}			

		}
		
		public void OnFinishInitialized() {
			InstiateBlocks();
		}
		
		public void Update() {
			InstiateBlocks();
		}
		
		public enum EDirectionType {
			DIRECT,
			LEFT,
			RIGHT,
			JUNCTION
		}		
	
	}
}
