/*
 * Draws one skill-tree node and handles hover, click and drag on it. Each (node, root, tree)
 * triple from the model's `NodeModel` stream with a non-null node is cached and rendered.
 * Rendering sets the level icon, the "current / total" digits, a colored or grayscale material,
 * and a frame with a hint mode chosen from the node's and its parent's levels. Hover publishes a
 * `SkillHintInfo` to the shared `_skillHintInfos` value, and exit clears it unless a confirm
 * dialog is open. An allowed click opens a confirm hint whose accept callback posts the upgrade to
 * `_root.SaveLnk`. On success it raises the level locally, spends a point and calls `UpdateModel`.
 * Dragging a leveled node with a nonzero Mp value hands a translucent clone to the drag manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using JetBrains.Annotations;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using VelroLix.HttpAnswer;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;
using TMPro;
using UnityEngine.EventSystems;

namespace VelroLix.SkillTree
{
    public class SkillNodePresenter : ConvergedMonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [SerializeField] private SkillNodeModel _model;
        [SerializeField] private DragNDropManager _dragNDropManager;
        [SerializeField] private LayerMask _uiIgnoredLayer;

        [SerializeField] private Material _grayscaleMat;
        [SerializeField] private Material _coloredMat;

        [SerializeField] private Sprite _frameNormal;
        [SerializeField] private Sprite _frameActive;
        [SerializeField] private Sprite _frameDisabled;

        [SerializeField] private Image _frame;
        [SerializeField] private Image _image;

        [SerializeField] private TextMeshProUGUI _leftDigit;
        [SerializeField] private TextMeshProUGUI _rightDigit;
        [SerializeField] private SkillHintInfosReactiveStatefulValue _skillHintInfos;

        /// <summary>
        /// Set by `showTime`; decides which hint is published, whether a click opens the upgrade
        /// dialog and whether the node can be dragged.
        /// </summary>
        private Mode _hintMode;
        private SkillTreeNode _node;
        private Root _root;
        private Tree _tree;
        private XmlDataProvider xmlProvider;
        private ITextureProvider textureProvider;
        /// <summary>
        /// True while the confirm hint is open, so leaving the node does not clear the hint or
        /// reset the cursor under the dialog. Cleared by a server reply that is handled and by
        /// cancel.
        /// </summary>
        private bool _isDialog = false;

        protected override void Awake()
        {
            base.Awake();
            // Resolved once here; `LoadTextureData` and the click handler rely on these being set
            // before any rendering or click.
            xmlProvider = Convergence.Ask<XmlDataProvider>();
            textureProvider = Convergence.Ask<ITextureProvider>();
        }

        private void Start()
        {
            // Triples with a null node are filtered out, so `showTime` always gets a node.
            _model.NodeModel.Where(m => m.Item1 != null)
                .Subscribe(model => showTime(model.Item1, model.Item2, model.Item3));
        }

        private void showTime(SkillTreeNode node, Root root, Tree tree)
        {
            _tree = tree;
            _root = root;
            _node = node;
            // A node without `Cont_WhateverThatMeans` is cached but not redrawn, and `_hintMode`
            // keeps its previous value.
            if (node.Cont_WhateverThatMeans == null)
                return;

            var lvl = Convert.ToInt32(node.Cont_WhateverThatMeans.Cur_level);
            // Icon index is the current level minus one, clamped to the list. With 3 levels,
            // Cur_level "0" gives index 0, "2" gives 1, and "3" or higher gives 2.
            var path = Path.Combine(node.IconsPath,
                node.Cont_WhateverThatMeans.Level[
                    Mathf.Clamp(lvl - 1, 0, node.Cont_WhateverThatMeans.Level.Count - 1)].Pic);
            LoadTextureData(_image, path);

            _leftDigit.text = node.Cont_WhateverThatMeans.Cur_level.ToString();
            _rightDigit.text = node.Cont_WhateverThatMeans.Level.Count.ToString();

            // Any level above zero is drawn in color; level zero is grayscale.
            _image.material = (Convert.ToInt32(node.Cont_WhateverThatMeans.Cur_level) > 0)
                ? _coloredMat
                : _grayscaleMat;


            // A root node has no parent level; 0 is used, but the next check treats a missing
            // parent as unlocked anyway.
            var parentLvl = (node.Parent == null) ? 0 : Convert.ToInt32(node.Parent.Cont_WhateverThatMeans.Cur_level);

            // With 3 levels: lvl 3 gives a normal frame and Full. With lvl 1 and no parent, or a
            // parent at its max (2 of 2), it gives an active frame and InProgress. A parent at 1
            // of 2 gives a disabled frame and NotAvailable.
            if (lvl == node.Cont_WhateverThatMeans.Level.Count)
            {
                _frame.sprite = _frameNormal;
                _hintMode = Mode.Full;
            }
            else if ((node.Parent == null || parentLvl == node.Parent.Cont_WhateverThatMeans.Level.Count) &&
                     lvl != node.Cont_WhateverThatMeans.Level.Count)
            {
                _frame.sprite = _frameActive;
                _hintMode = Mode.InProgress;
            }
            else
            {
                _frame.sprite = _frameDisabled;
                _hintMode = Mode.NotAvailable;
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Touch mode shows no hover hints; its flow starts from the click handler.
            if (ApplicationConfig.IsTouchMode)
                return;

            // Hover is ignored while something is being dragged, so hints do not appear over the
            // drag.
            if (_dragNDropManager.IsDragging)
                return;

            Convergence.Ask<IMouseCursorController>()?.SetRegularCursorTo(MouseCursors.HELP);

            // The parent's cont is passed as null for a root node.
            _skillHintInfos.Publish(new SkillHintInfo(_hintMode, _node.Cont_WhateverThatMeans,
                _node.Parent?.Cont_WhateverThatMeans));
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (ApplicationConfig.IsTouchMode)
                return;

            if (!_isDialog)
            {
                Convergence.Ask<IMouseCursorController>()?.SetRegularCursorTo(MouseCursors.Regular);
                _skillHintInfos.Publish(null);
            }
        }

        private void OnDisable()
        {
            // `eventData` is not read by `OnPointerExit`, so null is passed here and in
            // `OnDestroy` to drop the hint and help cursor when the node goes away.
            OnPointerExit(null);
        }

        private void OnDestroy()
        {
            OnPointerExit(null);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_dragNDropManager.IsDragging)
                return;

            // The upgrade flow runs in touch mode in every mode, for an InProgress node, or for a
            // Full node whose current level is 0. Other clicks do nothing.
            if (ApplicationConfig.IsTouchMode || _hintMode == Mode.InProgress ||
                (_hintMode == Mode.Full && _node.Cont_WhateverThatMeans.Cur_level.ToInt32() == 0))
            {
                Convergence.Ask<IMouseCursorController>()?.SetRegularCursorTo(MouseCursors.Regular);
                // Created per click and captured by the accept callback, so repeated accepts on
                // this dialog are ignored while its request is pending.
                var isWaitingForAnswer = false;

                // With zero points the player only gets a message and no dialog opens.
                if (_root.Points.ToInt32() == 0)
                {
                    var _messageDisplay = Convergence.Ask<IMessageDisplay>();
                    _messageDisplay.ShowMessage(Convergence.Ask<IRawLocalizationDataProvider>()
                        .GetLocalizedString("spell_tree.need_points")
                    );
                }
                else
                {
                    _isDialog = true;
                    _skillHintInfos.Publish(new SkillHintInfo(_hintMode, _node.Cont_WhateverThatMeans,
                        _node.Parent?.Cont_WhateverThatMeans, true, () =>
                        {
                            if (isWaitingForAnswer)
                                return;

                            isWaitingForAnswer = true;
                            // The request payload is "tree id, cont id, next level": for tree 4,
                            // cont 17 and Cur_level 2 it is "4,17,3".
                            var id = string.Format("{0},{1},{2}", _tree.Id, _node.Cont_WhateverThatMeans.Id,
                                _node.Cont_WhateverThatMeans.Cur_level.ToInt32() + 1);

                            xmlProvider.FetchAsync(_root.SaveLnk, new Dictionary<string, string> {{"data", id}},
                                xDocument =>
                                {
                                    var res = new XmlSerializer(typeof(HttpAnswer.Root)).Deserialize(xDocument.CreateReader()) as HttpAnswer.Root;
                                    // An empty or "0" error counts as success; any other text is
                                    // shown to the player and the dialog closes.
                                    if (!string.IsNullOrEmpty(res.Error) && res.Error != "0")
                                    {
                                        var _messageDisplay = Convergence.Ask<IMessageDisplay>();
                                        _messageDisplay.ShowMessage(res.Error);
                                        _isDialog = false;
                                        _skillHintInfos.Publish(null);
                                    }
                                    else
                                    {
                                        // The local data is updated to match the server: level +1,
                                        // points −1, then the model is asked to update.
                                        _node.Cont_WhateverThatMeans.Cur_level =
                                            (_node.Cont_WhateverThatMeans.Cur_level.ToInt32() + 1).ToString();
                                        _root.Points = (_root.Points.ToInt32() - 1).ToString();

                                        _model.UpdateModel();
                                        _isDialog = false;
                                        _skillHintInfos.Publish(null);
                                    }

                                    // Reset after either outcome so the next accept can send
                                    // again.
                                    isWaitingForAnswer = false;
                                }, error =>
                                {
                                    // A failed request is only logged; the dialog stays up.
                                    Debug.LogError("SkillNodePresenter: XML document  failed to load, sorry. " + error);
                                });
                        }, () =>
                        {
                            // The cancel callback closes the dialog state and clears the hint.
                            _isDialog = false;
                            _skillHintInfos.Publish(null);
                        }));
                }
            }
        }

        public void OnDragEvent()
        {
            int lvl = _node.Cont_WhateverThatMeans.Cur_level.ToInt32();
            // Nodes at level 0 cannot be dragged.
            if (lvl == 0)
                return;


            var level =
                _node.Cont_WhateverThatMeans.Level[Mathf.Clamp(lvl - 1, 0, _node.Cont_WhateverThatMeans.Level.Count)];

            // Dragging needs a Full or InProgress node whose current level has at least one
            // nonzero Mp1, Mp2 or Mp3.
            if ((_hintMode == Mode.Full || _hintMode == Mode.InProgress) &&
                (level.Mp1.ToInt32() != 0 || level.Mp2.ToInt32() != 0 || level.Mp3.ToInt32() != 0))
            {
                var clone = Instantiate(gameObject);

                // Turns the single-bit layer mask into a layer index. A mask value of 32 gives
                // log2 = 5, so layer 5. `Max` with 1 keeps the log defined for an empty mask,
                // which yields layer 0.
                clone.layer = Mathf.RoundToInt(Mathf.Log(Mathf.Max(_uiIgnoredLayer.value, 1), 2));

                var images = clone.GetComponentsInChildren<Image>();
                for (int i = 0; i < images.Length; i++)
                {
                    var tempColor = images[i].color;
                    // Every image in the clone is drawn at half alpha.
                    tempColor.a = 0.5f;
                    images[i].color = tempColor;
                }

                // The drag carries the node's cont as its package.
                _dragNDropManager.DragMe(clone.GetComponent<RectTransform>()).SetPackage(_node.Cont_WhateverThatMeans);

                // Clears the hover hint and cursor once the drag starts.
                OnPointerExit(null);
            }
        }

        private void LoadTextureData(Image img, string path)
        {
            textureProvider.GetRemoteTextureAsync(path, texture =>
            {
                // The texture can arrive after the presenter or image was destroyed. Unity's
                // overloaded null checks and `IsDestroyed` skip the update then.
                if (this != null && img != null && !img.IsDestroyed())
                {
                    // The sprite spans the whole texture, with a centered pivot and 1 pixel per
                    // unit.
                    img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
                        new Vector2(0.5f, 0.5f), 1);
                }
            });
        }
    }
}
