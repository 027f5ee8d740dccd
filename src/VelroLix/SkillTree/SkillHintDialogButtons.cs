/*
 * Passes the dialog's OK and Cancel button clicks, and the closing of an enclosing
 * FadingModalView, to the callbacks held by the nearest SkillHintModel above it. Listeners are
 * added in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.SkillTree
{
    public class SkillHintDialogButtons : MonoBehaviour
    {
        [SerializeField] private Button _ok;
        [SerializeField] private Button _cancel;

        private SkillHintModel hintModel;

        private void Start()
        {
            // Ok and Cansel read the model's callbacks at click time, so they call whatever the
            // model holds then, or nothing after the model has cleared them.
            hintModel = GetComponentInParent<SkillHintModel>();
            _ok.onClick.AddListener(Ok);
            _cancel.onClick.AddListener(Cansel);

            var modal = GetComponentInParent<FadingModalView>();
            if (modal != null)
            {
                // Closing the modal any other way counts as a cancel.
                modal.OnClosed += Cansel;
            }
        }

        private void OnDestroy()
        {
            _ok.onClick.RemoveListener(Ok);
            _cancel.onClick.RemoveListener(Cansel);

            var modal = GetComponentInParent<FadingModalView>();
            if (modal != null)
            {
                modal.OnClosed -= Cansel;
            }
        }

        private void Ok()
        {
            hintModel.OnOk?.Invoke();
        }

        private void Cansel()
        {
            hintModel.OnCancel?.Invoke();
        }
    }
}
