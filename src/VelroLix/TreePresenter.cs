/*
 * Draws one side of the skill tree from the TreeModel stream selected by _position. For each value
 * it clears the nodes and lines drawn before, then instantiates a node prefab for each
 * SkillTreeNode depth-first. It joins each parent to its children with horizontal, corner and
 * vertical line pieces, sizes its own RectTransform to the deepest node, and shows the tree title
 * in upper case. A child sits at its parent's position plus its PositionDelta, with the y
 * component negated.
 */
using System;
using System.Linq;
using TMPro;
using Prividex.Code.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
    public class TreePresenter : MonoBehaviour
    {
        [SerializeField] private TreeModel _model =null;
        [SerializeField] private TreePosition _position =TreePosition.Left;
        [SerializeField] private GameObject _nodePrefab=null;
        [SerializeField] private GameObject _leftLineCornerPrefab =null;
        [SerializeField] private GameObject _rightLineCornerPrefab =null;
        [SerializeField] private GameObject _horizontalLinePrefab=null;
        [SerializeField] private GameObject _verticalLinePrefab=null;
        [SerializeField] private Sprite _leftCornerActive=null;
        [SerializeField] private Sprite _leftCornerPassive=null;
        [SerializeField] private Sprite _rightCornerActive=null;
        [SerializeField] private Sprite _rightCornerPassive=null;
        [SerializeField] private Sprite _verticalActive=null;
        [SerializeField] private Sprite _verticalPassive=null;
        [SerializeField] private Sprite _horizontalActive=null;
        [SerializeField] private Sprite _horizontalPassive=null;
        [SerializeField] private RectTransform _skillNodesParent=null;
        [SerializeField] private RectTransform _connectingLinesParent=null;
        [SerializeField] private TextMeshProUGUI _treeSign = null;

        /// <summary>
        /// These are added to the root node's PositionDelta to get the starting anchored position.
        /// _rightOffset is used for the Left position and _leftOffset otherwise, so a Left root
        /// with delta (10, 0) starts at (-170, -40).
        /// </summary>
        private readonly Vector2Int _leftOffset = new Vector2Int( -570, -40);
        private readonly Vector2Int _rightOffset = new Vector2Int( -180, -40);

        private void Start() => ( _position == TreePosition.Left ? _model.NodeLeft : _model.NodeRight).Subscribe((node) => renderTree(node.Item1, node.Item1.PositionDelta + (_position == TreePosition.Left ? _rightOffset : _leftOffset), node.Item2, node.Item3));

        private void renderTree(SkillTreeNode node, Vector2Int currentPosition, SkillTree.Root root, SkillTree.Tree tree)
        {
            clear();
            float maxY = renderSkillNode(node, currentPosition, root, tree);
            // The height becomes maxY, the lowest edge reached by any node, so the container
            // covers the whole drawn tree.
            GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, maxY);
            _treeSign.text = tree.Title.ToUpper();
        }

        private void clear()
        {
            // Each child is detached before Destroy, because Destroy takes effect only at the end
            // of the frame. Without detaching, childCount would never drop and the loop would not
            // end.
            while (_skillNodesParent.childCount > 0)
            {
                Transform child0 = _skillNodesParent.GetChild(0);
                child0.SetParent(null);
                Destroy(child0.gameObject);
            }

            while(_connectingLinesParent.childCount > 0)
            {
                Transform child0 = _connectingLinesParent.GetChild(0);
                child0.SetParent(null);
                Destroy(child0.gameObject);
            }
        }

        private float renderSkillNode(SkillTreeNode node, Vector2Int currentPosition, SkillTree.Root root, SkillTree.Tree tree)
        {
            RectTransform skillNode = _nodePrefab.InstantiateUnder<RectTransform>(_skillNodesParent, true);
            SkillNodeModel nodeModel = skillNode.GetComponent<SkillNodeModel>();
            skillNode.anchoredPosition = currentPosition;
            nodeModel.Initialize(node, root, tree, _model);
            // maxY is the depth of this node's lower edge below the origin. For example, y = -40,
            // height 80 and pivot 0.5 give 40 + 40 = 80.
            float maxY = -currentPosition.y + skillNode.sizeDelta.y*skillNode.pivot.y;
            if (node.Children != null)
            {
                for (int i = 0; i < node.Children.Length; i++)
                {
                    // This adds Dx to x and subtracts Dy from y. For example, parent (-180, -40)
                    // with delta (60, 100) gives (-120, -140).
                    Vector2Int child0Position = currentPosition + node.Children[i].PositionDelta * Vector2Int.right + node.Children[i].PositionDelta * Vector2Int.down;
                    // A branch is drawn active when the parent's Cur_level equals its number of
                    // levels. This needs the parent node to have a Cont.
                    renderBranch(currentPosition, child0Position, Convert.ToInt32(node.Cont_WhateverThatMeans.Cur_level) == node.Cont_WhateverThatMeans.Level.Count);
                    float newMaxY = renderSkillNode(node.Children[i], child0Position, root, tree);
                    if(newMaxY > maxY) maxY = newMaxY;
                }
            }
            return maxY;
        }

        /// <summary>
        /// When the x values differ, draws a horizontal segment at the parent's height to the
        /// child's x, a corner there, and then a vertical segment down to the child. When they
        /// match, only a vertical segment is drawn.
        /// </summary>
        private void renderBranch(Vector2Int currentPosition, Vector2Int newPosition, bool isActive)
        {
            Vector2Int start = currentPosition;
            Vector2Int end = newPosition;

            if (start.x != end.x)
            {
                end.y = start.y;
                drawHorizontalLine(start, end, start.x > end.x, isActive);
                drawCorner(end, start.x > end.x, isActive);
                
                start = end;
                end.y = newPosition.y;
                drawVerticalLine(start, end, isActive);
            }
            else
            {
                drawVerticalLine(start, end, isActive);
            }
        }

        private void drawHorizontalLine(Vector2Int point0, Vector2Int point1, bool isLeft, bool isActive)
        {
            RectTransform line;
            // After the swap, point0 is the left end.
            if (point0.x > point1.x)
            {
                Vector2Int t = point0;
                point0 = point1;
                point1 = t;
            }

            line = _horizontalLinePrefab.InstantiateUnder<RectTransform>(_connectingLinesParent, true);
            // The line starts at the left end and is shifted 5 right when the child lies to the
            // left. It is 5 shorter than the gap and 10 thick. For example, a gap from -180 to
            // -120 gives a 55-wide line.
            line.anchoredPosition = point0 + Vector2.right * (isLeft ? 5 : 0);
            line.sizeDelta = new Vector2(point1.x - point0.x - 5, 10);
            line.GetComponent<Image>().sprite =  isActive ? _horizontalActive : _horizontalPassive;
        }

        private void drawCorner(Vector2Int point, bool isLeft, bool isActive)
        {
            RectTransform corner = (isLeft ? _leftLineCornerPrefab : _rightLineCornerPrefab).InstantiateUnder<RectTransform>(_connectingLinesParent, true);
            // The 10 by 10 corner is placed 5 left of the bend point, so it lines up with the
            // vertical segment's x offset.
            corner.anchoredPosition = point - Vector2Int.right*5;
            corner.sizeDelta = Vector2.one * 10;
            corner.GetComponent<Image>().sprite = isLeft ? isActive ? _leftCornerActive : _leftCornerPassive : isActive ? _rightCornerActive : _rightCornerPassive;
        }
        
        private void drawVerticalLine(Vector2Int point0, Vector2Int point1, bool isActive)
        {
            RectTransform line;
            if (point0.x < point1.x)
            {
                Vector2Int t = point0;
                point0 = point1;
                point1 = t;
            }

            line = _verticalLinePrefab.InstantiateUnder<RectTransform>(_connectingLinesParent, true);
            line.anchoredPosition = point0 - Vector2.up*10f - Vector2.right*5f;
            line.sizeDelta = new Vector2(10f, point0.y - point1.y - 10);
            line.GetComponent<Image>().sprite = isActive ? _verticalActive : _verticalPassive;
        }

        [Serializable]
        public enum TreePosition
        {
            Left, Right
        }
    }
}
