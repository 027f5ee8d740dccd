/*
 * Holds the nameplate's widget references: public fields for images, texts, bars and the rank
 * panel, plus five private hinter objects whose hint invokers are exposed through read-only
 * properties.
 */
using Prividex.Code.Common.Abstractions.UI.Hints;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Frame.PlayerNameplate
{
	public class PlayerNameplateBindings : MonoBehaviour
	{
		[SerializeField]
		private GameObject clanHinter;

		[SerializeField]
		private GameObject rankHinter;

		[SerializeField]
		private GameObject healthHinter;

		[SerializeField]
		private GameObject expirienceHinter;

		[SerializeField]
		private GameObject valorHinter;

		public GameObject NameplateRoot;
		public RawImage AvatarImage;
		public RawImage FrameImage;
		public RawImage ClanImage;
		public TextMeshProUGUI Nickname;
		public TextMeshProUGUI Level;
		public Image HealthBar;
		public Image ExperienceBar;
		public Image ValorBar;
		public GameObject RankPanelRoot;
		public RawImage RankImage;

		/// <summary>
		/// Each hinter property calls GetComponent on every read, with no caching. It yields null
		/// when the referenced object carries no component implementing ISimpleHintInvoker.
		/// </summary>
		public ISimpleHintInvoker ClanHinter
		{
			get
			{
				return clanHinter.GetComponent<ISimpleHintInvoker>();
			}
		}

		public ISimpleHintInvoker RankHinter
		{
			get
			{
				return rankHinter.GetComponent<ISimpleHintInvoker>();
			}
		}

		public ISimpleHintInvoker HealthHinter
		{
			get
			{
				return healthHinter.GetComponent<ISimpleHintInvoker>();
			}
		}

		public ISimpleHintInvoker ExpirienceHinter
		{
			get
			{
				return expirienceHinter.GetComponent<ISimpleHintInvoker>();
			}
		}

		public ISimpleHintInvoker ValorHinter
		{
			get
			{
				return valorHinter.GetComponent<ISimpleHintInvoker>();
			}
		}
	}
}
