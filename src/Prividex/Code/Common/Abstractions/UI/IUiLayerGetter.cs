/*
 * Returns the GameObjects for the regular, chat, overlay and item dragging UI layers.
 */
using UnityEngine;

namespace Prividex.Code.Common.Abstractions.UI
{
    public interface IUiLayerGetter
    {
        GameObject GetRegularLayer();
        GameObject GetChatLayer();
        GameObject GetOverlayLayer();
        GameObject GetItemsDraggingLayer();
    }
}
