// Small working replacement of DOTween's DOTweenPath component (third-party asset).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Moves this transform through the world waypoints wps in duration seconds when played.</summary>
    public class DOTweenPath : MonoBehaviour
    {
        public float duration = 1;
        public PathType pathType;
        public List<Vector3> wps = new List<Vector3>();

        Tween tween;

        /// <summary>Plays the path; a finished or killed path starts again from the current position.</summary>
        public void DOPlay()
        {
            if (tween == null || !tween.active)
                tween = transform.DOPath(wps.ToArray(), duration, pathType);
            else
                tween.DoPlay(false);
        }
    }
}
