/*
 * Fills one rating row with its position, nick, value and race icon, an optional clan icon, and a
 * button that opens clan or character info. Clan icons load through the static DataProvider, which
 * every row shares, so it must be assigned before Set is called with a non-empty clanIcon.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.UI.CharacterInfo;
using Prividex.Code.Modules.UI.Clans.Abstractions;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Rating.Scripts
{
    public class RatingItemCompound : ConvergedMonoBehaviour
    {
        [SerializeField] private List<Sprite> raceIcons = new List<Sprite>();

        [SerializeField] private TextMeshProUGUI num;
        [SerializeField] private TextMeshProUGUI nick;
        [SerializeField] private TextMeshProUGUI value;
        [SerializeField] private Image raceIcon;
        [SerializeField] private Image clanIcon;
        [SerializeField] private Button playerOpenInfoButton;

        public int Index { get; private set; }

        internal static RatingMainDataProvider DataProvider { get; set; }

        internal void Set(int num, string nick, long value, int raceIcon, string clanIcon, long uidForOpen = -1)
        {
            // Index is zero-based while num is one-based, so num 1 gives Index 0 and num -1 gives
            // -2.
            Index = num - 1;

            // Only negative values show "-"; zero is printed as "0".
            this.num.text = num > -1 ? num.ToString() : "-";
            this.nick.text = nick;
            this.value.text = value > -1 ? value.ToString() : "-";

            // raceIcon is one-based: 1 reads raceIcons[0], and 0 or a value above the list size
            // throws ArgumentOutOfRangeException.
            this.raceIcon.sprite = raceIcons[raceIcon - 1];
            this.raceIcon.SetNativeSize();
            this.raceIcon.enabled = true;

            if (!string.IsNullOrEmpty(clanIcon))
                DataProvider.LoadTextureData(clanIcon, this.clanIcon);
            else
                this.clanIcon.enabled = false;

            if (uidForOpen != -1)
            {
                playerOpenInfoButton.interactable = true;
                // Clears earlier listeners first, so a reused row never fires more than one
                // handler.
                playerOpenInfoButton.onClick.RemoveAllListeners();
                playerOpenInfoButton.onClick.AddListener(() =>
                {
                    // Treats the id as a clan id when the row has a clan icon; the cast to int
                    // keeps only the low 32 bits.
                    if (!string.IsNullOrEmpty(clanIcon))
                    {
                        Convergence.Ask<IClans>().ShowClanInfo((int)uidForOpen);
                    }
                    else
                    {
                        Convergence.Ask<ICharacterInfoLauncher>().LaunchCharacterInfo(uidForOpen);
                    }
                });
            }
            else
            {
                // The default -1 means the row has no target, so the button is disabled.
                playerOpenInfoButton.interactable = false;
                playerOpenInfoButton.onClick.RemoveAllListeners();
            }
        }

        internal void SetBgVisible(bool value)
        {
            // Needs an Image on the same GameObject.
            GetComponent<Image>().enabled = value;
        }
    }
}
