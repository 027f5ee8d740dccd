/*
 * Fills one row of a team list from a user XML element and opens that user's character info when
 * its button is clicked.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Prividex.Code.Common.Abstractions.UI.CharacterInfo;
using Prividex.Code.Modules.MainConvergenceShortcut;
using TMPro;
#pragma warning disable 0649
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.TowerAndFortress.SubContents.Combat
{
	internal class TowerAndFortressCombatParticipant : MonoBehaviour
	{
		[SerializeField]
		private List<GameObject> darkBackgrounds;

		[SerializeField]
		private TextMeshProUGUI nickname;
		[SerializeField]
		private TextMeshProUGUI frags;

		[SerializeField]
		private Button infoButton;

		private long id;

		internal void Setup(
			XElement xElement, 
			bool dark)
		{
			this.darkBackgrounds.ForEach(darkBackground => darkBackground.SetActive(dark));

			// A missing id attribute gives 0; a non-numeric one throws.
			this.id = Convert.ToInt64(xElement.Attribute("id")?.Value);
			this.nickname.text = xElement.Attribute("nick")?.Value;
			this.frags.text = xElement.Attribute("frags")?.Value;
		}

		private void Start()
		{
			// The lambda reads id at click time, so it always uses the value from the latest
			// Setup.
			this.infoButton.onClick.AddListener(
				() =>
				{
					MainConvergence.Ask<ICharacterInfoLauncher>().LaunchCharacterInfo(this.id);
				});
		}
	}
}
