/*
 * Loads batches of PNG pictures and text descriptions, pairs each text with the picture of the
 * same file name, and turns every pair into a LoadableGraphic whose scenes are built from the
 * text. Texts containing "guid" go through parseYaml; the rest go through parseFlash, which strips
 * directives and hands the remaining lines to parseActor for ScriptableLayout parsing. The picker
 * callbacks fill parallel lists of loaded items and their file names, OnInspectorGUI builds the
 * graphics array and steps through it, and onGoingBack clears everything. The parse helpers write
 * into _graphic and set Parsed once a text has been handled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using Vis.SpriteEditorPro;

using System.Text.RegularExpressions;

namespace VelroLix
{
    public class LoadableGraphicActorTemplateView : EditedGraphicInspectorBase
    {
        /// <summary>
        /// Set to true by parseYaml and parseActor after a text has been turned into scenes.
        /// </summary>
        public bool Parsed;

        /// <summary>
        /// Picker for the PNG files; each chosen file arrives through choosePicture.
        /// </summary>
        [SerializeField]
        private FilePickerUtility _filePickerUtility1;

        /// <summary>
        /// Picker for the text files; each chosen file arrives through chooseText.
        /// </summary>
        [SerializeField]
        private FilePickerUtility _filePickerUtility2;

        /// <summary>
        /// Layout settings tried first by parseActor.
        /// </summary>
        [SerializeField]
        private ScriptableLayoutSettingsHolder _settingsHyphen;

        /// <summary>
        /// Fallback layout settings, used by parseActor only when the first settings yield no
        /// entries.
        /// </summary>
        [SerializeField]
        private ScriptableLayoutSettingsHolder _settingsUnderscore;

        /// <summary>
        /// Parallel to _textureFileNames: entry i of one belongs to entry i of the other, which is
        /// how a text finds its picture by name.
        /// </summary>
        private List<Texture2D> _textures;

        private List<string> _textureFileNames;

        /// <summary>
        /// Parallel to _textFileNames in the same way as the texture lists.
        /// </summary>
        private List<string> _texts;

        private List<string> _textFileNames;

        /// <summary>
        /// Graphic selected by the navigation buttons; it wraps around within the number of loaded
        /// texts.
        /// </summary>
        private int _currentIndex;

        /// <summary>
        /// Drops every loaded texture and text, returns navigation to the first graphic and
        /// publishes a null graphics array and index 0, so coming back to this view starts a fresh
        /// load.
        /// </summary>
        internal override void onGoingBack()
        {
            base.onGoingBack();
            _textures = null;
            _texts = null;
            _textureFileNames = null;
            _textFileNames = null;
            _currentIndex = 0;

            _graphics.Publish(null);
            _graphicIndex.Publish(0);
        }

        /// <summary>
        /// Per-scene accumulator for parseActor: Counter is the next frame number for that scene
        /// and Bits collects its frames in the order the layout yields them.
        /// </summary>
        private class BitsCounterPair
        {
            public int Counter;
            public List<AnimationBit> Bits = new List<AnimationBit>();
        }

        /// <summary>
        /// Draws the two pickers and, once the same non-zero number of texts and textures is
        /// loaded, a navigation row whose middle shows the current graphic index when parsed
        /// graphics exist, or a parse button otherwise.
        /// </summary>
        public override void OnInspectorGUI()
        {
            if (_textures != null)
                GUILayout.Label($"{_textures.Count} textures loaded.");

            var rect = GUILayoutUtility.GetRect(new GUIContent("Выбрать картинку..."), GUI.skin.button);
            // The first callback runs when a new pick begins and clears the earlier pictures, so
            // each pick replaces the list rather than extending it; choosePicture then adds one
            // entry per chosen file.
            _filePickerUtility1.ShowInRect(rect, () => {
                _textures = null;
                _textureFileNames = null;
            }, choosePicture, "Выбрать картинку...", "png");

            if (_texts != null)
                GUILayout.Label($"{_texts.Count} texts loaded.");

            rect = GUILayoutUtility.GetRect(new GUIContent("Выбрать текст..."), GUI.skin.button);
            _filePickerUtility2.ShowInRect(rect, () => {
                _texts = null;
                _textFileNames = null;
            }, chooseText, "Выбрать текст...", "*");
            
            // Navigation and parsing need one text per texture; with 3 texts and 2 textures
            // nothing below is drawn.
            if (_texts != null && _textures != null && _texts.Count > 0 && _texts.Count == _textures.Count)
            {
                GUILayout.BeginHorizontal();
                
                // Adding the count before the modulo keeps the index non-negative: at index 0 with
                // 3 texts, (0 - 1 + 3) % 3 = 2.
                if (GUILayout.Button("<<"))
                    _currentIndex = (_currentIndex - 1 + _texts.Count) % _texts.Count;

                // Parsed results are shown only while the published graphics array matches the
                // text count and the current graphic has at least one scene; otherwise the parse
                // button is offered again.
                if (_graphics.Value != null && _texts.Count == _graphics.Value.Length && _graphic != null && _graphic.Scenes != null && _graphic.Scenes.Length > 0)
                {
                    // Republished on every pass through this branch, so the current graphic
                    // follows _currentIndex after << or >>.
                    _graphicIndex.Publish(_currentIndex);
                    GUILayout.Space(24f);
                    GUILayout.Label($"Графика №{_currentIndex}");
                    GUILayout.Space(24f);
                }
                else if (GUILayout.Button("Распарсить"))
                {
                    // The array is published before it is filled, and each slot is assigned before
                    // its text is parsed.
                    var graphics = new LoadableGraphic[_texts.Count];
                    _graphics.Publish(graphics);
                    
                    for (int g = 0; g < _texts.Count; g++)
                    {
                        LoadableGraphic graphic = new LoadableGraphic();
                        graphics[g] = graphic;
                        
                        // Publishing g before parsing matters because parseYaml, parseFlash and
                        // parseActor work on _graphic, not on the local graphic.
                        _graphicIndex.Publish(g);
                        var text = _texts[_graphicIndex.Value];
                        var textName = _textFileNames[_graphicIndex.Value];

                        // Pairs text and picture by exact file-name match; a text with no matching
                        // picture leaves its slot as an empty LoadableGraphic and skips the offset
                        // and file-name setup below.
                        var i = _textureFileNames.IndexOf(textName);
                        if (i < 0)
                            continue;
                        var texture = _textures[i];

                        // Appends the texture once; on a fresh graphic Textures is null, so the
                        // result is a one-element array.
                        if (graphic.Textures == null || !graphic.Textures.Contains(texture))
                        {
                            var newArray = null as Texture2D[];
                            if (graphic.Textures == null)
                            {
                                newArray = new Texture2D[1];
                            }
                            else
                            {
                                newArray = new Texture2D[graphic.Textures.Length + 1];
                                for (var j = 0; j < graphic.Textures.Length; j++)
                                    newArray[j] = graphic.Textures[j];
                            }

                            newArray[newArray.Length - 1] = texture;
                            graphic.Textures = newArray;
                        }

                        // Texts containing "guid" are read as YAML sprite data, anything else as
                        // the star-directive text format handled by parseFlash.
                        if (text.Contains("guid"))
                            parseYaml(text, texture);
                        else
                            parseFlash(text, texture);

                        // Applied only to graphics that found their picture, after their text has
                        // been parsed.
                        graphic.Offset = new Vector2(-0.15f, 0.15f);
                        graphic.RandomizeStart = true;
                        graphic.FileName = textName;
                    }
                }

                if (GUILayout.Button(">>"))
                    _currentIndex = (_currentIndex + 1) % _texts.Count;

                GUILayout.EndHorizontal();
            }
        }

        /// <summary>
        /// Reads a YAML sprite list line by line: name, x, y, width, height and pivot lines update
        /// running values, and each line containing "weights" closes one sprite and appends it as
        /// the next frame of its scene. Values are not reset between sprites, so a sprite missing a
        /// field reuses the previous sprite's value.
        /// </summary>
        private void parseYaml(string text, Texture2D texture)
        {
            string[] lines = Regex.Split(text, "\r\n|\r|\n");

            var scenes = new Dictionary<string, AnimationScene>();

            string name = string.Empty;
            float x = 0;
            float y = 0;
            float width = 0;
            float height = 0;
            float pivotX = 0;
            float pivotY = 0;

            for (int l = 0; l < lines.Length; l++)
            {
                var line = lines[l];

                // Only the first matching key counts for a line, and the text after the key is
                // parsed with the invariant culture, so decimals must use a dot.
                if (line.Contains("name: "))
                    name = line.Split(new string[] { "name: " }, StringSplitOptions.None)[1];
                else if (line.Contains(" x: "))
                    x = float.Parse(line.Split(new string[] { "x: " }, StringSplitOptions.None)[1], CultureInfo.InvariantCulture);
                else if (line.Contains("  y: "))
                    y = float.Parse(line.Split(new string[] { "y: " }, StringSplitOptions.None)[1], CultureInfo.InvariantCulture);
                else if (line.Contains("width: "))
                    width = float.Parse(line.Split(new string[] { "width: " }, StringSplitOptions.None)[1], CultureInfo.InvariantCulture);
                else if (line.Contains("height: "))
                    height = float.Parse(line.Split(new string[] { "height: " }, StringSplitOptions.None)[1], CultureInfo.InvariantCulture);
                else if (line.Contains("pivot: "))
                {
                    // For a line such as pivot: {x: 0.5, y: 0.25} the three splits leave "0.5" and
                    // "0.25".
                    var split = line.Split(new string[] {"pivot: {x: "}, StringSplitOptions.None);
                    split = split[1].Split(new string[] { "}" }, StringSplitOptions.None);
                    split = split[0].Split(new string[] { ", y: " }, StringSplitOptions.None);
                    pivotX = float.Parse(split[0], CultureInfo.InvariantCulture);
                    pivotY = float.Parse(split[1], CultureInfo.InvariantCulture);
                }
                else if (line.Contains("weights"))
                {
                    // A sprite named run-03 lands in scene run; a name without '-' becomes a scene
                    // of its own.
                    var sceneName = name.Split('-')[0];
                    if (!scenes.ContainsKey(sceneName))
                        scenes.Add(sceneName, new AnimationScene());

                    var scene = scenes[sceneName];
                    // A scene gets its single sequence, with an empty bit array, on its first
                    // sprite.
                    if (scene.Sequences == null || scene.Sequences.Length == 0)
                    {
                        scene.Name = sceneName;
                        scene.Sequences = new RenderingSequence[1];
                        scene.Sequences[0] = new RenderingSequence();
                        scene.Sequences[0].Bits = new AnimationBit[0];
                    }

                    // The bits are copied into a list, extended and written back as a new array
                    // for every sprite.
                    var bits = new List<AnimationBit>(scene.Sequences[0].Bits);
                    var bit = new AnimationBit();
                    var textureArea = new TextureArea();

                    textureArea.Texture = texture;
                    textureArea.TextureId = _graphic.Textures.IndexOf(texture);
                    textureArea.X = x;
                    textureArea.Y = y;
                    textureArea.Width = width;
                    textureArea.Height = height;
    
                    bit.Area = textureArea;
                    // The pivot is stored in pixels: pivot 0.5, 0.5 on a 40 by 60 sprite gives
                    // PivotX -20 and PivotY 30.
                    bit.PivotX = pivotX * width * -1;
                    bit.PivotY = pivotY * height;
                    // Frames are numbered in the order sprites appear within their scene, each
                    // lasting one frame: the third sprite of a scene spans frames 2 to 3.
                    bit.FrameStart = bits.Count;
                    bit.FrameFinish = bit.FrameStart + 1;

                    bits.Add(bit);

                    scene.Sequences[0].Bits = bits.ToArray();
                }
            }

            // FramesCount equals the number of sprites collected for the scene.
            foreach (var item in scenes)
                item.Value.FramesCount = item.Value.Sequences[0].Bits.Length;

            // Replaces any scenes _graphic already had.
            _graphic.Scenes = scenes.Select(kvp => kvp.Value).ToArray();
            _graphic.Pivot = Vector2.one * 0.5f;

            Parsed = true;
        }

        /// <summary>
        /// Keeps the body between &lt;root&gt; and &lt;/root&gt; when present, reads the CENTER
        /// directive from lines starting with '*', drops all other star lines and empty lines, and
        /// passes the remaining lines, joined with CRLF, to parseActor with the center offsets.
        /// </summary>
        private void parseFlash(string _text, Texture2D texture)
        {
            string text = _text;
            if (text.Contains("<root>"))
            {
                // Only the text after the first <root> and before the following </root> is kept.
                text = text.Split(new string[] {"<root>"}, StringSplitOptions.None)[1];
                text = text.Split(new string[] { "</root>" }, StringSplitOptions.None)[0];
            }
            
            var filteredTextBuilder = new List<string>();
            var lines = Regex.Split(text, "\r\n|\r|\n");
            
            int centerX = 0;
            int centerY = 0;

            for (int l = 0; l < lines.Length; l++)
            {
                if (string.IsNullOrEmpty(lines[l])) continue;
                if (lines[l][0] == '*')
                {
                    if (lines[l].Contains("CENTER"))
                    {
                        // A line *CENTER:12:34 gives centerX 12 and centerY 34; a later CENTER
                        // line overrides an earlier one.
                        var split = lines[l].Split(new string[] { "*CENTER:" }, StringSplitOptions.None);
                        split = split[1].Split(':');
                        centerX = int.Parse(split[0]);
                        centerY = int.Parse(split[1]);
                    }
                }
                else
                    filteredTextBuilder.Add(lines[l]);
            }

            // AdditionalInfo keeps the unfiltered input, directives and root wrapper included.
            _graphic.AdditionalInfo = new[] { _text };
            parseActor(string.Join("\r\n", filteredTextBuilder), texture, _graphic, centerX, centerY);
        }

        /// <summary>
        /// Runs the text through ScriptableLayout and turns every entry into a one-frame
        /// AnimationBit, grouping bits into scenes by the prefix of the entry name; scenes keep the
        /// order in which their first entry appears.
        /// </summary>
        private void parseActor(string text, Texture2D texture, LoadableGraphic graphic, int centerX, int centerY)
        {
            var textureId = graphic.Textures.IndexOf(texture);

            var scenes = new List<AnimationScene>();
            var bitsCountersPairs = new Dictionary<string, BitsCounterPair>();
            var layout = new ScriptableLayout(() => text, () => _settingsHyphen.Nodes, () => _settingsHyphen.Separator,
                    Rect.zero, null);
            // An empty result with the first settings triggers one retry with the fallback
            // settings; if that is empty too, the graphic ends up with no scenes.
            if (layout.Count() == 0)
            {
                layout = new ScriptableLayout(() => text, () => _settingsUnderscore.Nodes, () => _settingsUnderscore.Separator,
                    Rect.zero, null);
            }
            
            foreach (var (index, bitName, croppedRect, _, realStart, _) in layout)
            {
                var sceneName = default(string);
                // walk-2 and walk_2 both go to scene walk; '-' takes precedence when a name
                // contains both.
                if (bitName.Contains("-")) sceneName = bitName.Split('-')[0];
                else sceneName = bitName.Split('_')[0];
                var rect = croppedRect;
                // Flips the rectangle's y from top-down to bottom-up texture coordinates: texture
                // height 256, y 10 and height 20 give 226.
                var yOld = texture.height - croppedRect.y - croppedRect.height;
                rect.y = yOld;
                // The pivot is taken relative to the unflipped cropped rectangle, then shifted by
                // the center: realStart (30, 50), rect position (20, 40) and center (4, 6) give
                // PivotX 6 and PivotY -4.
                var pivot = (Vector2)realStart - croppedRect.position;

                var bit = new AnimationBit();
                var textureArea = new TextureArea();

                textureArea.X = rect.x;
                textureArea.Y = rect.y;
                textureArea.Width = rect.width;
                textureArea.Height = rect.height;
                textureArea.Texture = texture;
                textureArea.TextureId = textureId;

                bit.Area = textureArea;

                bit.PivotX = pivot.x - centerX;
                bit.PivotY = pivot.y * -1 + centerY;

                if (!bitsCountersPairs.ContainsKey(sceneName))
                {
                    bitsCountersPairs.Add(sceneName, new BitsCounterPair());

                    var scene = new AnimationScene();
                    scene.Name = sceneName;
                    scene.Sequences = new RenderingSequence[1];
                    scene.Sequences[0] = new RenderingSequence();
                    scenes.Add(scene);
                }

                // Counter is read for FrameStart and post-incremented on the next line, so a
                // scene's frames run 0 to 1, 1 to 2, 2 to 3 and so on.
                bit.FrameStart = bitsCountersPairs[sceneName].Counter;
                bit.FrameFinish = bitsCountersPairs[sceneName].Counter++ + 1;

                bitsCountersPairs[sceneName].Bits.Add(bit);
            }

            // Bits are attached only after the loop, once every entry has been grouped.
            for (int i = 0; i < scenes.Count; i++)
            {
                scenes[i].Sequences[0].Bits = bitsCountersPairs[scenes[i].Name].Bits.ToArray();
                scenes[i].FramesCount = scenes[i].Sequences[0].Bits.Length;
            }

            graphic.Scenes = scenes.ToArray();
            _graphic.Pivot = Vector2.up;

            Parsed = true;
        }
    
        /// <summary>
        /// Adds one decoded picture and its file name to the parallel lists; empty or missing data
        /// is ignored, so both lists stay aligned.
        /// </summary>
        private void choosePicture(byte[] blob, string filename)
        {
            if (blob == null || blob.Length == 0)
            {
                return;
            }

            if (_textures == null) _textures = new List<Texture2D>();
            // LoadImage resizes the 1x1 texture to the PNG's size, and passing true to it marks
            // the texture non-readable afterwards; point filtering keeps pixel edges sharp.
            var texture = new Texture2D(1, 1, TextureFormat.RGBA32, false, false);
            texture.filterMode = FilterMode.Point;
            texture.LoadImage(blob, true);
            texture.Apply();
            _textures.Add(texture);
            if (_textureFileNames == null) _textureFileNames = new List<string>();
            _textureFileNames.Add(filename);
        }
        
        /// <summary>
        /// Decodes the text as UTF-8 and trims byte-order marks and zero-width spaces from both
        /// ends, so the "guid" test and the parsers see the content itself, then records it next to
        /// its file name.
        /// </summary>
        private void chooseText(byte[] blob, string filename)
        {
            if (blob == null || blob.Length == 0)
            {
                return;
            }

            if (_texts == null) _texts = new List<string>();
            string text = Encoding.UTF8.GetString(blob);
            text = text.Trim(new[] { '\uFEFF', '\u200B' });
            _texts.Add(text);
            if (_textFileNames == null) _textFileNames = new List<string>();
            _textFileNames.Add(filename);
        }
    }
}
