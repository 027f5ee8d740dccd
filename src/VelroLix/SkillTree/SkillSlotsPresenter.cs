/*
 * Lays out the skill slots from the model's streams. All slots and the background start hidden and
 * appear together on the first `Selected` value whose array is non-null. Each such value fills
 * slots in index order: taken entries, then one ready slot, then closed ones. Each non-null
 * `Available` array is passed with the model to every slot.
 */
using System;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using System.Xml.Serialization;  
using System.Linq;
using Prividex.Code.Common;
using Prividex.Code.Common.Xml;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.EventSystems;

namespace VelroLix.SkillTree
{
    public class SkillSlotsPresenter : MonoBehaviour
    {
        [SerializeField] private SkillSlotsModel _model;
        [SerializeField] private SkillSlot[] _slots;
        [SerializeField] private SkillHintModel _hint;
        [SerializeField] private Image _background;

        private void Start()
        {
            for (var i = 0; i < _slots.Length; i++)
                _slots[i].gameObject.SetActive(false);

            // The background stays off until a selection arrives, matching the hidden slots.
            _background.enabled = false;

            _model.Selected.Where(p => p.Item3 != null)
                .Subscribe(p =>
                {
                    for (var i = 0; i < _slots.Length; i++)
                    {
                        // With 5 slots and 2 selected entries, slots 0 and 1 are occupied, slot 2
                        // is ready, and slots 3 and 4 are closed. With no free slot left, none is
                        // ready.
                        if (p.Item3.Length > i)
                            _slots[i].SetOccupied(p.Item1, p.Item3[i], p.Item3, p.Item2, _hint);
                        else if (p.Item3.Length == i)
                            _slots[i].SetReady(p.Item1, p.Item3, p.Item2, _hint);
                        else
                            _slots[i].SetClosed(p.Item1);
                    }

                    _background.enabled = true;

                    // Slots are shown only after all of them are configured, so none appears with
                    // stale state.
                    for (var i = 0; i < _slots.Length; i++)
                        _slots[i].gameObject.SetActive(true);
                });

            _model.Available.Where(p => p.Item3 != null)
                .Subscribe(p =>
                {
                    for (var i = 0; i < _slots.Length; i++)
                        _slots[i].SetAvailable(p.Item3, _model);
                });
        }
    }
}
