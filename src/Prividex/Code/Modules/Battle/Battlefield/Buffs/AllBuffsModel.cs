/*
 * Keeps a list of buff models for each participant id and raises events when buffs are added or
 * removed; AllBuffsView turns these events into icons. A participant must first be registered by
 * ClearBuffsForParticipant, because adding a buff to an unknown id does nothing and raises no
 * event. Reads return copies of the lists, but the buff models inside are the same instances, so
 * DecrementDurations changes what every holder sees. Clear drops every participant without raising
 * events.
 */
using Prividex.Code.Common.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Buffs
{
    internal class AllBuffsModel : ScriptableObject
    {
        internal delegate void BuffAddedForParticipant(int participantId, OneBuffModel buffModel);

        /// <summary>
        /// Only ClearBuffsForParticipant creates these lists, and a key present here is what lets
        /// AddBuffForParticipant accept buffs for that id.
        /// </summary>
        private Dictionary<int, List<OneBuffModel>> participantIdToBuffsList;

        /// <summary>
        /// Handlers get a snapshot of the cleared list, because the stored list is already empty
        /// when they run.
        /// </summary>
        internal event Action<List<OneBuffModel>> OnManyBuffsRemoved;
        internal event BuffAddedForParticipant OnBuffAddedForParticipant;
        internal event Action<OneBuffModel> OnBuffRemoved;

        /// <summary>
        /// The dictionary is rebuilt whenever Unity enables this asset, so buffs from an earlier
        /// enable are discarded.
        /// </summary>
        protected void OnEnable()
        {
            participantIdToBuffsList =
                new Dictionary<int, List<OneBuffModel>>();
        }

        internal List<OneBuffModel> GetBuffsForParticipant(int participantId)
        {
            MyAssert.IsNotNull(participantIdToBuffsList, "AllBuffsModel, GetBuffsForParticipant, participantIdToBuffsList");

            participantIdToBuffsList.TryGetValue(participantId, out List<OneBuffModel> buffsList);

            // Both branches return a fresh list: an unknown id yields an empty one, and changing
            // the result leaves the stored list as it was.
            return buffsList != null ? new List<OneBuffModel>(buffsList) : new List<OneBuffModel>();
        }

        internal void AddBuffForParticipant(int participantId, OneBuffModel buffModel)
        {
            MyAssert.IsNotNull(participantIdToBuffsList, "AllBuffsModel, AddBuffForParticipant, participantIdToBuffsList");

            // Without a registered entry the buff is neither stored nor announced, so callers must
            // register the participant first.
            if (participantIdToBuffsList.ContainsKey(participantId))
            {
                MyAssert.IsNotNull(participantIdToBuffsList[participantId], "AllBuffsModel, AddBuffForParticipant, participantIdToBuffsList 2");

                participantIdToBuffsList[participantId].Add(buffModel);

                OnBuffAddedForParticipant?.Invoke(participantId, buffModel);
            }
        }

        internal void ClearBuffsForParticipant(int participantId)
        {
            MyAssert.IsNotNull(participantIdToBuffsList, "AllBuffsModel, ClearBuffsForParticipant, participantIdToBuffsList");

            participantIdToBuffsList.TryGetValue(participantId, out List<OneBuffModel> buffsList);

            // A registered participant has its list emptied in place and gets one batch event. An
            // unknown one is registered with an empty list and no event, and this is how a
            // participant becomes able to receive buffs.
            if (buffsList != null)
            {
                // The copy is taken before Clear so the event still carries the removed buffs.
                List<OneBuffModel> copy = new List<OneBuffModel>(buffsList);

                buffsList.Clear();

                OnManyBuffsRemoved?.Invoke(copy);
            }
            else
            {
                buffsList = new List<OneBuffModel>();

                MyAssert.IsFalse(participantIdToBuffsList.ContainsKey(participantId), "AllBuffsModel, ClearBuffsForParticipant, participantIdToBuffsList");
                participantIdToBuffsList.Add(participantId, buffsList);
            }
        }

        internal void RemoveBuffsFromParticipantByEffectId(int participantId, int effectId)
        {
            MyAssert.IsNotNull(participantIdToBuffsList, "AllBuffsModel, RemoveBuffsFromParticipantByEffectId, participantIdToBuffsList");

            if (participantIdToBuffsList.ContainsKey(participantId))
            {
                var buffsList = participantIdToBuffsList[participantId];

                MyAssert.IsNotNull(buffsList, "AllBuffsModel, RemoveBuffsFromParticipantByEffectId, buffsList");

                for (var i = 0; i < buffsList.Count; ++i)
                {
                    var buffModel = buffsList[i];

                    MyAssert.IsNotNull(buffModel, "AllBuffsModel, RemoveBuffsFromParticipantByEffectId, buffModel");

                    if (buffModel.EffectId == effectId)
                    {
                        buffsList.Remove(buffModel);
                        // The buff is already out of the list when handlers run.
                        OnBuffRemoved?.Invoke(buffModel);

                        // Stepping back stops the element that shifted into slot i from being
                        // skipped. Example: effects [5, 5, 7] with effectId 5: the first 5 is
                        // removed and i returns to 0, the second 5, now at 0, is removed, and the
                        // 7 stays.
                        i--;
                    }
                }
            }
        }

        internal void RemoveBuffFromParticipant(int participantId, int buffUniqueId)
        {
            MyAssert.IsNotNull(participantIdToBuffsList, "AllBuffsModel, RemoveBuffFromParticipant, participantIdToBuffsList");

            if (participantIdToBuffsList.ContainsKey(participantId))
            {
                List<OneBuffModel> buffsList = participantIdToBuffsList[participantId];

                MyAssert.IsNotNull(buffsList, "AllBuffsModel, RemoveBuffFromParticipant, buffsList");

                foreach (OneBuffModel buffModel in buffsList)
                {
                    MyAssert.IsNotNull(buffModel, "AllBuffsModel, RemoveBuffFromParticipant, buffModel");

                    if (buffModel.UniqueId == buffUniqueId)
                    {
                        buffsList.Remove(buffModel);

                        OnBuffRemoved?.Invoke(buffModel);

                        // Only the first buff with that unique id is removed. Leaving the foreach
                        // right after Remove also avoids going on with an enumeration of a list
                        // that just changed, which would throw.
                        break;
                    }
                }
            }
        }

        internal void Clear()
        {
            MyAssert.IsNotNull(participantIdToBuffsList, "AllBuffsModel, Clear, participantIdToBuffsList");

            // Afterwards every participant must be registered again through
            // ClearBuffsForParticipant before it can take buffs.
            participantIdToBuffsList.Clear();
        }

        internal void DecrementDurations(int participantId)
        {
            var buffsList = GetBuffsForParticipant(participantId);

            MyAssert.IsNotNull(buffsList, "AllBuffsModel, DecrementDurations, buffsList");

            // The copy shares its models with the stored list, so the decrements reach the stored
            // buffs. Perpetual buffs keep their value, and an unknown id does nothing.
            buffsList.ForEach(model =>
            {
                MyAssert.IsNotNull(model, "AllBuffsModel, DecrementDurations, model");

                if (!model.IsPerpetual)
                {
                    model.DecrementDuration();
                }
            });
        }
    }
}
