/*
 * Shows one battle stat as a row with personal, equipment, bonus, enhancement and total columns,
 * and its open button expands or collapses nested child rows. SetModel must run first: it fills
 * the texts, fetches the hint manager and decides whether hovering shows the full caption. Each
 * click flips the open state, swaps the button sprite, shows or hides children and possibly
 * grandchildren, then raises OnChildVisiblyChanged. Deinitialize closes any open hint and drops
 * the manager.
 */
using System;
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.UI.Hints;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.CharacterInfo.Specs
{
    public class BattleSpecRowLineCompound : ConvergedMonoBehaviour
    {
        [SerializeField] private Image _bg;
        [SerializeField] private Button _openButton;
        /// <summary>
        /// Index 0 is the closed sprite and index 1 the open one, so the list needs at least two
        /// entries.
        /// </summary>
        [SerializeField] private List<Sprite> _openButtonSprites;
        [SerializeField] private TextMeshProUGUI _captionText;
        [SerializeField] private TextMeshProUGUI _persText;
        [SerializeField] private TextMeshProUGUI _equipText;
        [SerializeField] private TextMeshProUGUI _bonusText;
        [SerializeField] private TextMeshProUGUI _enhancementText;
        [SerializeField] private TextMeshProUGUI _totalText;

        public List<BattleSpecRowLineCompound> Children { get; set; } = new List<BattleSpecRowLineCompound>();

        public Action OnChildVisiblyChanged;

        private ISimpleHintManager _hintsManager;
        private bool _openStatus;
        public bool OpenStatus => _openStatus;
        private bool _needHint = false;
        private string _fullCaption; 
        
        private void Start()
        {
            if (_openButton != null)
            {
                _openButton.onClick.AddListener(OnOpenButtonClick);
            }
        }

        internal void SetModel(string fullCaption, string caption, string pers, string equip, string bonus,
            string enhancement, string total)
        {
            Run();

            _fullCaption = fullCaption;            
            _captionText.text = caption;
            _persText.text = pers;
            _equipText.text = equip;
            _bonusText.text = bonus;
            _enhancementText.text = enhancement;
            _totalText.text = total;
            
            _hintsManager = Convergence.Ask<ISimpleHintManager>();

            // A hint is needed only when the displayed caption was shortened, e.g. a 19-character
            // full caption shown as 12 characters gives true.
            _needHint = _fullCaption.Length > caption.Length;
        }
        public void SetBgVisible(bool value)
        {
            _bg.enabled = value;
        }

        public void SetOpenButtonStatus(bool value)
        {
            _openButton.enabled = value;
        }

        private void OnOpenButtonClick()
        {
            _openStatus = !_openStatus;

            _openButton.image.sprite = _openButtonSprites[_openStatus ? 1 : 0];

            foreach (var child in Children)
            {
                // Grandchildren change when closing, so all are hidden, or when opening a child
                // that was itself left open; a closed child's grandchildren stay hidden.
                if (_openStatus && child.OpenStatus || !_openStatus)
                {
                    foreach (var child1 in child.Children)
                    {
                        child1.gameObject.SetActive(_openStatus);
                    }
                }

                child.gameObject.SetActive(_openStatus);
            }

            // Raised after all visibility changes so a listener can lay out the rows again.
            OnChildVisiblyChanged?.Invoke();
        }

        public void onMouseEnter()
        {
            if (!_needHint) return;
            _hintsManager?.ShowHint(_fullCaption);
        }

        public void onMouseExit()
        {
            if (!_needHint) return;
            _hintsManager?.CloseHint();
        }

        public void Deinitialize()
        {
            // Closes unconditionally, unlike onMouseExit, so a hint left open is cleared even if
            // _needHint is false.
            _hintsManager?.CloseHint();
            _hintsManager = null;
        }
    }
}
