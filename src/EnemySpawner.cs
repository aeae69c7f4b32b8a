/*
 * On Awake, spawns the prefab that the Database singleton gives for Type at this object's pose,
 * then unparents it.
 */
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
    bool spawned = false;
    public TankType Type;
    void Awake()
    {
        GameObject prefab = WelbeVel.Singleton<Database>.Instance.GetEnemy(Type).Prefab;
        spawned = true;
        GameObject temp = Instantiate(prefab, transform.position, transform.rotation, transform);
        temp.transform.SetParent(null);
    }

}
