/*
 * Registers the standalone sign-in pieces in the scene, each wired to Boot.Registry: the gates URL
 * provider, the authentication sub controller and the agreements checker. Build first assembles
 * the sign-in screen through SignInScreen. That method fills the screen's private bindings fields
 * by reflection and swaps builder-made plain children for a blocker and a disposable image. It
 * also adds one character toggle per race and gender. The agreements view gets its registry before
 * the checker receives it as a prefab.
 */
using System.Collections.Generic;
using com.rensavik.Unity.UI.DisposableImage;
using Prividex.Code.Modules.AgreementsChecker;
using Prividex.Code.Modules.Authentication.Common;
using Prividex.Code.Modules.Authentication.StandaloneTarget;
using Prividex.Code.Modules.UI.Agreements;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.UiBlockerOnAsync;
using UnityEngine;
using Toggle = com.rensavik.Unity.UI.Toggle.Toggle;

namespace Start.Scenes
{
    /// <summary>
    /// "StandaloneTargetAdditions", which SystemController always loads: the standalone target's sign-in (the sub
    /// controller the authentication module runs, its screen, the gates it talks to: the game server stand-in) and
    /// the agreements check.
    /// </summary>
    internal static class LoginScene
    {
        public static void Build()
        {
            var registry = Boot.Registry;
            // All three gate URLs are the same Boot.ServerUrl, so scripts, statics and hardcoded
            // requests go to one server.
            SceneBuilder.Add<GatesUrlsProvider>("Gates", ("convergence", registry),
                ("scriptsGateUrl", Boot.ServerUrl), ("staticsGateUrl", Boot.ServerUrl), ("hardcodedGateUrl", Boot.ServerUrl));
            // SignInScreen runs here, so the screen is fully wired before the controller holds it.
            SceneBuilder.Add<StandaloneTargetAuthenticationSubController>("StandaloneTargetAuthentication",
                ("convergence", registry), ("authenticationUIPrefab", SignInScreen()));
            var agreements = ViewBuilder.Prefab<Agreements>("Agreements", ("ui", Uis.Agreements), ("layer", UiLayers.Regular));
            SceneBuilder.Set(agreements, "convergence", registry);
            SceneBuilder.Add<AgreementsChecker>("AgreementsChecker", ("convergence", registry), ("agreementsUIPrefab", agreements));
        }

        /// <summary>The sign-in and registration screen: the window mark, the form and its bindings.</summary>
        private static StandaloneTargetAuthenticationUiMark SignInScreen()
        {
            var mark = ViewBuilder.Prefab<StandaloneTargetAuthenticationUiMark>("SignIn", ("ui", Uis.AUTHENTICATION), ("layer", UiLayers.Regular));
            var instance = mark.Instance;
            SceneBuilder.Set(instance, "convergence", Boot.Registry);
            // The bindings field is private, so it is read through Get rather than a property.
            var bindings = (StandaloneTargetAuthenticationBindings)Get(instance, "bindings");
            var at = bindings.transform;
            // The blocker field holds a GameObject, so the built component's gameObject is passed,
            // not the component itself.
            Replace(bindings, "blockerGameObject", ViewBuilder.Build<SimpleUiBlockerOnAsyncOperations>("blocker", at).gameObject);
            Replace(bindings, "registrationBackgroundImage", ViewBuilder.Build<DisposableImage>("registrationBackgroundImage", at));
            // Empty lists mean the screen shows no social buttons and loads no registration
            // images.
            SceneBuilder.Set(bindings, "socialButtons", new List<SocialButton>());
            SceneBuilder.Set(bindings, "registrationImagesToLoad", new List<StandaloneTargetAuthenticationBindings.ImagePathPair>());
            SceneBuilder.Set(bindings.RegistrationChecker, "convergence", Boot.Registry);
            // One toggle per race and gender, the first chosen.
            foreach (var raceAndGender in new[] { RegistrationRaceAndGenderEnum.HumanMale, RegistrationRaceAndGenderEnum.HumanFemale,
                         RegistrationRaceAndGenderEnum.DwarfMale, RegistrationRaceAndGenderEnum.DwarfFemale })
            {
                // Every toggle joins the characters group under its transform, and only HumanMale
                // starts on, so the group begins with one choice.
                var toggle = ViewBuilder.Build<Toggle>(raceAndGender.ToString(), bindings.CharactersToggleGroup.transform,
                    ("group", bindings.CharactersToggleGroup), ("isOn", raceAndGender == RegistrationRaceAndGenderEnum.HumanMale));
                // Each toggle carries its enum value on an added component, which is how a
                // selection maps back to a race and gender.
                SceneBuilder.Set(toggle.gameObject.AddComponent<RegistrationRaceAndGenderImplementation>(), "raceAndGender", raceAndGender);
            }
            // The mark is returned, not its instance, because the controller's
            // authenticationUIPrefab field takes the mark.
            return mark;
        }

        /// <summary>
        /// The field must be a non-public instance field found on the target's runtime type; if
        /// GetField finds none, GetValue is called on null and throws.
        /// </summary>
        private static object Get(object target, string field) =>
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);

        /// <summary>Points a field at another child than the plain one the builder made (and drops that one).</summary>
        private static void Replace(Component on, string field, Object value)
        {
            // The old value is read before Set overwrites the field, or it could no longer be
            // found to destroy.
            var plain = Get(on, field) as Object;
            SceneBuilder.Set(on, field, value);
            // A component is destroyed with its whole game object, so no empty child is left
            // behind.
            Object.DestroyImmediate(plain is Component c ? c.gameObject : plain);
        }
    }
}
