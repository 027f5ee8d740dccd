/*
 * One row of the cell info panel for a single actor. Initialize stores the snapshot, writes a
 * "name [level]" header, sizes the header to its text and places the info button just after it.
 * Chat is wired up only for some races. The info button either opens an external info page or
 * publishes the actor id, depending on a bit of the id.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
	public class CellInfoScrollPlayerView : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI _nickname;
		[SerializeField]
		private RectTransform _infoButtonRect;
		[SerializeField]
		private Button _chatButton;
		[SerializeField]
		private Button _infoButton;
		[SerializeField]
		private Button _textButton;
		[SerializeField]
		StringValue _httpHost;
		[SerializeField]
		StringReactiveStatelessValue _chatMessageNames;
		[SerializeField]
		IntReactiveStatelessValue _roundInfoButtonClicks;
		/// <summary>
		/// Gap between the end of the header text and the info button.
		/// </summary>
		[SerializeField]
		private float _infoButtonSpan = 2f;
		[SerializeField]
		private Behaviour _textPointerBehaviour;
		[SerializeField]
		private Behaviour _chatPointerBehaviour;
		[SerializeField]
		ActorViewWrapperEnumerableValue _actorViews;

		/// <summary>
		/// Kept from Initialize so the click handlers know which actor they act on.
		/// </summary>
		private CellInfoActorStruct _cellInfoActorStruct;

		public void Initialize(CellInfoActorStruct cellInfoActorStruct)
		{
			_cellInfoActorStruct = cellInfoActorStruct;
			// For example, level 12 yields "Name [12]".
			var formedHeaderText = $"{cellInfoActorStruct.Name} [{cellInfoActorStruct.Level}]";
			var preferedValues = _nickname.GetPreferredValues(formedHeaderText);
			_nickname.text = formedHeaderText;
			var nicknameRect = _nickname.GetComponent<RectTransform>();
			// The header rect is set to the rounded-up preferred text width, so the button placed
			// next to it sits at the visible end of the name.
			nicknameRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.CeilToInt(preferedValues.x));
			// The button starts one span after the text and is 11 units wide. For example,
			// offsetMin.x 4, preferred width 50.3 and span 2 give a left edge of 57 and a right
			// edge of 68. The y offsets are only floored.
			_infoButtonRect.offsetMin = new Vector2(Mathf.CeilToInt(nicknameRect.offsetMin.x + preferedValues.x + _infoButtonSpan), Mathf.FloorToInt(_infoButtonRect.offsetMin.y));
			_infoButtonRect.offsetMax = new Vector2(Mathf.CeilToInt(nicknameRect.offsetMin.x + preferedValues.x + _infoButtonSpan + 11), Mathf.FloorToInt(_infoButtonRect.offsetMax.y));

			// Chat listener and pointer behaviours are enabled only for Man and Elf; other races
			// keep whatever state the prefab has.
			if (cellInfoActorStruct.Race == ActorRace.Man || cellInfoActorStruct.Race == ActorRace.Elf)
			{
				_chatButton.onClick.AddListener(onChatClick);
				_textPointerBehaviour.enabled = true;
				_chatPointerBehaviour.enabled = true;
			}

			_infoButton.onClick.AddListener(onInfoClick);
		}

		private void onInfoClick()
		{
			// Shift binds tighter than &, so this tests bit 30 of the id. For example, 1073741829
			// (2^30 + 5) gives 1 and takes the page branch, while any id below 2^30 publishes the
			// id instead.
			var chunk = _cellInfoActorStruct.Id >> 30 & 1;
			if (chunk == 1)
			{
				// The live view is looked up by id to read its Art value; if no view has that id,
				// the click does nothing.
				var view = _actorViews.Value.Where(v => v.Id == _cellInfoActorStruct.Id);
				if (view.Any())
				{
					var actor = view.First();
					// Runs script in the hosting web page to open the info page on the configured
					// host.
					Application.ExternalEval($"window.open(\"{_httpHost.Value}/info/botinfo.php?id={actor.Art}\")");
				}
			}
			else
				_roundInfoButtonClicks.Publish(_cellInfoActorStruct.Id);
		}

		/// <summary>
		/// Publishes the actor's name on the chat names value.
		/// </summary>
		private void onChatClick()
		{
			_chatMessageNames.Publish(_cellInfoActorStruct.Name);
		}
	}
}
