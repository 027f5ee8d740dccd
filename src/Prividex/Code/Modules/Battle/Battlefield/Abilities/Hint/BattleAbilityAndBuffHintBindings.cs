/*
 * Collects the hint panel's UI references, assigned in the Unity inspector, and exposes each one
 * through a read-only internal property so other code in the assembly can fill in the title,
 * description, per-colour requirement values, cooldown and amount. The component holds no logic or
 * state beyond these references.
 */
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Abilities.Hint {
	internal class BattleAbilityAndBuffHintBindings : MonoBehaviour {
		/// <summary>
		/// Every field is private and serialized, so it is set only in the inspector or prefab; a
		/// field left unassigned stays null, and its property returns that null without any check
		/// here.
		/// </summary>
		[SerializeField] private CanvasGroup			canvasGroup;

		[SerializeField] private GameObject				hintGameObject;

		[SerializeField] private TMPro.TextMeshProUGUI	titleTextField;
		[SerializeField] private TMPro.TextMeshProUGUI	descriptionTextField;

		/// <summary>
		/// Held apart from the nine colour groups below, so the requirements area is reachable as
		/// one object as well as per colour.
		/// </summary>
		[SerializeField] private GameObject				requirementsRoot;

		/// <summary>
		/// There are nine requirement kinds: three plain, three super and three more colours. Each
		/// has a group object here and a matching value text below. The field lists and the
		/// property lists are ordered differently, so pair them by name, not by position.
		/// </summary>
		[SerializeField] private GameObject				redRequirementGroup;
		[SerializeField] private GameObject				greenRequirementGroup;
		[SerializeField] private GameObject				blueRequirementGroup;
		[SerializeField] private GameObject				superRedRequirementGroup;
		[SerializeField] private GameObject				superGreenRequirementGroup;
		[SerializeField] private GameObject				superBlueRequirementGroup;
		[SerializeField] private GameObject				pinkRequirementGroup;
		[SerializeField] private GameObject				violetRequirementGroup;
		[SerializeField] private GameObject				yellowRequirementGroup;

		[SerializeField] private TMPro.TextMeshProUGUI	redRequirementValueField;
		[SerializeField] private TMPro.TextMeshProUGUI	greenRequirementValueField;
		[SerializeField] private TMPro.TextMeshProUGUI	blueRequirementValueField;
		[SerializeField] private TMPro.TextMeshProUGUI	superRedRequirementValueField;
		[SerializeField] private TMPro.TextMeshProUGUI	superGreenRequirementValueField;
		[SerializeField] private TMPro.TextMeshProUGUI	superBlueRequirementValueField;
		[SerializeField] private TMPro.TextMeshProUGUI	violetRequirementValueField;
		[SerializeField] private TMPro.TextMeshProUGUI	pinkRequirementValueField;
		[SerializeField] private TMPro.TextMeshProUGUI	yellowRequirementValueField;

		/// <summary>
		/// Cooldown has a total part and a current part, each with a container and a text field,
		/// plus a separate label object; the getters expose them unchanged.
		/// </summary>
		[SerializeField] private GameObject				cooldownTotalGroup;
		[SerializeField] private GameObject				cooldownCurrentGroup;
		[SerializeField] private GameObject				oncePerBattleLabel;

		[SerializeField] private TMPro.TextMeshProUGUI	cooldownTotalField;
		[SerializeField] private TMPro.TextMeshProUGUI	cooldownCurrentField;

		/// <summary>
		/// The amount container and its text form a pair in the same way as the cooldown ones.
		/// </summary>
		[SerializeField] private GameObject				amountGroup;
		[SerializeField] private TMPro.TextMeshProUGUI	amountField;

		/// <summary>
		/// These are expression-bodied getters with no setters: callers can change the state of the
		/// referenced objects but cannot swap which object a property points to.
		/// </summary>
		internal CanvasGroup			CanvasGroup					=> canvasGroup;
		internal GameObject				HintGameObject				=> hintGameObject;

		internal TMPro.TextMeshProUGUI	TitleTextField				=> titleTextField;
		internal TMPro.TextMeshProUGUI	DescriptionTextField		=> descriptionTextField;

		internal GameObject				RequirementsRoot			=> requirementsRoot;

		internal GameObject				RedRequirementGroup			=> redRequirementGroup;
		internal GameObject				SuperRedRequirementGroup	=> superRedRequirementGroup;

		internal GameObject				GreenRequirementGroup		=> greenRequirementGroup;
		internal GameObject				SuperGreenRequirementGroup	=> superGreenRequirementGroup;

		internal GameObject				BlueRequirementGroup		=> blueRequirementGroup;
		internal GameObject				SuperBlueRequirementGroup	=> superBlueRequirementGroup;

		internal GameObject				YellowRequirementGroup		=> yellowRequirementGroup;
		internal GameObject				PinkRequirementGroup		=> pinkRequirementGroup;
		internal GameObject				VioletRequirementGroup		=> violetRequirementGroup;

		internal TMPro.TextMeshProUGUI	RedRequirementValueField	=> redRequirementValueField;
		internal TMPro.TextMeshProUGUI	SuperRedRequirementValueField	=> superRedRequirementValueField;
		internal TMPro.TextMeshProUGUI	GreenRequirementValueField	=> greenRequirementValueField;
		internal TMPro.TextMeshProUGUI	SuperGreenRequirementValueField	=> superGreenRequirementValueField;
		internal TMPro.TextMeshProUGUI	BlueRequirementValueField	=> blueRequirementValueField;
		internal TMPro.TextMeshProUGUI	SuperBlueRequirementValueField	=> superBlueRequirementValueField;
		internal TMPro.TextMeshProUGUI	VioletRequirementValueField	=> violetRequirementValueField;
		internal TMPro.TextMeshProUGUI	YellowRequirementValueField	=> yellowRequirementValueField;
		internal TMPro.TextMeshProUGUI	PinkRequirementValueField	=> pinkRequirementValueField;

		internal GameObject				CooldownTotalGroup			=> cooldownTotalGroup;
		internal GameObject				CooldownCurrentGroup		=> cooldownCurrentGroup;
		internal GameObject				OncePerBattleLabel			=> oncePerBattleLabel;

		internal TMPro.TextMeshProUGUI	CooldownTotalField			=> cooldownTotalField;
		internal TMPro.TextMeshProUGUI	CooldownCurrentField		=> cooldownCurrentField;

		internal GameObject				AmountGroup					=> amountGroup;
		internal TMPro.TextMeshProUGUI	AmountField					=> amountField;
	}
}
