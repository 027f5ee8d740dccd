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
    }
}
