using UnityEngine;

namespace DaltaFen.Extensions
{
    /// <summary>
    /// Setters for single parts of a transform that leave the other parts as they are. Positions
    /// and the rotation are world values; scales are local.
    /// </summary>
    public static class TransformExtensions
    {
        public static void SetX(this Transform transform, float x)
        {
            Vector3 position = transform.position;
            position.x = x;
            transform.position = position;
        }

        public static void SetY(this Transform transform, float y)
        {
            Vector3 position = transform.position;
            position.y = y;
            transform.position = position;
        }

        /// <summary>
        /// z is kept.
        /// </summary>
        public static void SetXY(this Transform transform, Vector2 xy)
        {
            transform.position = new Vector3(xy.x, xy.y, transform.position.z);
        }

        /// <summary>
        /// Sets the angle about Z, in degrees, keeping the X and Y angles.
        /// </summary>
        public static void SetRotation(this Transform transform, float angle)
        {
            Vector3 eulerAngles = transform.eulerAngles;
            eulerAngles.z = angle;
            transform.eulerAngles = eulerAngles;
        }

        public static void SetScale(this Transform transform, float scale)
        {
            transform.localScale = new Vector3(scale, scale, scale);
        }

        public static void SetXScale(this Transform transform, float x)
        {
            Vector3 scale = transform.localScale;
            scale.x = x;
            transform.localScale = scale;
        }

        public static void SetYScale(this Transform transform, float y)
        {
            Vector3 scale = transform.localScale;
            scale.y = y;
            transform.localScale = scale;
        }
    }
}
