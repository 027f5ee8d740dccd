namespace VelroLix.Chat.Interfaces {
    using UnityEngine;
    using VelroLix.Markup;
    using UniRx;

    /// <summary>
    /// Serializable container holding a subscriber for JS action markup events.
    /// </summary>
    [System.Serializable]
    public class JsActionReactiveValueSubscriberInterfaceInterfaceContainer : IUnifiedContainer<IReactiveValueSubscriberInterface<JsActionMarkupEvent>> { }
}
