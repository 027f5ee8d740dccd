/*
 * Turns each non-null Root from the skills model into two linked SkillTreeNode hierarchies, one
 * for each of the first two trees. It compares the two root nodes' horizontal offsets and
 * publishes the tree with the smaller Dx on NodeLeft and the other on NodeRight. Each value is
 * paired with the Root and its source Tree. Presenters subscribe to one of the two streams and
 * rebuild on every value.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

namespace VelroLix
{
    public class TreeModel : MonoBehaviour
    {
        [SerializeField] private SkillsTreeModel _model=null;
        
        /// <summary>
        /// Exposed as IObservable but backed by a Subject, so Start can push values by casting back
        /// to it.
        /// </summary>
        public IObservable<(SkillTreeNode, SkillTree.Root, SkillTree.Tree)> NodeLeft { get; private set; } = new Subject<(SkillTreeNode, SkillTree.Root, SkillTree.Tree)>();

        public IObservable<(SkillTreeNode, SkillTree.Root, SkillTree.Tree)> NodeRight { get; private set; } = new Subject<(SkillTreeNode, SkillTree.Root, SkillTree.Tree)>();

        private void Start()
        { 
            _model.Root
                .Where(r => r != null)
                .Subscribe(
                    (root) =>
                    {
                        // Unity's overloaded null check makes the callback return without
                        // publishing once this component has been destroyed.
                        if(this== null) return;
                        
                        // The Root must hold at least two trees, and only indices 0 and 1 are
                        // read.
                        SkillTree.Tree t0 = root.Tree[0];
                        SkillTree.Tree t1 = root.Tree[1];

                        SkillTreeNode rt0 = toLayout(t0, root.Iconspath);
                        SkillTreeNode rt1 = toLayout(t1, root.Iconspath);

                        SkillTree.Tree leftTree = null, rightTree = null;
                        SkillTreeNode leftRoot = null, rightRoot = null;

                        // When the two x offsets are equal, t0 goes to the right.
                        if (rt0.PositionDelta.x < rt1.PositionDelta.x)
                        {
                            leftTree = t0;
                            leftRoot = rt0;
                            rightTree = t1;
                            rightRoot = rt1;
                        }
                        else
                        {
                            rightTree = t0;
                            rightRoot = rt0;
                            leftTree = t1;
                            leftRoot = rt1;
                        }

                        (NodeLeft as Subject<(SkillTreeNode root, SkillTree.Root model, SkillTree.Tree tree)>).OnNext((leftRoot, root, leftTree));
                        (NodeRight as Subject<(SkillTreeNode root, SkillTree.Root model, SkillTree.Tree tree)>).OnNext((rightRoot, root, rightTree));
                    }
                );
        }

        internal void UpdateModel() => _model.UpdateModel();

        /// <summary>
        /// Works in two passes. The first pass creates one node per slot, with each node's parent
        /// resolved recursively. The second pass walks the registry in creation order and appends
        /// each node to its parent's Children array, so siblings keep that order. The returned root
        /// is the last registered node with no Parent.
        /// </summary>
        private SkillTreeNode toLayout(SkillTree.Tree tree, string iconsPath)
        {
            var layoutRegistry = new System.Collections.Generic.List<SkillTreeNode>();

            SkillTreeNode treeRoot = null;
            for (int i = 0; i < tree.Slots.Slot.Count; i++)
            {
                int j = i;

                // A slot already created as the ancestor of an earlier slot is skipped, so no slot
                // ever gets two nodes.
                if (layoutRegistry.Where(r => r.Id == Convert.ToInt32(tree.Slots.Slot[j].Id)).Any()) continue;

                treeRoot = getSkillTreeSlot(tree, i, layoutRegistry, iconsPath);
            }

            for (int i = 0; i < layoutRegistry.Count; i++)
            {
                SkillTreeNode parent = layoutRegistry[i].Parent;
                if (parent == null)
                {
                    treeRoot = layoutRegistry[i];
                    continue;
                }
                
                // The Children array grows by one for every child: old entries are copied and the
                // single new index is filled.
                var children = new SkillTreeNode[parent.Children == null ? 1 : parent.Children.Length + 1];
                int sz = 0;
                if (parent.Children != null)
                    for (; sz < parent.Children.Length; sz++)
                        children[sz] = parent.Children[sz];

                // Because children is exactly one longer than before, this loop writes only the
                // last index.
                for (; sz < children.Length; sz++)
                    children[sz] = layoutRegistry[i];

                parent.Children = children;
            }

            return treeRoot;
        }

        private SkillTreeNode getSkillTreeSlot(SkillTree.Tree tree, int index, System.Collections.Generic.List<SkillTreeNode> registry, string iconsPath)
        {
            // A negative index yields null, which leaves the node without a Parent and so makes it
            // a root.
            if(index < 0) return null;
            
            SkillTree.Slot slot = tree.Slots.Slot[index];

            var ie = registry.Where(r => r.Id == Convert.ToInt32(slot.Id));
            // A slot that is already registered returns its existing node instead of creating a
            // new one.
            if (ie.Any()) return ie.First();
            
            var node = new SkillTreeNode();
            node.PositionDelta = new Vector2Int(Convert.ToInt32(slot.Dx), Convert.ToInt32(slot.Dy));
            node.Id = Convert.ToInt32(slot.Id);
            // The node is registered before its parent is resolved. As a result, a Parent chain
            // that leads back to this slot ends at this node instead of recursing forever.
            registry.Add(node);

            node.Parent =  getSkillTreeSlot(tree, tree.Slots.Slot.IndexOfWhere(s => s.Id == slot.Parent), registry, iconsPath);
            
            // This is the first Cont whose Id equals the slot's Id, or null when there is none.
            node.Cont_WhateverThatMeans = tree.Conts.Cont.Where((c) => c.Id == slot.Id).FirstOrDefault();

            node.IconsPath = iconsPath;
            
            return node;
        }
    }
}
