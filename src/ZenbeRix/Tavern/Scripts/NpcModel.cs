using UnityEngine;

namespace ZenbeRix.Tavern.Scripts
{
    /// <summary>
    /// One character of the tavern, built from its row of the character list; the integer flags of the reply read as
    /// booleans (non-zero is true).
    /// </summary>
    public class NpcModel : ScriptableObject
    {
        public int Id { get; private set; }
        public string Title { get; private set; }
        public string Graphics { get; private set; }
        public string Action { get; private set; }
        public long ActiveTo { get; private set; }
        public bool BldNpc { get; private set; }
        public bool DialogsAvail { get; private set; }
        public int QuestStatus { get; private set; }

        public void Construct(NpcData data)
        {
            Id = data.Id;
            Title = data.Title;
            Graphics = data.Graphics;
            Action = data.Action;
            ActiveTo = data.ActiveTo;
            BldNpc = data.BldNpc != 0;
            DialogsAvail = data.DialogsAvail != 0;
            QuestStatus = data.QuestStatus;
        }
    }
}
