/*
 * Turns each tree root that has a user into two arrays for the slots. One holds the selected
 * skills in Selected_spells order, and the other holds skills with Cur_level above zero that are
 * not selected. Both are published with the root and its IsBlue flag. UpdateModel only forwards to
 * the tree model, which re-emits its root and so reruns this work.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using VelroLix.SkillTree;

namespace VelroLix
{
    public class SkillSlotsModel : MonoBehaviour
    {
        [SerializeField] SkillsTreeModel _model;

        public IObservable<(bool IsBlue, Root Root, Cont[] Available)> Selected { get; private set; } = new ReactiveProperty<(bool, Root, Cont[])>();
        public IObservable<(bool IsBlue, Root Root, Cont[] Available)> Available { get; private set; } = new ReactiveProperty<(bool, Root, Cont[])>();

        void Start()
        {
            _model.Root.Where(r => r != null && r.User != null).Subscribe(root =>
            {
                // A destroyed model stops here, since the subscription can outlive it.
                if(this == null) return;

                User user = root.User;

                Cont[] selected = new Cont[0];

                //Take selected conts
                if (!string.IsNullOrEmpty(user.Selected_spells))
                {
                    string[] arr = user.Selected_spells.Split(',');
                    selected = new Cont[arr.Length];
                    List<Cont> allConts = new List<Cont>();
                    allConts.AddRange(root.Tree[0].Conts.Cont);
                    allConts.AddRange(root.Tree[1].Conts.Cont);
                    // Ids are compared as numbers, so "07" matches "7". Only Tree[0] and Tree[1]
                    // are searched, and an unknown id leaves a null entry.
                    for (int i = 0; i < selected.Length; ++i) selected[i] = allConts.Where(c => System.Convert.ToInt32(c.Id) == System.Convert.ToInt32(arr[i])).FirstOrDefault();
                }

                //Take available conts
                var available = new List<Cont>();

                for (int t = 0; t < root.Tree.Count; ++t)
                {
                    for (int c = 0; c < root.Tree[t].Conts.Cont.Count; ++c)
                    {
                        Cont cont = root.Tree[t].Conts.Cont[c];
                        if (cont.Cur_level.ToInt32() > 0) available.Add(cont);
                    }
                }

                //Remove from selectable skills which are selected
                for (int i = 0; i < selected.Length; ++i)
                {
                    // Each selected skill is taken out so it is not offered twice.
                    if (available.Contains(selected[i])) available.Remove(selected[i]);
                }

                (Selected as ReactiveProperty<(bool IsBlue, Root Root, Cont[] Available)>).Value = (root.IsBlue, root, selected);
                (Available as ReactiveProperty<(bool IsBlue, Root Root, Cont[] Available)>).Value = (root.IsBlue, root, available.ToArray());
            });
        }

        public void UpdateModel() => _model.UpdateModel();
    }
}
