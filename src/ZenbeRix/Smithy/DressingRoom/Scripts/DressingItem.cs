using UnityEngine;

namespace ZenbeRix.Smithy.DressingRoom.Scripts
{
    /// <summary>
    /// The dressing room's image row that its bindings hold (the dressing room's view is not among the parts).
    /// </summary>
    public class DressingItem : MonoBehaviour
    {
    }
}
