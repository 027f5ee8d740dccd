// Stand-in for Unity Standard Assets' ThirdPersonCharacter: it keeps the last move it is given and moves nothing
// (no physics or animation here).
using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    public class ThirdPersonCharacter : MonoBehaviour
    {
        public Vector3 LastMove { get; private set; }

        public void Move(Vector3 move, bool crouch, bool jump) => LastMove = move;
    }
}
