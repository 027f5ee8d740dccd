/*
 * Turns a battle enum key into display text. Start resolves the raw localization provider through
 * Convergence.Ask, and GetText uses it afterwards. GetText first matches the key's runtime enum
 * type, then its member. For that member it picks a fixed localization key and fetches the
 * template through GetLocalizedString. Parameterized cases then replace one placeholder token with
 * the caller's value. A key whose type or member has no case logs a warning and returns the enum's
 * own text instead of localized text.
 */
using com.rensavik.Unity.Converged;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using UnityEngine;

namespace Prividex.Code.Modules.Battle
{
    /// <summary>
    /// Maps battle enum keys (notifications, battle log lines, UI strings) to localized text,
    /// substituting the optional value into the placeholder each template uses. Unknown keys fall
    /// back to the enum name.
    /// </summary>
    internal class BattleLocalizationProvider : ConvergedMonoBehaviour, IBattleLocalizationProvider
    {
        /// <summary>
        /// Placeholder tokens are matched literally and case-sensitively by string.Replace, so a
        /// template must contain exactly these spellings for the value to appear.
        /// </summary>
        private const string ParameterHealthPoints = "%HP%";
        /// <summary>
        /// %VALUE% is the most common token. Most parameterized notifications and nearly every
        /// parameterized battle log line use it.
        /// </summary>
        private const string ParameterValue = "%VALUE%";
        /// <summary>
        /// Only the fury damage texts use %DMG%: NT_FURY_DMG, FuryDamage2 and FuryDamage3.
        /// </summary>
        private const string ParameterDamage = "%DMG%";
        /// <summary>
        /// Only the battle begin and end log lines use %ID%.
        /// </summary>
        private const string ParameterId = "%ID%";
        
        /// <summary>
        /// This stays null until Start assigns it, and nothing else in this class assigns it.
        /// </summary>
        private IRawLocalizationDataProvider rawLocalizationDataProvider;

        private void Start()
        {
            // Resolved in Start, so GetText called before this object's Start runs would
            // dereference a null provider.
            rawLocalizationDataProvider = Convergence.Ask<IRawLocalizationDataProvider>();
        }

        /// <summary>
        /// Every template lookup goes through here. Whatever the provider returns for a key it
        /// lacks passes straight into Replace. The enum-name fallback at the end of GetText covers
        /// only enum members with no case, not localization keys missing from the data.
        /// </summary>
        private string GetLocalizedString(string text)
        {
            return rawLocalizationDataProvider.GetLocalizedString(text);
        }

        /// <summary>
        /// The value argument is used only by cases that call Replace. A template without the token
        /// comes back unchanged. A null value removes the token, because string.Replace treats a
        /// null replacement as empty.
        /// </summary>
        public string GetText(System.Enum key, string value = null)
        {
            // Dispatch is by the runtime enum type first, then by member. Different enum types can
            // therefore share a localization key, as the damage and fury texts do.
            switch (key)
            {
                // The type pattern matches a boxed value of exactly this enum type. A key of any
                // enum type not listed in this switch skips every branch and reaches the fallback.
                case InstantNotificationTypes it:
                    switch (it)
                    {
                        // Replace substitutes every occurrence of the token, not just the first.
                        // With value "25", a template holding %DMG% twice shows 25 in both places.
                        case InstantNotificationTypes.NT_FURY_DMG:
                            // string.Copy is called before Replace, but Replace already returns a
                            // new string, so the provider's string is not modified either way.
                            return string.Copy(GetLocalizedString("fight.fury_dmg")).Replace(ParameterDamage, value);
                        // Cases that return the template directly ignore the value argument, so
                        // anything passed for them is discarded.
                        case InstantNotificationTypes.ArmorPierce:
                            return GetLocalizedString("fight.notify_ARMOR_PIERCED");
                        case InstantNotificationTypes.Block:
                            return GetLocalizedString("fight.notify_BLOCK");
                        case InstantNotificationTypes.CounterStrike:
                            return string.Copy(GetLocalizedString("fight.notify_COUNTER_STRIKE")).Replace(ParameterValue, value);
                        case InstantNotificationTypes.CriticalHit:
                            return string.Copy(GetLocalizedString("fight.notify_CRITICAL_HIT")).Replace(ParameterValue, value);
                        case InstantNotificationTypes.Fortune:
                            return GetLocalizedString("fight.notify_FORTUNE");
                        case InstantNotificationTypes.Stun:
                            return GetLocalizedString("fight.notify_STUN");
                        case InstantNotificationTypes.Thief:
                            return GetLocalizedString("fight.notify_THIEF");
                        case InstantNotificationTypes.Vampire:
                            // The vampirism notification takes its value through %HP%, while most
                            // other notifications use %VALUE%. The template must use the matching
                            // token.
                            return string.Copy(GetLocalizedString("fight.notify_VAMP")).Replace(ParameterHealthPoints, value);
                        case InstantNotificationTypes.Push:
                            return GetLocalizedString("fight.notify_PUSH");
                        // The numbered armor pierce members map to numbered keys, while plain
                        // ArmorPierce maps to the unsuffixed key. Each is a separate template.
                        case InstantNotificationTypes.ArmorPierce1:
                            return GetLocalizedString("fight.notify_ARMOR_PIERCED1");
                        case InstantNotificationTypes.ArmorPierce2:
                            return GetLocalizedString("fight.notify_ARMOR_PIERCED2");
                        case InstantNotificationTypes.ArmorPierce3:
                            return GetLocalizedString("fight.notify_ARMOR_PIERCED3");
                        case InstantNotificationTypes.Armor:
                            return string.Copy(GetLocalizedString("fight.notify_NT_ARMOR")).Replace(ParameterValue, value);
                        case InstantNotificationTypes.NoArmor:
                            return string.Copy(GetLocalizedString("fight.notify_NT_NO_ARMOR")).Replace(ParameterValue, value);
                        case InstantNotificationTypes.Luck:
                            return GetLocalizedString("fight.notify_NT_LUCK");
                        case InstantNotificationTypes.StunChr:
                            return GetLocalizedString("fight.notify_NT_STUN_CHR");
                        // The opponent-damage and own-damage notifications use the same keys and
                        // %HP% token as DamageToOpponent and DamageToPlayer below. Changing one
                        // template changes both enum paths.
                        case InstantNotificationTypes.NT_OPP_APPLY_DAMAGE:
                            return string.Copy(GetLocalizedString("fight.opp_received_damage")).Replace(ParameterHealthPoints, value);
                        case InstantNotificationTypes.ApplyDamage:
                            return string.Copy(GetLocalizedString("fight.received_damage")).Replace(ParameterHealthPoints, value);
                        // Both the wrong-action and action-denied notifications show the same
                        // text.
                        case InstantNotificationTypes.WrongAction:
                        case InstantNotificationTypes.NT_ACTION_DENIED:
                            return GetLocalizedString("fight.notify_NT_WRONG_ACTION");
                        // The fight-end notification is the only one ending the battle, and it
                        // takes its value through %VALUE%.
                        case InstantNotificationTypes.NT_FIGHT_END:
                            return string.Copy(GetLocalizedString("fight.notify_NT_FIGHT_END")).Replace(ParameterValue, value);
                    }

                    // A member of a handled enum type with no case here falls through to the
                    // warning below instead of throwing.
                    break;
                // These notifications are not part of InstantNotificationTypes, but several reuse
                // its templates.
                case CustomBattleNotificationTypes cbnt:
                    switch (cbnt)
                    {
                        // The turn notifications are plain texts with no placeholder.
                        case CustomBattleNotificationTypes.ItsPlayerTurn:
                            return GetLocalizedString("fight.turn_pers");
                        // HealToOpponent has no body of its own. Stacked case labels let it share
                        // the restored-HP return below with Disrupted.
                        case CustomBattleNotificationTypes.HealToOpponent:
                        // A disrupted notification reuses the restored-HP text, so it reads as a
                        // heal of the given amount.
                        case CustomBattleNotificationTypes.Disrupted:
                            return string.Copy(GetLocalizedString("fight.restored_hp")).Replace(ParameterHealthPoints, value);
                        case CustomBattleNotificationTypes.ItsOpponentTurn:
                            return GetLocalizedString("fight.turn_opp");
                        case CustomBattleNotificationTypes.DamageToOpponent:
                            return string.Copy(GetLocalizedString("fight.opp_received_damage")).Replace(ParameterHealthPoints, value);
                        case CustomBattleNotificationTypes.DamageToPlayer:
                            return string.Copy(GetLocalizedString("fight.received_damage")).Replace(ParameterHealthPoints, value);
                        case CustomBattleNotificationTypes.SinglePlayerNotify:
                            return GetLocalizedString("fight.notify_SINGLE_PLAYER");
                        case CustomBattleNotificationTypes.OpponentChange:
                            return GetLocalizedString("fight.opp_change");
                        // Both fury damage variants share the single-level fury text, with the
                        // amount going into %DMG%.
                        case CustomBattleNotificationTypes.FuryDamage2:
                        case CustomBattleNotificationTypes.FuryDamage3:
                            return string.Copy(GetLocalizedString("fight.fury_dmg")).Replace(ParameterDamage, value);
                    }
                    
                    break;
                // Only one UiStrings member has a case here. Any other member falls to the warning
                // and returns its name.
                case UiStrings ui:
                    switch (ui)
                    {
                        case UiStrings.SinglePlayerAvatarText:
                            return GetLocalizedString("fight.single_player_avatar_text");
                    }

                    break;
                // Battle log lines use fight.log_ keys, separate from the fight.notify_ keys, even
                // where the event is the same.
                case BattleLogLineTypes lt:
                    switch (lt)
                    {
                        case BattleLogLineTypes.BattleStarts:
                            // Begin and end log lines take an identifier through %ID%. All other
                            // parameterized log lines use %VALUE%.
                            return string.Copy(GetLocalizedString("fight.log_begin")).Replace(ParameterId, value);
                        // ParticipantMoves has no placeholder, so any value passed for it is
                        // dropped.
                        case BattleLogLineTypes.ParticipantMoves:
                            return GetLocalizedString("fight.log_NT_OWNER_TURN");
                        case BattleLogLineTypes.BattleEnds:
                            return string.Copy(GetLocalizedString("fight.log_end")).Replace(ParameterId, value);
                        case BattleLogLineTypes.EnemyParticipantAdded:
                            return GetLocalizedString("fight.log_newopp");
                        case BattleLogLineTypes.BattlefieldNumber:
                            return string.Copy(GetLocalizedString("fight.log_NT_FIELD_NUMBER")).Replace(ParameterValue, value);
                        // Gem colour suffixes are not contiguous. Red, green and blue use no
                        // suffix, 2 and 3; yellow, violet and pink use 10, 11 and 12. A new colour
                        // needs its exact key, not the next number.
                        case BattleLogLineTypes.ParticipantCollectsRedGems:
                            return string.Copy(GetLocalizedString("fight.log_NT_MANA_COLLECT")).Replace(ParameterValue, value);
                        case BattleLogLineTypes.ParticipantCollectsGreenGems:
                            return string.Copy(GetLocalizedString("fight.log_NT_MANA_COLLECT2")).Replace(ParameterValue, value);
                        case BattleLogLineTypes.ParticipantCollectsBlueGems:
                            return string.Copy(GetLocalizedString("fight.log_NT_MANA_COLLECT3")).Replace(ParameterValue, value);
                        case BattleLogLineTypes.ParticipantCollectsYellowGems:
                            return string.Copy(GetLocalizedString("fight.log_NT_MANA_COLLECT10")).Replace(ParameterValue, value);
                        case BattleLogLineTypes.ParticipantCollectsVioletGems:
                            return string.Copy(GetLocalizedString("fight.log_NT_MANA_COLLECT11")).Replace(ParameterValue, value);
                        case BattleLogLineTypes.ParticipantCollectsPinkGems:
                            return string.Copy(GetLocalizedString("fight.log_NT_MANA_COLLECT12")).Replace(ParameterValue, value);
                        case BattleLogLineTypes.ParticipantSkipsATurnByTimeout:
                            return string.Copy(GetLocalizedString("fight.log_NT_TIMEOUT")).Replace(ParameterValue, value);
                        // Inflicted damage in the log uses %VALUE%, unlike the damage
                        // notifications, which use %HP%.
                        case BattleLogLineTypes.ParticipantInflictsDamage:
                            return string.Copy(GetLocalizedString("fight.log_NT_APPLY_DAMAGE")).Replace(ParameterValue, value);
                        case BattleLogLineTypes.ParticipantSkipsATurnByWrongAction:
                            return string.Copy(GetLocalizedString("fight.log_NT_WRONG_ACTION")).Replace(ParameterValue, value);
                        // Disqualification and kill lines take no value.
                        case BattleLogLineTypes.Disqualified:
                            return GetLocalizedString("fight.log_disqual");
                        case BattleLogLineTypes.ParticipantKilled:
                            return GetLocalizedString("fight.log_killed");
                        case BattleLogLineTypes.UsedArmor:
                            return string.Copy(GetLocalizedString("fight.log_NT_ARMOR")).Replace(ParameterValue, value);
                        case BattleLogLineTypes.ArmorPierced:
                            return string.Copy(GetLocalizedString("fight.log_NT_ARMOR_PIERCED")).Replace(ParameterValue, value);
                        case BattleLogLineTypes.DamageBlocked:
                            return string.Copy(GetLocalizedString("fight.log_NT_BLOCK")).Replace(ParameterValue, value);
                        case BattleLogLineTypes.Counterstrike:
                            return string.Copy(GetLocalizedString("fight.log_NT_COUNTER_STRIKE")).Replace(ParameterValue, value);
                        case BattleLogLineTypes.CriticalHit:
                            return string.Copy(GetLocalizedString("fight.log_NT_CRITICAL_HIT")).Replace(ParameterValue, value);
                        // An additional move is logged with the fortune text, matching the Fortune
                        // notification's key family.
                        case BattleLogLineTypes.AdditionalMove:
                            return GetLocalizedString("fight.log_NT_FORTUNE");
                        case BattleLogLineTypes.Heal:
                            return string.Copy(GetLocalizedString("fight.log_NT_HEAL")).Replace(ParameterValue, value);
                        case BattleLogLineTypes.Luck:
                            return GetLocalizedString("fight.log_NT_LUCK");
                        // The received-gem lines use the _CONS keys with the same suffix pattern
                        // as the collect lines. Only red, green and blue have cases here.
                        case BattleLogLineTypes.GetsRedGems:
                            return string.Copy(GetLocalizedString("fight.log_NT_MANA_COLLECT_CONS")).Replace(ParameterValue, value);
                        case BattleLogLineTypes.GetsGreenGems:
                            return string.Copy(GetLocalizedString("fight.log_NT_MANA_COLLECT_CONS2")).Replace(ParameterValue, value);
                        case BattleLogLineTypes.GetsBlueGems:
                            return string.Copy(GetLocalizedString("fight.log_NT_MANA_COLLECT_CONS3")).Replace(ParameterValue, value);
                        case BattleLogLineTypes.SelfDamage:
                            return string.Copy(GetLocalizedString("fight.log_NT_SELF_DAMAGE")).Replace(ParameterValue, value);
                        // Skull collection passes its count through %VALUE%, like the gem lines.
                        case BattleLogLineTypes.SkullCollect:
                            return string.Copy(GetLocalizedString("fight.log_NT_SKULL_COLLECT")).Replace(ParameterValue, value);
                        case BattleLogLineTypes.Stun:
                            return GetLocalizedString("fight.log_NT_STUN");
                        // Stun2 maps to the STUN_CHR log key, paralleling the StunChr notification
                        // rather than plain Stun.
                        case BattleLogLineTypes.Stun2:
                            return GetLocalizedString("fight.log_NT_STUN_CHR");
                        // The vampirism log line uses %VALUE%, while the Vampire notification
                        // above uses %HP%. The two templates need different tokens.
                        case BattleLogLineTypes.Vampire:
                            return string.Copy(GetLocalizedString("fight.log_NT_VAMPIR")).Replace(ParameterValue, value);
                        // The four Uses variants each have their own template and take no value.
                        case BattleLogLineTypes.Uses:
                            return GetLocalizedString("fight.log_use");
                        case BattleLogLineTypes.Uses2:
                            return GetLocalizedString("fight.log_use2");
                        case BattleLogLineTypes.Uses3:
                            return GetLocalizedString("fight.log_use3");
                        case BattleLogLineTypes.Uses4:
                            return GetLocalizedString("fight.log_use4");
                    }

                    // Every inner switch ends with break rather than return, so all unmatched
                    // members share the single fallback below.
                    break;
            }

            // Unsupported keys still return visible text, the enum member name, so the UI never
            // receives null. Callers that need localized output should watch for this warning.
            Debug.LogWarning($"Localization key '{key}' not yet supported, sorry.");
            // For a named member this is its identifier, such as "Uses4". For a numeric value cast
            // to the enum type without a matching member, Enum.ToString returns the number as
            // text, such as "99".
            return key.ToString();
        }
    }   
}
