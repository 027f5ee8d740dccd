/*
 * Fills a result window for a spin combination. It takes the enum value minus one as an index and
 * picks the head sprite, result sprite and message key from inspector-assigned arrays. The message
 * is localized through the service fetched from MainConvergence. Make also stores a callback that
 * HandleUiClose invokes, so Make must run before the window closes, since the callback starts
 * null.
 */
using System;

using Prividex.Code.Common.Abstractions.UI;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;


namespace Prividex.Code.Modules.UI.Graveyard
{
    internal class PlayWithDeathResultWindowCompound: AbstractUiConfig, IUiCloseHandler
    {
        public void HandleUiClose() => callback();

        internal void Make(PlayWithDeathSpinCombinations combination, Action callback)
        {
            this.callback = callback;
            
            // The enum value is one-based for outcomes. LoweredBuyoutPrice is 6, so it reads
            // element 5 of an array that has at least 6 entries.
            int combinationIndex = (int)combination;
            // When the head array is too short, the head sprite is cleared to null rather than
            // left unchanged.
            headImage.sprite = combinationIndex <= combinationHeadSprites.Length
                ? combinationHeadSprites[combinationIndex - 1]
                : null;

            if (combinationIndex <= combinationResultSprites.Length)
            {
                resultImage.sprite = combinationResultSprites[combinationIndex - 1];
            }
            else
            {
                // Without a matching result sprite, the whole result image root is hidden. Nothing
                // here turns it back on.
                resultImageRoot.SetActive(false);
            }


            // A missing message falls back to the literal key "Unknown result", which still goes
            // through localization.
            string messageKey = combinationIndex <= combinationMessages.Length
                ? combinationMessages[combinationIndex - 1]
                : "Unknown result";

            ILocalizationService localizationService = MainConvergence.Ask<ILocalizationService>();
            messageKey = localizationService.LocalizeText(messageKey);
            messageField.text = messageKey;
        }


        [SerializeField]
        GameObject resultImageRoot = default;
        [SerializeField]
        Image resultImage = default;
        [SerializeField]
        Image headImage = default;
        [SerializeField]
        Sprite[] combinationHeadSprites = default;
        [SerializeField]
        Sprite[] combinationResultSprites = default;
        [SerializeField]
        TextMeshProUGUI messageField = default;
        [SerializeField]
        string[] combinationMessages = default;


        Action callback = null;
    }
}
