/*
 * Fills the result window for one Play With Death outcome: Make picks a head sprite, a result
 * sprite and a message from serialized arrays by the combination's position, and keeps a callback
 * that HandleUiClose invokes when the window is closed, so Make must run before the window closes.
 */
using Prividex.Code.Common.Interfaces.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.Graveyard
{
    /// <summary>
    /// Result window in Play With Death game
    /// </summary>
    internal class PlayWithDeathResultWindowCompound : MonoBehaviour, IUiCloseHandler
    {
        [SerializeField] private GameObject resultImageRoot;
        [SerializeField] private Image resultImage;
        [SerializeField] private Image headImage;
        [SerializeField] private Sprite[] combinationHeadSprites;
        [SerializeField] private Sprite[] combinationResultSprites;
        [SerializeField] private TextMeshProUGUI messageField;
        [SerializeField] private string[] combinationMessages;

        private System.Action callback;

        internal void Make(PlayWithDeathSpinCombinations combination, System.Action callback)
        {
            this.callback = callback;
            // The arrays hold one entry per combination starting from Resurrection, so the enum
            // value minus one is the array index; for example, RarePrize (2) reads element 1.
            int index = (int) combination;
            headImage.sprite = index <= combinationHeadSprites.Length ? combinationHeadSprites[index - 1] : null;
            
            if (index <= combinationResultSprites.Length)
                resultImage.sprite = combinationResultSprites[index - 1];
            else
                resultImageRoot.SetActive(false);
            
            messageField.text = index <= combinationMessages.Length ? combinationMessages[index - 1] : "Unknown result";
        }

        public void HandleUiClose() => callback.Invoke();
    }
}
