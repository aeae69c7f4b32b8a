/*
 * Holds spawn transforms for each difficulty and a spawn condition type, which Awake checks:
 * EnemyShips calls SpawnEnemyShips, and AllyShips does nothing.
 */
using UnityEngine;

public class Spawner : MonoBehaviour
{
    #region "exposed variables"
    [HideInInspector]
    [SerializeField]
    protected SpawnConditionType SpawnConditionType;
    [HideInInspector]
    [SerializeField]
    protected SpawnType SpawnType;
    [HideInInspector]
    [SerializeField]
    protected string SpawnTag;
    [HideInInspector]
    [SerializeField]
    protected int SpawnIndex;

    /// <summary>
    /// One array per difficulty, filled from serialized data.
    /// </summary>
    [SerializeField]
    protected Transform[] EasySpawns;
    [SerializeField]
    protected Transform[] NormalSpawns;
    [SerializeField]
    protected Transform[] HardSpawns;
    Transform[] _spawnedItems;
    public Transform[] SpawnedItems { get { return _spawnedItems; } }
    #endregion

    #region "monobehaviour methods"
    void Awake()
    {
        switch (SpawnConditionType)
        {
            case SpawnConditionType.EnemyShips:
                SpawnEnemyShips();
                break;

            case SpawnConditionType.AllyShips:
                break;
        }
    }
    #endregion

    #region "private methods"
    void SpawnEnemyShips()
    {

    }
    #endregion
}
