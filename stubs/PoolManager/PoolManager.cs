// Stand-in for Path-o-logical Games' PoolManager (PoolManager.Pools, SpawnPool, PrefabPool): a small
// working pool. Spawn reuses a despawned instance of the prefab or makes a new one (Instantiate);
// Despawn deactivates an instance and keeps it, under the pool's object unless dontReparent.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();

        /// <summary>A new pool on a new object; null, with an error, if a live pool has that name.</summary>
        public SpawnPool Create(string poolName)
        {
            SpawnPool pool;
            if (_pools.TryGetValue(poolName, out pool) && pool != null)
            {
                Debug.LogError("PoolManager: a pool named " + poolName + " already exists");
                return null;
            }
            pool = new GameObject(poolName + "Pool").AddComponent<SpawnPool>();
            pool.poolName = poolName;
            _pools[poolName] = pool;
            return pool;
        }

        internal void Remove(SpawnPool pool)
        {
            if (_pools.ContainsKey(pool.poolName) && _pools[pool.poolName] == pool) _pools.Remove(pool.poolName);
        }
    }

    public class PrefabPool
    {
        public Transform prefab;
        public int preloadAmount = 1;
        internal readonly List<Transform> _spawned = new List<Transform>();
        internal readonly List<Transform> _despawned = new List<Transform>();

        public PrefabPool(Transform prefab) { this.prefab = prefab; }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        public bool dontReparent;
        readonly List<PrefabPool> _prefabPools = new List<PrefabPool>();

        /// <summary>Adds a prefab's pool and makes its preloadAmount instances, despawned.</summary>
        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            _prefabPools.Add(prefabPool);
            for (int i = 0; i < prefabPool.preloadAmount; i++)
            {
                var instance = NewInstance(prefabPool);
                instance.gameObject.SetActive(false);
                prefabPool._despawned.Add(instance);
            }
        }

        public Transform Spawn(Transform prefab)
        {
            var prefabPool = _prefabPools.Find(p => p.prefab == prefab);
            if (prefabPool == null) _prefabPools.Add(prefabPool = new PrefabPool(prefab));
            prefabPool._despawned.RemoveAll(t => t == null);
            Transform instance;
            if (prefabPool._despawned.Count > 0)
            {
                instance = prefabPool._despawned[0];
                prefabPool._despawned.RemoveAt(0);
            }
            else instance = NewInstance(prefabPool);
            instance.position = Vector3.zero;
            instance.rotation = Quaternion.identity;
            // No OnSpawned message is sent here, unlike PoolManager, which broadcasts it to a
            // spawned instance.
            instance.gameObject.SetActive(true);
            prefabPool._spawned.Add(instance);
            return instance;
        }

        public void Despawn(Transform instance)
        {
            var prefabPool = _prefabPools.Find(p => p._spawned.Remove(instance));
            if (prefabPool == null)
            {
                Debug.LogError("PoolManager: " + instance.name + " was not spawned by pool " + poolName);
                return;
            }
            // No OnDespawned message is sent here, unlike PoolManager, which broadcasts it on
            // despawn.
            instance.gameObject.SetActive(false);
            if (!dontReparent) instance.parent = transform;
            prefabPool._despawned.Add(instance);
        }

        Transform NewInstance(PrefabPool prefabPool)
        {
            var instance = (Transform)Instantiate(prefabPool.prefab);
            if (!dontReparent) instance.parent = transform;
            return instance;
        }

        void OnDestroy() { PoolManager.Pools.Remove(this); }
    }
}
