/*
 * Endless-mode mech enemy whose startup waits for SetEnemy, which supplies the type, a stat
 * multiplier and optional veteran aiming.
 */
using UnityEngine;

public class EndlessMechAI : EnemyMechAI
{
    private float diffModifier = 1f;
    
    protected override void Start()
    {
        
    }
    
    public void SetEnemy(TankType type, float statsModifier, bool hasAimbot)
    {
        this.TankType = type;
        diffModifier = statsModifier;
        
        // Runs Enemy startup now, so the spawn uses the new TankType, and Enemy scales health and
        // gun damage by statsModifier through GetDifficultyModifier.
        base.Start();
        
        if (hasAimbot)
        {
            EnemyFireable[] efs = GetComponents<EnemyFireable>();
            for (int i = 0; i < efs.Length; i++)
            {
                efs[i].SetDifficulty(DifficultyType.Veteran);
            }
        }
    }
    
    protected override float GetDifficultyModifier()
    {
        return diffModifier;
    }
}
