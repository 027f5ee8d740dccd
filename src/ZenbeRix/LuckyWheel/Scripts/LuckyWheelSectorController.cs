/*
 * Lays out one wheel sector. It fills the sector's span with copies of a 30-degree background
 * piece, then shows either an art item or a custom money prize, rotated to the sector's middle.
 */
using UnityEngine;

using ZenbeRix.Common.Universal;

namespace ZenbeRix.LuckyWheel.Scripts
{
    public class LuckyWheelSectorController : MonoBehaviour
    {
        [SerializeField]
        private LuckyWheelSectorBindings _bindings;

        /// <summary>
        /// Width in degrees covered by one background piece.
        /// </summary>
        private const int sectorDefaultAngle = 30;
        public void UpdateView(LuckyWheelSector data, int sectorType, int sectorAngle)
        {
            _bindings.SectorImage.sprite = _bindings.SectorSprites[sectorType];

            int angle = sectorDefaultAngle;
            // Example with a 72-degree sector: a copy is placed at -30, then one at -60; that
            // second copy overshoots by 18, so it is pulled back to -42 to end exactly at 72.
            // Sectors of 30 degrees or less get no copies.
            while (angle < sectorAngle)
            {
                var background = Instantiate(_bindings.BackgroundGroup, transform);
                background.transform.localRotation = Quaternion.Euler(0f, 0f, -1f * angle);
                angle += sectorDefaultAngle;

                if (angle > sectorAngle)
                {
                    int overAngle = angle - sectorAngle;
                    background.transform.localRotation = Quaternion.Euler(0f, 0f, -1f * (angle - sectorDefaultAngle - overAngle));
                }
            }

            _bindings.PrizeGroupTransform.SetAsLastSibling();

            // An art item is shown when the first item has a positive ArticuleId; otherwise the
            // custom money prize group is filled.
            if (data.Art.Item.Count > 0 && data.Art.Item[0].ArticuleId > 0)
            {
                var prize = Shortcuts.ItemsFactory.ProduceRegularItemFromPool(data.Art.Item[0], _bindings.ItemParentTransform);
                prize.Transform.SetAsFirstSibling();
            }
            else
            {
                _bindings.CustomPrizeImage.sprite = _bindings.CustomPrizeSprites[data.MoneyType - 1];
                _bindings.CustomPrizeCountLabel.text = data.PrizeCount;
                if (data.PrizeCount == "1")
                    _bindings.CustomPrizeCountLabel.gameObject.SetActive(false);

                _bindings.CustomPrizeGroupHint.Text = data.Title;

                _bindings.CustomPrizeGroup.SetActive(true);
            }

            // Integer half of the sector angle, so a 45-degree sector turns by -22.
            _bindings.PrizeGroupTransform.localRotation = Quaternion.Euler(0f, 0f, -sectorAngle / 2);
        }
    }
}
