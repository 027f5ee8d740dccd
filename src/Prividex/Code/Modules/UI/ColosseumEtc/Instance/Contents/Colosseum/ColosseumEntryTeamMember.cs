/*
 * One row of the team list. Setup runs right after instantiation: it shades the row, stores the
 * member's numeric id from the id attribute (0 if missing) and shows the nick element's text. The
 * info button opens that member's character info with the stored id.
 */
using System;
using System.Xml.Linq;
using Prividex.Code.Common.Abstractions.UI.CharacterInfo;
using Prividex.Code.Modules.MainConvergenceShortcut;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.Colosseum
{
    internal class ColosseumEntryTeamMember : MonoBehaviour
    {
        [SerializeField]
        private GameObject darkBackground;

        [SerializeField]
        private TextMeshProUGUI nickname;

        [SerializeField]
        private Button infoButton;

        private long id;

        internal void Setup(XElement xElement, bool dark)
        {
            darkBackground.SetActive(dark);

            id = Convert.ToInt64(xElement.Attribute("id")?.Value);

            nickname.text = xElement.Element("nick")?.Value;
        }

        private void Start()
        {
            infoButton.onClick.AddListener(() =>
            {
                MainConvergence.Ask<ICharacterInfoLauncher>().LaunchCharacterInfo(id);
            });
        }
    }
}
