/*
 * Rebuilds a set of bonus sum buttons from the given models, destroying the previous ones first.
 * Any button click resets every created button's image to the standard sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
    public class SummButtonsCompound : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _bonusSummButtonParent;
        [SerializeField]
        private GameObject _bonusSummButtonPrefab;
        [SerializeField]
        private Sprite _standartButtonSprite;

        private List<GameObject> _createdButtons = new List<GameObject>();

        internal void SetModel(PayBonuses.BonusArts[] bonusArts)
        {
            for(int i = 0; i < _createdButtons.Count; i++)
            {
                // Unsubscribing before Destroy keeps destroyed buttons from calling back into this
                // compound.
                _createdButtons[i].GetComponent<PayBonuses.SummButtonCompound>().Clicked -= OnSomeSummButtonPressed;
                Destroy(_createdButtons[i]);
            }

            _createdButtons.Clear();

            for (int i = 0; i < bonusArts.Length; i++)
            {
                var compound = _bonusSummButtonPrefab.InstantiateUnder<PayBonuses.SummButtonCompound>(_bonusSummButtonParent, true);
                compound.SetModel(bonusArts[i]);
                // The new button is already the last child; index childCount-2 moves it before the
                // previous last child. With A, B, X plus new N, the order becomes A, B, N, X.
                compound.transform.SetSiblingIndex(_bonusSummButtonParent.childCount - 2);
                _createdButtons.Add(compound.gameObject);
                compound.Clicked += OnSomeSummButtonPressed;
            }
        }

        public void OnSomeSummButtonPressed()
        {
            // Only the first Image found in each button, searching the button itself first, is
            // reset.
            for (int i = 0; i < _createdButtons.Count; i++)
                _createdButtons[i].GetComponentInChildren<Image>().sprite = _standartButtonSprite;
        }
    }
}
