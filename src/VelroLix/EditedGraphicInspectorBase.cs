/*
 * Base for the in-game inspector panels that edit one entry of a loadable graphic array. It draws
 * a back button that returns the editor to a configured previous panel.
 */
using UnityEngine;

namespace VelroLix
{
    public class EditedGraphicInspectorBase : MonoBehaviour, IInGameEditor
    {
        [SerializeField]
        protected IInGameEditorValue _editor;
        [SerializeField]
        protected IntValue _graphicIndex;
        /// <summary>
        /// The array holds all graphics; _graphicIndex selects which one the panel edits.
        /// </summary>
        [SerializeField]
        protected LoadableGraphicArrayValue _graphics;
        [SerializeField]
        public IInGameEditorInterfaceContainer _backView;

        protected LoadableGraphic _graphic
        {
            // Returns null when the array is null or empty, so derived panels can bail out early.
            get => _graphics.Value != null && _graphics.Value.Length > 0 ? _graphics.Value[_graphicIndex.Value] : null;
            set
            {
                _graphics.Value[_graphicIndex.Value] = value;
            }
        }
        
        /// <summary>
        /// The GUI color is saved and restored around the button, so the forced white tint does not
        /// spill into later controls.
        /// </summary>
        public virtual void OnInspectorGUI()
        {
            if (_backView != null && _backView.Interface != null)
            {
                var col = GUI.color;
                GUI.color = Color.white;
                if (UnityEngine.GUILayout.Button("<-- Back"))
                {
                    // The back panel is published to the shared editor value first, then derived
                    // classes clear their own state in onGoingBack.
                    _editor.Publish(_backView.Interface);
                    onGoingBack();
                }
                UnityEngine.GUILayout.Space(4);
                GUI.color = col;
            }
        }

        internal virtual void onGoingBack() { }
    }
}
