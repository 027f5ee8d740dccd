/*
 * Sets the local scale of a serialized target Transform by axis group, keeping any axis not named
 * from its current local scale.
 */
using UnityEngine;

namespace Prividex.Code.Common.Utils
{
    class ScaleSetter : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned, since every setter reads or writes it.
        /// </summary>
        [SerializeField] 
        private Transform targetTransform;

        public void SetScaleX(float scale)
        {
            var scaleVector = targetTransform.localScale;
            scaleVector = new Vector3(scale, scaleVector.y, scaleVector.z); 
            targetTransform.localScale = scaleVector;
        }

        public void SetScaleY(float scale)
        {
            var scaleVector = targetTransform.localScale;
            scaleVector = new Vector3(scaleVector.x, scale, scaleVector.z); 
            targetTransform.localScale = scaleVector;
        }

        public void SetScaleZ(float scale)
        {
            var scaleVector = targetTransform.localScale;
            scaleVector = new Vector3(scaleVector.x, scaleVector.y, scale); 
            targetTransform.localScale = scaleVector;
        }

        /// <summary>
        /// X and Y get the same value while Z is kept, so (2, 3, 5) with 4 becomes (4, 4, 5).
        /// </summary>
        public void SetScaleXY(float scale)
        {
            var scaleVector = targetTransform.localScale;
            scaleVector = new Vector3(scale, scale, scaleVector.z); 
            targetTransform.localScale = scaleVector;
        }

        /// <summary>
        /// Replaces all three axes without reading the current scale.
        /// </summary>
        public void SetScaleXYZ(float scale)
        {
            targetTransform.localScale = new Vector3(scale, scale, scale); 
        }
    }
}
