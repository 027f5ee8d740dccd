/*
 * Shows a preview of Texture and a heading under the base inspector, and holds the target scene
 * and sequence indices.
 */
using UnityEngine;

namespace VelroLix
{
    public class ManualRenderingSequenceCreationView : EditedGraphicInspectorBase
    {
        public Texture2D Texture;

        public int SequenceIndex;

        public int SceneIndex;

        public override void OnInspectorGUI()
        {
            base.OnInspectorGUI();

            LoadableGraphicTexturePreviewUtility.DrawTexture(Texture);
            GUILayout.Label("Manual Parsing");
        }
    }
}
