/*
 * Buy caption in a medal hint, shown only when the medal can be bought, has not passed, the hint
 * is not read-only and touch mode is off.
 */
using Prividex.Code.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VelroLix.Rewards.MedalHint.Layout.Interfaces;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using VelroLix.Markup;
using Prividex.Code.Common.Interfaces.GameModel;
using RestSharp.Contrib;

namespace VelroLix.Rewards.MedalHint.Layout
{
    public class BuyableCaptionView : MonoBehaviour, IHintLayoutView
    {
        [SerializeField]
        RectTransform _selfRectTransform;

        public Vector2 SetModel(Medal medal, bool readOnly)
        {
            // Touch mode hides the caption, but the height check below ignores touch mode, so the
            // caption's height is still returned.
            gameObject.SetActive(medal.CanBeBought && !readOnly && !medal.HasPassed && !ApplicationConfig.IsTouchMode);
            return new Vector2(_selfRectTransform.rect.width,
                medal.CanBeBought && !readOnly && !medal.HasPassed ?  _selfRectTransform.rect.height : 0);
        }
    }
}
