/*
 * Tracks one spawned level block: the PrefabBlockInfo it came from, its pool, its live instance,
 * and marker lists (points, safe points, coin lines, obstacle marks) that other code fills.
 * Setting m_instance caches the instance's BlockInfo component, through which the transform,
 * fading and activation are reached. Block type, category and connection types are read from the
 * prefab info. Despawn takes coin and score items off the instance, returns the block to its pool
 * and clears the instance.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using Fenrivel.Items;
using Fenrivel.Level;

namespace Fenrivel.Level
{
	public class InstanceBlockInfo
    {
        private GameObject _instance;
        private List<Transform> _endTransformList;
        private BlockInfo _blockInfo;
        private SpawnPool _pool;

        public InstanceBlockInfo(PrefabBlockInfo prefabBlockInfo, SpawnPool pool)
        {
            m_prefabBlockInfo = prefabBlockInfo;

            // All marker lists start empty, so callers can add to them before any instance is
            // assigned.
            m_usedForCoins = false;
            m_instance = null;
            m_beginTransform = null;
            _endTransformList = new List<Transform>();
            m_points = new List<Transform>();
            m_safePoints = new List<Transform>();
            m_tutorEnergyCanLocations = new List<Transform>();
            m_specialItemLocations = new List<Transform>();
            m_coinLines = new Dictionary<SplinePoint.ECoinLineNo,List<Transform>>();
            m_obstaclePoints = new List<ObstacleMarkPos>();
            m_obstaclePointsForInvincibleEffect = new List<ObstacleMarkPos>();
            m_obstaclesForInvincible = new List<GameObject>();
            // The difficulty is copied from the prefab's score here. Its setter can change it for
            // this instance without touching the prefab info.
            m_difficulty = prefabBlockInfo.m_difficultyScore;
            m_hasSpawnedObstacles = false;
            _pool = pool;
        }

        public GameObject m_instance 
        { 
            get
            {
                return _instance;
            }

            set
            {
                _instance = value;
                // Assigning null leaves the previous BlockInfo cached, so members that use it keep
                // pointing at the last instance's component.
                if (_instance != null)
                {
                    _blockInfo = _instance.GetComponent(typeof(BlockInfo)) as BlockInfo;
                }
            }
        }

        public bool m_usedForCoins { get; set; }
        
        public Transform m_beginTransform { get; set; }
        public List<Transform> m_points { get; set; }
        public List<Transform> m_safePoints { get; set; }
        public List<GameObject> m_obstaclesForInvincible { get; set; }
        public List<Transform> m_specialItemLocations { get; set; }
        public List<Transform> m_tutorEnergyCanLocations { get; set; }
        public Dictionary<SplinePoint.ECoinLineNo, List<Transform>> m_coinLines { get; set; }
        public List<ObstacleMarkPos> m_obstaclePoints { get; set; }
        public List<ObstacleMarkPos> m_obstaclePointsForInvincibleEffect { get; set; }

        /// <summary>
        /// Type, category and connection types always come from the prefab info and cannot be set
        /// for one instance.
        /// </summary>
        public BlockInfo.EBlockType m_blockType { get { return m_prefabBlockInfo.m_blockType; } }

        public BlockInfo.EBlockCategory m_blockCategory { get { return m_prefabBlockInfo.m_categoryType; } }

        public bool m_activate { get; private set; }

        /// <summary>
        /// This needs an instance with a BlockInfo to have been assigned; until then the cached
        /// component is null.
        /// </summary>
        public Transform m_blockTransform
        {
            get
            {
                return _blockInfo.m_cachTransform;
            }
        }

        public BlockInfo.EConnectionType m_beginConnectionType
        {
            get
            {
                return m_prefabBlockInfo.m_beginConnectionType;
            }
        }

        public BlockInfo.EConnectionType m_endConnectionType
        {
            get
            {
                return m_prefabBlockInfo.m_endConnectionType;
            }
        }

        public void AddEndTransform(Transform endTransform)
        {
            _endTransformList.Add(endTransform);
        }

        /// <summary>
        /// Returns the first end transform added, or null when none has been added.
        /// </summary>
        public Transform GetFirstEndTransform()
        {
            if (_endTransformList.Count > 0)
            {
                return _endTransformList[0];
            }
            return null;
        }

        /// <summary>
        /// Returns the internal list itself, so changes made by callers alter this block's end
        /// transforms.
        /// </summary>
        public List<Transform> GetEndTransformList()
        {
            return _endTransformList;
        }

        public PrefabBlockInfo m_prefabBlockInfo { get; set; }

        public void Activate()
        {
            if (!_blockInfo.m_activated)
            {
                _blockInfo.m_activated = true;
            }
        }

        public EDifficultyScore m_difficulty { get; set; }

        public bool m_hasSpawnedObstacles { get; set; }

        public SpawnPool m_pool { get { return _pool; } }

        public BlockFading m_blockFading { get { return _blockInfo.m_blockFading; } }

        public bool IsLeftTurn()
        {
            return m_blockType == BlockInfo.EBlockType.TURN_LEFT;
        }

        public bool IsRightTurn()
        {
            return m_blockType == BlockInfo.EBlockType.TURN_RIGHT;
        }

        public bool IsBlockedLineOfSight()
        {
            return BlockInfo.IsBlockedLineOfSightBlock(m_blockType);
        }

        public bool IsJunction()
        {
            return BlockInfo.EBlockType.JUNCTION == m_blockType;
        }

        public void Despawn()
        {
            // Requires an assigned instance. The true argument includes inactive children, so
            // hidden coins are handled too.
            Object[] itemCoins = m_instance.GetComponentsInChildren(typeof(ItemCoin), true);
            for (int i = 0; i < itemCoins.Length; ++i)
            {
                ItemCoin itemCoin = itemCoins[i] as ItemCoin;
                // Each item is unparented before it is destroyed or pooled, so it no longer hangs
                // under the block that is handed back to the pool below.
                itemCoin.m_cachTransform.parent = null;
                itemCoin.DestroyOrPutBackToPool();
            }

            Object[] itemScores = m_instance.GetComponentsInChildren(typeof(ItemScore), true);
            for (int i = 0; i < itemScores.Length; ++i)
            {
                ItemScore itemScore = itemScores[i] as ItemScore;
                itemScore.m_cachTransform.parent = null;
                itemScore.DestroyOrPutBackToPool();
            }

            // The block goes back to the pool given to the constructor, using the transform from
            // the cached BlockInfo.
            _pool.Despawn(m_blockTransform);
            m_instance = null;
        }

        public void Deactivate()
        {
            if (_blockInfo.m_activated)
            {
                _blockInfo.m_activated = false;
            }
        }
	}
}
