/*
 * Connects pointer hover on a UI element to the shared hint controller. Entering shows the hint
 * for the element's item; leaving, disabling or destroying the element closes it. The item comes
 * from an IItemModelProvider component on a separately assigned object, checked once in Awake.
 * isPointerOver records whether the pointer is inside, so disable and destroy close the hint only
 * when the pointer was over this element.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemHints
{
    internal class ItemHintInvoker : ConvergedMonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GameObject itemModelProviderGameObject;

        private ItemHintController manager;
        private bool isPointerOver;
        private IItemModelProvider itemModelProvider;

        protected override void Awake()
        {
            base.Awake();
            // Failing in Awake reports a missing or wrong link when the object loads, rather than
            // as a null reference on the first hover.
            if (itemModelProviderGameObject == null)
            {
                throw new Exception("Property 'itemModelProviderGameObject' is null, sorry.");
            }
            itemModelProvider = itemModelProviderGameObject.GetComponent<IItemModelProvider>();
            if (itemModelProvider == null)
            {
                throw new Exception("Object 'itemModelProviderGameObject' must have 'IItemModelProvider' component, sorry.");
            }
        }

        private void Start()
        {
            // Resolved in Start, which runs after every Awake, through Convergence instead of a
            // serialized reference.
            manager = Convergence.Ask<ItemHintController>();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            isPointerOver = true;
            // No hint is shown for an empty slot or for an item whose IsFullDataSet is false, but
            // the flag above is set either way. GetItemModel is called up to three times here, so
            // it must return the same model on each call.
            if (itemModelProvider.GetItemModel() != null && itemModelProvider.GetItemModel().IsFullDataSet)
            {
                manager.ShowHint(itemModelProvider.GetItemModel());
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isPointerOver = false;
            // Closes unconditionally, even when entering showed no hint.
            manager.CloseHint();
        }
        
        private void OnDisable()
        {
            // Covers the case where the element is switched off while hovered, so the hint does
            // not stay open for an element that is no longer there.
            if (isPointerOver)
            {
                manager.CloseHint();
                isPointerOver = false;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (isPointerOver)
            {
                // Destruction follows the same rule as disabling: the hint is closed only if the
                // pointer was over this element.
                manager.CloseHint();
                isPointerOver = false;
            }
        }
    }
}
