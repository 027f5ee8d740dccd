/*
 * Runs the graveyard screen shown while the game is in the Mortuary state. Start reads the time
 * left, fee, links and hold flag from the game model's raw XML into a GraveyardModel. Two tweens
 * then count down: one writes the model for game logic and one drives the displayed time. The
 * player can pay the fee through the buyout link, or switch to the play panel and Spin. Spin asks
 * the server for a result, animates three wheels onto the returned combination and opens a results
 * popup whose callback ends the spin. Once the time is at or below zero outside a spin, the game
 * state is polled every 3 seconds, and callbacks that may arrive late check isDestroyed first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Pvr.Abstractions;
using com.rensavik.Unity.Utils.Preview;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.Utils;
using Prividex.Code.Common.Xml;
using Prividex.Code.Modules.Main;
using Prividex.Code.Modules.Play;
using Prividex.Code.Modules.Tweener.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Uis = Prividex.Code.Common.EnumsAndConstants.Uis;

namespace Prividex.Code.Modules.Graveyard
{
	internal class GraveyardInstanceCompound : ConvergedMonoBehaviour
	{
		[SerializeField] private CanvasGroup root;
		[SerializeField] private CanvasGroup regularContentRoot;
		[SerializeField] private CanvasGroup playContentRoot;
		[SerializeField] private CanvasGroup bewareMessage;
		[SerializeField] private TextMeshProUGUI timeField1;
		[SerializeField] private TextMeshProUGUI timeField2;
		[SerializeField] private GameObject playChoiceRoot;
		[SerializeField] private GameObject feeMoneyBar;
		[SerializeField] private GameObject wheel1;
		[SerializeField] private GameObject wheel2;
		[SerializeField] private GameObject wheel3;
		[SerializeField] private List<Sprite> itemSprites;
		[SerializeField] private GameObject itemPrefab;
		[SerializeField] private Button payButton;
		[SerializeField] private Button playWithDeathButton;
		[SerializeField] private Button spinButton;
		[SerializeField] private Button closePlayButton;
		[SerializeField] private MyLayoutGroup wheelsLayout;
		[SerializeField] private uint wheel1SpinDelay;
		[SerializeField] private uint wheel2SpinDelay;
		[SerializeField] private uint wheel3SpinDelay;
		[SerializeField] private uint wheelSpinDuration;
		/// <summary>
		/// Each wheel gets spinCycles + 1 copies of the item set, and only the last copy holds
		/// landing targets, so a spin scrolls past spinCycles full sets first.
		/// </summary>
		[SerializeField] private uint spinCycles;
		/// <summary>
		/// Below this many seconds left, ProcessModelSecondsLeft hides the play choice and Spin
		/// refuses with a message.
		/// </summary>
		[SerializeField] private uint minimumSecondsToPlayWithDeath;
		[SerializeField] private GameObject pouringSandSequenceGameObject;
		[SerializeField] private RawImage pouringSandRawImage;
		[SerializeField] private int pouringSandFps;


		private GraveyardModel model;
		private IGeneralMoneyView feeMoneyView;
		/// <summary>
		/// Taken from the time fields' initial text in Start; %1 is replaced by minutes and %2 by
		/// two-digit seconds on every view update.
		/// </summary>
		private string timeFormat1;
		private string timeFormat2;
		private IMainHostNameProvider hostProvider;
		private IGameStateChangeChecker gameStateChangeChecker;
		private ITweener tweener;
		private ITween modelTimerTween;
		private ITween viewTimerTween;
		private IEnumerator checkStateCoroutine;
		/// <summary>
		/// True from a started Spin until it fails or ProcessSpinCombination ends it; while set,
		/// reaching zero seconds does not start state polling.
		/// </summary>
		private bool spinning;
		private IUiManager uiManager;
		/// <summary>
		/// Set in OnDestroy and checked by callbacks that can fire after the object is gone.
		/// </summary>
		private bool isDestroyed;
		/// <summary>
		/// Starts at -1 so the first assignment through ViewSecondsLeft always differs and renders
		/// the time.
		/// </summary>
		private int viewSecondsLeft = -1;

		private int ViewSecondsLeft
		{
			get { return this.viewSecondsLeft; }
			set
			{
				// Only a real change rewrites the text fields, so repeated equal whole numbers
				// from the tween cost nothing.
				if (value != this.viewSecondsLeft)
				{
					this.viewSecondsLeft = value;
					this.ProcessViewSecondsLeft();
				}
			}
		}
		private IRawLocalizationDataProvider localization;


		private IEnumerator Start()
		{
			this.localization = this.Convergence.Ask<IRawLocalizationDataProvider>();
			// The sand image stays transparent until the sequence reports it has started playing,
			// then Action restores its color.
			Color originalPouringSandColor = this.pouringSandRawImage.color;
			this.pouringSandRawImage.color = Color.clear;
			string pouringSandSequenceUrl = this.Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl()
					+ "files/unity/external_streaming_assets/miscellaneous/"
					+ PvrSuffix.GetSuffix()
					+ "/play_with_death_hourglass_sand.xml";
			IPvrSequence pouringSandSequence = this.pouringSandSequenceGameObject.GetComponent<IPvrSequence>();
			pouringSandSequence.OnPlayStart += Action;
			pouringSandSequence.PlayFromUrl(pouringSandSequenceUrl, this.pouringSandFps, true);

			this.timeFormat1 = this.timeField1.text;
			this.timeFormat2 = this.timeField2.text;

			// The whole screen starts hidden and unclickable; ShowContent reveals it at the end,
			// possibly only after a battle finishes.
			this.root.blocksRaycasts = false;
			this.root.alpha = 0;
			this.playContentRoot.blocksRaycasts = false;
			this.playContentRoot.alpha = 0;
			this.regularContentRoot.blocksRaycasts = true;
			this.regularContentRoot.alpha = 1;
			this.bewareMessage.alpha = 1;

			this.feeMoneyView = this.feeMoneyBar.GetComponent<IGeneralMoneyView>();
			this.hostProvider = this.Convergence.Ask<IMainHostNameProvider>();
			this.gameStateChangeChecker = this.Convergence.Ask<IGameStateChangeChecker>();
			this.tweener = this.Convergence.Ask<ITweener>();
			this.uiManager = this.Convergence.Ask<IUiManager>();

			yield return null;

			IGameModelProvider gameModelProvider = this.Convergence.Ask<IGameModelProvider>();
			IGameModel gameModel = gameModelProvider.GetGameModel();
			// Any state other than Mortuary aborts Start with an exception, leaving the screen
			// hidden.
			if (gameModel.GameState != EnumsAndConstants.GameStates.Mortuary)
			{
				throw new Exception(
					$"Game State should be {EnumsAndConstants.GameStates.Mortuary}, but is {gameModel.GameState}, sorry.");
			}

			// Playing is allowed unless a holdGame param says otherwise.
			this.model = new GraveyardModel
			{
				CanPlayWithDeath = true,
			};

			XDocument xDocument = gameModel.RawData;
			// Each param under left_frame/fv is a name/value pair; if any step of the path is
			// missing, the model keeps its defaults.
			IEnumerable<XElement> xElements = xDocument?.Root?.Element("left_frame")?.Element("fv")?.Elements("param");
			if (xElements != null)
			{
				foreach (XElement xElement in xElements)
				{
					string name = xElement.Element("name")?.Value;
					switch (name)
					{
						case "Time":
						{
							// A missing value counts as 0, and a non-numeric one makes int.Parse
							// throw.
							string value = xElement.Element("value")?.Value ?? "0";
							this.model.SecondsLeft = int.Parse(value);
							break;
						}
						case "Fee":
						{
							string value = xElement.Element("value")?.Value ?? "0";
							this.model.Fee = int.Parse(value);
							break;
						}
						case "ActionLnk":
						{
							string value = xElement.Element("value")?.Value;
							this.model.BuyoutLink = value;
							break;
						}
						case "DeathGameURL":
						{
							string value = xElement.Element("value")?.Value;
							this.model.PlayWithDeathLink = value;
							break;
						}
						case "holdGame":
						{
							string value = xElement.Element("value")?.Value ?? "0";
							// Nonzero holdGame blocks playing: "1" gives true, so CanPlayWithDeath
							// becomes false, while "0" keeps it allowed.
							this.model.CanPlayWithDeath = !Convert.ToBoolean(int.Parse(value));
							break;
						}
					}
				}
			}

			// Handlers are subscribed and then each run once, so the view reflects the parsed
			// values without waiting for a change.
			this.model.OnSecondsLeftChange += this.ProcessModelSecondsLeft;
			this.model.OnFeeChange += this.ProcessFee;
			this.model.OnCanPlayWithDeathValueChange += this.UpdateCanPlayWithDeath;
			this.UpdateCanPlayWithDeath();
			this.TweenModelSeconds();
			this.TweenViewSeconds();
			this.ProcessFee();
			this.ProcessModelSecondsLeft();
			this.payButton.onClick.AddListener(this.Pay);
			this.playWithDeathButton.onClick.AddListener(this.GoPlayWithDeathContent);
			this.closePlayButton.onClick.AddListener(this.GoRegularContent);
			this.spinButton.onClick.AddListener(this.Spin);

			// During a running battle the screen stays hidden until the battlefield is destroyed;
			// the handler unsubscribes itself so it runs once.
			bool isBattleInProgress = this.Convergence.Ask<IIsBattleRunning>()?.IsRunning ?? false;
			if (isBattleInProgress)
			{
				IBattlefieldDestroyNotifier battlefieldDestroyNotifier = this.Convergence.Ask<IBattlefieldDestroyNotifier>();
				battlefieldDestroyNotifier.OnBattlefieldDestroy += OnGameFinish;

				void OnGameFinish()
				{
					battlefieldDestroyNotifier.OnBattlefieldDestroy -= OnGameFinish;
					ShowContent();
				}

				yield break;
			}

			ShowContent();

			void Action()
			{
				pouringSandSequence.OnPlayStart -= Action;
				this.pouringSandRawImage.color = originalPouringSandColor;
			}

			void ShowContent()
			{
				// The battle may end after this object is destroyed, so nothing is shown then.
				if (!this.isDestroyed)
				{
					this.root.alpha = 1;
					this.root.blocksRaycasts = true;
				}
			}
		}

		private void UpdateCanPlayWithDeath()
		{
			this.playChoiceRoot.SetActive(this.model.CanPlayWithDeath);
		}

		private void TweenModelSeconds()
		{
			// Kills any previous countdown first, so only one tween ever writes the model's
			// seconds.
			this.modelTimerTween?.Kill();
			this.modelTimerTween = this.tweener.TweenAnythingTo(
				() => this.model.SecondsLeft,
				value => this.model.SecondsLeft = value,
				0, this.model.SecondsLeft + 1);
		}

		private void TweenViewSeconds()
		{
			// Resets the displayed time to the model's and restarts its own countdown; the display
			// only follows a server-changed time when this is called again.
			this.viewTimerTween?.Kill();
			this.ViewSecondsLeft = this.model.SecondsLeft;
			this.viewTimerTween = this.tweener.TweenAnythingTo(
				() => this.ViewSecondsLeft,
				value => this.ViewSecondsLeft = value,
				0, this.ViewSecondsLeft + 1);
		}

		private void ProcessViewSecondsLeft()
		{
			// Only the minutes and seconds components are shown; for example, 125 seconds gives %1
			// = 2 and %2 = 05.
			TimeSpan timeSpan = TimeSpan.FromSeconds(this.ViewSecondsLeft);
			this.timeField1.text = this.timeFormat1
				.Replace("%1", timeSpan.Minutes.ToString())
				.Replace("%2", timeSpan.Seconds.ToString("D2"));
			this.timeField2.text = this.timeFormat2
				.Replace("%1", timeSpan.Minutes.ToString())
				.Replace("%2", timeSpan.Seconds.ToString("D2"));
		}

		private void Spin()
		{
			if (this.model.SecondsLeft < this.minimumSecondsToPlayWithDeath)
			{
				this.Convergence.Ask<IMessageDisplay>().ShowMessage(this.localization.GetLocalizedString("graveyard.min_time"));
				return;
			}

			// Hides the play choice through the model event and marks the spin, so zero-time
			// polling waits until it ends.
			this.model.CanPlayWithDeath = false;
			this.spinning = true;
			this.tweener.TweenCanvasGroupAlphaTo(this.bewareMessage, 0f, 0.25f);
			this.ChangeSpinAndCloseButtonsLock(true);

			// Numbers the sprites from 1 in list order; a server combination id refers to these
			// numbers, and a duplicate sprite would make Add throw.
			Dictionary<Sprite, int> itemSpriteToNumber = new Dictionary<Sprite, int>();
			for (int i = 0; i < this.itemSprites.Count; i++)
			{
				itemSpriteToNumber.Add(this.itemSprites[i], i + 1);
			}

			Dictionary<GameObject, Dictionary<int, GameObject>> wheelToNumberToItem = new Dictionary<GameObject, Dictionary<int, GameObject>>();
			Dictionary<GameObject, GameObject> wheelToFirstItem = new Dictionary<GameObject, GameObject>();

			// The layout is enabled just long enough to place the new items; the forced rebuild
			// gives them the localPositions SpinWheel measures from.
			this.wheelsLayout.enabled = true;
			AttachItemsToWheel(this.wheel1);
			AttachItemsToWheel(this.wheel2);
			AttachItemsToWheel(this.wheel3);
			LayoutRebuilder.ForceRebuildLayoutImmediate(this.wheelsLayout.GetComponent<RectTransform>());
			this.wheelsLayout.enabled = false;

			XmlDataProvider xmlDataProvider = this.Convergence.Ask<XmlDataProvider>();
			string mainHostUrl = this.Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl();
			xmlDataProvider.FetchAsync(
				mainHostUrl + UnityWebRequest.UnEscapeURL(this.model.PlayWithDeathLink),
				xDocument =>
				{
					string errorString = xDocument?.Root?.Attribute("error")?.Value;
					// "0" means success; anything else, including a missing attribute, ends the
					// spin.
					if (errorString == "0")
					{
						XElement combinationElement = xDocument.Root.Element("combination");

						// -1 marks an absent field and leaves the model value unchanged.
						int updatedMoney = int.Parse(combinationElement?.Element("money")?.Value ?? "-1");
						if (updatedMoney != -1)
						{
							this.model.Fee = updatedMoney;
						}

						int updatedTimeLeft = int.Parse(combinationElement?.Element("time")?.Value ?? "-1");
						if (updatedTimeLeft != -1)
						{
							// A new time restarts the model countdown from it; the displayed
							// countdown is resynced only in ProcessSpinCombination.
							this.model.SecondsLeft = updatedTimeLeft;
							this.TweenModelSeconds();
						}


						// A missing id defaults to 7. An id that matches an item number makes all
						// three wheels land on that item.
						int combinationId = int.Parse(combinationElement?.Element("id")?.Value ?? "7");
						if (combinationId >= 1 && combinationId <= this.itemSprites.Count)
						{
							SpinWheel(this.wheel1, combinationId, this.wheel1SpinDelay);
							SpinWheel(this.wheel2, combinationId, this.wheel2SpinDelay);
							SpinWheel(this.wheel3, combinationId, this.wheel3SpinDelay);
						}
						else
						{
							// Otherwise three numbers that are not all equal are drawn; starting
							// from three zeros forces at least one draw. Integer Random.Range
							// excludes its upper bound, so each number lies in 1..Count-1.
							int itemNumber1 = 0;
							int itemNumber2 = 0;
							int itemNumber3 = 0;
							while (itemNumber1 == itemNumber2 && itemNumber2 == itemNumber3)
							{
								itemNumber1 = Mathf.RoundToInt(UnityEngine.Random.Range(1, this.itemSprites.Count));
								itemNumber2 = Mathf.RoundToInt(UnityEngine.Random.Range(1, this.itemSprites.Count));
								itemNumber3 = Mathf.RoundToInt(UnityEngine.Random.Range(1, this.itemSprites.Count));
							}
							SpinWheel(this.wheel1, itemNumber1, this.wheel1SpinDelay);
							SpinWheel(this.wheel2, itemNumber2, this.wheel2SpinDelay);
							SpinWheel(this.wheel3, itemNumber3, this.wheel3SpinDelay);
						}

						// For example, delays 0, 1 and 2 with duration 3 give 2 + 3 = 5, when the
						// last wheel stops.
						float waitForSpinEndSeconds =
							Mathf.Max(this.wheel1SpinDelay, this.wheel2SpinDelay, this.wheel3SpinDelay) + this.wheelSpinDuration;
						// The raw id, even one outside the item range, is cast to the combination
						// enum.
						this.tweener.DelayedCall(waitForSpinEndSeconds, () => this.OpenResultsWindow((PlayWithDeathSpinCombinations)combinationId));
					}
					else
					{
						// The server's error text is shown as is, and a blank one is replaced by a
						// generic localized message.
						this.EndFailedSpin(string.IsNullOrWhiteSpace(errorString)
							? this.localization.GetLocalizedString("common.UnexpectedServerResponse")
							: errorString);
					}
				},
				error =>
				{
					Debug.LogError("Failed loading PlayWithDeath results, sorry. Error: " + error);
					this.EndFailedSpin(this.localization.GetLocalizedString("common.ConnectionError"));
				});

			void AttachItemsToWheel(GameObject wheel)
			{
				List<Sprite> shuffledItemSprites = this.itemSprites.ToList();
				// A comparer that returns -1 or 0 at random scrambles each wheel's order
				// independently.
				shuffledItemSprites.Sort((_, _) => UnityEngine.Random.Range(-1, 1));
				Dictionary<int, GameObject> numberToItem = new Dictionary<int, GameObject>();
				wheelToNumberToItem.Add(wheel, numberToItem);
				bool firstItemFound = false;
				for (int i = 0; i < this.spinCycles + 1; i++)
				{
					foreach (Sprite sprite in shuffledItemSprites)
					{
						GameObject itemInstance = Instantiate(this.itemPrefab, wheel.transform);
						PlayWithDeathItemBindings bindings = itemInstance.GetComponent<PlayWithDeathItemBindings>();
						bindings.Image.sprite = sprite;
						bindings.Image.SetNativeSize();

						// The very first instance is the wheel's reference point for SpinWheel's
						// offset.
						if (!firstItemFound)
						{
							wheelToFirstItem.Add(wheel, itemInstance);
							firstItemFound = true;
						}

						if (i == this.spinCycles)
						{
							numberToItem.Add(itemSpriteToNumber[sprite], itemInstance);
						}
					}
				}
			}

			void SpinWheel(GameObject wheel, int itemNumber, float delay)
			{
				GameObject firstItem = wheelToFirstItem[wheel];
				GameObject chosenItem = wheelToNumberToItem[wheel][itemNumber];
				// Moves the wheel by the distance between its first item and the chosen one, so
				// the chosen item ends where the first item started. For example, first at y 0 and
				// chosen at y -1200 give a difference of -1200, so the wheel's y rises by 1200.
				float differenceBetweenItemsY = chosenItem.transform.localPosition.y - firstItem.transform.localPosition.y;
				Transform wheelTransform = wheel.transform;
				Vector3 wheelPosition = wheelTransform.localPosition;
				this.tweener.TweenTransformLocalPositionTo(wheelTransform,
					new Vector3(wheelPosition.x, wheelPosition.y - differenceBetweenItemsY, wheelPosition.z),
					this.wheelSpinDuration, delay);
			}
		}

		/// <summary>
		/// Undoes the spin's lock and fade and shows the message; re-running
		/// ProcessModelSecondsLeft lets polling start if time ran out while the spin held it back.
		/// </summary>
		private void EndFailedSpin(string message)
		{
			if (this.isDestroyed)
			{
				return;
			}

			this.spinning = false;
			this.tweener.TweenCanvasGroupAlphaTo(this.bewareMessage, 1f, 0.25f);
			this.ChangeSpinAndCloseButtonsLock(false);
			this.Convergence.Ask<IMessageDisplay>().ShowMessage(message);
			this.ProcessModelSecondsLeft();
		}

		private void OpenResultsWindow(PlayWithDeathSpinCombinations combination)
		{
			GameObject resultsWindowGameObject = this.uiManager.OpenArbitraryUi(Uis.UiPlayWithDeathResultPopupUiDescriptor);
			PlayWithDeathResultWindowCompound resultWindowCompound = resultsWindowGameObject.GetComponent<PlayWithDeathResultWindowCompound>();
			// The popup gets a callback that runs ProcessSpinCombination for this same
			// combination.
			resultWindowCompound.Make(combination, () => this.ProcessSpinCombination(combination));
		}

		private void ProcessSpinCombination(PlayWithDeathSpinCombinations combination)
		{
			if (this.isDestroyed)
			{
				return;
			}

			// Checks for a state change and resyncs the displayed time with the model, which the
			// spin result may have changed.
			this.gameStateChangeChecker.CheckGameStateChange();
			this.TweenViewSeconds();

			switch (combination)
			{
				// Only Two to Seven end the spin here; any other value leaves spinning set and the
				// buttons locked.
				case PlayWithDeathSpinCombinations.Two:
				case PlayWithDeathSpinCombinations.Three:
				case PlayWithDeathSpinCombinations.Four:
				case PlayWithDeathSpinCombinations.Five:
				case PlayWithDeathSpinCombinations.Six:
				case PlayWithDeathSpinCombinations.Seven:
				{
					this.spinning = false;
					this.GoRegularContent();
					this.ChangeSpinAndCloseButtonsLock(false);
					break;
				}
			}
		}

		private void ChangeSpinAndCloseButtonsLock(bool locked)
		{
			this.closePlayButton.interactable = !locked;
			this.spinButton.interactable = !locked;
		}

		private void ProcessFee()
		{
			this.feeMoneyView.UpdateFromValues(this.model.Fee, 0, 0, 0);
		}

		private void ProcessModelSecondsLeft()
		{
			// Runs on every model seconds change; nothing in this class sets CanPlayWithDeath back
			// to true after Start, so dropping under the minimum disables playing for the rest of
			// the screen's life.
			if (this.model.SecondsLeft < this.minimumSecondsToPlayWithDeath)
			{
				this.model.CanPlayWithDeath = false;
			}

			if (!this.spinning && this.model.SecondsLeft <= 0)
			{
				// Stopping the old coroutine before starting a new one keeps a single poller, even
				// though this runs on each change at or below zero.
				if (this.checkStateCoroutine != null)
				{
					this.StopCoroutine(this.checkStateCoroutine);
				}

				this.checkStateCoroutine = this.CheckStateContinuously();
				this.StartCoroutine(this.checkStateCoroutine);
			}
		}

		private IEnumerator CheckStateContinuously()
		{
			// Polls every 3 seconds until OnDestroy stops it.
			while (true)
			{
				this.gameStateChangeChecker.CheckGameStateChange();
				yield return new WaitForSeconds(3f);
			}
		}

		private void Pay()
		{
			// The unescaped buyout link is appended to the main host. "0" only triggers a state
			// check, other errors are shown verbatim, and a blank error or a failed request gets a
			// localized message.
			XmlDataProvider xmlDataProvider = this.Convergence.Ask<XmlDataProvider>();
			xmlDataProvider.FetchAsync(
				this.hostProvider.GetMainHostUrl() + Uri.UnescapeDataString(this.model.BuyoutLink),
				xDocument =>
				{
					string errorString = xDocument?.Root?.Attribute("error")?.Value;
					if (!string.IsNullOrWhiteSpace(errorString))
					{
						if (errorString == "0")
						{
							this.gameStateChangeChecker.CheckGameStateChange();
						}
						else
						{
							this.Convergence.Ask<IMessageDisplay>().ShowMessage(errorString);
						}
					}
					else
					{
						this.Convergence.Ask<IMessageDisplay>().ShowMessage(this.localization.GetLocalizedString("common.UnexpectedServerResponse"));
					}
				},
				_ =>
				{
					this.Convergence.Ask<IMessageDisplay>().ShowMessage(this.localization.GetLocalizedString("common.ConnectionError"));
				});
		}

		private void GoPlayWithDeathContent()
		{
			// Input is cut off at once and re-enabled only after the fade-in completes, so neither
			// panel can be clicked mid-transition.
			this.regularContentRoot.blocksRaycasts = false;
			this.tweener.TweenCanvasGroupAlphaTo(this.regularContentRoot, 0f, 0.25f);
			this.tweener.TweenCanvasGroupAlphaTo(this.playContentRoot, 1f, 0.25f)
				.OnComplete(() => this.playContentRoot.blocksRaycasts = true);
		}

		private void GoRegularContent()
		{
			this.playContentRoot.blocksRaycasts = false;
			this.tweener.TweenCanvasGroupAlphaTo(this.playContentRoot, 0f, 0.25f);
			this.tweener.TweenCanvasGroupAlphaTo(this.regularContentRoot, 1f, 0.25f)
				.OnComplete(() => this.regularContentRoot.blocksRaycasts = true);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Raised before cleanup, so late server callbacks and ShowContent do nothing.
			this.isDestroyed = true;

			if (this.checkStateCoroutine != null)
			{
				StopCoroutine(this.checkStateCoroutine);
				this.checkStateCoroutine = null;
			}

			this.modelTimerTween?.Kill();
			this.modelTimerTween = null;
			this.viewTimerTween?.Kill();
			this.viewTimerTween = null;
		}
	}
}
