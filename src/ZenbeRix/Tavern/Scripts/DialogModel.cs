using UnityEngine;

namespace ZenbeRix.Tavern.Scripts
{
    /// <summary>
    /// One quest dialog of a character, built from its row of the dialog list.
    /// </summary>
    public class DialogModel : ScriptableObject
    {
        public int Id { get; private set; }
        public string Title { get; private set; }
        public string Icon { get; private set; }

        public void Construct(DialogData data)
        {
            Id = data.Id;
            Title = data.Title;
            Icon = data.Icon;
        }
    }
}
