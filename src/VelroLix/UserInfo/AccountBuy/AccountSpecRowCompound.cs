/*
 * Shows one description line of an account. SetModel sizes the row's height to the text wrapped at
 * a fixed width and turns on the background for striped rows.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.UI.Hints;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace VelroLix.UserInfo.AccountBuy
{
    public class AccountSpecRowCompound : ConvergedMonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Image _bg;

        private const int _maxCharsInCaption = 31;

        private string _fullText;
        private ISimpleHintManager _hintsManager;

        public void SetModel(string text, bool needBg) {
            Run();

            _fullText = text;
            
            const int textWidth = 212;
            // Measured at width 212 with unbounded height, plus 10 for padding; text measuring 36
            // high gives a row of 46. AccountCompound sums these heights for the offered-account
            // card.
            var size = _text.GetPreferredValues(text, textWidth, float.MaxValue);
            this.Rect().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y + 10);
            
            _text.text = text;
            _bg.enabled = needBg;

            _hintsManager = Convergence.Ask<ISimpleHintManager>();
        }

        public void onMouseEnter() {
        }

        public void onMouseExit() {
        }
    }
}
