/*
 * Turns hover and click events on chat message links into UI actions: cursor changes, item hints
 * and item info windows, user context menus, external pages, clipboard copies and confirmation
 * dialogs for server actions. Nothing reacts until the HTTP server reports it is initialized and
 * the top XML document has been fetched. Only then is the item info URL known and the hover and
 * click streams subscribed. Hover and click build item requests from a MarkupArtLink in the same
 * way. Hover shows a short-lived hint tracked in shared fields, while click launches the full item
 * UI. Server actions fetch URLs relative to the main host, and some of them re-check game state
 * afterward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Abstractions.UI.Hints;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.YesNoWindow;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Common.Utils;
using Prividex.Code.Common.Xml;
using Prividex.Code.Modules.UI.ItemWorks.ItemInfo.Abstractions;
using VelroLix.Chat;
using VelroLix.Markup;
using VelroLix.XmlModels.GamePhpTop;
using UniRx;
using UnityEngine;

namespace VelroLix {
	public class ChatLinksProcessor : ConvergedMonoBehaviour {
		[SerializeField]
		private WindowsJuggler _windowsJuggler;

		[SerializeField]
		private ChatMessageLinkReactiveStatefulValue _chatMessageLinkOnMouseOver;

		[SerializeField]
		private ChatMessageLinkReactiveStatelessValue _chatMessageLinkOnMouseClick;

		[SerializeField]
		private ObjectsViewsCursorManager _objectsViewsCursorManager;

		[SerializeField]
		private ChatContextMenu _contextMenuDesktop;

		[SerializeField]
		private ChatContextMenuForPlayers _contextMenuMobile;

		[SerializeField]
		private FocusableWindowInterfaceContainer _contextMenuWindow;

		[SerializeField]
		private ExecuteTradeDialogWindow _executeDialogWindowPrefab;

		[SerializeField]
		private ChatUserListReactiveCollectionValue[] _chatUsersList;

		[SerializeField]
		private StringValue _httpHost;

		[SerializeField]
		private HttpServer _httpServer;

		/// <summary>
		/// Absolute base URL for art lookups by Id, built in Start from the ItemsInfoLnk parameter;
		/// null until that fetch succeeds.
		/// </summary>
		private string _artLinkUrl;

		/// <summary>
		/// Model behind the hover hint; when it is non-null a hint was shown and must be closed
		/// once the pointer leaves art links.
		/// </summary>
		private IItemModel _currentlyOverItemModel;

		/// <summary>
		/// Previously hovered link, compared against the new one to decide whether the arm cursor
		/// must be hidden before it is shown again.
		/// </summary>
		private MarkupLinkBase _lastOverChatMessageLink;

		private IMainHostNameProvider mainProvider;

		private XmlDataProvider xmlProvider;

		/// <summary>
		/// Set when a hover art fetch starts and cleared on hovering anything else, so a response
		/// arriving late does not pop up a hint.
		/// </summary>
		private bool isArtModeLoading = false;

		protected override void Awake() {
			base.Awake();
			mainProvider = Convergence.Ask<IMainHostNameProvider>();
			xmlProvider = Convergence.Ask<XmlDataProvider>();
		}

		private void Start() {
			var url = "game.php?mode=xml&flName=top";
			// Runs only when IsInitialized emits true.
			_httpServer.IsInitialized.Where(b => b).Subscribe(_ => {
				xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + url, delegate (XDocument xDocument) {
					var obj = (Root)new XmlSerializer(typeof(Root)).Deserialize(xDocument.CreateReader());
					// First() throws when no ItemsInfoLnk parameter is present, so the
					// subscriptions below are not reached.
					_artLinkUrl = obj.Top.Fv.Param.Where(p => p.Name == "ItemsInfoLnk").First().Value.UnEscapeURL();
					// For a host value H and link value L the result is H/L.
					_artLinkUrl = _httpHost.Value + "/" + _artLinkUrl;

					// Subscribing here, after _artLinkUrl is set, means art link handlers never
					// run before the lookup URL exists.
					_chatMessageLinkOnMouseOver.ReactiveValue.Subscribe(onLinkOver);
					_chatMessageLinkOnMouseClick.ReactiveValue.Subscribe(onLinkClick);
				}, delegate (string error) {
					Debug.LogError("ChatLinksProcessor: XML document  failed to load, sorry. " + error);
				}, false);
			});
		}

		/// <summary>
		/// Null and the crystals, money and teeth link types get no arm cursor and are treated as
		/// not interactive.
		/// </summary>
		private bool linkIsntInteractible(MarkupLinkBase link) {
			if (link == null || link is MarkupCrystalsLink || link is MarkupMoneyLink || link is MarkupTeethLink) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Cursor rules: moving from an interactive link to a null or non-interactive one hides the
		/// arm. Moving between two different interactive links hides it and then shows it again.
		/// Moving from nothing to an interactive link just shows it.
		/// </summary>
		private void onLinkOver(MarkupLinkBase link) {
			if (linkIsntInteractible(link)) {
				if (!linkIsntInteractible(_lastOverChatMessageLink)) {
					_objectsViewsCursorManager.HideArm();
				}
			} else {
				if (!linkIsntInteractible(_lastOverChatMessageLink) && _lastOverChatMessageLink != link) {
					_objectsViewsCursorManager.HideArm();
				}

				_objectsViewsCursorManager.ShowArm();
			}

			// Stored before the art branch so the next call compares against this link.
			_lastOverChatMessageLink = link;
			if (link is MarkupArtLink) {
				var markupArtLink = link as MarkupArtLink;
				var url = "";
				var param = new Dictionary<string, string>();
				// With Iid and Uid both nonzero, the per-user item endpoint is queried with item
				// and uid. Otherwise _artLinkUrl is queried with art_arr set to Id.
				if (markupArtLink.Iid != 0L && markupArtLink.Uid != 0L) {
					url = _httpHost.Value + "/xml/itemxml.php";
					param.Add("item", markupArtLink.Iid.ToString());
					param.Add("uid", markupArtLink.Uid.ToString());
				} else {
					url = _artLinkUrl;
					param.Add("art_arr", markupArtLink.Id.ToString());
				}

				isArtModeLoading = true;
				xmlProvider.FetchAsync(url, param, delegate (XDocument xDocument) {
					// Drops the response if the pointer has since moved off art links.
					if (!isArtModeLoading) return;
					var itemModelsFactory = Convergence.Ask<IItemModelsFactory>();
					// A fresh empty model replaces the previous one and is filled from the first
					// item element only. With no root or no item element, the hint shows the empty
					// model.
					_currentlyOverItemModel = itemModelsFactory.ProduceEmptyModel();

					var xElement = xDocument.Element("root");
					var xExmod = xElement?.Elements("item");
					if (xExmod != null) {
						foreach (var node in xExmod) {
							var itemInfoSerializer = new XmlSerializer(typeof(FullItemData));
							var itemInfo = (FullItemData)itemInfoSerializer.Deserialize(node.CreateReader());
							// Amount is forced to 1 so the hint describes a single item.
							itemInfo.Amount = 1;
							_currentlyOverItemModel.PopulateFromFullData(itemInfo);
							break;
						}
					}

					var itemHintManager = Convergence.Ask<IItemHintManager>();
					itemHintManager.ShowHint(_currentlyOverItemModel);
				}, delegate (string error) {
					Debug.LogError("ChatLinksProcessor: XML document  failed to load, sorry. " + error);
				});
			} else {
				isArtModeLoading = false;
				// Closes the hint only when one was opened, then clears the model so repeated
				// non-art hovers do nothing.
				if (_currentlyOverItemModel != null) {
					var itemHintManager = Convergence.Ask<IItemHintManager>();
					itemHintManager.CloseHint();
					_currentlyOverItemModel = null;
				}
			}
		}

		/// <summary>
		/// Dispatches on the link's runtime type in the order written; link types not listed here
		/// are ignored.
		/// </summary>
		private void onLinkClick(MarkupLinkBase link) {
			var localizationProvider = Convergence.Ask<IRawLocalizationDataProvider>();
			if (link is MarkupUserLink) {
				// Searches every user list for a matching Id so the menu gets the existing User
				// object; the first match ends the method.
				for (var i = 0; i < _chatUsersList.Length; i++) {
					for (var j = 0; j < _chatUsersList[i].Value.Count; j++) {
						var user = _chatUsersList[i].Value[j];
						if (user.Id == (link as MarkupUserLink).Id) {
							// Touch mode uses the mobile menu; desktop opens the menu at the mouse
							// position and gives focus to its window.
							if (ApplicationConfig.IsTouchMode) {
								_contextMenuMobile.Show(user);
							} else {
								_contextMenuDesktop.ShowStandard(Input.mousePosition, user);
								_windowsJuggler.SetFocused(_contextMenuWindow.Interface);
							}

							return;
						}
					}
				}

				// No listed user matched, so a User is built from the link's Nick and Id.
				if (ApplicationConfig.IsTouchMode) {
					_contextMenuMobile.Show(new User((link as MarkupUserLink).Nick, (link as MarkupUserLink).Id));
				} else {
					_contextMenuDesktop.ShowStandard(Input.mousePosition,
						new User((link as MarkupUserLink).Nick, (link as MarkupUserLink).Id));
					_windowsJuggler.SetFocused(_contextMenuWindow.Interface);
				}
			} else if (link is MarkupClanLink) {
				ProcessLink(string.Format("{0}/claninfo.php?id={1}", _httpHost.Value, (link as MarkupClanLink).Id));
			} else if (link is MarkupJsActionLink) {
				// JS action parameters are only logged.
				for (var i = 0; i < (link as MarkupJsActionLink).Parameters.Count; i++) {
					Debug.LogError(string.Format("JsAction parameter[{0}]: {1}", i, (link as MarkupJsActionLink).Parameters[i]));
				}
			} else if (link is MarkupCopyMessageLink) {
				Debug.Log("Here goes the Clipboard.Copy invocation. Trying to copy a string \"" +
				          (link as MarkupCopyMessageLink).String +
				          "\".");
				Clipboard.Copy((link as MarkupCopyMessageLink).String);
			} else if (link is MarkupArtLink) {
				var markupArtLink = link as MarkupArtLink;
				var url = "";
				var param = new Dictionary<string, string>();
				// Same endpoint choice as on hover.
				if (markupArtLink.Iid != 0L && markupArtLink.Uid != 0L) {
					url = _httpHost.Value + "/xml/itemxml.php";
					param.Add("item", markupArtLink.Iid.ToString());
					param.Add("uid", markupArtLink.Uid.ToString());
				} else {
					url = _artLinkUrl;
					param.Add("art_arr", markupArtLink.Id.ToString());
				}

				// Unlike hover there is no staleness check: each completed request launches the
				// item UI with its own model.
				xmlProvider.FetchAsync(url, param, delegate (XDocument xDocument) {
					var itemModelsFactory = Convergence.Ask<IItemModelsFactory>();
					var itemModel = itemModelsFactory.ProduceEmptyModel();

					var xElement = xDocument.Element("root");
					var xExmod = xElement?.Elements("item");
					if (xExmod != null) {
						foreach (var node in xExmod) {
							var itemInfoSerializer = new XmlSerializer(typeof(FullItemData));
							var itemInfo = (FullItemData)itemInfoSerializer.Deserialize(node.CreateReader());
							itemInfo.Amount = 1;
							itemModel.PopulateFromFullData(itemInfo);
							break;
						}
					}

					var itemInfoUI = Convergence.Ask<IItemInfoUI>();
					itemInfoUI.Launch(itemModel);
				}, delegate (string error) {
					Debug.LogError("ChatLinksProcessor: XML document  failed to load, sorry. " + error);
				});
			} else if (link is MarkupALink) {
				ProcessLink((link as MarkupALink).Url);
			} else if (link is MarkupActionLink) {
				var url = (link as MarkupActionLink).Link;
				// Marker substrings are tested in order, so a URL containing several of them takes
				// the first branch. A URL matching none of them does nothing.
				if (url.Contains("pechatact")) {
					var yesNowWindow = Convergence.Ask<IYesNoWindow>();
					yesNowWindow.Show(localizationProvider.GetLocalizedString("Chat.get_invitation"),
						localizationProvider.GetLocalizedString("buttons.follow"),
						localizationProvider.GetLocalizedString("buttons.close"),
						delegate() {
							// The response body is ignored; only sending the request matters.
							xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + url, delegate (XDocument document) {
							}, delegate (string error) {
								Debug.LogError("ChatLinksProcessor: XML document  failed to load, sorry. " + error);
							}, false);
						},
						null);
				} else if (url.Contains("clnact")) {
					var yesNowWindow = Convergence.Ask<IYesNoWindow>();
					yesNowWindow.Show(localizationProvider.GetLocalizedString("formManager.invite_clan_text") + "?",
						localizationProvider.GetLocalizedString("buttons.follow"),
						localizationProvider.GetLocalizedString("buttons.close"),
						delegate() {
							xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + url, delegate (XDocument document) {
							}, delegate (string error) {
								Debug.LogError("ChatLinksProcessor: XML document  failed to load, sorry. " + error);
							}, false);
						},
						null);
				} else if (url.Contains("incr_act")) {
					var yesNowWindow = Convergence.Ask<IYesNoWindow>();
					yesNowWindow.Show(localizationProvider.GetLocalizedString("Chat.get_invitation"),
						localizationProvider.GetLocalizedString("buttons.follow"),
						localizationProvider.GetLocalizedString("buttons.close"),
						delegate() {
							// After the accepted request succeeds, game state is re-checked.
							xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + url, delegate (XDocument xDocument) {
								var gameStateChangeChecker = Convergence.Ask<IGameStateChangeChecker>();
								gameStateChangeChecker.CheckGameStateChange();
							}, delegate (string error) {
								Debug.LogError("ChatLinksProcessor: XML document  failed to load, sorry. " + error);
							}, false);
						},
						null);
				} else if (url.Contains("tradeact")) {
					var uiManager = Convergence.Ask<IUiManager>();
					// The preloader dialog opens before the user chooses; onClose closes that
					// instance and serves both for cancel and after the request finishes.
					var dialog = uiManager.OpenArbitraryUi(Uis.PreloaderTradeInvite);
					Action onClose = () => { if (dialog != null) uiManager.CloseUiInstance(dialog); };
					Action onAccept = () => {
						Debug.Log("trade accept url = " + url);
						xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + url, delegate(XDocument xDocument) {
							var gameStateChangeChecker = Convergence.Ask<IGameStateChangeChecker>();
							gameStateChangeChecker.CheckGameStateChange();
							onClose?.Invoke();
						}, delegate (string error) {
							// The error path also re-checks state and closes the dialog, so it
							// does not stay open after a failed request.
							Debug.LogError("ChatLinksProcessor: XML document  failed to load, sorry. " + error);
							var gameStateChangeChecker = Convergence.Ask<IGameStateChangeChecker>();
							gameStateChangeChecker.CheckGameStateChange();
							onClose?.Invoke();
						}, false);
					};
					dialog.GetComponent<ExecuteTradeDialogWindow>().Show(localizationProvider.GetLocalizedString("Chat.get_invitation"), onAccept, onClose);
				}
			}
		}

		/// <summary>
		/// Opens a URL in a way that suits the running platform.
		/// </summary>
		private void ProcessLink(string url) {
			switch (Application.platform) {
				case RuntimePlatform.WebGLPlayer: {
					// Null becomes empty. Backslashes are escaped first so the later escapes are
					// not doubled. Quotes and line terminators, including U+2028 and U+2029, are
					// escaped so the URL stays inside the JavaScript string literal. For example,
					// a"b becomes a\"b.
					var escapedUrl = (url ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"")
						.Replace("\n", "\\n").Replace("\r", "\\r")
						.Replace("\u2028", "\\u2028").Replace("\u2029", "\\u2029");
					Application.ExternalEval("window.open(\"" + escapedUrl + "\")");
					break;
				}

				// Desktop players and the default case both hand the URL to Application.OpenURL.
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.LinuxPlayer: {
					Application.OpenURL(url);
					break;
				}

				case RuntimePlatform.IPhonePlayer:
				case RuntimePlatform.Android:
				default: {
					Application.OpenURL(url);
					break;
				}
			}
		}
	}
}
