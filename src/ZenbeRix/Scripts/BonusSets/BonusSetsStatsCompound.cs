/*
 * Lists a model's stats as rows from a LocalPool that is created on the first update, passing each
 * row its index for striping. The title label is localized once in Start.
 */
using ZenbeRix.Common.Universal;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using TMPro;
using UnityEngine;

namespace ZenbeRix.Scripts.BonusSets
{
    public class BonusSetsStatsCompound : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private RectTransform _content;
        [SerializeField] private BonusSetsStatItemCompound _prototype;
        
        private LocalPool<BonusSetsStatItemCompound> _pool;
        
        private void Start()
        {
            _titleLabel.text = Shortcuts.Localization.GetLocalizedString("bonusset.stats_label");
        }

        /// <summary>
        /// The showing amount is set to the stat count before BusyList is indexed from 0 up to that
        /// count.
        /// </summary>
        public void UpdateView(IItemModel bonusSubSetItem)
        {
            var statsList = bonusSubSetItem.StatsList;
            var size = statsList.Count;
            if (_pool == null) _pool = new LocalPool<BonusSetsStatItemCompound>(_prototype, _content);
            _pool.SetShowingAmount(size);
            for (var i = 0; i < size; ++i)
            {
                _pool.BusyList[i].UpdateView(i, statsList[i]);
                _pool.BusyList[i].gameObject.SetActive(true);
            }
        }
    }
}
