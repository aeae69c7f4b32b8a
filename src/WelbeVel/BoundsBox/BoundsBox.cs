using UnityEngine;

namespace WelbeVel.BoundsBox
{
    /// <summary>
    /// Box in this object's local space (Center, Size) that aiming uses instead of the pivot.
    /// </summary>
    public class BoundsBox : MonoBehaviour
    {
        public Vector3 Center;
        public Vector3 Size = Vector3.one;

        /// <summary>
        /// Point of the box nearest to point; a point inside the box is returned unchanged.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 local = transform.InverseTransformPoint(point) - Center;
            Vector3 half = Size * 0.5f;

            local.x = Mathf.Clamp(local.x, -half.x, half.x);
            local.y = Mathf.Clamp(local.y, -half.y, half.y);
            local.z = Mathf.Clamp(local.z, -half.z, half.z);

            return transform.TransformPoint(local + Center);
        }
    }
}
