/*
 * Builds a set of sprite-animation graphics from PNG images and text files that the user picks in
 * an editor inspector. Picked files accumulate in two pairs of parallel lists (contents and file
 * names), and a text is matched to the image whose file name is identical. When the text and image
 * counts are equal and nonzero, a parse button creates one LoadableGraphic per text and publishes
 * the array and each index in turn. Texts containing "guid" go to a YAML-style sprite parser, and
 * all others go to a tile-layout parser. Both parsers write scenes into _graphic and then set
 * Parsed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Vis.SpriteEditorPro;

namespace VelroLix
{
	/// <summary>
	/// Inspector with two file pickers (images, texts), a parse button and previous/next navigation
	/// over the parsed graphics.
	/// </summary>
	public class LoadableGraphicMobTemplateView : EditedGraphicInspectorBase
	{
		[SerializeField] private FilePickerUtility _filePickerUtility1;
		[SerializeField] private FilePickerUtility _filePickerUtility2;
		[SerializeField] private ScriptableLayoutSettingsHolder _settingsHyphen;
		[SerializeField] private ScriptableLayoutSettingsHolder _settingsUnderscore;
		/// <summary>
		/// Each contents list is parallel to its file-name list, so index i of both refers to the
		/// same picked file.
		/// </summary>
		private List<Texture2D> _textures;
		private List<string> _textureFileNames;
		private List<string> _texts;
		private List<string> _textFileNames;
		private int _currentIndex;

		/// <summary>
		/// Drops all loaded files and the cursor, then publishes an empty graphics array and index
		/// 0.
		/// </summary>
		internal override void onGoingBack()
		{
			base.onGoingBack ();
			_textures = null;
			_texts = null;
			_textureFileNames = null;
			_textFileNames = null;
			_currentIndex = 0;
			_graphics.Publish (null);
			_graphicIndex.Publish (0);
		}
		
		/// <summary>
		/// Set to true at the end of either parser.
		/// </summary>
		public bool Parsed;
		
		public override void OnInspectorGUI ()
		{
			if (_textures != null)
				GUILayout.Label (string.Format ("{0} textures loaded.", _textures.Count));
			var rect = GUILayoutUtility.GetRect (new GUIContent ("Выбрать картинку..."), GUI.skin.button);
			// The first callback clears the image lists, so a new pick does not add to stale
			// entries.
			_filePickerUtility1.ShowInRect (rect, () => { 
				_textures = null;
				_textureFileNames = null;
			}, choosePicture, "Выбрать картинку...", "png");

			if (_texts != null)
				GUILayout.Label (string.Format ("{0} texts loaded.", _texts.Count));
			rect = GUILayoutUtility.GetRect (new GUIContent ("Выбрать текст..."), GUI.skin.button);
			_filePickerUtility2.ShowInRect (rect, () => {
				_texts = null;
				_textFileNames = null;
			}, chooseText, "Выбрать текст...", "*");
			// Navigation and parsing are offered only when every text can have a same-position
			// image count, e.g. 3 texts and 3 images.
			if (_texts != null && _textures != null &&  _texts.Count > 0 && _texts.Count == _textures.Count) {
				GUILayout.BeginHorizontal ();
				if (GUILayout.Button ("<<"))
					_currentIndex = (_currentIndex - 1 + _texts.Count) % _texts.Count;
				// Once a matching graphics array exists and the current graphic has scenes, only
				// the cursor is published; otherwise the parse button is shown.
				if (_graphics.Value != null && _texts.Count == _graphics.Value.Length && _graphic != null && _graphic.Scenes != null && _graphic.Scenes.Length > 0) {
					_graphicIndex.Publish (_currentIndex);
					GUILayout.Space (24);
					GUILayout.Label ($"Графика №{_currentIndex}");
					GUILayout.Space (24);
				} else {
					if (GUILayout.Button ("Распарсить")) {
						var templates = new LoadableGraphic[_texts.Count];
						// The array is published before it is filled, and each element is then
						// filled in place.
						_graphics.Publish (templates);
						for (var i = 0; i < _texts.Count; i++) {
							var template = new LoadableGraphic ();
							templates[i] = template;
							// The index is published before the parsers run, and the parsers write
							// into _graphic.
							_graphicIndex.Publish (i);
							var text = _texts[_graphicIndex.Value];
							var name = _textFileNames[_graphicIndex.Value];
							// Pairs text and image by identical file name; a text with no
							// same-named image gives IndexOf -1 and is skipped.
							var textureIndex = _textureFileNames.IndexOf (name);
							if (textureIndex < 0)
								continue;
							var texture = _textures[textureIndex];
							// Appends the texture to the template's texture array unless that
							// exact texture is already in it.
							if (template.Textures == null || !template.Textures.Contains (texture)) {
								Texture2D[] textures = null;
								if (template.Textures == null)
									textures = new Texture2D[1];
								else {
									textures = new Texture2D[template.Textures.Length + 1];
									for (var k = 0; k < template.Textures.Length; k++)
										textures [k] = template.Textures [k];
								}
								textures [textures.Length - 1] = texture;
								template.Textures = textures;
							}
							if (text.Contains ("guid"))
								parseYaml (text, texture);
							else
								parseFlash (text, texture);
							// Templates skipped by the continue above keep their defaults, because
							// these values are set only after a parse.
							template.Offset = new Vector2 (-0.15f, 0.15f);
							template.RandomizeStart = true;
							template.FileName = name;
						}
					}
				}
				if (GUILayout.Button (">>"))
					_currentIndex = (_currentIndex + 1) % _texts.Count;
				GUILayout.EndHorizontal ();
			}
		}
		
		/// <summary>
		/// Reads sprite blocks line by line, keeping the latest name, rect and pivot, and emits one
		/// frame each time a line containing "weights" appears. Frames are grouped into scenes by
		/// the name part before the first '-'.
		/// </summary>
		private void parseYaml (string text, Texture2D texture)
		{
			var lines = System.Text.RegularExpressions.Regex.Split (text, "\r\n|\r|\n");
			var scenes = new Dictionary<string, AnimationScene> ();
			var name = string.Empty;
			float x = 0, y = 0, width = 0, height = 0, pivotX = 0, pivotY = 0;
			for (int i = 0; i < lines.Length; i++) {
				var line = lines [i];
				if (line.Contains ("name: "))
					name = line.Split (new[] { "name: " }, StringSplitOptions.None) [1];
				else if (line.Contains (" x: "))
					x = float.Parse (line.Split (new[] { "x: " }, StringSplitOptions.None) [1], CultureInfo.InvariantCulture);
				else if (line.Contains ("  y: "))
					y = float.Parse (line.Split (new[] { "y: " }, StringSplitOptions.None) [1], CultureInfo.InvariantCulture);
				else if (line.Contains ("width: "))
					width = float.Parse (line.Split (new[] { "width: " }, StringSplitOptions.None) [1], CultureInfo.InvariantCulture);
				else if (line.Contains ("height: "))
					height = float.Parse (line.Split (new[] { "height: " }, StringSplitOptions.None) [1], CultureInfo.InvariantCulture);
				else if (line.Contains ("pivot: ")) {
					// Takes "pivot: {x: 0.5, y: 0.25}" apart in three splits to get 0.5 and 0.25.
					var pivots = line.Split (new[] { "pivot: {x: " }, StringSplitOptions.None);
					pivots = pivots [1].Split (new[] { "}" }, StringSplitOptions.None);
					pivots = pivots [0].Split (new[] { ", y: " }, StringSplitOptions.None);
					pivotX = float.Parse (pivots [0], CultureInfo.InvariantCulture);
					pivotY = float.Parse (pivots [1], CultureInfo.InvariantCulture);
				} else if (line.Contains ("weights")) {
					var group = name.Split ('-') [0];
					if (!scenes.ContainsKey (group)) {
						scenes.Add (group, new AnimationScene ());
					}
					var scene = scenes [group];
					if (scene.Sequences == null || scene.Sequences.Length == 0) {
						scene.Name = group;
						scene.Sequences = new RenderingSequence[1];
						scene.Sequences [0] = new RenderingSequence ();
						scene.Sequences [0].Bits = new AnimationBit[0];
					}
					var bits = new List<AnimationBit>(scene.Sequences [0].Bits);
					var bit = new AnimationBit ();
					var area = new TextureArea ();
					area.Texture = texture;
					area.TextureId = _graphic.Textures.IndexOf (texture);
					area.X = x;
					area.Y = y;
					area.Width = width;
					area.Height = height;
					bit.Area = area;
					// Turns the normalized pivot into pixels: pivot x 0.5 with width 32 gives -16.
					bit.PivotX = pivotX * width * -1;
					bit.PivotY = pivotY * height;
					// Each bit takes the next frame slot, so frame n lasts exactly one frame.
					bit.FrameStart = bits.Count;
					bit.FrameFinish = bit.FrameStart + 1;
					bits.Add (bit);
					scene.Sequences [0].Bits = bits.ToArray();
				}
			}
			foreach (var kvp in scenes)
				kvp.Value.FramesCount = kvp.Value.Sequences [0].Bits.Length;
			_graphic.Scenes = scenes.Select (kvp => kvp.Value).ToArray ();
			_graphic.Pivot = Vector2.one * 0.5f;
			Parsed = true;
		}

		private class BitsCounterPair
		{
			public int Counter;
			public List<AnimationBit> Bits = new List<AnimationBit> ();
		}
		
		/// <summary>
		/// If the text has a root element, keeps only what lies between the first &lt;root&gt; and
		/// the next &lt;/root&gt;. Lines starting with '*' are directives, and all other non-empty
		/// lines are layout lines.
		/// </summary>
		private void parseFlash (string _text, Texture2D texture)
		{
			var text = _text;
			if (text.Contains ("<root>")) {
				var split = text.Split (new[] {"<root>"}, StringSplitOptions.None);
				split = split [1].Split (new[] {"</root>"}, StringSplitOptions.None);
				text = split [0];
			}
			//Карты
			var tiles = new List<string> ();
			var centerX = 0;
			var centerY = 0;
			var lines = System.Text.RegularExpressions.Regex.Split (text, "\r\n|\r|\n");
			for (int i = 0; i < lines.Length; i++) {
				var line = lines [i];
				if (string.IsNullOrEmpty (line))
					continue;
				if (line [0] == '*') {
					if (line.Contains ("CENTER")) {
						// "*CENTER:40:60" splits into "40" and "60", giving centerX 40 and centerY
						// 60.
						var split = line.Split (new [] { "*CENTER:" }, StringSplitOptions.None);
						split = split [1].Split (':');
						centerX = int.Parse (split [0]);
						centerY = int.Parse (split [1]);
					}
				} else
					tiles.Add (line);
			}
			// The unmodified input, root tags included, is kept on the graphic.
			_graphic.AdditionalInfo = new[] { _text };
			parseActor (string.Join ("\r\n", tiles), texture, _graphic, centerX, centerY);
		}

		/// <summary>
		/// Builds a single scene with one sequence of one-frame bits, one bit per cell of the
		/// layout.
		/// </summary>
		private void parseActor (string text, Texture2D texture, LoadableGraphic graphic, int centerX, int centerY)
		{
			var textureId = graphic.Textures.IndexOf (texture);
			graphic.Scenes = new AnimationScene[1];
			graphic.Scenes [0] = new AnimationScene ();
			graphic.Scenes [0].Sequences = new RenderingSequence[1];
			graphic.Scenes [0].Sequences [0] = new RenderingSequence ();
			var bits = new List<AnimationBit> ();
			var layout = new ScriptableLayout (() => text, () => _settingsHyphen.Nodes, () => _settingsHyphen.Separator);
			// Falls back to the underscore layout settings when the hyphen settings yield no
			// cells.
			if (layout.Count () == 0)
				layout = new ScriptableLayout (() => text, () => _settingsUnderscore.Nodes, () => _settingsUnderscore.Separator);
			foreach (var cell in layout) {
				string key = null;
				// A name containing '_' takes the part before the first '_', and otherwise the
				// part before the first '-'. Each cell overwrites the scene name, so the last
				// cell's key remains.
				if (cell.SpriteName.Contains ("_"))
					key = cell.SpriteName.Split ('_') [0];
				else
					key = cell.SpriteName.Split ('-') [0];
				graphic.Scenes [0].Name = key;
				var rect = cell.SpriteRect;
				// Flips y from top-origin to bottom-origin: texture height 256, y 10 and height 32
				// give 214.
				rect.y = texture.height - rect.y - rect.height;
				var offset = cell.SpriteOffsetInTile;
				offset.y = texture.height + offset.y - Mathf.RoundToInt (cell.SpriteRect.height);
				var offset2 = (Vector2)cell.SpriteOffsetInTile - cell.SpriteRect.position;
				var bit = new AnimationBit ();
				var area = new TextureArea ();
				area.X = rect.x;
				area.Y = rect.y;
				area.Width = rect.width;
				area.Height = rect.height;
				area.Texture = texture;
				area.TextureId = textureId;
				bit.Area = area;
				// With offset (5, 8), cell position (100, 20) and center (40, 60), offset2 is
				// (-95, -12), so PivotX is -135 and PivotY is 72.
				bit.PivotX = offset2.x - centerX;
				bit.PivotY = offset2.y * -1 + centerY;
				bit.FrameStart = bits.Count;
				bit.FrameFinish = bit.FrameStart + 1;
				bits.Add (bit);
			}
			graphic.Scenes [0].Sequences [0].Bits = bits.ToArray ();
			graphic.Scenes [0].FramesCount = graphic.Scenes [0].Sequences [0].Bits.Length;
			_graphic.Pivot = Vector2.up;
			Parsed = true;
		}
		
		private void choosePicture (byte[] blob, string filename)
		{
			// Empty or missing file data is ignored, leaving both lists unchanged.
			if (blob == null || blob.Length == 0)
				return;
			if (_textures == null)
				_textures = new List<Texture2D> ();
			// The 1x1 size is replaced by LoadImage with the decoded image size. Point filtering
			// keeps pixel edges sharp.
			var texture = new Texture2D (1, 1, TextureFormat.ARGB32, false, false);
			texture.filterMode = FilterMode.Point;
			ImageConversion.LoadImage (texture, blob, true);
			texture.Apply ();
			_textures.Add (texture);
			if (_textureFileNames == null)
				_textureFileNames = new List<string> ();
			_textureFileNames.Add (filename);
		}
		
		private void chooseText (byte[] blob, string filename)
		{
			if (blob == null || blob.Length == 0)
				return;
			if (_texts == null)
				_texts = new List<string> ();
			var text = System.Text.Encoding.UTF8.GetString (blob);
			// Removes a leading or trailing byte-order mark or zero-width space left after UTF-8
			// decoding.
			text = text.Trim (new[] { '\uFEFF', '\u200B' });
			_texts.Add (text);
			if (_textFileNames == null)
				_textFileNames = new List<string> ();
			_textFileNames.Add (filename);
		}
	}
}
