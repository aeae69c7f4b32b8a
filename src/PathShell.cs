/*
 * Flies a shell along a curved DOTween path, scaling a path drawn in the editor to the distance
 * from start to target. The drawn path is laid out along its local x axis. SetBaseValues records
 * its duration, length and height, and DoPath and SetTarget stretch every waypoint horizontally
 * and vertically by the ratio of the real distance to that length. SelfDestruct kills the running
 * tween before the object is despawned.
 */
using UnityEngine;
using DG.Tweening;

public class PathShell : Projectile
{
    public DOTweenPath Path;

    public float baseDuration;
    public float baseDistance;

    public float baseHeight;

    Tween pathTween;

    protected override void Awake()
    {
        base.Awake();
    }


    public override void SetProjectile(Transform start, Vector3 target, float dam, bool useDamageRadius, System.Action<Vector3> onHitCallback = null)
    {
        // The base setup runs first, so damage and owner are stored before the path starts moving
        // the shell.
        base.SetProjectile(start, target, dam, useDamageRadius, onHitCallback);

        //---------Build a custom trajectory based on the specified distance
        DoPath(start.position, target);
    }


    public void DoPath(Vector3 start, Vector3 target)
    {
        // Holds one point per authored waypoint, so Path.wps must contain no more than three
        // points.
        var localPoints = new Vector3[3];
        float dur;
        PathType pT = PathType.CatmullRom;
        PathMode pM = PathMode.Full3D;
        int pR = 2;


        // Only horizontal distance counts; y is dropped from both ends before measuring.
        float distance = Vector3.Distance(new Vector3(target.x, 0, target.z), new Vector3(start.x, 0, start.z));
        // baseDistance comes from SetBaseValues; if it is still zero, the division gives infinity
        // or NaN.
        float distanceRatio = distance / baseDistance;

        float heigthRatio = Path.transform.position.y / baseHeight;

        for (int i = 0; i < Path.wps.Count; i++)
        {
            Vector3 point = Path.wps[i];
            float yPoint = point.y;
            float yPointHeight = yPoint - baseHeight;
            //Get the direction of the target

            Vector3 dirToTarget = (new Vector3(target.x, 0, target.z) - new Vector3(start.x, 0, start.z)).normalized;
            float distPoint = point.x / baseDistance;
            // For example, with baseDistance 100 and a real distance of 50, the ratio is 0.5, so a
            // waypoint at x 40 and 20 above baseHeight lands 20 units toward the target at
            // baseHeight plus 10.
            localPoints[i] = new Vector3(start.x + dirToTarget.x * baseDistance * distanceRatio * distPoint,
                                          baseHeight + yPointHeight * distanceRatio,
                                          start.z + dirToTarget.z * baseDistance * distanceRatio * distPoint);
        }

        // Duration scales with the same ratio, so the shell's speed along the path stays the same
        // as on the drawn path.
        dur = baseDuration * distanceRatio;

        // The path uses CatmullRom smoothing, full 3D motion and a resolution of 2;
        // SetLookAt(0.1f) turns the shell toward a point slightly ahead of it on the path.
        pathTween = transform.DOPath(localPoints,
                                          dur,
                                          pT,
                                          pM,
                                          pR)
                                          .SetLookAt(0.1f);
    }


    public void SetTarget(Vector3 start, Vector3 target)
    {
        float distance = Vector3.Distance(new Vector3(target.x, 0, target.z), new Vector3(start.x, 0, start.z));
        float distanceRatio = distance / baseDistance;

        float heigthRatio = Path.transform.position.y / baseHeight;

        for (int i = 0; i < Path.wps.Count; i++)
        {
            Vector3 point = Path.wps[i];
            //Start height + private height movement based on the ratio
            float yPoint = point.y;
            float yPointHeight = yPoint - baseHeight;
            //Get the direction of the target
            Vector3 dirToTarget = (new Vector3(target.x, 0, target.z) - new Vector3(start.x, 0, start.z)).normalized;
            float distPoint = point.x / baseDistance;
            // Overwrites the component's own waypoints in place, so a later call scales these new
            // points rather than the drawn ones.
            Path.wps[i] = new Vector3(start.x + dirToTarget.x * baseDistance * distanceRatio * distPoint,
                                          baseHeight + yPointHeight * distanceRatio,
                                          start.z + dirToTarget.z * baseDistance * distanceRatio * distPoint);
            Debug.Log(Path.wps[i]);
        }

        // Plays the DOTweenPath component itself, not the separate pathTween that DoPath creates.
        Path.duration = baseDuration * distanceRatio;
        Path.DOPlay();
    }


    public void SetBaseValues()
    {
        baseDuration = Path.duration;
        // The last waypoint's x is taken as the full length of the path, since the path runs along
        // x.
        baseDistance = Path.wps[Path.wps.Count - 1].x;
        baseHeight = Path.transform.position.y;
    }


    protected override void SelfDestruct()
    {
        base.SelfDestruct();
        if (pathTween != null)
        {
            pathTween.Kill();
        }
    }
}
