using UnityEngine;

namespace DaltaFen.Extensions
{
    public static class RectTransformExtensions
    {
        /// <summary>
        /// The world point under an element of a screen space overlay canvas, whose position is in
        /// screen pixels, as seen by the main camera. The element's z is the distance from the
        /// camera, 0 on an overlay canvas.
        /// </summary>
        public static Vector3 GetSceenOverlayWorldPosition(this RectTransform rectTransform)
        {
            Vector3 screenPosition = rectTransform.position;
            return Camera.main.ViewportToWorldPoint(new Vector3(screenPosition.x / Screen.width, screenPosition.y / Screen.height, screenPosition.z));
        }
    }
}
