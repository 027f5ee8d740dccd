/*
 * Main in-game inspector for the selected loadable graphic. It draws its timing, offset,
 * frame-size, pivot and file-name fields, and lets the user pick a template and manage its list of
 * scenes. It can also upload every graphic in the array to an HTTP host. The chosen template
 * decides which template sub-view is drawn and which mode string the upload sends. Scene rows are
 * drawn by one shared scene view whose index is reassigned for each scene. onGoingBack resets all
 * of this panel's state, so the next graphic starts clean.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace VelroLix
{
	public class LoadableGraphicMainView : EditedGraphicInspectorBase
	{
        [SerializeField]
        private LoadableGraphicSceneView _sceneView;
        [SerializeField]
        private LoadableGraphicPlayer _player;
        [SerializeField]
        private LoadableGraphicActorTemplateView _actorTemplate;
        [SerializeField]
        private LoadableGraphicMobTemplateView _mobTemplate;
        [SerializeField]
        private LoadableGraphicObjectTemplateView _objectTemplate;
        [SerializeField]
        private Toggle _hexagonToggle;
        [SerializeField]
        private LoadableGraphicFrame _frame;

        /// <summary>
        /// True while the template-picker window is being shown under the template row.
        /// </summary>
        private bool _templateWindowIsOpen;

        private GraphicTemplate _template;
        private Vector2 _scrollPosition;
        /// <summary>
        /// Text buffer for the frame-duration field. It keeps whatever the user typed between GUI
        /// passes, even when it does not parse.
        /// </summary>
        private string _frameDuration;

        [SerializeField]
        private StringValue _httpHost;
        [SerializeField]
        private HttpServer _httpServer;
        // The upload script's port on the host: a setting.
        [SerializeField]
        private int _uploadPort = 579;

        /// <summary>
        /// Hides the Upload button while requests are in flight, so a second batch cannot start.
        /// </summary>
        private bool _isUploading;
        private string _uploadResult;
        /// <summary>
        /// The status text and its color are set by validation, progress and completion alike, and
        /// drawn below the upload controls.
        /// </summary>
        private Color _uploadResultColor;

		public override void OnInspectorGUI()
		{
			// The back button is drawn before the null check, so it stays usable even with no
			// graphic loaded.
			base.OnInspectorGUI();
            
            if (_graphic == null)
                return;
            
            // The buffer is filled from the graphic only when it is null, which happens on first
            // draw and again after onGoingBack.
            if (_frameDuration == null)
                _frameDuration = _graphic.FrameDuration.ToString();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Длительность 1 кадра:");
            _frameDuration = GUILayout.TextField(_frameDuration);
            // Only a positive integer is written back; otherwise the graphic keeps its last valid
            // duration while the field still shows the typed text.
            if (int.TryParse(_frameDuration, out int frDur))
                if (frDur > 0)
                    _graphic.FrameDuration = frDur;
            GUILayout.EndHorizontal();

            // Offsets are edited as whole hundredths. An offset of 0.25 shows as 25, and typing 30
            // stores 0.3.
            var offsetX = NumField.Int("Сдвиг X:", Mathf.RoundToInt(_graphic.Offset.x * 100)) * 0.01F;
            var offsetY = NumField.Int("Сдвиг Y:", Mathf.RoundToInt(_graphic.Offset.y * 100)) * 0.01F;
            _graphic.Offset = new Vector2(offsetX, offsetY);
            
            // The second offset also shows its value rounded to hundredths and stores the entered
            // number divided by 100.
            var offsetX2 = NumField.Float("Сдвиг2 X:", Mathf.RoundToInt(_graphic.Offset2.x * 100)) * 0.01F;
            var offsetY2 = NumField.Float("Сдвиг2 Y:", Mathf.RoundToInt(_graphic.Offset2.y * 100)) * 0.01F;
            _graphic.Offset2 = new Vector2(offsetX2, offsetY2);

            GUILayout.BeginHorizontal();
            GUILayout.Label("Frame X:");
            var frameX = GUILayout.TextField($"{_graphic.FrameSize.x}", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
            // Any text that is not an integer, including an empty field, sets this axis of the
            // frame size to zero.
            if (int.TryParse(frameX, out var fX))
                _graphic.FrameSize = new Vector2Int(fX, _graphic.FrameSize.y);
            else
                _graphic.FrameSize = new Vector2Int(0, _graphic.FrameSize.y);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Frame Y:");
            var frameY = GUILayout.TextField($"{_graphic.FrameSize.y}", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
            if (int.TryParse(frameY, out var fY))
                _graphic.FrameSize = new Vector2Int(_graphic.FrameSize.x, fY);
            else
                _graphic.FrameSize = new Vector2Int(_graphic.FrameSize.x, 0);
            GUILayout.EndHorizontal();

            // The frame preview is resized on every GUI pass to match the current frame size.
            _frame.SetSize(_graphic.FrameSize);

            GUILayout.BeginHorizontal();
            GUILayout.Label("Pivot X:");
            // Pivot components are limited to the range 0 to 1 by the sliders.
            var pivotX = GUILayout.HorizontalSlider(_graphic.Pivot.x, 0, 1, GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
            _graphic.Pivot = new Vector2(pivotX, _graphic.Pivot.y);
            GUILayout.Label($"{_graphic.Pivot.x}", GUILayout.MinWidth(40), GUILayout.MaxWidth(40));
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Pivot Y:");
            var pivotY = GUILayout.HorizontalSlider(_graphic.Pivot.y, 0, 1, GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
            _graphic.Pivot = new Vector2(_graphic.Pivot.x, pivotY);
            GUILayout.Label($"{_graphic.Pivot.y}", GUILayout.MinWidth(40), GUILayout.MaxWidth(40));
            GUILayout.EndHorizontal();

            _graphic.RandomizeStart = GUILayout.Toggle(_graphic.RandomizeStart, "Randomize start");

            // A missing scene list becomes an empty array, so the scene loops below and the add
            // button can index it.
            if(_graphic.Scenes == null)
                _graphic.Scenes = new AnimationScene[0];
            GUILayout.BeginHorizontal();
            GUILayout.Label($"{_template}");
            if (GUILayout.Button("Выбрать темплейт..."))
                _templateWindowIsOpen = true;
            GUILayout.EndHorizontal();
            if (_templateWindowIsOpen)
            {
                var rect = GUILayoutUtility.GetLastRect();
                // The picker window is placed just below the template row, whose rect GetLastRect
                // returns here, at a fixed 200 by 60 size.
                GUILayout.Window(0, new Rect(rect.x, rect.y + rect.height, 200, 60), windowFunc, "Доступные темплейты");
            }

            switch (_template)
            {
                case GraphicTemplate.Actor:
                    // Parsed is cleared on every pass before the active template view draws.
                    _actorTemplate.Parsed = false;
                    _actorTemplate.OnInspectorGUI();
                    break;
                case GraphicTemplate.Mob:
                    _mobTemplate.Parsed = false;
                    _mobTemplate.OnInspectorGUI();
                    break;
                case GraphicTemplate.Object:
                    _objectTemplate.Parsed = false;
                    _objectTemplate.OnInspectorGUI();
                    break;
            }

            GUILayout.BeginHorizontal();
            GUILayout.Label("File name:");
            _graphic.FileName = GUILayout.TextField(_graphic.FileName);
            GUILayout.EndHorizontal();

            if (_graphics.Value != null && _graphics.Value.Length > 0)
                if (GUILayout.Button("Экспорт"))
                {
                }
            
            if (!_isUploading && GUILayout.Button("Upload"))
                if (fileNameIsRightFormat(_graphic.FileName) && templateIsRightFormat(_template))
                {
                    _isUploading = true;
                    // None maps to an empty mode, but validation has already rejected None before
                    // this point.
                    string mode = string.Empty;
                    switch (_template)
                    {
                        case GraphicTemplate.None:
                            break;
                        case GraphicTemplate.Actor:
                            mode = "actor";
                            break;
                        case GraphicTemplate.Mob:
                            mode = "mob";
                            break;
                        case GraphicTemplate.Object:
                            mode = "object";
                            break;
                    }

                    // The counter starts at the number of graphics and counts down as each upload
                    // succeeds. With 3 graphics, the replies show 1/3, then 2/3, and the third
                    // marks the batch done and allows Upload again.
                    _loadedCounter = _graphics.Value.Length;
                    for (var i = 0; i < _graphics.Value.Length; i++)
                    {
                        var graphic = _graphics.Value[i];
                        
                        // Every graphic in the array is uploaded, each under its own file name
                        // with a .bytes suffix. Validation, however, checks only the selected
                        // graphic's file name.
                        var bytes = LoadableGraphic.Serialize(graphic);

                        var parameters = new Dictionary<string, object>
                        {
                            {"mode", mode},
                            {"fileData", new NetworkExtensions.PostFieldData(bytes, graphic.FileName + ".bytes", "application/octet-stream")}
                        };

                        var pathval = "/mods/scripts/unity_editors_upload.php";
                        // The host value is joined to the upload port and the script path.
                        var path = UnityWebRequest.UnEscapeURL($"{_httpHost.Value}:{_uploadPort}{pathval}");
                        // All requests are started in the same pass without waiting for earlier
                        // ones, so replies can come back in any order.
                        _httpServer.PostRequestBytesObservable(path, parameters, null)
                            .Subscribe(
                                _ =>
                                {
                                    Debug.Log($"_loadedCounter = {_loadedCounter - 1}");
                                    // The counter is decremented before it is compared, so the
                                    // last success reaches zero and takes the completion branch.
                                    if (--_loadedCounter > 0)
                                    {
                                        _uploadResult = $"Загружено {_graphics.Value.Length - _loadedCounter}/{_graphics.Value.Length}";
                                        _uploadResultColor = Color.white;
                                    }
                                    else
                                    {
                                        _isUploading = false;
                                        _uploadResult = "Загрузка прошла успешно";
                                        _uploadResultColor = Color.green;
                                    }
                                },
                                a =>
                                {
                                    // A failure clears the uploading flag and shows the server's
                                    // message in red before the exception is thrown on.
                                    _isUploading = false;
                                    _uploadResult = "Ошибка: " + a.Message;
                                    _uploadResultColor = Color.red;
                                    throw a;
                                });
                    }
                }

            if (!string.IsNullOrEmpty(_uploadResult))
            {
	            GUIStyle style = new GUIStyle(GUI.skin.label);
	            style.wordWrap = true;
	            style.normal.textColor = _uploadResultColor;
	            GUILayout.Label(_uploadResult, style);
            }


            GUILayout.Space(4);

            var col = GUI.contentColor;
            GUI.contentColor = Color.white;
            if (GUILayout.Button("Добавить сцену"))
            {
                // Adding copies the scenes into an array one longer and puts a new empty scene in
                // the last slot.
                var old = new AnimationScene[_graphic.Scenes.Length + 1];
                for (var i = 0; i < _graphic.Scenes.Length; i++)
                    old[i] = _graphic.Scenes[i];
                old[old.Length - 1] = new AnimationScene();
                _graphic.Scenes = old;
            }
            GUI.contentColor = col;

            _scrollPosition = GUILayout.BeginScrollView(_scrollPosition);
            for (var i = 0; i < _graphic.Scenes.Length; i++)
            {
	            GUILayout.Space(2);
                // One scene view instance draws every scene, so its index must be set just before
                // each draw.
                _sceneView.SceneIndex = i;
                _sceneView.OnInspectorGUI();
                col = GUI.color;
                GUI.color = Color.red;
                if (GUILayout.Button("Удалить сцену"))
                {
                    // Deleting builds an array one shorter that skips scene i and keeps the others
                    // in order.
                    var old = new AnimationScene[_graphic.Scenes.Length - 1];

                    for (int o = 0, j = 0; j < _graphic.Scenes.Length; j++)
                        if (j != i)
                            old[o++] = _graphic.Scenes[j];

                    _graphic.Scenes = old;
                }
                GUI.color = col;
            }
            GUILayout.EndScrollView();

        }

        private int _loadedCounter = 0;
		
        /// <summary>
        /// Returns false for None and writes a red prompt into the status line. Because of the
        /// short-circuit in the Upload check, this runs only after the file-name check has passed.
        /// </summary>
        private bool templateIsRightFormat(GraphicTemplate template)
        {
	        if (template == GraphicTemplate.None)
	        {
		        _uploadResult = "Выберите темплейт!";
		        _uploadResultColor = Color.red;
		        return false;
	        }
	        
	        return true;
        }
        
		/// <summary>
		/// A null or empty file name fails and sets a red status message.
		/// </summary>
		private bool fileNameIsRightFormat(string fileName)
        {
	        var flag = true;
	        
	        if (string.IsNullOrEmpty(fileName))
		        flag = false;

            if (!flag)
            {
                _uploadResult = "Имя файла отсутствует!";
                _uploadResultColor = Color.red;
            }

            return flag;
        }
		
		/// <summary>
		/// Draws the picker's buttons; choosing any template closes the window.
		/// </summary>
		private void windowFunc(int id)
		{
			if(GUILayout.Button(GraphicTemplate.None.ToString()))
            {
                _template = GraphicTemplate.None;
                _templateWindowIsOpen = false;
            }

            if (GUILayout.Button(GraphicTemplate.Actor.ToString()))
            {
                _template = GraphicTemplate.Actor;
                _templateWindowIsOpen = false;
                // Actor and Mob templates also switch the hexagon toggle on; None and Object leave
                // it as it is.
                _hexagonToggle.isOn = true;
            }

            if (GUILayout.Button(GraphicTemplate.Mob.ToString()))
            {
                _template = GraphicTemplate.Mob;
                _templateWindowIsOpen = false;
                _hexagonToggle.isOn = true;
            }

            if (GUILayout.Button(GraphicTemplate.Object.ToString()))
            {
                _template = GraphicTemplate.Object;
                _templateWindowIsOpen = false;
            }
        }

        /// <summary>
        /// The active template view resets itself first. Then the graphics value is published as
        /// null, the player is cleared, and the status, template and frame-duration buffer are
        /// reset.
        /// </summary>
        internal override void onGoingBack()
        {
            switch (_template)
            {
	            case GraphicTemplate.Actor:
		            _actorTemplate.onGoingBack();
		            break;
	            case GraphicTemplate.Mob:
		            _mobTemplate.onGoingBack();
		            break;
	            case GraphicTemplate.Object:
		            _objectTemplate.onGoingBack();
		            break;
            }
            _graphics.Publish(null);
            _player.Graphic = null;
            _uploadResult = string.Empty;
            _uploadResultColor = default(Color);
            _template = GraphicTemplate.None;
            _frameDuration = null;
        }
	}
}
