/*
 * Holds one skill-tree node's data as an observable and forwards update requests to its parent
 * tree model.
 */
using System;
using VelroLix.SkillTree;
using UniRx;
using UnityEngine;


namespace VelroLix
{
    public class SkillNodeModel : MonoBehaviour
    {
        /// <summary>
        /// Exposed read-only, but backed by a ReactiveProperty that Initialize casts back to set.
        /// </summary>
        public IObservable<(SkillTreeNode, Root, Tree)> NodeModel { get; private set; } = new ReactiveProperty<(SkillTreeNode, Root, Tree)>();

        private TreeModel _parentModel;

        internal void Initialize(SkillTreeNode nodeModel, Root root, Tree tree, TreeModel parentModel)
        {
            _parentModel = parentModel;

            ((NodeModel as ReactiveProperty<(SkillTreeNode, Root, Tree)>).Value) = (nodeModel, root, tree);
        }

        /// <summary>
        /// Requires Initialize first, since the parent model is null until then.
        /// </summary>
        internal void UpdateModel() => _parentModel.UpdateModel();
    }


}
