/*
 * Contract for opening and closing windows. A window can be opened by Uis id or by prefab, and
 * closed by instance, by type, or in bulk. Three events report each window's Uis id: one after it
 * opens, one before it closes, and one after it closes.
 */
using UnityEngine;

namespace Prividex.Code.Modules.UI.Management.Abstractions
{
    public delegate void OnUiOpenHandler(Uis openUi);
    public delegate void OnBeforeUiCloseHandler(Uis closingUi);
    public delegate void OnUiCloseHandler(Uis closedUi);
    
    public interface IUiManager
    {
        GameObject OpenArbitraryUi(Uis uiToOpen);
        T OpenUiByPrefab<T>(T uiPrefab) where T:AbstractUiConfig;
        /// <summary>
        /// Here Object is UnityEngine.Object, so T must be a Unity object that also implements IUi.
        /// </summary>
        T OpenArbitraryUi<T>(T uiPrefab) where T:Object, IUi;
        void CloseUiInstance(GameObject uiInstance);
        void CloseUiInstancesByType(Uis ui);
        void CloseAllNonPersistentUis();
        bool IsUiInstanceOpen(GameObject uiInstance);
        bool IsUiTypeOpen(Uis ui);
        bool IsAnyUiOpen();
        void CloseCurrentUiInstance();

        event OnUiOpenHandler OnUiOpen;
        event OnBeforeUiCloseHandler OnBeforeUiClose;
        event OnUiCloseHandler OnUiClose;
    }
}
