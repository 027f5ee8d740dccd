using UnityEngine;

namespace QuestEditor
{
    /// <summary>
    /// A node of the quest editor's graph; its RectTransform gives the node's position.
    /// </summary>
    public class QuestEditorElement : MonoBehaviour
    {
        public QuestEditorElementModel Model { get; set; }
    }

    /// <summary>
    /// A node's fields as they are saved; which of them are sent depends on Type, ConditionType and
    /// CommandType.
    /// </summary>
    public class QuestEditorElementModel
    {
        public int Id { get; set; }
        public ElementType Type { get; set; }
        public string Title { get; set; }
        public string Flags { get; set; }
        public string Replica { get; set; }
        public ConditionType ConditionType { get; set; }
        public int QuestTrigger { get; set; }
        public string Value { get; set; }
        public string Value2 { get; set; }
        public int QuestStatus { get; set; }
        public int QuestStatus2 { get; set; }
        public CommandType CommandType { get; set; }
        public int OperationType { get; set; }
        public int BonusId { get; set; }
        public string Target { get; set; }
    }

    public enum ElementType
    {
        Begin,
        End,
        Npc,
        Player,
        Choice,
        If,
        Command,
        IfRst,
        Target,
    }

    public enum ConditionType
    {
        QuestTrigger,
        DialogTrigger,
        QuestStatus,
    }

    public enum CommandType
    {
        Quest,
        Dialog,
        Bonus,
        State,
    }
}
