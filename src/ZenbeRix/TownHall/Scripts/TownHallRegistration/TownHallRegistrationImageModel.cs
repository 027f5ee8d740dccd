/*
 * Holds one selectable arms or icon image for the registration screen: its URL, a link id that
 * pairs it with an image of the other kind, and flags for empty, custom, selected and disabled
 * state.
 */
using UnityEngine;

namespace ZenbeRix.TownHall.Scripts.TownHallRegistration
{
    public class TownHallRegistrationImageModel: ScriptableObject
    {
        public string Url { get; set; }
        /// <summary>
        /// -1 is the value given to custom and empty slots that have no link.
        /// </summary>
        public int LinkId { get; set; } = -1;
        public TownHallRegistrationImageType Type { get; set; }
        public bool IsEmpty { get; set; } = false;
        public bool IsCustom { get; set; } = false;
        public bool IsSelected { get; set; } = false;
        public bool IsDisable { get; set; } = false;

        /// <summary>
        /// IsDisable is left untouched here and is set separately by the owning model.
        /// </summary>
        public void Construct(string url, int linkId, TownHallRegistrationImageType type, bool isEmpty, bool isCustom, bool isSelected)
        {
            Url = url;
            LinkId = linkId;
            Type = type;
            IsEmpty = isEmpty;
            IsCustom = isCustom;
            IsSelected = isSelected;
        }
    }
}
