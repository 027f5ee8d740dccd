using UnityEngine;

namespace VelroLix
{
    /// <summary>The hint object a map object's view holds (the hover hints are ObjectsHintPresenter's).</summary>
    public class LoadableGraphicObjectHint : MonoBehaviour
    {
    }
}
