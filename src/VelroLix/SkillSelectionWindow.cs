/*
 * Fills a skill picker with one entry per Cont passed to Show, each wired so that choosing it
 * reports that entry's index to the caller and then closes the window through the UI manager. An
 * empty array hides the list container and shows a localized "belt empty" sign instead.
 */
using System;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Scripts.Extensions;
using TMPro;
using UnityEngine;

namespace VelroLix
{
    public class SkillSelectionWindow : MonoBehaviour, IUiCloseHandler
    {
        [SerializeField] private ConvergenceConnectorValue _convergence = null;
        [SerializeField] private GameObject _skillPrefab = null;
        [SerializeField] private RectTransform _prefabsContainer= null;
        [SerializeField] private GameObject _noSpellsSign = null;
        [SerializeField] private TextMeshProUGUI _noSpellsSignText = null;
        
        private SkillTree.SkillHintModel _hint;
        private Transform _hintOrigin;
        
        public void Show(SkillTree.Cont[] conts, string iconsPath, SkillTree.SkillHintModel hint, Action<int> callback)
        {
            // Exactly one of the list and the empty sign is visible, and with zero conts the loop
            // below creates nothing.
            _prefabsContainer.gameObject.SetActive(conts.Length != 0);
            _noSpellsSign.gameObject.SetActive(conts.Length == 0);
            _noSpellsSignText.text = _convergence.GetLocalizedString("spell_tree.belt_empty");
            for (int i = 0; i < conts.Length; i++)
            {
                SkillTree.SkillSelectionPrefab prefab = _skillPrefab.InstantiateUnder<SkillTree.SkillSelectionPrefab>(_prefabsContainer, true);
                // The lambda captures this per-iteration copy, because capturing the shared loop
                // variable would make every entry report conts.Length.
                int ii = i;
                prefab.Initialize(conts[i], iconsPath, hint, () =>
                {
                    callback(ii);
                    Hide();
                });
                // The same Cont is also handed to the Skill component on the new entry, in Full
                // mode and with a null second argument.
                SkillTree.Skill skill = prefab.GetComponent<SkillTree.Skill>();
                skill.Initialize(conts[i], null, SkillTree.Mode.Full);
            }
        }

        public void Hide()
        {
            // The UI manager is resolved through the convergence value on each call, and it closes
            // this window's own GameObject.
            IUiManager uiManager = _convergence.Value.Ask<IUiManager>();
            uiManager.CloseUiInstance(gameObject);
        }

        /// <summary>
        /// This satisfies IUiCloseHandler and does no work when the UI system closes the window.
        /// </summary>
        public void HandleUiClose()
        {
            
        }
    }
}
