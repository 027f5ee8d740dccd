/*
 * Base class for Unity components that fill an item info view from an item context, earlier UI
 * contexts and a display mode.
 */
using System.Collections.Generic;
using Prividex.Code.Modules.UI.UiContext.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemInfo.Abstractions
{
    abstract public class AbstractItemInfoInner : MonoBehaviour
    {
        abstract public void Run(ItemInfoContext itemInfoContext,
            List<IAbstractUiContext> previousUiContexts, ItemInfoModes itemInfoMode);
    }
}
