/*
 * Holds inspector references to an editor-mode flag and a cookie string; no behaviour.
 */
using VelroLix;
using UnityEngine;

namespace VelroLix
{
    public class LocationsEditorMediator: MonoBehaviour
    {
        [SerializeField]
        private BoolReactiveStatefulValue _editorMode;

        [SerializeField]
        private StringValue _cookieString;
    }
}
