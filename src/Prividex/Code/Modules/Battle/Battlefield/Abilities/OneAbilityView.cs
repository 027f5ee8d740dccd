/*
 * Displays one ability button in battle: the icon from the model's texture, a cooldown counter, a
 * consumable amount, and a colour or grayscale look, with the button enabled only when the ability
 * can be used right now. It listens to the ability model's texture, clickable-state, amount and
 * cooldown events and to the participant's mana event, recomputing the view on each. Clicks and
 * long presses are forwarded through its own events. Both models must be assigned before OkGo or
 * any of these events, since the update methods assert they are set.
 */
using System;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.MyInput;
using Prividex.Code.Common.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.Battle.Battlefield.Abilities {
	internal class OneAbilityView : MonoBehaviour, IBattleAbilobuffModelHolder {
		[SerializeField] private Image                       image;
		[SerializeField] private Image                       imageFrame;
		[SerializeField] private Image                       hitbox;
		[SerializeField] private Button                      button;
		[SerializeField] private TMPro.TextMeshProUGUI       quantityText;
		[SerializeField] private TMPro.TextMeshProUGUI       cooldownText;
		[SerializeField] private Material                    grayscaleMaterial;
		[SerializeField] private PointerEventsDispatcher     pointerEventsDispatcher;

		private OneAbilityModel             abilityModel;
		private IOneBattleParticipantModel  participantModel;

		public event Action<OneAbilityView> OnClick;
		public event Action<OneAbilityView> OnLongPress;

		private const string Asterisk = "*";

		internal OneAbilityModel AbilityModel {
			get => abilityModel;
			// Each assignment subscribes the four handlers to the new model; OnDestroy later
			// removes them from whatever model is held at that time.
			set {
				abilityModel = value;
				MyAssert.IsNotNull(abilityModel, "OneAbilityView, AbilityModel, abilityModel");
				abilityModel.OnTextureChange            += HandleTextureChange;
				abilityModel.OnIsClickableStateChange   += UpdateActivityStates;
				abilityModel.OnAmountChange             += UpdateAmount;
				abilityModel.OnCooldownChange           += UpdateCooldown;
			}
		}

		public IBattleAbilobuffModel GetModel => AbilityModel;

		internal IOneBattleParticipantModel ParticipantModel {
			get => participantModel;
			set {
				// Assigning the same participant again returns early, so OnManaChange is not
				// subscribed twice.
				if (value == participantModel)
					return;
				participantModel = value;
				MyAssert.IsNotNull(participantModel, "OneAbilityView, ParticipantModel, participantModel");
				participantModel.OnManaChange += UpdateActivityStates;
			}
		}

		private void Awake () {
			MyAssert.IsNotNull(button, "OneAbilityView, Awake, button");
			button.onClick.AddListener(HandleOnClick);

			pointerEventsDispatcher.OnLongPress.AddListener(() => {
				OnLongPress?.Invoke(this);
			});
		}

		/// <summary>
		/// Entry point for the first full refresh once AbilityModel and ParticipantModel are
		/// assigned.
		/// </summary>
		internal void OkGo() {
			UpdateFromModel();
		}

		private void UpdateActivityStates() {
			MyAssert.IsNotNull(abilityModel, "OneAbilityView, UpdateActivityStates, abilityModel");

			var isTurn			= abilityModel.IsAbilitysTurn;
			var isCooledDown	= abilityModel.CooldownCurrent <= 0;
			// Only consumables can run out, so any other type counts as having amount. A null mana
			// map means there is no mana cost.
			var hasAmount		= abilityModel.Type != AbilityTypes.Consumable || abilityModel.Amount > 0;
			MyAssert.IsNotNull(participantModel, "OneAbilityView, UpdateActivityStates, participantModel");
			var hasMana			= abilityModel.ManaPointsByKind == null ||
								participantModel.IsEnoughManas(abilityModel.ManaPointsByKind);

			// Full readiness adds the turn check. For example, an ability off cooldown with enough
			// mana but not on its turn shows in colour (halfReadiness is true) while its button
			// stays disabled. With CooldownCurrent at 2, both values are false, so the icon is
			// grey and the button cannot be clicked.
			var fullReadiness	= isTurn & isCooledDown & hasAmount & hasMana;
			var halfReadiness	= isCooledDown & hasAmount & hasMana;

			MyAssert.IsNotNull(button, "OneAbilityView, UpdateActivityStates, button");
			button.enabled = fullReadiness;

			MyAssert.IsNotNull(image, "OneAbilityView, UpdateActivityStates, image");
			// A null material makes the Image fall back to Unity's default UI material, which
			// shows the normal colours.
			image.material = halfReadiness ? null : grayscaleMaterial;

			if (imageFrame != null) {
				imageFrame.material = image.material;
			}
		}

		private void UpdateCooldown() {
			MyAssert.IsNotNull(abilityModel, "OneAbilityView, UpdateCooldown, abilityModel");
			MyAssert.IsNotNull(cooldownText, "OneAbilityView, UpdateCooldown, cooldownText");
			if (abilityModel.CooldownCurrent > 0) {
				// A value of byte.MaxValue is shown as an asterisk instead of the number; zero or
				// less hides the counter.
				cooldownText.text = abilityModel.CooldownCurrent == byte.MaxValue ? Asterisk : abilityModel.CooldownCurrent.ToString();
				cooldownText.enabled = true;
			} else {
				cooldownText.enabled = false;
			}

			UpdateActivityStates();
		}

		private void UpdateAmount() {
			MyAssert.IsNotNull(abilityModel, "OneAbilityView, UpdateAmount, abilityModel");
			MyAssert.IsNotNull(quantityText, "OneAbilityView, UpdateAmount, cooldownText");
			quantityText.text = NumbersAbbreviator.Abbreviate(abilityModel.Amount, false);
			UpdateActivityStates();
		}

		private void HandleTextureChange () {
			UpdateFromModel();
		}

		private void HandleOnClick() {
			OnClick?.Invoke(this);
		}

		private void UpdateFromModel () {
			MyAssert.IsNotNull(AbilityModel, "OneAbilityView, UpdateFromModel, AbilityModel");
			// A missing texture leaves the current sprite unchanged. Otherwise a new full-texture
			// sprite with a centred pivot and one pixel per unit replaces it, and the hitbox gets
			// the same sprite so the clickable shape matches the icon.
			if (AbilityModel.Texture != null) {
				MyAssert.IsNotNull(image, "OneAbilityView, UpdateFromModel, image");
				MyAssert.IsNotNull(AbilityModel.Texture, "OneAbilityView, UpdateFromModel, Texture");
				image.sprite = Sprite.Create(	AbilityModel.Texture,
												new Rect(0.0f, 0.0f, AbilityModel.Texture.width, AbilityModel.Texture.height),
												new Vector2(0.5f, 0.5f),
												1.0f);
				image.SetNativeSize();

				MyAssert.IsNotNull(hitbox, "OneAbilityView, UpdateFromModel, hitbox");
				hitbox.sprite = image.sprite;
			}

			// Non-consumables never refresh the amount text.
			if (AbilityModel.Type == AbilityTypes.Consumable) {
				UpdateAmount();
			}
			UpdateCooldown();
			UpdateActivityStates();
		}

		private void OnDestroy () {
			MyAssert.IsNotNull(AbilityModel, "OneAbilityView, OnDestroy, AbilityModel");
			AbilityModel.OnTextureChange			-= HandleTextureChange;
			AbilityModel.OnIsClickableStateChange	-= UpdateActivityStates;
			AbilityModel.OnAmountChange				-= UpdateAmount;
			AbilityModel.OnCooldownChange			-= UpdateCooldown;

			MyAssert.IsNotNull(participantModel, "OneAbilityView, OnDestroy, participantModel");
			participantModel.OnManaChange			-= UpdateActivityStates;

			MyAssert.IsNotNull(button, "OneAbilityView, OnDestroy, button");
			// Removes all listeners from the button, including the one added in Awake, and then
			// drops the subscribers of OnClick.
			button.onClick.RemoveAllListeners();

			OnClick                                 = null;
		}
	}
}
