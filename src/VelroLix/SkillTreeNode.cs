/*
 * Data holder for a skill tree node: id, parent and child links, position offset, skill and icons
 * path.
 */
using UnityEngine;
using Prividex.Code.Common;
using VelroLix.SkillTree;

namespace VelroLix
{
    public class SkillTreeNode
    {
        public int Id;
        public SkillTreeNode Parent;
        public SkillTreeNode[] Children;
        public Vector2Int PositionDelta;
        public Cont Cont_WhateverThatMeans;
        public string IconsPath;
    }
}
