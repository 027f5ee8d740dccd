using UnityEngine;

namespace Prividex.Code.Common.Utils
{
    /// <summary>
    /// A Utility class for everything involving positions and arithmetic therein.
    /// </summary>
    public static class Positions
    {
        #region API

        /// <summary>
        /// Gets the rectangle of a UI RectTransform on screen -
        /// taking into account x and y rotations in its proportions and thus transformation to on-screen position and percentage.
        /// </summary>
        /// <param name="rectTransform"></param>
        /// <returns></returns>
        public static Rect GetScreenRectOfRectTransform(RectTransform rectTransform)
        {
            //Position.
            Vector3 rectPosition = rectTransform.position;

            //Size/Scale.
            Rect rect = rectTransform.rect;
            
            //Rotation
            Vector3 rotationInDegrees = rectTransform.eulerAngles;

            //Rotation defines perspective, which in turn defines scaling.
            float xScalingOfRect = Mathf.Cos(Mathf.Deg2Rad * rotationInDegrees.y);
            // A tilt about y narrows the width by cos of the angle and a tilt about x shortens the
            // height; for example a 60 degree y rotation halves the width.
            float yScalingOfRect = Mathf.Cos(Mathf.Deg2Rad * rotationInDegrees.x);

            // The rect offset is scaled together with its size so the pivot-relative corner stays
            // in proportion to the narrowed rect.
            rect.x *= xScalingOfRect;
            rect.y *= yScalingOfRect;

            rect.width *= xScalingOfRect;
            rect.height *= yScalingOfRect;

            //Without this the Rect x and y are absolute rather than dependent on position in scene.
            rect.x += rectPosition.x;
            // Only x and y of the world position are added, so depth and any z rotation are left
            // out of the result.
            rect.y += rectPosition.y;

            return rect;
        }

        #endregion
    }
}
