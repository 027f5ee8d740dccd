/*
 * Shows a currency icon with an amount label. Set stores the currency and amount, takes the icon
 * from a remote image path or from the sprite list, and writes the amount. Deconstruct returns the
 * stored pair.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Abstractions.TexturesFactory;
using UnityEngine;
using UnityEngine.UI;
using com.rensavik.Unity.Converged;
using ZenbeRix.MoneyItem.Scripts;

namespace ZenbeRix.Common.Scripts
{
    public class MoneyItemCompound : ConvergedMonoBehaviour
    {
        /// <summary>
        /// The currency cast to int is the index, so the list order must follow MoneyType's numeric
        /// values.
        /// </summary>
        [SerializeField] private List<Sprite> sprites = new List<Sprite>();
        [SerializeField] private Image icon;
        [SerializeField] private TMPro.TextMeshProUGUI valueLabel;

        private MoneyType currency;
        private string value;

        public void Set(MoneyType currency, string value, string customCurrency = null)
        {
            this.currency = currency;
            this.value = value;
            // A custom currency path wins over the enum. With MoneyType.Empty and no path, the
            // icon keeps its previous sprite.
            if (!string.IsNullOrEmpty(customCurrency))
                LoadTextureData(icon, customCurrency);
            else if (currency != MoneyType.Empty)
                icon.sprite = sprites[(int)this.currency];

            valueLabel.text = this.value;
        }

        public (MoneyType currency, string value) Deconstruct() => (currency, value);

        private void LoadTextureData(Image img, string path)
        {
            // The icon stays hidden until the texture arrives; the sprite spans the whole texture,
            // pivots at its center and uses 1 pixel per unit.
            img.enabled = false;
            ITexturesFactory texturesFactory = Convergence.Ask<ITexturesFactory>();
            IStaticsHostUrlProvider staticsHostUrlProvider = Convergence.Ask<IStaticsHostUrlProvider>();
            texturesFactory.GetRemoteTextureAsync($"{staticsHostUrlProvider.GetStaticsHostUrl()}{path}", (Texture2D texture) =>
            {
                img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f), 1f);
                img.enabled = true;
            });
        }
    }
}
