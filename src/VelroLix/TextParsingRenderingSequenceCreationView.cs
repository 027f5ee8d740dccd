/*
 * Parses pasted layout text against a chosen texture and replaces the bits of the sequence at
 * SceneIndex and SequenceIndex with one frame per layout entry whose text contains the prefix
 * field. Before parsing, the texture is appended to the graphic's Textures if it is missing, so
 * its index can be stored in every frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vis.SpriteEditorPro;

namespace VelroLix
{
    public class TextParsingRenderingSequenceCreationView : EditedGraphicInspectorBase
    {
        [SerializeField]
        private ScriptableLayoutSettingsHolder _settings;

        [SerializeField]
        private LoadableGraphicPlayer _player;

        private string _text;

        public Texture2D Texture;

        public int SceneIndex;

        public int SequenceIndex;

        private string _animationPrefix = "BREATH^DL";

        public override void OnInspectorGUI()
        {
            base.OnInspectorGUI();

            LoadableGraphicTexturePreviewUtility.DrawTexture(Texture);
            GUILayout.Label("Текст:");
            _text = GUILayout.TextArea(_text, GUILayout.MaxHeight(200));

            GUILayout.BeginHorizontal();
            GUILayout.Label("Префикс:");
            _animationPrefix = GUILayout.TextField(_animationPrefix);
            GUILayout.EndHorizontal();

            if (GUILayout.Button("Распарсить"))
            {
                // A null Textures array becomes a one-element array holding Texture.
                if (_graphic.Textures == null || !_graphic.Textures.Contains(Texture))
                {
                    var newArray = null as Texture2D[];
                    if (_graphic.Textures == null)
                    {
                        newArray = new Texture2D[1];
                    }
                    else
                    {
                        newArray = new Texture2D[_graphic.Textures.Length + 1];
                        for (var i = 0; i < _graphic.Textures.Length; i++)
                            newArray[i] = _graphic.Textures[i];
                    }
                    newArray[newArray.Length - 1] = Texture;
                    _graphic.Textures = newArray;
                }

                var textureId = _graphic.Textures.IndexOf(Texture);

                var layout = new ScriptableLayout(() => _text, () => _settings.Nodes, () => _settings.Separator,
                    Rect.zero, null); 

                var bits = new List<AnimationBit>();
                var frameIndex = 0;

                foreach (var (index, text, croppedRect, _, realStart, _) in layout)
                {
                    // Skipped entries use no frame number, so matching frames stay consecutive
                    // from 0.
                    if (!text.Contains(_animationPrefix))
                    {
                        continue;
                    }

                    var rect = croppedRect;
                    // Both the rectangle and the start point are flipped to bottom-up coordinates
                    // before the pivot is computed.
                    var yOld = Texture.height - croppedRect.y - croppedRect.height;
                    rect.y = yOld;

                    var start = realStart;
                    start.y = Texture.height - start.y;

                    // The pivot is normalised to the rectangle: texture height 100, cropped rect
                    // (10, 20, 40, 30) and realStart (30, 40) give rect.y 50, start.y 60 and pivot
                    // (0.5, 0.333), stored as PivotX 1.0 after doubling.
                    var pivot = ((Vector2)start - rect.position) / rect.size;

                    var bit = new AnimationBit();
                    var textureArea = new TextureArea();

                    // The casts truncate fractional coordinates toward zero.
                    textureArea.X = (int) rect.x;
                    textureArea.Y = (int) rect.y;
                    textureArea.Width = (int)rect.width;
                    textureArea.Height = (int)rect.height;
                    textureArea.Texture = Texture;
                    textureArea.TextureId = textureId;

                    bit.Area = textureArea;
                    bit.PivotX = pivot.x * 2;
                    bit.PivotY = pivot.y;
                    bit.FrameStart = frameIndex;
                    bit.FrameFinish = frameIndex++ + 1;

                    bits.Add(bit);
                }

                // Overwrites the sequence's bits rather than appending to them.
                _graphic.Scenes[SceneIndex].Sequences[SequenceIndex].Bits = bits.ToArray();
            }
        }
    }
}
