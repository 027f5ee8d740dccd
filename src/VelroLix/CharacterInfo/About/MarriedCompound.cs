/*
 * Shows the spouse's nick and, when the model names ring art, fetches the item by its article id
 * and places a pooled instance under _ringBearer; on destroy the instance goes back to the pool.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.ItemWorks;
using TMPro;
using UnityEngine;

namespace VelroLix.CharacterInfo.About
{
    public class MarriedCompound : ConvergedMonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;

        [SerializeField] private RectTransform _ringBearer;

        private GameObject _theRing;
        
        private void Start()
        {
            // Fills a localized placeholder only if nothing has set the text yet.
            if (string.IsNullOrEmpty(_text.text))
                _text.text = Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("formManager.pers_no_marry");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Returns the pooled ring and clears the reference so it is not returned again.
            if (_theRing != null)
            {
                var itemsFactory = Convergence.Ask<IItemsFactory>();
                itemsFactory.ReturnItemToPool(_theRing);
                _theRing = null;
            }
        }

        internal void SetModel(Married married)
        {
            _text.text = married.Nick;

            if (!string.IsNullOrEmpty(married.ArtSwf))
            {
                Run();
                var itemsInfoProvider = Convergence.Ask<IItemsInfoProvider>();
                itemsInfoProvider.FetchItemModelsForItemArticuleIds(new long[] {married.ArtId}, itemsList =>
                {
                    if (itemsList.Count == 0)
                        return;
                    
                    // Unity's overloaded null check is true once the component is destroyed, so a
                    // late callback does nothing.
                    if (this == null || gameObject == null)
                        return;
                    
                    // A ring already placed stays; later SetModel calls add no second one.
                    if (_theRing != null)
                        return;
                    
                    var itemModel = itemsList[0];
                    var itemsFactory = Convergence.Ask<IItemsFactory>();
                    _theRing = itemsFactory.ProduceRegularItemFromPool(itemModel).GameObject;
                    _theRing.PutUnder(_ringBearer);
                    var rectTransform = _theRing.GetComponent<RectTransform>();
                    var sizeDelta = rectTransform.sizeDelta;
                    // Setting both offsets to one unit up changes the size, so the saved sizeDelta
                    // is put back afterwards.
                    rectTransform.offsetMin = Vector2.up;
                    rectTransform.offsetMax = Vector2.up;
                    rectTransform.sizeDelta = sizeDelta;
                });
            }
        }
    }
}
