using UnityEngine.UI;
using UnityEngine.Serialization;
namespace VelroLix.Chat
{
    partial class ChatSettingsTabButtonPresenter : ChatTabButtonPresenterBase
    {
        /// <summary>
        /// Settings tab keeps a fixed layout, so this does nothing.
        /// </summary>
        internal override void UpdateTextAndButtonWidth()
        {

        }

        /// <summary>
        /// Keeps its own width whatever room the tabs have.
        /// </summary>
        internal override float GetPreferredButtonWidth(string caption = null) => GetComponent<UnityEngine.RectTransform>().rect.width;

        internal override void SetMaximumButtonWidth(float width)
        {
        }
    }
}
