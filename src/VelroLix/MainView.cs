/*
 * Offers, while no graphic is current, to create an empty graphic or open a .bytes file, and once
 * a graphic exists publishes the loadable-graphic view as the editor. Opened files are
 * deserialized, must be valid, and become the only published graphic, which is also handed to the
 * player.
 */
using UnityEngine;

namespace VelroLix
{
    public class MainView : EditedGraphicInspectorBase
    {
        [SerializeField]
        private LoadableGraphicMainView _loadableGrapgicView;

        [SerializeField]
        private LoadableGraphicPlayer _player;

        [SerializeField]
        private FilePickerUtility _filePickerUtility;

        private bool _loadingStarted;

        /// <summary>
        /// Clears any published graphics and resets the index at startup.
        /// </summary>
        private void Start()
        {
            _graphics.Publish(null);
            _graphicIndex.Publish(0);
        }

        public override void OnInspectorGUI()
        {
            base.OnInspectorGUI();

            if (_graphic == null)
            {
                if (GUILayout.Button("Создать графику"))
                {
                    _graphics.Publish(new[] { new LoadableGraphic() });
                }

                var rect = GUILayoutUtility.GetRect(new GUIContent("Открыть графику..."), GUI.skin.button);
                _filePickerUtility.ShowInRect(rect, () => _loadingStarted = true, chooseGraphic, 
                    "Открыть графику...", "bytes");

                return;
            }

            _editor.Publish(_loadableGrapgicView);
        }

        private void chooseGraphic(byte[] blob, string filename)
        {
            if (blob == null || blob.Length == 0)
            {
                _loadingStarted = false;
                return;
            }

            var graphic = LoadableGraphic.Deserialize(blob, null, null, filename);

            // An invalid file throws instead of being published, carrying the graphic's debug
            // message.
            if (!graphic.IsValid)
            {
                throw new System.ApplicationException("The graphic is invalid: " + graphic.DebugMessage);
            }

            graphic.FileName = filename;

            // The loaded graphic becomes the only element of the published array before the player
            // is given _graphic.
            _graphics.Publish(new[] { graphic });
            _player.Graphic = _graphic;
            _loadingStarted = false;
        }
    }
}
