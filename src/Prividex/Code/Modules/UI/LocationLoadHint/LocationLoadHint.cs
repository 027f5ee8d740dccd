/*
 * Displays a loading hint panel: Show fills it with the game model's hint text, activates it and
 * fades it in over fadeTime through the tweener, while Hide clears it instantly without fading.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Modules.Tweener.Abstractions;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.LocationLoadHint
{
    public class LocationLoadHint : ConvergedMonoBehaviour
    {
        [SerializeField] private GameObject root;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private TextMeshProUGUI textField;
        [SerializeField] private float fadeTime;
        
        public void Show()
        {
            this.textField.text = Convergence.Ask<IGameModelProvider>().GetGameModel().LoaderHintText;
            root.SetActive(true);
            // Zero the alpha before tweening so each fade starts from fully transparent, even if
            // the panel was left visible.
            canvasGroup.alpha = 0f;
            Convergence.Ask<ITweener>().TweenCanvasGroupAlphaTo(canvasGroup, 1, fadeTime);
        }

        public void Hide()
        {
            canvasGroup.alpha = 0f;
            root.SetActive(false);
        }
    }
}
