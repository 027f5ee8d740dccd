/*
 * Edits one scene of the selected graphic, chosen by SceneIndex: its name, frame count and list of
 * rendering sequences. A sequence button opens the sequence view through the editor value.
 */
using UnityEngine;

namespace VelroLix
{
	public class LoadableGraphicSceneView : EditedGraphicInspectorBase
	{
		/// <summary>
		/// Set by the main view before each draw and not checked against the scene count.
		/// </summary>
		public int SceneIndex;

		[SerializeField]
		private LoadableGraphicRenderingSequenceView _sequenceView;
		[SerializeField]
		private LoadableGraphicPlayer _player;

		public override void OnInspectorGUI()
		{
			base.OnInspectorGUI();
			GUILayout.BeginHorizontal();
			GUILayout.Label("Имя сцены:");
			_graphic.Scenes[SceneIndex].Name = GUILayout.TextField(_graphic.Scenes[SceneIndex].Name);
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label("Кол-во кадров:");
			// Only integer text is written back; any other text leaves the frame count unchanged.
			if (int.TryParse(GUILayout.TextField(_graphic.Scenes[SceneIndex].FramesCount.ToString()), out int framecount))
				_graphic.Scenes[SceneIndex].FramesCount = framecount;
			GUILayout.EndHorizontal();

			// Edits go to a local copy of the array, which is stored back on the scene at the end,
			// so add and remove take effect.
			var sequences = _graphic.Scenes[SceneIndex].Sequences;
			if(sequences == null)
				sequences = new RenderingSequence[0];

			if (GUILayout.Button("Просмотр"))
                _player.SceneIndex = SceneIndex;

			for (int i = 0; i < sequences.Length; i++)
			{
				GUILayout.BeginHorizontal();
				if (GUILayout.Button($"Анимация №{i + 1}"))
				{
					// The sequence view is given both indices before it is published, so it opens
					// on the right sequence.
					_sequenceView.SequenceIndex = i;
					_sequenceView.SceneIndex = SceneIndex;
					_editor.Publish(_sequenceView);
                    _player.SceneIndex = SceneIndex;
				}

				var col = GUI.color;
				GUI.color = Color.red;
				if (GUILayout.Button("Удалить"))
				{
					// After a removal the loop exits, because the rows left would index the old
					// array. The color and horizontal group are closed first to keep the GUI calls
					// balanced.
					var old = new RenderingSequence[sequences.Length - 1];
					var j = 0;
					for (int k = 0;k < sequences.Length; k++)
						if (k != i)
							old[j++] = sequences[k];
					sequences = old;
					GUI.color = col;
					GUILayout.EndHorizontal();
					break;
				}
				GUI.color = col;
				GUILayout.EndHorizontal();
				GUILayout.Space(2);
			}
            GUILayout.Space(2);
            if (GUILayout.Button("Добавить анимацию"))
            {
                // Adding copies into an array one longer and appends a new empty sequence.
                var old = new RenderingSequence[sequences.Length + 1];
                for (var i = 0; i < sequences.Length; i++)
                    old[i] = sequences[i];
                old[old.Length - 1] = new RenderingSequence();
                sequences = old;
            }

            _graphic.Scenes[SceneIndex].Sequences = sequences;
		}
	}
}
