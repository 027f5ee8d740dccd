using UnityEngine;

namespace QuestEditor
{
    /// <summary>
    /// A link of the quest editor's graph, from one node to another.
    /// </summary>
    public class QuestEditorLine : MonoBehaviour
    {
        public QuestEditorLineModel Model { get; set; }
    }

    public class QuestEditorLineModel
    {
        public int Id { get; set; }
        public int From { get; set; }
        public int To { get; set; }
        public string Flags { get; set; }
    }
}
