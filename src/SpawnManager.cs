/*
 * Answers EventManager requests to spawn and return projectiles and ships, using two
 * PathologicalGames pools named Projectiles and Ships. The subscriptions follow enable and
 * disable. Start caches both pools, and each handler looks its pool up again if it is still null,
 * so requests that arrive before Start still reach a pool.
 */
using UnityEngine;
using PathologicalGames;

public class SpawnManager : MonoBehaviour
{

    private SpawnPool projectilePool;
    private SpawnPool ShipsPool;
    void OnEnable()
    {
        EventManager.OnRequestSpawnProjectile += EventManager_OnRequestSpawnProjectile;
        EventManager.OnDespawnProjectile += EventManager_OnDespawnProjectile;

        EventManager.OnRequestEnemy += EventManager_OnRequestEnemy;
        EventManager.OnShipRecycle += EventManager_OnEnemyRecycle;
    }

    void OnDisable()
    {
        EventManager.OnRequestSpawnProjectile -= EventManager_OnRequestSpawnProjectile;
        EventManager.OnDespawnProjectile -= EventManager_OnDespawnProjectile;

        EventManager.OnRequestEnemy -= EventManager_OnRequestEnemy;
        EventManager.OnShipRecycle -= EventManager_OnEnemyRecycle;
    }
    // Use this for initialization
    void Start()
    {
        projectilePool = PoolManager.Pools["Projectiles"];
        ShipsPool = PoolManager.Pools["Ships"];
    }


    GameObject EventManager_OnRequestEnemy(GameObject item)
    {
        if (ShipsPool == null)
        {
            ShipsPool = PoolManager.Pools["Ships"];
        }
        // The caller receives the GameObject of the instance the pool hands out, not item itself.
        return ShipsPool.Spawn(item).gameObject;
    }

    void EventManager_OnEnemyRecycle(Transform item)
    {
        // A null transform is ignored.
        if (item == null)
            return;

        if (ShipsPool == null)
        {
            ShipsPool = PoolManager.Pools["Ships"];
        }

        if (ShipsPool != null)
        {
            // Reparented under this manager before despawning, so it leaves whatever hierarchy it
            // was in.
            item.SetParent(transform);
            ShipsPool.Despawn(item.transform);
          
        }
    }

    GameObject EventManager_OnRequestSpawnProjectile(GameObject item)
    {
        if (projectilePool == null)
        {
            projectilePool = PathologicalGames.PoolManager.Pools["Projectiles"];
        }
        return projectilePool.Spawn(item).gameObject;
    }

    void EventManager_OnDespawnProjectile(GameObject item)
    {
        if (projectilePool == null)
        {
            projectilePool = PathologicalGames.PoolManager.Pools["Projectiles"];
        }

        // Objects this pool does not list as spawned, including ones already despawned, are left
        // alone.
        if (projectilePool != null && projectilePool.IsSpawned(item.transform))
        {
            projectilePool.Despawn(item.transform);
        }
    }

}
