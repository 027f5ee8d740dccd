/*
 * Shows a titled list of stat rows for one bonus sub-set item, reusing a pool of row copies made
 * from a prototype. Start sets the title from localization, and each UpdateView call lays the
 * item's stats over the pooled rows.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using Prividex.Code.Common.UI.Extension;
using com.rensavik.Unity.Converged;
using TMPro;
using UnityEngine;

namespace ZenbeRix.Scripts.BonusSets
{
    public class BonusSetsStatsCompound : ConvergedMonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI     _titleLabel;
        [SerializeField]
        private RectTransform             _content;
        [SerializeField]
        private BonusSetsStatItemCompound _prototype;

        private readonly List<BonusSetsStatItemCompound>    _statsList = new List<BonusSetsStatItemCompound>();
        private          IRawLocalizationDataProvider       _localization;

        void Start()
        {
            _localization   = Convergence.Ask<IRawLocalizationDataProvider>();

            _titleLabel.text = _localization.GetLocalizedString("bonusset.stats_label");
        }

        public void UpdateView(IFullItemData bonusSubSetItem)
        {
            // Every pooled row is hidden first, so rows left over from a longer earlier list stay
            // hidden.
            _statsList.ForEach( (stat) => stat.gameObject.SetActive(false) );

            var parameters = bonusSubSetItem.GetStatsList();

            // The pool only grows and is never trimmed, so later shorter lists reuse existing
            // rows.
            while (_statsList.Count < parameters.Count)
                _statsList.Add(Instantiate<BonusSetsStatItemCompound>(_prototype, _content));

            // With 5 pooled rows and 3 stats, rows 0 to 2 get index and data and are shown, while
            // rows 3 and 4 stay hidden.
            for (var i = 0; i < parameters.Count; i++)
            {
                _statsList[i].UpdateView(i, parameters[i]);
                _statsList[i].gameObject.SetActive(true);
            }
        }
    }
}
