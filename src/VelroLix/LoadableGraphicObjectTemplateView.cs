/*
 * Builds LoadableGraphic animation data in an editor inspector from picture and text files chosen
 * through two file pickers. choosePicture and chooseText fill parallel lists of contents and file
 * names. On every pass OnInspectorGUI groups the pictures by name prefix and frame number into
 * _groupedTextures and empties it again at the end. With pictures alone it builds one graphic per
 * group from deduplicated frames packed into an atlas. With texts it matches each text to a group
 * by file name and reads it as an .fla offset, JSON, YAML or flash layout; results go through
 * _graphic and are published via _graphics and _graphicIndex, which onGoingBack resets.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System;
using Vis.SpriteEditorPro;
using System.Text.RegularExpressions;
using System.Globalization;

namespace VelroLix
{
	public class LoadableGraphicObjectTemplateView : EditedGraphicInspectorBase
	{
		/// <summary>
		/// Runs the base step first, then drops every loaded picture and text with their names and
		/// returns to the first entry. Publishing an empty list and index 0 resets whatever follows
		/// those values.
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

		public override void OnInspectorGUI()
		{
			if(_textures != null)
			{
				GUILayout.Label($"{_textures.Count} textures loaded.");
			}

			var rect = GUILayoutUtility.GetRect(new GUIContent("Выбрать картинку..."), GUI.skin.button);
			_filePickerUtility1.ShowInRect(rect, clearPictures, choosePicture, "Выбрать картинку...", "png");

			if(_texts != null)
			{
				GUILayout.Label($"{_texts.Count} texts loaded.");
			}

			rect = GUILayoutUtility.GetRect(new GUIContent("Выбрать текст..."), GUI.skin.button);
			_filePickerUtility2.ShowInRect(rect, clearTexts, chooseText, "Выбрать текст...", "*");

			// Rebuilds the groups from the picture names on every pass. They are emptied at the
			// end of this method; without that, the next pass would add the same keys again and
			// Dictionary.Add would throw.
			if(_textureFileNames != null)
			{
				for(var i = 0; i < _textureFileNames.Count; i++)
				{
					var name = _textureFileNames[i];
					var index = 0;
					// Text after the first underscore is a one-based frame number, so walk_3 goes
					// into group walk at frame 2, and a name without an underscore lands at frame
					// 0. Two pictures giving the same group and frame make Add throw.
					if(name.Contains("_"))
					{
						var list = name.Split('_');
						index = int.Parse(list[1]) - 1;
						name = list[0];
					}

					if(!_groupedTextures.ContainsKey(name))
						_groupedTextures.Add(name, new Dictionary<int, Texture2D>());
					_groupedTextures[name].Add(index, _textures[i]);
				}
			}			
			
			// Picture-only navigation appears only while no texts are loaded; otherwise the text
			// row below takes over.
			var showPictureNavigation = _groupedTextures.Count > 0 && (_texts == null || _texts.Count == 0);
			if(showPictureNavigation)
			{
				GUILayout.BeginHorizontal();
				if(GUILayout.Button("<<"))
				{
					// Adding the count before the modulo keeps the index non-negative: with 3
					// groups, stepping back from 0 gives (0 - 1 + 3) % 3 = 2.
					_currentIndex = (_currentIndex - 1 + _groupedTextures.Count) % _groupedTextures.Count;
				}

				// Once one graphic per group exists and the selected one has scenes, the row shows
				// the current number instead of the build button.
				if(_graphics.Value != null && _groupedTextures.Count == _graphics.Value.Length
					&& _graphic != null
					&& _graphic.Scenes != null
					&& _graphic.Scenes.Length > 0)
				{
					_graphicIndex.Publish(_currentIndex);
					GUILayout.Space(24);
					GUILayout.Label($"Графика №{_currentIndex}");
					GUILayout.Space(24);
				}
				else
				{
					if(GUILayout.Button("Только картинки"))
					{
						// Settings are read once from the graphic selected before the build, or
						// default when none is selected, and every graphic built below receives
						// them.
						var pivot = _graphic?.Pivot ?? default;
						var offset = _graphic?.Offset ?? default;
						var randomizeStart = _graphic?.RandomizeStart ?? default;
						var frameDuration = _graphic?.FrameDuration ?? default;
						var frameSize = _graphic?.FrameSize ?? default;
						var offset2 = _graphic?.Offset2 ?? default;

						var array = new LoadableGraphic[_groupedTextures.Count];
						_graphics.Publish(array);

						var counter = 0;
						foreach(var kvp in _groupedTextures)
						{
							var image = kvp.Key;
							var allTexturesDictionary = kvp.Value;

							// Frames whose Texture2DHashPair keys are equal share one entry that
							// lists all their frame indices, so a repeated image is packed only
							// once.
							var uniqueTexturesDictionary = new Dictionary<Texture2DHashPair, List<int>>();

							foreach((var frameIndex, var value) in allTexturesDictionary)
							{
								var hash = new Texture2DHashPair(value);
								if(!uniqueTexturesDictionary.ContainsKey(hash))
									uniqueTexturesDictionary.Add(hash, new List<int>());
								uniqueTexturesDictionary[hash].Add(frameIndex);
							}

							var allOptimizedTextures = uniqueTexturesDictionary.Select(kvp1 => kvp1.Key.Texture).ToArray();
							var packedOptimizedTextures = new Texture2D(1, 1, TextureFormat.RGBA32, false);
							packedOptimizedTextures.filterMode = FilterMode.Point;
							// PackTextures returns one rect per input texture, in input order and
							// in 0..1 atlas coordinates, with no padding and at most 4096 pixels
							// per side. parseWithAtlas relies on that order to find each frame's
							// rect.
							var atlasOfOptimizedTextures = packedOptimizedTextures.PackTextures(allOptimizedTextures, 0, 4096);

							var loadableGraphic = new LoadableGraphic();
							array[counter] = loadableGraphic;
							// The index is published before the writes below, all of which go
							// through _graphic.
							_graphicIndex.Publish(counter);

							// Appends the atlas by copying into an array one slot longer, so
							// texture ids already held by areas keep their positions; an atlas
							// already present is not added twice.
							if(_graphic.Textures == null || !_graphic.Textures.Contains(packedOptimizedTextures))
							{
								var newArray = default(Texture2D[]);
								if(_graphic.Textures == null) newArray = new Texture2D[1];
								else
								{
									newArray = new Texture2D[_graphic.Textures.Length + 1];
									for(var i = 0; i < _graphic.Textures.Length; i++)
									{
										newArray[i] = _graphic.Textures[i];
									}
								}
								newArray[newArray.Length - 1] = packedOptimizedTextures;
								_graphic.Textures = newArray;
							}

							parseWithAtlas(packedOptimizedTextures, atlasOfOptimizedTextures, allOptimizedTextures, allTexturesDictionary, uniqueTexturesDictionary, pivot, offset, randomizeStart, frameDuration, frameSize, offset2);

							_graphic.FileName = image;

							counter++;
						}
					}
				}

				if(GUILayout.Button(">>"))
				{
					_currentIndex = (_currentIndex + 1) % _groupedTextures.Count;
				}
				GUILayout.EndHorizontal();
			}
			
			if(_texts != null && _groupedTextures != null && _texts.Count > 0 && _groupedTextures.Count > 0)
			{
				GUILayout.BeginHorizontal();

				// The button is evaluated first, so it is drawn even when no graphics exist; only
				// the click is ignored then.
				if(GUILayout.Button("<<") && _graphics.Value != null && _graphics.Value.Length > 0)
				{
					_currentIndex = (_currentIndex - 1 + _graphics.Value.Length) % _graphics.Value.Length;
					_graphicIndex.Publish(_currentIndex);
				}

				if(GUILayout.Button("Распарсить"))
				{
					// Unlike the picture-only build, this reads _graphic without a null check, so
					// a graphic must be selected before parsing.
					var pivot = _graphic.Pivot;
					var offset = _graphic.Offset;
					var randomizeStart = _graphic.RandomizeStart;
					var frameDuration = _graphic.FrameDuration;
					var frameSize = _graphic.FrameSize;
					var offset2 = _graphic.Offset2;

					var loadableGraphics = new List<LoadableGraphic>();

					// Texts and their names are parallel lists filled together by chooseText, so
					// index i addresses the same file in both.
					for(var i = 0; i < _texts.Count; i++)
					{
						var text = _texts[i];
						var textFilename = _textFileNames[i];
						var index = 0;
						var texture = default(Texture2D);
						var atlasOfOptimizedTextures = default(Rect[]);
						var allOptimizedTextures = default(Texture2D[]);

						// A group matches when its key appears anywhere in the text's file name.
						// If several match, the first in dictionary order is used; a text with no
						// match produces no graphic.
						var dictionaryToSearch = _groupedTextures.Where(kvp => textFilename.Contains(kvp.Key));

						if(!dictionaryToSearch.Any()) continue;

						var loadableGraphic = new LoadableGraphic();
						loadableGraphics.Add(loadableGraphic);
						// The published array grows by one each time and always holds every
						// graphic built so far.
						_graphics.Publish(loadableGraphics.ToArray());

						_graphicIndex.Publish(loadableGraphics.Count - 1);

						var (image, allTexturesDictionary) = dictionaryToSearch.First();
						var uniqueTexturesDictionary = default(Dictionary<Texture2DHashPair, List<int>>);

						// A name containing .fla marks a text that holds only an offset. The
						// group's frames are deduplicated and packed as in the picture-only build,
						// and the text is read as x,y with x negated, so 12.5,-3 gives offset2
						// (-12.5, -3).
						if(textFilename.Contains(".fla"))
						{
							uniqueTexturesDictionary = new Dictionary<Texture2DHashPair, List<int>>();

							foreach((var frameIndex, var value) in allTexturesDictionary)
							{
								var hash = new Texture2DHashPair(value);
								if(!uniqueTexturesDictionary.ContainsKey(hash))
									uniqueTexturesDictionary.Add(hash, new List<int>());
								uniqueTexturesDictionary[hash].Add(frameIndex);
							}

							allOptimizedTextures = uniqueTexturesDictionary.Select(kvp => kvp.Key.Texture).ToArray();
							var packedOptimizedTextures = new Texture2D(1, 1, TextureFormat.RGBA32, false);
							packedOptimizedTextures.filterMode = FilterMode.Point;
							atlasOfOptimizedTextures = packedOptimizedTextures.PackTextures(allOptimizedTextures, 0, 4096);
							texture = packedOptimizedTextures;

							var arr = text.Split(',');
							var x = -float.Parse(arr[0], CultureInfo.InvariantCulture);
							var y = float.Parse(arr[1], CultureInfo.InvariantCulture);
							offset2 = new Vector2(x, y);
						}
						else
						{
							// Other texts take the picture whose file name equals the text's file
							// name.
							index = _textureFileNames.IndexOf(textFilename);
							texture = _textures[index];
						}

						if(_graphic.Textures == null || !_graphic.Textures.Contains(texture))
						{
							var array = default(Texture2D[]);
							if(_graphic.Textures == null) array = new Texture2D[1];
							else
							{
								array = new Texture2D[_graphic.Textures.Length + 1];
								for(var j = 0; j < _graphic.Textures.Length; j++)
								{
									array[j] = _graphic.Textures[j];
								}
							}
							array[array.Length - 1] = texture;
							_graphic.Textures = array;
						}

						// Only the .fla branch builds an atlas, so a non-null atlas selects
						// parseWithAtlas; other texts are told apart by their content.
						if(atlasOfOptimizedTextures != null)
						{
							parseWithAtlas(texture, atlasOfOptimizedTextures, allOptimizedTextures, allTexturesDictionary, uniqueTexturesDictionary, pivot, offset, randomizeStart, frameDuration, frameSize, offset2);
						}
						else
						{
							// A text whose first non-empty symbol is an opening brace is read as
							// JSON, one containing guid as YAML, and anything else as a flash
							// layout.
							var startsWith = text.GetNonEmptySymbolAtIndex(0);
							var canBeParsedAsJson = startsWith == "{";
							if(canBeParsedAsJson)
							{
								parseJson(texture, text);
							}
							else
							{
								var isYaml = text.Contains("guid");
								if(isYaml)
								{
									parseYaml(texture, text);
								}
								else
								{
									parseFlash(texture, text);
								}
							}
						}

						// Randomized start is switched off for every parsed text, overriding the
						// value parseWithAtlas copies in.
						_graphic.RandomizeStart = false;
						_graphic.FileName = textFilename;
						// The last four characters are removed, so hero.fla becomes hero.
						if(textFilename.Contains(".fla"))
						{
							_graphic.FileName = textFilename.Substring(0, textFilename.Length - 4);
						}
					}
				}

				if(GUILayout.Button(">>") && _graphics.Value != null && _graphics.Value.Length > 0)
				{
					_currentIndex = (_currentIndex + 1) % _graphics.Value.Length;
					_graphicIndex.Publish(_currentIndex);
				}
				GUILayout.EndHorizontal();
			}

			_groupedTextures.Clear();
		}

		private class BitsCounterPair
		{
			public int Counter;
			public List<AnimationBit> Bits = new List<AnimationBit>();
		}

		/// <summary>
		/// Maps group name to frame index to picture; it is filled and emptied within each
		/// OnInspectorGUI pass.
		/// </summary>
		private Dictionary<string, Dictionary<int, Texture2D>> _groupedTextures = new Dictionary<string, Dictionary<int, Texture2D>>();
		private class ImageDescriptionDataPair
		{
			public string Name;
			public byte[] Image;
			public string Description;

			public ImageDescriptionDataPair(string name)
			{
				this.Name = name;
			}
		}

		/// <summary>
		/// Set to true by each parse method after it writes scenes.
		/// </summary>
		public bool Parsed;
		/// <summary>
		/// The first picker loads pictures and the second loads texts.
		/// </summary>
		[SerializeField]
		FilePickerUtility _filePickerUtility1;
		[SerializeField]
		FilePickerUtility _filePickerUtility2;

		/// <summary>
		/// parseActor tries the hyphen settings first and falls back to the underscore settings
		/// when the first yield no entries.
		/// </summary>
		[SerializeField]
		ScriptableLayoutSettingsHolder _settingsHyphen;
		[SerializeField]
		ScriptableLayoutSettingsHolder _settingsUnderscore;

		/// <summary>
		/// Pictures and their file names are parallel lists, appended together by choosePicture and
		/// dropped together by clearPictures; texts and their names behave the same way.
		/// </summary>
		List<Texture2D> _textures;
		List<string> _textureFileNames;
		List<string> _texts;
		List<string> _textFileNames;

		/// <summary>
		/// Selected position, wrapped around by the &lt;&lt; and &gt;&gt; buttons.
		/// </summary>
		int _currentIndex = 0;

		/// <summary>
		/// Builds one Default scene with one frame per source picture, each frame pointing at its
		/// deduplicated image's rect inside the atlas.
		/// </summary>
		private void parseWithAtlas(Texture2D packedOptimizedTextures, Rect[] atlasOfOptimizedTextures, Texture2D[] allOptimizedTextures, Dictionary<int, Texture2D> unoptimizedKeyframes, Dictionary<Texture2DHashPair, List<int>> keyframesByUniqueTextures, Vector2 pivot, Vector2 offset, bool randomizeStart, int frameDuration, Vector2Int frameSize, Vector2 offset2)
		{
			_graphic.Scenes = new AnimationScene[1];
			_graphic.Scenes[0] = new AnimationScene();
			_graphic.Scenes[0].Name = "Default";

			var framesCount = unoptimizedKeyframes.Count;
			_graphic.Scenes[0].FramesCount = framesCount;
			_graphic.Scenes[0].Sequences = new RenderingSequence[1];
			_graphic.Scenes[0].Sequences[0] = new RenderingSequence();
			_graphic.Scenes[0].Sequences[0].Sprites = null;
			_graphic.Scenes[0].Sequences[0].Pivots = null;

			// Bits are stored at their frame index, so indices must run from 0 to count - 1.
			// Pictures _1 to _3 fill slots 0 to 2, while a gap or a _0 picture would index outside
			// the array.
			var animationBits = new AnimationBit[framesCount];
			foreach((var frameIndex, var texture) in unoptimizedKeyframes)
			{
				// The frame's image is the unique entry whose index list contains this frame. Its
				// position in allOptimizedTextures is also its position among the rects
				// PackTextures returned.
				var optimizedTexture = keyframesByUniqueTextures
					.Where(kvp => kvp.Value.Contains(frameIndex))
					.Select(kvp => kvp.Key.Texture).First();

				var gappedAtlasIndex = allOptimizedTextures.IndexOf(optimizedTexture);
				var rect = atlasOfOptimizedTextures[gappedAtlasIndex];

				var bit = new AnimationBit();
				bit.FrameStart = frameIndex;
				bit.FrameFinish = frameIndex + 1;
				bit.PivotX = 0;
				bit.PivotY = -optimizedTexture.height;
				var textureArea = new TextureArea();
				textureArea.Texture = packedOptimizedTextures;
				textureArea.TextureId = _graphic.Textures.IndexOf(packedOptimizedTextures);
				// Rects are normalised, so they are scaled by the atlas size: in a 256-pixel-wide
				// atlas, x 0.25 becomes 64 pixels.
				textureArea.X = rect.x * packedOptimizedTextures.width;
				textureArea.Y = rect.y * packedOptimizedTextures.height;
				textureArea.Width = rect.width * packedOptimizedTextures.width;
				textureArea.Height = rect.height * packedOptimizedTextures.height;
				bit.Area = textureArea;
				animationBits[frameIndex] = bit;
			}
			_graphic.Scenes[0].Sequences[0].Bits = animationBits.ToArray();

			_graphic.Pivot = pivot;
			_graphic.Offset = offset;
			_graphic.Offset2 = offset2;
			_graphic.RandomizeStart = randomizeStart;
			_graphic.FrameDuration = frameDuration;
			// Frame size comes from the first unique image.
			_graphic.FrameSize = new Vector2Int(allOptimizedTextures[0].width, allOptimizedTextures[0].height);

			Parsed = true;
		}

		/// <summary>
		/// Builds a single-frame Default scene covering the whole texture, with PivotY set to minus
		/// the texture height as in parseWithAtlas, and copies the given settings onto _graphic.
		/// </summary>
		private void parseWithoutText(Texture2D texture, Vector2 pivot, Vector2 offset, bool randomizeStart, int frameDuration, Vector2Int frameSize, Vector2 offset2)
		{
			_graphic.Scenes = new AnimationScene[1];
			_graphic.Scenes[0] = new AnimationScene();
			_graphic.Scenes[0].Name = "Default";
			_graphic.Scenes[0].FramesCount = 1;
			_graphic.Scenes[0].Sequences = new RenderingSequence[1];
			_graphic.Scenes[0].Sequences[0] = new RenderingSequence();
			_graphic.Scenes[0].Sequences[0].Sprites = null;
			_graphic.Scenes[0].Sequences[0].Pivots = null;

			_graphic.Scenes[0].Sequences[0].Bits = new AnimationBit[1];
			_graphic.Scenes[0].Sequences[0].Bits[0] = new AnimationBit();
			_graphic.Scenes[0].Sequences[0].Bits[0].FrameStart = 0;
			_graphic.Scenes[0].Sequences[0].Bits[0].FrameFinish = 1;
			_graphic.Scenes[0].Sequences[0].Bits[0].PivotX = 0;
			_graphic.Scenes[0].Sequences[0].Bits[0].PivotY = -texture.height;
			_graphic.Scenes[0].Sequences[0].Bits[0].Area = new TextureArea();
			_graphic.Scenes[0].Sequences[0].Bits[0].Area.Texture = texture;
			_graphic.Scenes[0].Sequences[0].Bits[0].Area.X = 0;
			_graphic.Scenes[0].Sequences[0].Bits[0].Area.Y = 0;
			_graphic.Scenes[0].Sequences[0].Bits[0].Area.TextureId = _graphic.Textures.IndexOf(texture);
			_graphic.Scenes[0].Sequences[0].Bits[0].Area.Width = texture.width;
			_graphic.Scenes[0].Sequences[0].Bits[0].Area.Height = texture.height;

			_graphic.Pivot = pivot;
			_graphic.Offset = offset;
			_graphic.Offset2 = offset2;
			_graphic.RandomizeStart = randomizeStart;
			_graphic.FrameDuration = frameDuration;
			_graphic.FrameSize = new Vector2Int(texture.width, texture.height);

			Parsed = true;
		}

		/// <summary>
		/// Reads a sprite-sheet JSON into one Default scene with one frame per listed entry,
		/// numbered in list order.
		/// </summary>
		private void parseJson(Texture2D texture, string text)
		{
			var jsonSheet = JsonUtility.FromJson<JsonSpriteSheet>(text);
			var dictionary = new Dictionary<string, AnimationScene>();

			var frameSize = new Vector2Int();
			for(var i = 0; i < jsonSheet.frames.Length; i++)
			{
				var frame = jsonSheet.frames[i];
				var key = "Default";
				if(!dictionary.ContainsKey(key)) dictionary.Add(key, new AnimationScene());
				var scene = dictionary[key];
				if(scene.Sequences == null || scene.Sequences.Length == 0)
				{
					scene.Name = key;
					scene.Sequences = new RenderingSequence[1];
					scene.Sequences[0] = new RenderingSequence();
					scene.Sequences[0].Bits = new AnimationBit[0];
				}

				var bits = new List<AnimationBit>(scene.Sequences[0].Bits);

				var bit = new AnimationBit();
				var area = new TextureArea();
				area.Texture = texture;
				area.TextureId = _graphic.Textures.IndexOf(texture);
				area.X = frame.frame.x;
				// Flips y to Unity's bottom-up texture origin: in a 512-pixel-tall texture, a
				// frame at y 100 with height 50 starts at 512 - 100 - 50 = 362.
				area.Y = texture.height - frame.frame.y - frame.frame.h;
				area.Width = frame.frame.w;
				area.Height = frame.frame.h;
				bit.Area = area;
				bit.PivotX = frame.spriteSourceSize.x;
				bit.PivotY = frame.spriteSourceSize.y;
				bit.FrameStart = bits.Count;
				bit.FrameFinish = bit.FrameStart + 1;
				bits.Add(bit);

				// Overwritten on each entry, so the graphic takes the last frame's size.
				frameSize = new Vector2Int(frame.frame.w, frame.frame.h);

				scene.Sequences[0].Bits = bits.ToArray();
			}

			foreach(var kvp in dictionary)
				kvp.Value.FramesCount = kvp.Value.Sequences[0].Bits.Length;

			_graphic.Scenes = dictionary.Select(kvp => kvp.Value).ToArray();

			_graphic.Pivot = Vector2.up;
			_graphic.FrameSize = frameSize;

			Parsed = true;
		}

		/// <summary>
		/// Scans the lines and remembers the latest name, rect and pivot. Each line mentioning
		/// weights closes a sprite and emits a frame from those values, so a sprite's fields must
		/// come before its weights line. Sprites are grouped into scenes by the name before the
		/// first hyphen, so run-03 joins scene run, and frames are numbered in order within each
		/// scene.
		/// </summary>
		private void parseYaml(Texture2D texture, string text)
		{
			var split = Regex.Split(text, "\r\n|\r|\n");
			var dictionary = new Dictionary<string, AnimationScene>();

			var name = string.Empty;
			var x = 0f;
			var y = 0f;
			var width = 0f;
			var height = 0f;
			var pivotX = 0f;
			var pivotY = 0f;
			for(var i = 0; i < split.Length; i++)
			{
				var line = split[i];
				// The order and spacing of checks matter: " x: " needs a space before x and "  y:
				// " needs two, so a line like pivot: {x: 0.5, y: 0.5} matches neither and reaches
				// the pivot branch.
				if(line.Contains("name: "))
					name = line.Split(new string[]{"name: "}, StringSplitOptions.None)[1];
				else if(line.Contains(" x: "))
					x = float.Parse(line.Split(new string[]{"x: "}, StringSplitOptions.None)[1], CultureInfo.InvariantCulture);
				else if(line.Contains("  y: "))
					y = float.Parse(line.Split(new string[]{"y: "}, StringSplitOptions.None)[1], CultureInfo.InvariantCulture);
				else if(line.Contains("width: "))
					width = float.Parse(line.Split(new string[]{"width: "}, StringSplitOptions.None)[1], CultureInfo.InvariantCulture);
				else if(line.Contains("height: "))
					height = float.Parse(line.Split(new string[]{"height: "}, StringSplitOptions.None)[1], CultureInfo.InvariantCulture);
				else if(line.Contains("pivot: "))
				{
					// pivot: {x: 0.5, y: 0.25} yields pivotX 0.5 and pivotY 0.25.
					var tmp = line.Split(new string[]{"pivot: {x: "}, StringSplitOptions.None);
					tmp = tmp[1].Split(new string[]{"}"}, StringSplitOptions.None);
					tmp = tmp[0].Split(new string[]{", y: "}, StringSplitOptions.None);
					pivotX = float.Parse(tmp[0], CultureInfo.InvariantCulture);
					pivotY = float.Parse(tmp[1], CultureInfo.InvariantCulture);
				}
				else if(line.Contains("weights"))
				{
					var key = name.Split('-')[0];
					if(!dictionary.ContainsKey(key)) dictionary.Add(key, new AnimationScene());
					var scene = dictionary[key];
					if(scene.Sequences == null || scene.Sequences.Length == 0)
					{
						scene.Name = key;
						scene.Sequences = new RenderingSequence[1];
						scene.Sequences[0] = new RenderingSequence();
						scene.Sequences[0].Bits = new AnimationBit[0];
					}

					var bits = new List<AnimationBit>(scene.Sequences[0].Bits);

					var bit = new AnimationBit();
					var area = new TextureArea();
					area.Texture = texture;
					area.TextureId = _graphic.Textures.IndexOf(texture);
					area.X = x;
					area.Y = y;
					area.Width = width;
					area.Height = height;
					bit.Area = area;
					// The normalised pivot is scaled to pixels with x negated: width 40 and pivotX
					// 0.5 give -20, height 32 and pivotY 0.25 give 8.
					bit.PivotX = pivotX * width * -1;
					bit.PivotY = pivotY * height;
					bit.FrameStart = bits.Count;
					bit.FrameFinish = bit.FrameStart + 1;
					bits.Add(bit);

					scene.Sequences[0].Bits = bits.ToArray();
				}
			}
			
			foreach(var kvp in dictionary)
				kvp.Value.FramesCount = kvp.Value.Sequences[0].Bits.Length;

			_graphic.Scenes = dictionary.Select(kvp => kvp.Value).ToArray();

			_graphic.Pivot = Vector2.one * 0.5f;

			Parsed = true;
		}

		/// <summary>
		/// Keeps only the part between the root tags when present and skips empty lines. Lines
		/// starting with * are dropped, and *CENTER:40:60 sets the centre to (40, 60). The
		/// remaining lines go to parseActor, while AdditionalInfo keeps the unfiltered text,
		/// directive lines included.
		/// </summary>
		private void parseFlash(Texture2D texture, string text)
		{
			if(text.Contains("<root>"))
			{
				var tmp = text.Split(new string[]{"<root>"}, StringSplitOptions.None);
				tmp = tmp[1].Split(new string[]{"</root>"}, StringSplitOptions.None);
				text = tmp[0];
			}

			var correctStrings = new List<string>();
			var strings = Regex.Split(text, "\r\n|\r|\n");
			var flashCenterX = 0;
			var flashCenterY = 0;
			for(var i = 0; i < strings.Length; i++)
			{
				if(string.IsNullOrEmpty(strings[i])) continue;

				if(strings[i][0] == '*')
				{
					if(strings[i].Contains("CENTER"))
					{
						var arr1 = strings[i].Split(new string[]{"*CENTER:"}, StringSplitOptions.None);
						var arr2 = arr1[1].Split(':');
						flashCenterX = int.Parse(arr2[0]);
						flashCenterY = int.Parse(arr2[1]);
					}
					continue;
				}

				correctStrings.Add(strings[i]);
			}
			
			_graphic.AdditionalInfo = new string[]{ text };

			parseActor(string.Join("\r\n", correctStrings), texture, _graphic, flashCenterX, flashCenterY);
		}

		/// <summary>
		/// Builds a single scene with one frame per entry read by ScriptableLayout, numbered in the
		/// order the entries come.
		/// </summary>
		private void parseActor(string text, Texture2D texture, LoadableGraphic graphic, int centerX, int centerY)
		{
			var textureId = graphic.Textures.IndexOf(texture);

			graphic.Scenes = new AnimationScene[1];
			graphic.Scenes[0] = new AnimationScene();
			graphic.Scenes[0].Sequences = new RenderingSequence[1];
			graphic.Scenes[0].Sequences[0] = new RenderingSequence();

			var list = new List<AnimationBit>();
			var spriteReader = new ScriptableLayout(() => text,
				() => _settingsHyphen.Nodes,
				() => _settingsHyphen.Separator,
				Rect.zero);
			
			if(spriteReader.Count() == 0)
				spriteReader = new ScriptableLayout(() => text,
				() => _settingsUnderscore.Nodes,
				() => _settingsUnderscore.Separator,
				Rect.zero);

			foreach(var t in spriteReader)
			{
				string name = null;
				if(t.name.Contains("_"))
					name = t.name.Split('_')[0];
				else
					name = t.name.Split('-')[0];

				// Each entry overwrites the name, so the scene keeps the last entry's prefix, cut
				// at the first underscore or else the first hyphen.
				graphic.Scenes[0].Name = name;

				var uspr = t.rect;

				var floatTextureHeight = texture.height;
				uspr.y = floatTextureHeight - t.rect.y - t.rect.height;

				var offset = new Vector2Int(t.offset.x, 
					texture.height + t.offset.y - Mathf.RoundToInt(t.rect.height)
				);

				var offsetInsideTheFrame = (Vector2) t.offset - t.rect.position;

				var bit = new AnimationBit();
				var textureArea = new TextureArea();
				textureArea.X = uspr.x;
				textureArea.Y = uspr.y;
				textureArea.Width = uspr.width;
				textureArea.Height = uspr.height;
				textureArea.Texture = texture;
				textureArea.TextureId = textureId;
				bit.Area = textureArea;
				
				// The pivot is the entry's offset relative to its rect, shifted by the centre with
				// y negated: offset (110, 220), rect at (100, 200) and centre (40, 60) give PivotX
				// 10 - 40 = -30 and PivotY -20 + 60 = 40.
				bit.PivotX = offsetInsideTheFrame.x - centerX;
				bit.PivotY = offsetInsideTheFrame.y * -1 + centerY;

				bit.FrameStart = list.Count;
				bit.FrameFinish = bit.FrameStart + 1;
				list.Add(bit);
			}

			graphic.Scenes[0].Sequences[0].Bits = list.ToArray();
			graphic.Scenes[0].FramesCount = graphic.Scenes[0].Sequences[0].Bits.Length;

			_graphic.Pivot = Vector2.up;

			Parsed = true;
		}

		/// <summary>
		/// Ignores an empty file, decodes the rest into a point-filtered RGBA32 texture, and
		/// appends texture and name together so the two lists stay parallel.
		/// </summary>
		private void choosePicture(byte[] blob, string filename)
		{
			if(blob == null || blob.Length == 0) return;
			if(_textures == null)
				_textures = new List<Texture2D>();
			var texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
			texture.filterMode = FilterMode.Point;
			// LoadImage resizes the 1x1 placeholder to the image's own size.
			ImageConversion.LoadImage(texture, blob, true);
			texture.Apply();
			_textures.Add(texture);
			if(_textureFileNames == null)
				_textureFileNames = new List<string>();
			_textureFileNames.Add(filename);
		}

		private void chooseText(byte[] blob, string filename)
		{
			if(blob == null || blob.Length == 0) return;
			if(_texts == null)
				_texts = new List<string>();
			var text = Encoding.UTF8.GetString(blob);
			text.Trim(new char[] {'\uFEFF', '\u200B'});
			// A leading byte-order mark survives UTF-8 decoding as U+FEFF, which encodes to the
			// bytes 239 187 191. It is cut when found so format detection sees the real first
			// character.
			var first = text[0];
			var firstString = string.Concat(first);
			var bytes = Encoding.UTF8.GetBytes(firstString);
			var startsWithBom = bytes.Length == 3 && bytes[0] == 239 && bytes[1] == 187 && bytes[2] == 191;
			if(startsWithBom) text = text.Substring(1);
			_texts.Add(text);
			if(_textFileNames == null)
				_textFileNames = new List<string>();
			_textFileNames.Add(filename);
		}
		
		/// <summary>
		/// Passed to the picture picker alongside choosePicture; drops both picture lists together.
		/// </summary>
		private void clearPictures()
		{
			_textures = null;
			_textureFileNames = null;
		}

		private void clearTexts()
		{
			_texts = null;
			_textFileNames = null;
		}
	}
}
