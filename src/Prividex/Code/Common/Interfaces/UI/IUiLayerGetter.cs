/*
 * Returns the UI layer GameObjects: the regular, chat, overlay and item dragging layers.
 */
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.UI
{
    public interface IUiLayerGetter
    {
        GameObject GetRegularLayer();

        GameObject GetChatLayer();

        GameObject GetOverlayLayer();

        GameObject GetItemsDraggingLayer();
    }
}
