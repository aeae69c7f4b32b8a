/*
 * When a mission completes or fails, pulls the game camera out by tweening its distance to 25 and
 * its height to 15 over 10 seconds.
 */
using UnityEngine;
using DG.Tweening;

public class MissionFinishedCamFx : MonoBehaviour {

    void OnEnable()
    {
        MissionEvents.OnMissionComplete += PlayDeathCameraFx;
        MissionEvents.OnMissionFail += PlayDeathCameraFx;
    }

    void OnDisable()
    {
        MissionEvents.OnMissionComplete -= PlayDeathCameraFx;
        MissionEvents.OnMissionFail -= PlayDeathCameraFx;
    }

    protected void PlayDeathCameraFx()
    {
        // Looked up on the main camera or its parents; without a GameCamera nothing is tweened.
        GameCamera cam = Camera.main.GetComponentInParent<GameCamera>();

        if (cam != null)
        {
            DOVirtual.Float(cam.distance, 25, 10, delegate (float a)
            {
                cam.distance = a;
            });

            DOVirtual.Float(cam.height, 15, 10, delegate (float a)
            {
                cam.height = a;
            });
        }
    }
}
