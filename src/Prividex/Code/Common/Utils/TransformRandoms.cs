/*
 * On Start, gives the object a random world rotation on each enabled axis, drawn from that axis's
 * From to To range, and keeps the current angle on disabled axes. With no axis enabled, the
 * transform is left untouched.
 */
using UnityEngine;

namespace Prividex.Code.Common.Utils
{
    class TransformRandoms : MonoBehaviour
    {
        [SerializeField] 
        [Header("Random Rotation X")] 
        private bool randomRotationXEnabled;
        [SerializeField] 
        private float randomRotationXFrom;
        [SerializeField] 
        private float randomRotationXTo;
    
        [SerializeField] 
        [Header("Random Rotation Y")] 
        private bool randomRotationYEnabled;
        [SerializeField] 
        private float randomRotationYFrom;
        [SerializeField] 
        private float randomRotationYTo;
    
        [SerializeField] 
        [Header("Random Rotation Z")] 
        private bool randomRotationZEnabled;
        [SerializeField] 
        private float randomRotationZFrom;
        [SerializeField] 
        private float randomRotationZTo;

        private void Start()
        {
            if( !randomRotationXEnabled && !randomRotationYEnabled && !randomRotationZEnabled )
            {
                return;
            }

            var transform = base.transform;
            // Read back from world euler angles, so kept axes come out in the 0 to 360 form Unity
            // reports, with -10 reading as 350.
            var originalRotation = transform.eulerAngles;
            // Random.Range for floats includes both ends, and a From greater than To still yields
            // a value between them.
            transform.eulerAngles = new Vector3( randomRotationXEnabled ? Random.Range( randomRotationXFrom , randomRotationXTo ) : originalRotation.x , 
                randomRotationYEnabled ? Random.Range( randomRotationYFrom , randomRotationYTo ) : originalRotation.y , 
                randomRotationZEnabled ? Random.Range( randomRotationZFrom , randomRotationZTo ) : originalRotation.z );
        }
    }
}
