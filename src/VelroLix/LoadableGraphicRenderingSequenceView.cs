/*
 * Lets the user pick a PNG for the scene and sequence given by SceneIndex and SequenceIndex,
 * previews it, and then either hands it to the text-parsing view or appends the whole picture as
 * one frame. The parsing view receives the texture and both indices before it is published as the
 * editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vis.SpriteEditorPro;

namespace VelroLix
{
    public class LoadableGraphicRenderingSequenceView : EditedGraphicInspectorBase
    {
        public int SceneIndex;
        public int SequenceIndex;
        public TextParsingRenderingSequenceCreationView _textParsingView;
        public ManualRenderingSequenceCreationView _manualView;

        [SerializeField]
        private FilePickerUtility _filePickerUtility;

        private Texture2D _texture;

        private bool _loadingStarted;

        public override void OnInspectorGUI()
        {
            base.OnInspectorGUI();

            var color = GUI.color;
            // Tints only the picker button; the saved color is restored right after.
            GUI.color = new Color(0.5f, 0.5f, 1f, 1f);

            var rect = GUILayoutUtility.GetRect(new GUIContent("Выбрать картинку..."), GUI.skin.button);
            _filePickerUtility.ShowInRect(rect, () => _loadingStarted = true, choosePicture,
                "Выбрать картинку...", "png");

            GUI.color = color;

            if (_texture != null)
            {
                LoadableGraphicTexturePreviewUtility.DrawTexture(_texture);

                // The else-if means at most one of the two actions runs per GUI pass.
                if (GUILayout.Button("Распарсить текст"))
                {
                    _textParsingView.Texture = _texture;
                    _textParsingView.SceneIndex = SceneIndex;
                    _textParsingView.SequenceIndex = SequenceIndex;
                    _editor.Publish(_textParsingView);
                }
                else if (GUILayout.Button("Добавить как один спрайт"))
                {
                    // Requires _graphic.Textures to be non-null; the texture is appended only if
                    // it is not already present.
                    if (!_graphic.Textures.Contains(_texture))
                    {
                        var list = _graphic.Textures.ToList();
                        list.Add(_texture);
                        _graphic.Textures = list.ToArray();
                    }

                    // A null Bits array is treated as empty, so the first frame gets FrameStart 0.
                    var bits = _graphic.Scenes[SceneIndex].Sequences[SequenceIndex].Bits == null
                        ? new List<AnimationBit>()
                        : _graphic.Scenes[SceneIndex].Sequences[SequenceIndex].Bits.ToList();

                    var bit = new AnimationBit();
                    var textureArea = new TextureArea();

                    // The frame covers the whole picture with a zero pivot and follows the
                    // sequence's existing frames: with 3 bits already present it spans frames 3 to
                    // 4.
                    textureArea.X = 0;
                    textureArea.Y = 0;
                    textureArea.Width = _texture.width;
                    textureArea.Height = _texture.height;
                    textureArea.TextureId = _graphic.Textures.IndexOf(_texture);

                    bit.Area = textureArea;
                    bit.FrameStart = bits.Count;
                    bit.FrameFinish = bits.Count + 1;
                    bit.PivotX = 0;
                    bit.PivotY = 0;

                    bits.Add(bit);
                    _graphic.Scenes[SceneIndex].Sequences[SequenceIndex].Bits = bits.ToArray();
                }
            }
        }

        /// <summary>
        /// Empty or missing data leaves any previously loaded texture in place.
        /// </summary>
        private void choosePicture(byte[] blob, string filename)
        {
            if (blob == null || blob.Length == 0)
            {
                _loadingStarted = false;
                return;
            }

            // LoadImage resizes the 1x1 texture to the picture's size; point filtering keeps pixel
            // edges sharp.
            _texture = new Texture2D(1, 1, TextureFormat.RGBA32, false, false);
            _texture.filterMode = FilterMode.Point;
            _texture.LoadImage(blob);
            _texture.Apply();

            _loadingStarted = false;
        }
    }
}
