/*
 * Owns one named PoolManager spawn pool for path blocks and fills it with one prefab pool per
 * distinct block prefab. The constructor creates the pool. WarmUpPool then walks every group of a
 * PrefabBlockManager and registers each prefab once, preloading one instance. The flag makes any
 * later call return without doing anything.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PathologicalGames;
using Fenrivel.Level;

namespace Fenrivel.Level
{
	public class BlockPathPoolDecorator
	{
        public SpawnPool m_spawnPool { get; private set; }
        public bool m_hasAlreadyWarmUpPool { get; private set; }

        public BlockPathPoolDecorator(string name)
        {
            m_spawnPool = PathologicalGames.PoolManager.Pools.Create(name);
            m_spawnPool.dontReparent = true;
            m_hasAlreadyWarmUpPool = false;
        }

        public void WarmUpPool(PrefabBlockManager prefabBlockManager)
        {
            if (!m_hasAlreadyWarmUpPool)
            {
                // The flag is set before the loops, so a second call adds nothing even when it is
                // given a different manager.
                m_hasAlreadyWarmUpPool = true;
                ReadOnlyCollection<PrefabBlockGroupInfo> prefabBlockGroupList = prefabBlockManager.m_prefabBlockGroupList;
                HashSet<int> hashSet = new HashSet<int>();
                for (int i = 0; i < prefabBlockGroupList.Count; ++i)
                {
                    ReadOnlyCollection<PrefabBlockInfo> prefabBlockList = prefabBlockGroupList[i].m_prefabList;
                    for (int j = 0; j < prefabBlockList.Count; ++j)
                    {
                        // A prefab listed in several groups, say groups 0 and 2, has one instance
                        // ID and so gets a single PrefabPool. The set lives only for this call.
                        int instanceId = prefabBlockList[j].m_prefab.GetInstanceID();
                        if (!hashSet.Contains(instanceId))
                        {
                            Transform prefabBlockTransform = prefabBlockList[j].m_prefabTransform;
                            PrefabPool prefabPool = new PrefabPool(prefabBlockTransform);
                            prefabPool.preloadAmount = 1;
                            m_spawnPool.CreatePrefabPool(prefabPool);
                            hashSet.Add(instanceId);
                        }
                    }
                }
            }
        }
	}
}
