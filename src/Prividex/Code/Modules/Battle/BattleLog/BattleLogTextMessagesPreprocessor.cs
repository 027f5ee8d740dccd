/*
 * Converts parametric battle log entries into formatted display strings and stores them back in
 * the same battle log model as text messages. After a one-frame delay it fetches the log model and
 * the localization provider, subscribes to new parametric messages, and then replays every message
 * already in the model, so both earlier and later entries are converted. The line type of each
 * entry picks several things. It picks the localized phrase and whether the message value is
 * passed to the lookup. It picks the order of nickname, level and phrase, and whether the phrase
 * is wrapped in a Unity rich-text color tag built from one of three Inspector colors.
 */
using System;
using System.Collections;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Interfaces.Battle.Log;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.BattleLog
{
    internal class BattleLogTextMessagesPreprocessor : ConvergedMonoBehaviour
    {
        /// <summary>
        /// These colors are assigned in the Inspector. ToHtmlStringRGB turns each into a six-digit
        /// hex code without alpha, so any transparency set here has no effect on the color tag.
        /// </summary>
        [SerializeField]
        private Color redColor;

        [SerializeField]
        private Color greenColor;

        [SerializeField]
        private Color blueColor;

        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine; yielding null puts the provider lookups
        /// off until the next frame.
        /// </summary>
        private IEnumerator Start()
        {
            yield return null;

            // Both fields must be set before AddLine runs, since every handled case calls the
            // localization provider and the model.
            battleLogModel = Convergence.Ask<IBattleLogModelProvider>().GetBattleLogModel();
            localizations = Convergence.Ask<IBattleLocalizationProvider>();

            // Subscribing before the replay below means messages already in the model and ones
            // added later both go through AddLine; the handler is never removed in this class.
            battleLogModel.OnParametricMessageAdded += AddLine;

            UpdateFromModel();
        }

        /// <summary>
        /// Replays the model's existing parametric messages in the order the model returns them,
        /// producing one text message for each.
        /// </summary>
        private void UpdateFromModel()
        {
            var currentParametricMessages = battleLogModel.GetAllParametricMessages();
            foreach (var message in currentParametricMessages)
            {
                AddLine(message);
            }
        }

        /// <summary>
        /// Builds one text message from a parametric message and appends it to the model; every
        /// handled case adds exactly one. Line types not listed below throw, so each new line type
        /// needs its own case here.
        /// </summary>
        private void AddLine(IBattleLogParametricMessageModel parametricMessageModel)
        {
            
            BattleLogTextMessageModel battleLogTextMessageModel;
            
            // Most cases produce "{nickname} [{level}] {phrase}", sometimes with the phrase
            // wrapped as <color=#RRGGBB>phrase</color>; the first group, RevivedBy and the ability
            // cases use other layouts.
            switch (parametricMessageModel.LineType)
            {
                // These three types use the localized phrase alone, with no nickname or level, and
                // pass the value to the lookup as text; for example, Value 25 goes in as "25".
                case BattleLogLineTypes.Pass:
                case BattleLogLineTypes.HealthPointsRecover:
                case BattleLogLineTypes.SpecialPointsRecover:
                    battleLogTextMessageModel = new BattleLogTextMessageModel
                    {
                        Text = localizations.GetText(parametricMessageModel.LineType, parametricMessageModel.Value.ToString()),
                    };            
                    
                    // Every case ends by appending its result to the same model it reads
                    // parametric messages from.
                    battleLogModel.AddTextMessage(battleLogTextMessageModel);
                    break;
                // Health shows as a single number once current reaches maximum, otherwise as
                // current/maximum: 30 of 100 gives "30/100", and 100 of 100 gives "100".
                case BattleLogLineTypes.RevivedBy:
                    var formattedHealthPoints =
                        parametricMessageModel.CurrentHealthPoints >= parametricMessageModel.MaximumHealthPoints
                            ? string.Format("{0}", parametricMessageModel.CurrentHealthPoints)
                            : string.Format(
                                "{0}/{1}",
                                parametricMessageModel.CurrentHealthPoints,
                                parametricMessageModel.MaximumHealthPoints);
                    // Here the phrase comes first; for example, level 5 with 30 of 100 health
                    // gives "{phrase} {nickname} [5] (30/100)".
                    battleLogTextMessageModel = new BattleLogTextMessageModel
                    {
                        Text = string.Format(
                            "{0} {1} [{2}] ({3})",
                            localizations.GetText(parametricMessageModel.LineType),
                            parametricMessageModel.Nickname,
                            parametricMessageModel.Level,
                            formattedHealthPoints)
                    };
                    battleLogModel.AddTextMessage(battleLogTextMessageModel);
                    break;
                
                // Ability lines put the ability name after the phrase and pass no value to the
                // lookup.
                case BattleLogLineTypes.AbilityBeginsEffectAgainst:
                case BattleLogLineTypes.AbilityBeginsEffectWithout:
                case BattleLogLineTypes.AbilityBeginsEffectOn:
                case BattleLogLineTypes.AbilityBeginsEffectWith:
                    battleLogTextMessageModel = new BattleLogTextMessageModel
                    {
                        Text = string.Format(
                            "{0} [{1}] {2} {3}",
                            parametricMessageModel.Nickname,
                            parametricMessageModel.Level,
                            localizations.GetText(parametricMessageModel.LineType),
                            parametricMessageModel.AbilityName),
                    };
                    
                    battleLogModel.AddTextMessage(battleLogTextMessageModel);
                    break;
                // These lines wrap the phrase, looked up with the value, in the blue color tag.
                case BattleLogLineTypes.Immune:
                case BattleLogLineTypes.NotUsable:
                case BattleLogLineTypes.Dodged:
                case BattleLogLineTypes.Parried:
                case BattleLogLineTypes.Missed:
                case BattleLogLineTypes.Fails:
                case BattleLogLineTypes.StatusWeakPoison:
                case BattleLogLineTypes.StatusPoison:
                case BattleLogLineTypes.StatusSeriousPoison:
                case BattleLogLineTypes.StatusSleeping:
                    battleLogTextMessageModel = new BattleLogTextMessageModel
                    {
                        Text = string.Format(
                            "{0} [{1}] <color=#{2}>{3}</color>",
                            parametricMessageModel.Nickname,
                            parametricMessageModel.Level,
                            ColorUtility.ToHtmlStringRGB(blueColor),
                            localizations.GetText(parametricMessageModel.LineType, parametricMessageModel.Value.ToString()))
                    };
                    battleLogModel.AddTextMessage(battleLogTextMessageModel);
                    break;

                // Red tag, with the value passed to the lookup.
                case BattleLogLineTypes.HealthPointsReduced:
                case BattleLogLineTypes.StatusGetsPoisoned:
                    battleLogTextMessageModel = new BattleLogTextMessageModel
                    {
                        Text = string.Format(
                            "{0} [{1}] <color=#{2}>{3}</color>",
                            parametricMessageModel.Nickname,
                            parametricMessageModel.Level,
                            ColorUtility.ToHtmlStringRGB(redColor),
                            localizations.GetText(parametricMessageModel.LineType, parametricMessageModel.Value.ToString()))
                    };
                    battleLogModel.AddTextMessage(battleLogTextMessageModel);
                    break;

                // No color and no value: only nickname, level and phrase.
                case BattleLogLineTypes.IsKnockedOut:
                case BattleLogLineTypes.HaveAppeared:
                case BattleLogLineTypes.Escaped:
                case BattleLogLineTypes.EscapedFromPlayer:
                case BattleLogLineTypes.StatusModified:
                    battleLogTextMessageModel = new BattleLogTextMessageModel
                    {
                        Text = string.Format(
                            "{0} [{1}] {2}",
                            parametricMessageModel.Nickname,
                            parametricMessageModel.Level,
                            localizations.GetText(parametricMessageModel.LineType))
                    };
                    battleLogModel.AddTextMessage(battleLogTextMessageModel);
                    break;
                // Same red formatting as the HealthPointsReduced group, kept as a separate case.
                case BattleLogLineTypes.ReceivedEffect:
                case BattleLogLineTypes.CriticalHit:
                    battleLogTextMessageModel = new BattleLogTextMessageModel
                    {
                        Text = string.Format(
                            "{0} [{1}] <color=#{2}>{3}</color>",
                            parametricMessageModel.Nickname,
                            parametricMessageModel.Level,
                            ColorUtility.ToHtmlStringRGB(redColor),
                            localizations.GetText(parametricMessageModel.LineType, parametricMessageModel.Value.ToString()))
                    };
                    battleLogModel.AddTextMessage(battleLogTextMessageModel);
                    break;
                // Red tag, but the phrase is looked up without a value.
                case BattleLogLineTypes.StatusWeakensAgainst:
                    battleLogTextMessageModel = new BattleLogTextMessageModel
                    {
                        Text = string.Format(
                            "{0} [{1}] <color=#{2}>{3}</color>",
                            parametricMessageModel.Nickname,
                            parametricMessageModel.Level,
                            ColorUtility.ToHtmlStringRGB(redColor),
                            localizations.GetText(parametricMessageModel.LineType))
                    };
                    battleLogModel.AddTextMessage(battleLogTextMessageModel);
                    break;
                // The lookup receives the fixed text "???" rather than any field of the message.
                case BattleLogLineTypes.OpponentEngaged:
                    battleLogTextMessageModel = new BattleLogTextMessageModel
                    {
                        Text = string.Format(
                            "{0} [{1}] {2}",
                            parametricMessageModel.Nickname,
                            parametricMessageModel.Level,
                            localizations.GetText(
                                parametricMessageModel.LineType,
                                "???"))
                    };
                    battleLogModel.AddTextMessage(battleLogTextMessageModel);
                    break;
                // A zero value is passed as an empty string instead of "0"; for example, Value 3
                // passes "3", while Value 0 passes an empty string.
                case BattleLogLineTypes.Evaded:
                    battleLogTextMessageModel = new BattleLogTextMessageModel
                    {
                        Text = string.Format(
                            "{0} [{1}] {2}",
                            parametricMessageModel.Nickname,
                            parametricMessageModel.Level,
                            localizations.GetText(
                                parametricMessageModel.LineType,
                                parametricMessageModel.Value != 0
                                    ? parametricMessageModel.Value.ToString()
                                    : ""))
                    };
                    battleLogModel.AddTextMessage(battleLogTextMessageModel);
                    break;
                // Uncolored, with the value passed to the lookup.
                case BattleLogLineTypes.ManaCostsReduced:
                case BattleLogLineTypes.RetaliatesAfterInjuries:
                case BattleLogLineTypes.RetaliatesAfterDodge:
                    battleLogTextMessageModel = new BattleLogTextMessageModel
                    {
                        Text = string.Format(
                            "{0} [{1}] {2}",
                            parametricMessageModel.Nickname,
                            parametricMessageModel.Level,
                            localizations.GetText(
                                parametricMessageModel.LineType,
                                parametricMessageModel.Value.ToString()))
                    };
                    battleLogModel.AddTextMessage(battleLogTextMessageModel);
                    break;
                // Green tag, with the value passed to the lookup.
                case BattleLogLineTypes.StatusEquipped:
                case BattleLogLineTypes.StatusGetsStronger:
                    battleLogTextMessageModel = new BattleLogTextMessageModel
                    {
                        Text = string.Format(
                            "{0} [{1}] <color=#{2}>{3}</color>",
                            parametricMessageModel.Nickname,
                            parametricMessageModel.Level,
                            ColorUtility.ToHtmlStringRGB(greenColor),
                            localizations.GetText(parametricMessageModel.LineType, parametricMessageModel.Value.ToString()))
                    };
                    battleLogModel.AddTextMessage(battleLogTextMessageModel);
                    break;
                // Green tag, with the phrase looked up without a value.
                case BattleLogLineTypes.HealthPointsIncreased:
                    battleLogTextMessageModel = new BattleLogTextMessageModel
                    {
                        Text = string.Format(
                            "{0} [{1}] <color=#{2}>{3}</color>",
                            parametricMessageModel.Nickname,
                            parametricMessageModel.Level,
                            ColorUtility.ToHtmlStringRGB(greenColor),
                            localizations.GetText(parametricMessageModel.LineType))
                    };
                    battleLogModel.AddTextMessage(battleLogTextMessageModel);
                    break;                
                // Any line type without a case, including new enum members, throws here. Because
                // AddLine runs as the model's event handler, the exception propagates out of this
                // handler to the code that raised the event.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Assigned in Start after the one-frame delay, and null until then.
        /// </summary>
        private IBattleLocalizationProvider localizations;
        /// <summary>
        /// Read for parametric messages and written to with the resulting text messages.
        /// </summary>
        private IBattleLogModel battleLogModel;
    }
}
