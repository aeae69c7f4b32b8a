/*
 * Rotates target, or this transform when none is set, by speed degrees every frame, regardless of
 * frame time.
 */
using UnityEngine;
using DG.Tweening;

namespace WelbeVel.UI
{
    public class UIRotate : MonoBehaviour
    {
        public Transform target;
        public Vector3 speed;

        void Awake()
        {
            if (target == null)
                target = transform;
        }

        void Update()
        {
            if (target != null)
                target.Rotate(speed);
        }
    }

}
