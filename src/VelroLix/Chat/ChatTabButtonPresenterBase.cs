/*
 * Base for chat tab buttons that refresh text and width and report or accept widths.
 */
using UnityEngine;
namespace VelroLix.Chat
{
    public abstract class ChatTabButtonPresenterBase : MonoBehaviour
    {
        internal abstract void UpdateTextAndButtonWidth();
        internal abstract float GetPreferredButtonWidth(string caption = null);
        internal abstract void SetMaximumButtonWidth(float width);
    }
}
