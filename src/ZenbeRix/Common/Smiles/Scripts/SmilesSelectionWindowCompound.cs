/*
 * A smile picker window. Once the smile list is available, it creates one selector item for each
 * smile with Flags 0, loads that smile's images through SmilesManager, and reports the picked
 * smile through OnSmileSelected. SetActive shows or hides the window and sets its scale to the
 * chat window's scale or to zero.
 */
using System;
using System.Collections.Generic;
using ZenbeRix.Common.Smiles.Scripts;
using com.rensavik.Unity.Converged;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Common.Smiles.Scripts
{
    public class SmilesSelectionWindowCompound : ConvergedMonoBehaviour
    {
        [SerializeField]
        private GameObject smileContent;
        [SerializeField]
        private GameObject smileItem;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private RectTransform chatWindow;

        public Action<Smile> OnSmileSelected = null;
        private SmilesManager smilesManager;
        /// <summary>
        /// Until Start copies the chat window's scale, showing the window uses a scale of one.
        /// </summary>
        private Vector3 defaultVector = Vector3.one;

        public bool ActiveSelf => gameObject.activeSelf;

        public void SetActive(bool value)
        {
            gameObject.SetActive(value);
            gameObject.transform.localScale = value ? defaultVector : Vector3.zero;
        }

        private void Start()
        {
            smilesManager =  Convergence.Ask<SmilesManager>();
            if (smilesManager.SmilesList != null)
            {
                UpdateView();
            } else
            {
                // If the list arrives later, the view is built from the OnSmilesListLoaded event
                // instead.
                smilesManager.OnSmilesListLoaded += UpdateView;
            }
            // This is read after UpdateView may already have run; UpdateView doesn't use this
            // value.
            defaultVector = chatWindow.localScale;
        }

        private void UpdateView()
        {
            closeButton.onClick.AddListener(() =>
            {
                SetActive(false);
            });
            // All created items share the ToggleGroup on the content object.
            var toggleGroup = smileContent.GetComponent<ToggleGroup>();
            foreach (var smile in smilesManager.SmilesList)
            {
                // Smiles with any flag set are left out of the picker.
                if (smile.Flags != 0)
                    continue;
                GameObject instance = Instantiate(smileItem, smileContent.transform);
                var smileItemCompund = instance.GetComponent<SmileItemCompound>();
                smileItemCompund.Create(SmileItemType.Selector, smile, s =>
                {
                    // Turning all toggles off first means no item stays shown as selected after a
                    // pick.
                    toggleGroup.SetAllTogglesOff();
                    OnSmileSelected?.Invoke(s);
                });
                smileItemCompund.ToggleGroup = toggleGroup;
                smilesManager.LoadSmile(smile, smileItemCompund.PvrImageSequence, smileItemCompund.Raw);
                smilesList.Add(instance);
            }
        }
        private List<GameObject> smilesList = new List<GameObject>();
    }
}
