/*
 * Keeps the effects editor's controls and the selected effect's AbilityEffectData in step in both
 * directions. SetEffectControlsByData copies an effect's fields into the toggles and text inputs.
 * SetEffectRelatedInteractivity enables or disables that same group of controls at once. The
 * Change methods write toggle states back into the selected compound's EffectData. Race and
 * participant are each stored as one enum value but shown as two toggles, with both toggles on
 * standing for the all-or-any value.
 */
using System.Globalization;
using Prividex.Code.Common.Data.Battle;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.EnumsAndConstants.Battle;

namespace Prividex.Code.Modules.Battle.Battlefield.Effects.EffectsEditor
{
    internal static class EffectsEditorHelper
    {
        /// <summary>
        /// Applies one flag to every control filled by SetEffectControlsByData, plus the remove and
        /// change-field-race buttons, so all per-effect editing is enabled or disabled together; a
        /// control added there belongs in this list too.
        /// </summary>
        internal static void SetEffectRelatedInteractivity(EffectsEditorBindings bindings, bool isInteractive)
        {
            bindings.manyFramesModeToggle.interactable = isInteractive;
            bindings.showAlwaysToggle.interactable = isInteractive;

            bindings.removeEffectButton.interactable = isInteractive;

            bindings.dwarfToggle.interactable = isInteractive;
            bindings.humanToggle.interactable = isInteractive;
            bindings.playerToggle.interactable = isInteractive;
            bindings.opponentToggle.interactable = isInteractive;
            bindings.underLayerToggle.interactable = isInteractive;
            bindings.overLayerToggle.interactable = isInteractive;
            bindings.changeFieldRaceButton.interactable = isInteractive;

            bindings.effectTitleInput.interactable = isInteractive;
            bindings.effectFilenameInput.interactable = isInteractive;

            bindings.xInput.interactable = isInteractive;
            bindings.yInput.interactable = isInteractive;
            bindings.sxInput.interactable = isInteractive;
            bindings.syInput.interactable = isInteractive;
            bindings.rInput.interactable = isInteractive;

            bindings.speedInput.interactable = isInteractive;
        }

        /// <summary>
        /// The WithoutNotify setters keep loading an effect from raising the controls'
        /// value-changed events, so values read from the data are not reported as user edits.
        /// </summary>
        internal static void SetEffectControlsByData(EffectsEditorBindings bindings, AbilityEffectData data)
        {
            bindings.manyFramesModeToggle.SetIsOnWithoutNotify(data.ManyFramesMode);
            bindings.showAlwaysToggle.SetIsOnWithoutNotify(data.ShowAlways);

            // Races.All turns on both race toggles, so the two toggles together encode the single
            // Race value.
            bindings.humanToggle.SetIsOnWithoutNotify(data.Race == Races.Human || data.Race == Races.All);
            bindings.dwarfToggle.SetIsOnWithoutNotify(data.Race == Races.Dwarf || data.Race == Races.All);

            // Unset turns both participant toggles on, the same state that
            // ChangeParticipantCondition reads back as Unset.
            bindings.playerToggle.SetIsOnWithoutNotify(
                data.ParticipantType == BattleParticipantTypes.CurrentPlayer ||
                data.ParticipantType == BattleParticipantTypes.Unset);

            bindings.opponentToggle.SetIsOnWithoutNotify(
                data.ParticipantType == BattleParticipantTypes.CurrentOpponent ||
                data.ParticipantType == BattleParticipantTypes.Unset);

            // Each layer toggle is on only for its own layer value, so any other Layer value
            // leaves both toggles off.
            bindings.overLayerToggle.SetIsOnWithoutNotify(data.Layer == AbilityEffectData.Layers.OverChips);
            bindings.underLayerToggle.SetIsOnWithoutNotify(data.Layer == AbilityEffectData.Layers.UnderChips);

            bindings.effectTitleInput.SetTextWithoutNotify(data.Title);
            bindings.effectFilenameInput.SetTextWithoutNotify(data.FileName);

            // Invariant culture keeps '.' as the decimal separator whatever the system locale,
            // e.g. a position x of 1.5 shows as "1.5" rather than "1,5".
            bindings.xInput.SetTextWithoutNotify(data.Position.x.ToString(CultureInfo.InvariantCulture));
            bindings.yInput.SetTextWithoutNotify(data.Position.y.ToString(CultureInfo.InvariantCulture));
            bindings.sxInput.SetTextWithoutNotify(data.Scale.x.ToString(CultureInfo.InvariantCulture));
            bindings.syInput.SetTextWithoutNotify(data.Scale.y.ToString(CultureInfo.InvariantCulture));
            // Only the z Euler angle is shown; x and y rotation have no input here.
            bindings.rInput.SetTextWithoutNotify(data.EulerAngles.z.ToString(CultureInfo.InvariantCulture));

            bindings.speedInput.SetTextWithoutNotify(data.Speed.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Both toggles on and both off map to Races.All, so an effect never ends up tied to no
        /// race; human on alone gives Human, dwarf on alone gives Dwarf.
        /// </summary>
        internal static void ChangeRaceCondition(EffectEntryCompound selectedEffectCompound,
            bool humanToggleSelected, bool dwarfToggleSelected)
        {
            var data = selectedEffectCompound.EffectData;
            // Because both-off also gives All, unticking the last race toggle does not leave it
            // off: the next SetEffectControlsByData shows both toggles on. With human on and dwarf
            // off the result is Human.
            if ((humanToggleSelected && dwarfToggleSelected) || 
                (!humanToggleSelected && !dwarfToggleSelected))
                data.Race = Races.All;
            else if (humanToggleSelected)
                data.Race = Races.Human;
            else
                data.Race = Races.Dwarf;
        }

        internal static void ChangeManyFramesMode(EffectEntryCompound selectedEffectCompound, bool isManyFramesMode)
        {
            var data = selectedEffectCompound.EffectData;
            data.ManyFramesMode = isManyFramesMode;
        }

        internal static void ChangeShowAlwaysMode(EffectEntryCompound selectedEffectCompound, bool isShowAlwaysMode)
        {
            var data = selectedEffectCompound.EffectData;
            data.ShowAlways = isShowAlwaysMode;
        }

        internal static void ChangeParticipantCondition(EffectEntryCompound selectedEffectCompound,
            bool playerToggleIsOn, bool opponentToggleIsOn)
        {
            var data = selectedEffectCompound.EffectData;
            // Same two-toggle rule as ChangeRaceCondition: equal states give Unset, which
            // SetEffectControlsByData then shows as both toggles on. Player on with opponent off
            // gives CurrentPlayer.
            if ((playerToggleIsOn && opponentToggleIsOn) ||
                (!playerToggleIsOn && !opponentToggleIsOn))
                data.ParticipantType = BattleParticipantTypes.Unset;
            else if (playerToggleIsOn)
                data.ParticipantType = BattleParticipantTypes.CurrentPlayer;
            else
                data.ParticipantType = BattleParticipantTypes.CurrentOpponent;
        }
    }
}
