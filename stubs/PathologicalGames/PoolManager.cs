// Small working replacement of PoolManager's pool registry and SpawnPool (third-party asset).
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
        readonly List<SpawnPool> pools = new List<SpawnPool>();

        /// <summary>The live pool of that name; an unknown name throws KeyNotFoundException.</summary>
        public SpawnPool this[string key]
        {
            get
            {
                pools.RemoveAll(p => p == null);
                SpawnPool pool = pools.Find(p => p.PoolName == key);
                if (pool == null)
                    throw new KeyNotFoundException("No SpawnPool named " + key);
                return pool;
            }
        }

        internal void Add(SpawnPool pool)
        {
            pools.Add(pool);
        }
    }

    /// <summary>
    /// Hands out instances of prefabs: Spawn reuses a despawned instance of the prefab or
    /// instantiates a new one under this pool; Despawn deactivates it for reuse.
    /// </summary>
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";

        readonly Dictionary<Transform, List<Transform>> instances = new Dictionary<Transform, List<Transform>>();
        readonly HashSet<Transform> spawned = new HashSet<Transform>();

        // The pool is found by its name at look-up time; an empty poolName means the GameObject's name.
        internal string PoolName
        {
            get { return string.IsNullOrEmpty(poolName) ? gameObject.name : poolName; }
        }

        void Awake()
        {
            PoolManager.Pools.Add(this);
        }

        public Transform Spawn(GameObject prefabObject)
        {
            Transform prefab = prefabObject.transform;
            List<Transform> list;
            if (!instances.TryGetValue(prefab, out list))
                instances[prefab] = list = new List<Transform>();
            list.RemoveAll(t => t == null);
            Transform instance = list.Find(t => !spawned.Contains(t));
            if (instance == null)
            {
                instance = Instantiate(prefab, transform);
                list.Add(instance);
            }
            else
                instance.SetParent(transform);
            spawned.Add(instance);
            instance.gameObject.SetActive(true);
            return instance;
        }

        public void Despawn(Transform instance)
        {
            if (!spawned.Remove(instance))
                return;
            instance.SetParent(transform);
            instance.gameObject.SetActive(false);
        }

        public bool IsSpawned(Transform instance)
        {
            return spawned.Contains(instance);
        }
    }
}
