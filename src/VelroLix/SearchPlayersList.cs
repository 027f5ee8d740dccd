/*
 * Searches players by nickname as the user types and shows the matches as pooled rows. Each edit
 * clears the rows. Text of at least four characters after trimming starts a half-second wait and
 * then an XML fetch from the main host. Results are used only if the input is still the same.
 * Enabling the list shows the input field and moves the viewport.
 */
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using TMPro;
using VelroLix.Chat;
using VelroLix.XmlModels.Chat;
using UnityEngine;
using UnityEngine.Events;

namespace VelroLix
{
	public class SearchPlayersList : ListOfPlayersBase
	{
		[SerializeField] private TMP_InputField _nameInputField;
		[SerializeField] private RectTransform _mainViewport;

		[SerializeField] Vector2 _enableMainViewportOffset;
		[SerializeField] Vector2 _disableMainViewportOffset;

		private string _searchingText;
		private IMainHostNameProvider _mainProvider;
		private XmlDataProvider _xmlProvider;

		/// <summary>
		/// Parsed results and their row objects; the row list is emptied and returned to the pool
		/// on every clear.
		/// </summary>
		private List<ExtendedUser> _serchingUsers = new List<ExtendedUser>();
		private List<GameObject> _serchingUserGOs = new List<GameObject>();

		public override void Initialize()
		{
			Run();
			_mainProvider = Convergence.Ask<IMainHostNameProvider>();
			_xmlProvider = Convergence.Ask<XmlDataProvider>();
			_nameInputField.onValueChanged.AddListener(OnNameInputFieldValueChanged);
		}

		public override void Deinitialize()
		{
			_nameInputField.onValueChanged.RemoveAllListeners();
		}

		/// <summary>
		/// The input field is shown only while this list is enabled, and the viewport's bottom-left
		/// offset is switched to match.
		/// </summary>
		private void OnEnable()
		{
			_nameInputField.gameObject.SetActive(true);
			_mainViewport.offsetMin = _enableMainViewportOffset;
		}

		private void OnDisable()
		{
			_nameInputField.gameObject.SetActive(false);
			_mainViewport.offsetMin = _disableMainViewportOffset;
		}

		private void OnNameInputFieldValueChanged(string value)
		{
			_searchingText = value.ToLower();
			ClearSearchResults();

			// When the text is too short, the rows are already cleared and no new search starts; a
			// pending wait still fires, but its text no longer matches.
			if (_searchingText.Trim().Length < 4)
			{
				return;
			}

			// Restarting the wait on each edit means only text left unchanged for 0.5 seconds is
			// fetched.
			StopAllCoroutines();

			StartCoroutine(Pause(0.5f, _searchingText, (searchedText) =>
			{
				if (_searchingText != searchedText) return;

				LoadUsers(_searchingText, (loadedText, data) =>
				{
					// A response for older text is dropped, so a slow reply cannot overwrite newer
					// results.
					if (_searchingText != loadedText) { return; }

					ClearSearchResults();
					CreateUsers(data);
					ShowSearchResults();
				});
			}));
		}

		private IEnumerator Pause(float time, string searchedText, System.Action<string> onComplete)
		{
			yield return new WaitForSeconds(time);
			onComplete?.Invoke(searchedText);
		}

		private void ClearSearchResults()
		{
			// Always takes the first row, so removal never skips an element.
			while (_serchingUserGOs.Count > 0)
			{
				GameObject user = _serchingUserGOs[0];

				ListOfPlayersRow listOfPlayersRow = user.GetComponent<ListOfPlayersRow>();
				listOfPlayersRow.Deinitialize();
				listOfPlayersRow.OnTextButtonClicked -= ShowContextMenu;

				_serchingUserGOs.Remove(user);

				user.SetActive(false);
				Pool.CollectToPool(user);
			}

			_serchingUsers.Clear();
			RowsParent.sizeDelta = new Vector2(RowsParent.sizeDelta.x, 0);
		}

		private void ShowSearchResults()
		{
			foreach (ExtendedUser user in _serchingUsers)
			{
				GameObject newGameObjectColumn = Pool.TakeFromPool(RowPrefabId);
				RectTransform rt = newGameObjectColumn.GetComponent<RectTransform>();

				rt.SetParent(RowsParent);
				rt.SetLocalDefaults(TransformExtensions.TransformProp.Scale);

				// Rows stack downward by index: with RowHeight 30, the third user's top edge is at
				// −60.
				rt.offsetMax = new Vector2(0f, 0 - RowHeight * _serchingUsers.IndexOf(user));
				rt.sizeDelta = new Vector2(rt.sizeDelta.x, RowHeight);
				_serchingUserGOs.Add(newGameObjectColumn);

				ListOfPlayersRow row = newGameObjectColumn.GetComponent<ListOfPlayersRow>();
				row.Initialize(user);
				row.OnTextButtonClicked += ShowContextMenu;

				newGameObjectColumn.SetActive(true);
			}

			// The content height fits all rows, so 5 rows of 30 give 150 and the scroll range
			// matches.
			RowsParent.sizeDelta = new Vector2(RowsParent.sizeDelta.x, RowHeight * _serchingUserGOs.Count);
		}

		private void LoadUsers(string searchingText, System.Action<string, UsersRoot> handler)
		{
			// The lowered, untrimmed text goes into the nick query parameter as it is.
			_xmlProvider.FetchAsync(_mainProvider.GetMainHostUrl() + $"xml/find.php?nick={searchingText}",
				xDocument =>
				{
					UsersRoot root = (UsersRoot)new XmlSerializer(typeof(UsersRoot)).Deserialize(xDocument.CreateReader());
					handler(searchingText, root);
				},
				HandleError,
				true);
		}

		private void CreateUsers(UsersRoot data)
		{
			// Missing data or no user elements leave the result list empty.
			if (data == null || data.Users == null)
				return;

			foreach (User user in data.Users)
			{
				_serchingUsers.Add(new ExtendedUser(user));
			}
		}

		private void HandleError(string error) => Debug.LogError($"Questlog: XML document " +
			$" failed to load, sorry. {error}");
	}
}
