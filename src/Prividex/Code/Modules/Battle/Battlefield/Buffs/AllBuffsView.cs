/*
 * Shows buff icons for the two participants currently at the front, with one container and one
 * counter per side. BuffsModel and ParticipantsModel must both be assigned before Ready or any
 * event arrives, because assigning them subscribes to their events and because counters and
 * container lookups read both; Shutdown removes those subscriptions. Model events pass through the
 * Handle methods into AddBuff and RemoveBuff, which create or destroy prefab icons and keep two
 * dictionaries keyed by buff model in step. When a side's front participant changes, that side's
 * icons are removed and rebuilt from the model's list for the new participant.
 */
using Prividex.Code.Common.EnumsAndConstants.Battle;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Buffs
{
    public class AllBuffsView : MonoBehaviour
    {
        [SerializeField]
        private GameObject leftBuffsContainer;

        [SerializeField]
        private GameObject rightBuffsContainer;

        [SerializeField]
        private GameObject buffPrefab;

        [SerializeField]
        private TextMeshProUGUI leftCounter;

        [SerializeField]
        private TextMeshProUGUI rightCounter;

        private AllBuffsModel buffsModel;
        private IAllBattleParticipantsModel participantsModel;

        /// <summary>
        /// The icon object created for each shown buff model; a model appears here at most once,
        /// even if it belongs to both front participants.
        /// </summary>
        private Dictionary<OneBuffModel, GameObject> buffByModel;
        /// <summary>
        /// The side container each shown icon was placed in, used to clear one side without
        /// touching the other; it always holds the same keys as buffByModel.
        /// </summary>
        private Dictionary<OneBuffModel, GameObject> buffModelToContainer;

        #region Unity Events Methods

        private void Awake()
        {
            buffByModel = new Dictionary<OneBuffModel, GameObject>();
            buffModelToContainer = new Dictionary<OneBuffModel, GameObject>();

            if (leftCounter != null)
            {
                // The counters read zero until Ready computes real values.
                leftCounter.text = 0.ToString();
            }

            if (rightCounter != null)
            {
                rightCounter.text = 0.ToString();
            }
        }

        #endregion // Unity Events Methods


        #region Interface

        internal AllBuffsModel BuffsModel
        {
            // Each assignment adds handlers to the given model. Assigning again without Shutdown
            // in between leaves the earlier subscriptions in place, so handlers can run twice.
            set
            {
                buffsModel = value;

                MyAssert.IsNotNull(buffsModel, "AllBuffsView, BuffsModel, buffsModel");

                buffsModel.OnManyBuffsRemoved += HandleManyBuffsRemoved;
                buffsModel.OnBuffAddedForParticipant += HandleAddBuff;
                buffsModel.OnBuffRemoved += HandleRemoveBuff;
            }

            get
            {
                return buffsModel;
            }
        }

        internal IAllBattleParticipantsModel ParticipantsModel
        {
            get
            {
                return participantsModel;
            }

            set
            {
                participantsModel = value;

                MyAssert.IsNotNull(participantsModel, "AllBuffsView, ParticipantsModel, participantsModel");

                participantsModel.OnLeftForeParticipantIdChange += HandleLeftForeParticipantIdChange;
                participantsModel.OnRightForeParticipantIdChange += HandleRightForeParticipantChange;
            }
        }

        /// <summary>
        /// Both models must have been assigned, or the asserts fire. Icons already created stay in
        /// their containers.
        /// </summary>
        internal void Shutdown()
        {
            MyAssert.IsNotNull(buffsModel, "AllBuffsView, Shutdown, buffsModel");

            buffsModel.OnManyBuffsRemoved -= HandleManyBuffsRemoved;
            buffsModel.OnBuffAddedForParticipant -= HandleAddBuff;
            buffsModel.OnBuffRemoved -= HandleRemoveBuff;
            buffsModel = null;

            MyAssert.IsNotNull(participantsModel, "AllBuffsView, Shutdown, participantsModel");

            participantsModel.OnLeftForeParticipantIdChange -= HandleLeftForeParticipantIdChange;
            participantsModel.OnRightForeParticipantIdChange -= HandleRightForeParticipantChange;
            participantsModel = null;
        }

        internal void Ready()
        {
            UpdateCounters();
        }
        #endregion // Interface

        /// <summary>
        /// Each counter shows how many buffs the model holds for that front participant, not how
        /// many icons are on screen, and both are recomputed in full on every add or remove.
        /// </summary>
        private void UpdateCounters()
        {
            if (leftCounter != null)
            {
                MyAssert.IsNotNull(buffsModel, "AllBuffsView, UpdateCounters, buffsModel");
                MyAssert.IsNotNull(participantsModel, "AllBuffsView, UpdateCounters, participantsModel");

                List<OneBuffModel> buffsForParticipant =
                    buffsModel.GetBuffsForParticipant(participantsModel.LeftForeParticipantId);

                MyAssert.IsNotNull(buffsForParticipant, "AllBuffsView, UpdateCounters, buffsForParticipant");

                leftCounter.text = buffsForParticipant.Count.ToString();
            }

            if (rightCounter != null)
            {
                MyAssert.IsNotNull(buffsModel, "AllBuffsView, UpdateCounters, buffsModel 2");
                MyAssert.IsNotNull(participantsModel, "AllBuffsView, UpdateCounters, participantsModel 2");

                List<OneBuffModel> buffsForParticipant =
                    buffsModel.GetBuffsForParticipant(participantsModel.RightForeParticipantId);

                MyAssert.IsNotNull(buffsForParticipant, "AllBuffsView, UpdateCounters, buffsForParticipant 2");

                rightCounter.text = buffsForParticipant.Count.ToString();
            }
        }

        /// <summary>
        /// The list is a snapshot taken by the model, so it does not change while this loop removes
        /// icons.
        /// </summary>
        private void HandleManyBuffsRemoved(List<OneBuffModel> buffsToRemove)
        {
            MyAssert.IsNotNull(buffsToRemove, "AllBuffsView, HandleManyBuffsRemoved, buffsToRemove");

            foreach (OneBuffModel oneBuffModel in buffsToRemove)
            {
                HandleRemoveBuff(oneBuffModel);
            }
        }

        private void HandleAddBuff(int participantid, OneBuffModel buffmodel)
        {
            AddBuff(participantid, buffmodel);
        }

        private void HandleRemoveBuff(OneBuffModel buffModel)
        {
            RemoveBuff(buffModel);
        }

        /// <summary>
        /// The left counter is only recomputed through the RemoveBuff and AddBuff calls made here.
        /// If the old side showed no icons and the new participant has no buffs, it keeps its
        /// previous text.
        /// </summary>
        private void HandleLeftForeParticipantIdChange()
        {
            RemoveAllBuffsFromContainer(leftBuffsContainer);

            MyAssert.IsNotNull(participantsModel, "AllBuffsView, HandleLeftForeParticipantIdChange, participantsModel");

            AddAllParticipantBuffsToContainer(participantsModel.LeftForeParticipantId);
        }

        private void HandleRightForeParticipantChange()
        {
            RemoveAllBuffsFromContainer(rightBuffsContainer);

            MyAssert.IsNotNull(participantsModel, "AllBuffsView, HandleRightForeParticipantChange, participantsModel");

            // An ally at the right front gets no icons when it takes that place. Buffs added for
            // it later still reach the right container through HandleAddBuff, which does not check
            // the type, and the counter below still counts the ally's buffs.
            if (participantsModel.GetParticipantType(participantsModel.RightForeParticipantId) !=
                BattleParticipantTypes.Ally)
            {
                AddAllParticipantBuffsToContainer(participantsModel.RightForeParticipantId);
            }

            UpdateCounters();
        }

        private void AddAllParticipantBuffsToContainer(int participantId)
        {
            MyAssert.IsNotNull(buffsModel, "AllBuffsView, AddAllParticipantBuffsToContainer, buffsModel");

            List<OneBuffModel> buffModels = buffsModel.GetBuffsForParticipant(participantId);

            foreach (OneBuffModel model in buffModels)
            {
                AddBuff(participantId, model);
            }
        }

        /// <summary>
        /// The loop works on a copy of the pairs because RemoveBuff removes entries from
        /// buffModelToContainer, and changing a dictionary while enumerating it throws.
        /// </summary>
        private void RemoveAllBuffsFromContainer(Object container)
        {
            MyAssert.IsNotNull(buffModelToContainer, "AllBuffsView, RemoveAllBuffsFromContainer, buffModelToContainer");

            List<KeyValuePair<OneBuffModel, GameObject>> copy = buffModelToContainer.ToList();

            foreach (KeyValuePair<OneBuffModel, GameObject> pair in copy)
            {
                if (pair.Value == container)
                {
                    RemoveBuff(pair.Key);
                }
            }
        }

        private void AddBuff(int participantId, OneBuffModel buffModel)
        {
            // Only the two front participants have a container, so a buff for anyone else gets no
            // icon and no counter update. If one id is at the front on both sides, the left
            // container wins.
            GameObject container = GetContainerByParticipantId(participantId);

            if (container != null)
            {
                MyAssert.IsNotNull(buffPrefab, "AllBuffsView, AddBuff, buffPrefab");

                // The icon is parented under the container, and its OneBuffView normally receives
                // the model before its Start runs, so it subscribes in Start.
                GameObject buff = Instantiate(buffPrefab, container.transform);

                MyAssert.IsNotNull(buff, "AllBuffsView, AddBuff, buff");

                OneBuffView oneBuffView = buff.GetComponent<OneBuffView>();

                MyAssert.IsNotNull(oneBuffView, "AllBuffsView, AddBuff, oneBuffView");

                oneBuffView.Model = buffModel;

                MyAssert.IsNotNull(buffByModel, "AllBuffsView, AddBuff, buffByModel");
                MyAssert.IsNotNull(buffModel, "AllBuffsView, AddBuff, buffModel");
                // Adding the same model twice trips this check, because each model may own only
                // one icon.
                MyAssert.IsFalse(buffByModel.ContainsKey(buffModel), "AllBuffsView, AddBuff, buffByModel");

                buffByModel.Add(buffModel, buff);

                MyAssert.IsNotNull(buffModelToContainer, "AllBuffsView, AddBuff, buffModelToContainer");
                MyAssert.IsFalse(buffModelToContainer.ContainsKey(buffModel), "AllBuffsView, AddBuff, buffModelToContainer");

                buffModelToContainer.Add(buffModel, container);

                UpdateCounters();
            }
        }

        private void RemoveBuff(OneBuffModel buffModel)
        {
            MyAssert.IsNotNull(buffByModel, "AllBuffsView, RemoveBuff, buffByModel");
            MyAssert.IsNotNull(buffModel, "AllBuffsView, RemoveBuff, buffModel");

            // A model without an icon, for example one whose participant was not at the front,
            // only causes a counter refresh.
            buffByModel.TryGetValue(buffModel, out GameObject buff);

            if (buff != null)
            {
                // Unity destroys the object at the end of the frame, and its OneBuffView then
                // drops its model subscriptions in OnDestroy.
                Destroy(buff);

                MyAssert.IsNotNull(buffModel, "AllBuffsView, RemoveBuff, buffModel 2");

                buffByModel.Remove(buffModel);

                MyAssert.IsNotNull(buffModelToContainer, "AllBuffsView, RemoveBuff, buffModelToContainer");

                buffModelToContainer.Remove(buffModel);
            }

            // This runs whether or not an icon existed, so the counters follow the model even for
            // buffs that have no icons.
            UpdateCounters();
        }

        /// <summary>
        /// Returns null for any id that is neither front participant, and AddBuff treats null as
        /// "do not show".
        /// </summary>
        private GameObject GetContainerByParticipantId(int participantId)
        {
            MyAssert.IsNotNull(participantsModel, "AllBuffsView, GetContainerByParticipantId, participantsModel");

            if (participantId == participantsModel.LeftForeParticipantId)
            {
                return leftBuffsContainer;
            }

            if (participantId == participantsModel.RightForeParticipantId)
            {
                return rightBuffsContainer;
            }

            return null;
        }
    }
}
