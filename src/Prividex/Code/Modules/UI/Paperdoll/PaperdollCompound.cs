/*
 * Shows one player's equipped items, avatar and optional nameplate, placing a pooled view item
 * over the slot object whose index matches each item model's slot number. Awake wires the bindings
 * and providers. The Start coroutine then waits for a populated player model, subscribes to its
 * change events and requests the item models asynchronously. The item list is the shared state:
 * the async load replaces it wholesale, while equip and unequip notifications, when enabled,
 * adjust it step by step and can evict items from occupied slots. A context-action check function
 * set from outside decides per item whether its context button tag is on, and button clicks are
 * relayed through this component's own event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.Hints;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.Paperdoll;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Interfaces.ManagedVideoPlayerSystem;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.EnumsAndConstants.Paperdoll;
using Prividex.Code.Modules.CopyToClipboardWorkaround.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;

namespace Prividex.Code.Modules.UI.Paperdoll {
	[RequireComponent(typeof(PaperdollBindings))]
	public partial class PaperdollCompound : MonoBehaviour, IPaperdoll, IUiCloseHandler, IItemEquipResponder, IItemUnequipResponder, IItemsContextActionSlaveController, IItemContextButtonClickNotifier {
		/// <summary>
		/// Raised with the clicked item whenever a context button is pressed on any item this
		/// paperdoll produced.
		/// </summary>
		public event Action<IItem> OnItemContextButtonClick;
		
		/// <summary>
		/// Derived from which content root is active: an active character root gives Character, an
		/// active pet root gives Pet, and neither gives Undefined.
		/// </summary>
		public PaperdollViews CurrentView {
			get {
				if (bindings.CharacterPartRoot.activeSelf && bindings.PetPartRoot.activeSelf) {
					// Both roots being active is treated as an invalid state, so this throws
					// instead of picking one.
					throw new Exception("PaperdollCompound cannot have both Character and Pet contents open simultaneously, sorry.");
				}
				if (bindings.CharacterPartRoot.activeSelf) {
					return PaperdollViews.Character;
				}
				if (bindings.PetPartRoot.activeSelf) {
					return PaperdollViews.Pet;
				}
				return PaperdollViews.Undefined;
			}
		}
		
		[SerializeField]
		private bool showNameplate;
		
		/// <summary>
		/// When false, equip and unequip notifications are ignored, and building an item never
		/// evicts the current occupants of its slots.
		/// </summary>
		[SerializeField]
		private bool respondToEquipmentChanges;
		
		/// <summary>
		/// Gates UpdatePetRelated; when false, the tab group is left as the scene set it.
		/// </summary>
		[SerializeField]
		private bool petFunctionalityAvailable;
		
		[SerializeField]
		private GameObject playerModelProviderGameObject;
		
		[SerializeField]
		private GameObject paperdollItemsProviderGameObject;
		
		/// <summary>
		/// Tags switched on for every primary item built in TryToMakeItem.
		/// </summary>
		[SerializeField]
		private List<ItemTags> tagsToAdd;
		
		private IItemsFactory itemsFactory;
		private PaperdollBindings bindings;
		private List<IItem> itemsList;
		private IPlayerModel playerModel;
		/// <summary>
		/// Set in OnDestroy; async callbacks and event handlers check it and return early, so they
		/// do not touch a destroyed object.
		/// </summary>
		private bool isDestroyed;
		private ISimpleHintInvoker healthBarHinter;

		private IPaperdollItemModelsProvider itemModelsProvider;
		private IUncertainPlayerModelProvider playerModelProvider;
		private ItemContextActionCheck itemContextActionCheckFunction;
		private bool isClosed;
		private IManagedManualVideoPlayer avatarVideoPlayer;

		private void Awake() {
			MainConvergence.Register(this);

			bindings = GetComponent<PaperdollBindings>();
			
			// The avatar image stays hidden until UpdateAvatar has a texture or a prepared video
			// to show.
			bindings.Avatar.enabled = false;
			bindings.NameplateRoot.SetActive(showNameplate);
			// Hidden until UpdateNameplateTexts sees a non-default player id.
			bindings.CopyButtonRoot.SetActive(false);
			
			bindings.CopyButton.onClick.AddListener(HandleCopyButtonTrigger);

			itemsList = new List<IItem>();
			itemModelsProvider = paperdollItemsProviderGameObject.GetComponent<IPaperdollItemModelsProvider>();
			playerModelProvider = playerModelProviderGameObject.GetComponent<IUncertainPlayerModelProvider>();
			
			if (showNameplate) {
				bindings.NicknameField.text = null;
				bindings.LevelField.text = null;
				bindings.NicknameHintInvoker.Text = null;
				// The hinter is required only when the nameplate is shown, because only the
				// nameplate health bar uses it.
				healthBarHinter = bindings.HealthBarHinterGameObject.GetComponent<ISimpleHintInvoker>();
				if (healthBarHinter == null) {
					throw new Exception("This is PaperdollCompound. Health bar hinter GameObject does not have mandatory 'ISimpleHintInvoker' component, sorry.");
				}
			}
		}

		private IEnumerator Start() {
			itemsFactory = MainConvergence.Ask<IItemsFactory>();
			
			// Waits one frame before asking the provider for the player model.
			yield return null;
			
			playerModel = playerModelProvider.GetPlayerModel();
			// Polls once per frame; nothing below runs, including the item request, until the
			// model reports that it is populated.
			while (!playerModel.IsPopulated) {
				yield return null;
			}
			
			if (showNameplate) {
				playerModel.OnCurrentHealthChange += UpdateNameplateHealthBar;
				playerModel.OnAllChanged += UpdateNameplateTexts;
				playerModel.OnAllChanged += UpdateNameplateHealthBar;
				// The handlers are called once by hand so the nameplate shows the current data
				// instead of waiting for the next change event.
				UpdateNameplateTexts();
				UpdateNameplateHealthBar();
			}

			playerModel.OnAvatarChange += UpdateAvatar;
			UpdateAvatar();
			// Results arrive later in HandleItemsModels, which drops them if the paperdoll was
			// destroyed in the meantime.
			itemModelsProvider.GetItemModelsAsync(HandleItemsModels);
		}

		/// <summary>
		/// Only shows the confirmation message; the link text itself is handed to the copy
		/// component in UpdateNameplateTexts.
		/// </summary>
		private static void HandleCopyButtonTrigger() {
			MainConvergence.Ask<Prividex.Code.Common.Abstractions.UI.MessageDisplay.IMessageDisplay>()
				.ShowMessage(MainConvergence.Ask<Prividex.Code.Common.Abstractions.IRawLocalizationDataProvider>().GetLocalizedString("hint.character_link_copied"));
		}

		/// <summary>
		/// Built from the nickname and id the model holds at the moment of the call.
		/// </summary>
		private string GetLinkString() => $"<user|{playerModel.Nickname}|{playerModel.PlayerId}|-1>";

		private void UpdateNameplateTexts() {
			bindings.CopyButtonRoot.SetActive(playerModel.PlayerId != default);
			bindings.NicknameField.text = playerModel.Nickname;
			bindings.NicknameField.ForceMeshUpdate(true, true);
			bindings.NicknameHintInvoker.Text = playerModel.Nickname;
			// A level of zero or below leaves the field empty instead of showing the number.
			bindings.LevelField.text = playerModel.Level > 0 ? playerModel.Level.ToString() : null;
			// Passes the method rather than a finished string, so the link is built from whatever
			// nickname and id the model holds when it is invoked.
			bindings.CopyButton.GetComponent<ICopyToClipboardButtonWorkaround>().Setup(GetLinkString);
		}

		private void UpdateNameplateHealthBar() {
			// The cast makes this floating-point division, so 30 of 120 health fills 0.25; a
			// maximum of zero gives infinity or NaN rather than an exception.
			bindings.HealthBarFiller.fillAmount = (float)playerModel.CurrentHealth / playerModel.MaximumHealth;
			// Placeholders in the format are replaced by the numbers, so a format of '%cur% /
			// %max%' becomes '30 / 120'.
			healthBarHinter.GetModel().Text = bindings.HealthBarHinterTextFormat.Replace("%cur%", playerModel.CurrentHealth.ToString()).Replace("%max%", playerModel.MaximumHealth.ToString());
		}

		private void HandleItemsModels(List<IItemModel> itemsModels) {
			if (isDestroyed || isClosed) {
				return;
			}
			
			// Iterates over a copy because RemoveItem removes entries from itemsList; removing
			// each full amount returns every existing item to the pool before the new set is
			// built.
			itemsList.ToList().ForEach(item => RemoveItem(item, item.Model.Amount));
			itemsModels.ForEach(TryToMakeItem);
			
			UpdatePetRelated();
		}

		private void UpdatePetRelated() {
			if (petFunctionalityAvailable) {
				// The pet tabs are shown only while at least one listed item gives a pet.
				bool shouldShowTabGroup = itemsList.Find(item => item.Model.GivesPet) != null;
			
				bindings.TabGroup.enabled = shouldShowTabGroup;
				bindings.TabsRoot.SetActive(shouldShowTabGroup);
			}
		}

		/// <summary>
		/// A texture avatar wins over a video one; with neither, the avatar image stays disabled.
		/// The previous video player and its render texture are released first.
		/// </summary>
		private void UpdateAvatar() {
			if (isDestroyed || isClosed) {
				return;
			}

			if (avatarVideoPlayer != null) {
				avatarVideoPlayer.Stop();
				avatarVideoPlayer.DestroySelf();
				avatarVideoPlayer = null;
			}
			// Destroys a render texture left on the image, such as the one HandlePrepareComplete
			// created for the previous video.
			if (bindings.Avatar.texture is RenderTexture renderTexture) {
				Destroy(renderTexture);
			}

			IManagedManualVideoPlayer videoPlayer = null;

			if (playerModel.AvatarTexture != null) {
				bindings.Avatar.texture = playerModel.AvatarTexture;
				bindings.Avatar.enabled = true;
			} else if (playerModel.AvatarVideoUrl != null) {
				bindings.Avatar.enabled = false;
				// Stored in the field, so the next UpdateAvatar can stop it, and in a local
				// captured by the completion handler.
				videoPlayer = avatarVideoPlayer = MainConvergence.Ask<IManagedVideoPlayerFactory>().ProduceManualVideoPlayer(gameObject);
				videoPlayer.OnPrepareComplete += HandlePrepareComplete;
				videoPlayer.Source = VideoSource.Url;
				videoPlayer.Url = playerModel.AvatarVideoUrl;
				videoPlayer.Prepare();
			} else {
				bindings.Avatar.enabled = false;
			}

			// Unsubscribes itself so it runs once per player. The render texture is sized from the
			// prepared video's width and height, and the image is shown only now that frames can
			// be produced.
			void HandlePrepareComplete() {
				videoPlayer.OnPrepareComplete -= HandlePrepareComplete;
				videoPlayer.Play();
				RenderTexture renderTexture = new((int)videoPlayer.Width, (int)videoPlayer.Height, 0);
				videoPlayer.TargetTexture = renderTexture;
				bindings.Avatar.texture = renderTexture;
				bindings.Avatar.enabled = true;
			}
		}
		
		public void HandleItemEquip(IItemModel itemModel, int amount) {
			if (isDestroyed || isClosed) {
				return;
			}

			if (respondToEquipmentChanges) {
				// An item with the same id is already shown, so the equipped amount is stacked
				// onto it and no new slot is taken.
				IItem itemInList = itemsList.Find(item => item.Model.Id == itemModel.Id);
				if (itemInList != null) {
					itemInList.Model.Amount += amount;
					return;
				}

				IItemModel newModel = itemModel.CloneUnmodified();
				// Slot 0 makes TryToMakeItem choose the first free slot from the model's allowed
				// slots.
				newModel.SlotNumber = 0;
				newModel.Amount = amount;
				TryToMakeItem(newModel);
				UpdatePetRelated();
			}
		}

		public void HandleItemUnequip(IItemModel itemModel, int amount) {
			if (isDestroyed || isClosed) {
				return;
			}

			if (respondToEquipmentChanges) {
				// Matches every entry with this id, including ghost copies in additional slots,
				// and removes the same amount from each one.
				List<IItem> itemInListList = itemsList.FindAll(item => item.Model.Id == itemModel.Id);
				foreach (IItem item in itemInListList) {
					RemoveItem(item, amount);
				}
				UpdatePetRelated();
			}
		}

		private void RemoveItem(IItem itemToRemove, int amount) {
			// A smaller amount only decrements the stack; an equal or larger amount drops the item
			// and returns it to the pool. For example, when holding 5, removing 2 leaves 3, and
			// removing 5 or 7 removes the item.
			if (amount < itemToRemove.Model.Amount) {
				itemToRemove.Model.Amount -= amount;
			} else {
				itemsList.Remove(itemToRemove);
				itemsFactory.ReturnItemToPool(itemToRemove);
			}
		}

		private void TryToMakeItem(IItemModel itemToMakeModel) {
			int targetSlotNumber = itemToMakeModel.SlotNumber;
			// Slot -1 means the item is not shown on the paperdoll at all.
			if (targetSlotNumber == -1) {
				return;
			}
			int additionalTargetSlotNumber = itemToMakeModel.AdditionalSlotNumber;
			// Slot 0 asks for automatic placement in the first allowed slot not held by any listed
			// item; with allowed slots 11 and 12 and slot 11 taken, this gives 12.
			if (targetSlotNumber == 0) {
				bool emptySlotFound = false;
				foreach (int slot in itemToMakeModel.Slots) {
					targetSlotNumber = slot;
					if (itemsList.Exists(item => item.Model.SlotNumber == targetSlotNumber) == false) {
						emptySlotFound = true;
						break;
					}
				}
				if (emptySlotFound == false) {
					// With every allowed slot taken, the last one is reused; an empty Slots
					// sequence makes Last throw.
					targetSlotNumber = itemToMakeModel.Slots.Last();
				}
			}
			
			if (respondToEquipmentChanges) {
				// Eviction runs for the main slot and, when set, the additional slot, before the
				// new item is added, so the new item is never itself a candidate.
				RemoveUninterestings(targetSlotNumber);
				if (additionalTargetSlotNumber != 0) {
					RemoveUninterestings(additionalTargetSlotNumber);
				}
			}

			// For each occupant of the slot, collects every listed item with the same id, so an
			// item spread over two slots is caught as a whole. Ghost copies are removed here
			// directly. Real items are not removed here; they are announced with their full amount
			// to every registered unequip responder, leaving removal to those responders.
			void RemoveUninterestings(int targetSlotNumber) {
				List<IItem> itemsToUnequip = new();
				List<IItem> itemsToAnnounceUnequipAbout = new();
			
				List<IItem> itemsInFocus = itemsList.FindAll(itemInList => itemInList.Model.SlotNumber == targetSlotNumber);
				foreach (IItem itemToUnequip in itemsInFocus) {
					List<IItem> foundItems = itemsList.FindAll(item => item.Model.Id == itemToUnequip.Model.Id);
					foreach (IItem item in foundItems) {
						bool isGhost = item.Model.IsGhost;
						if (isGhost) {
							itemsToUnequip.Add(item);
						} else {
							itemsToAnnounceUnequipAbout.Add(item);
						}
					}
				}
				foreach (IItem item in itemsToUnequip) {
					RemoveItem(item, item.Model.Amount);
				}
				foreach (IItem item in itemsToAnnounceUnequipAbout) {
					IItemModel itemModel = item.Model;
					MainConvergence.AskAll<IItemUnequipResponder>().ForEach(responder => responder.HandleItemUnequip(itemModel, itemModel.Amount));
				}
			}

			// An index outside 0 to Slots.Count - 1 yields no slot object; such an item is still
			// built and listed but kept inactive.
			GameObject slotGameObject = !(targetSlotNumber < 0 || bindings.Slots.Count <= targetSlotNumber) ? bindings.Slots[targetSlotNumber] : null;
			// Writing the resolved slot back lets later automatic placements see this slot as
			// taken.
			itemToMakeModel.SlotNumber = targetSlotNumber;
			
			itemToMakeModel.AddTag(ItemTags.OwnerPaperdoll);
			AddAdditionalTagsForItem(itemToMakeModel);
			itemToMakeModel.CanBeUnequipped = true;
			itemToMakeModel.CanBeEquipped = false;
			itemToMakeModel.UserId = playerModel.PlayerId;
			
			// Applied to the model before the view item is produced, so the item starts with the
			// current context button state.
			UpdateOneItemContextActionAvailability(itemToMakeModel);
			
			IItem itemToMake = itemsFactory.ProduceRegularItemFromPool(itemToMakeModel);
			
			// Parenting with worldPositionStays set to false, then moving the item to the slot's
			// world position, puts the item on top of its slot.
			itemToMake.GameObject.transform.SetParent(bindings.ItemsContainer.transform, false);
			if (slotGameObject != null) {
				itemToMake.GameObject.transform.position = slotGameObject.transform.position;
			} else {
				itemToMake.GameObject.SetActive(false);
			}

			// Clicks are forwarded through OnItemContextButtonClick.
			itemToMake.GameObject.GetComponent<IItemContextButtonClickNotifier>().OnItemContextButtonClick += ResendItemContextActionPressNotification;
			itemsList.Add(itemToMake);

			// A second copy is built for the additional slot whenever the Slots entry at that
			// index is not null; it is marked IsGhost, so RemoveUninterestings removes it directly
			// instead of announcing it.
			GameObject additionalSlotGameObject = bindings.Slots[additionalTargetSlotNumber];
			if (additionalSlotGameObject != null) {
				itemToMakeModel = itemToMakeModel.CloneUnmodified();
				itemToMakeModel.SlotNumber = additionalTargetSlotNumber;
				itemToMakeModel.AddTag(ItemTags.OwnerPaperdoll);
				itemToMakeModel.CanBeUnequipped = true;
				itemToMakeModel.CanBeEquipped = false;
				itemToMakeModel.IsGhost = true;
				
				UpdateOneItemContextActionAvailability(itemToMakeModel);

				Transform additionalSlotTransform = additionalSlotGameObject.transform;
				itemToMake = itemsFactory.ProduceRegularItemFromPool(itemToMakeModel);
				itemToMake.GameObject.transform.SetParent(bindings.ItemsContainer.transform, false);
				itemToMake.GameObject.transform.position = additionalSlotTransform.position;
				
				itemToMake.GameObject.GetComponent<IItemContextButtonClickNotifier>().OnItemContextButtonClick += ResendItemContextActionPressNotification;
				itemsList.Add(itemToMake);
			}
		}
		
		private void AddAdditionalTagsForItem(IItemModel itemModel) {
			tagsToAdd.ForEach(tag => itemModel.SetTag(tag, true));
		}
		
		private void OnDestroy() {
			MainConvergence.Unregister(this);

			// Null when Start never got as far as reading the player model, in which case nothing
			// was subscribed.
			if (playerModel != null) {
				playerModel.OnCurrentHealthChange -= UpdateNameplateHealthBar;
				playerModel.OnAllChanged -= UpdateNameplateTexts;
				playerModel.OnAllChanged -= UpdateNameplateHealthBar;
				playerModel.OnAvatarChange -= UpdateAvatar;
			}

			isDestroyed = true;
		}

		/// <summary>
		/// The function is kept for items built later and is applied to every current item now.
		/// </summary>
		public void SetItemsContextActionCheckFunction(ItemContextActionCheck checkFunction) {
			itemContextActionCheckFunction = checkFunction;
			UpdateAllItemsContextActionAvailability();
		}

		private void UpdateAllItemsContextActionAvailability() {
			// With no function set, existing context button tags are left unchanged.
			if (itemContextActionCheckFunction != null) {
				itemsList.ForEach(item => UpdateOneItemContextActionAvailability(item.Model));
			}
		}

		private void UpdateOneItemContextActionAvailability(IItemModel itemModel) {
			if (itemContextActionCheckFunction != null) {
				itemModel.SetTag(ItemTags.ContextButton, itemContextActionCheckFunction.Invoke(itemModel));
			}
		}

		private void ResendItemContextActionPressNotification(IItem item) {
			OnItemContextButtonClick?.Invoke(item);
		}
	}
}
