using System.Linq;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VelroLix;
using VelroLix.SkillTree;

namespace Start.Scenes
{
    /// <summary>
    /// The mandatory "SkillTree" scene: 007's skill tree, a panel of its own (nothing in the code opens it; 004's skills
    /// window holds Uis.SpellTree). Its model loads the tree once the HTTP server is up; the free points with the reset
    /// button, the two schools' trees (each spell a node, cloned from a prefab, with its links), the slots of the spells
    /// chosen for battle, the spells' hint (which turns into the dialog that confirms an upgrade), and its windows: the
    /// choice of a spell for a slot, the points' reset and the fading modal the dialog shows in.
    /// </summary>
    internal static class SkillTreeScene
    {
        private static (string, object) Converged => ("convergenceScriptableObject", Boot.Registry);

        public static void Build()
        {
            var convergence = Boot.ChatValues.Convergence;
            var hintInfos = SceneBuilder.Asset<SkillHintInfosReactiveStatefulValue>();
            var root = new GameObject("SkillTree", typeof(RectTransform));
            root.AddComponent<Canvas>();
            var model = SceneBuilder.Add<SkillsTreeModel>("Model", root.transform, Converged, ("_server", Boot.ChatValues.HttpServer));
            var trees = SceneBuilder.Add<TreeModel>("Trees", root.transform, ("_model", model));
            var dragging = ViewBuilder.Build<DragNDropManager>("DragNDrop", root.transform);
            ViewBuilder.Ui(dragging.gameObject);
            ViewBuilder.Ui(dragging.transform.Find("_draggedGraphicLayer").gameObject);

            // A spell's node: its picture, frame and level digits; a click offers its next level.
            var node = ViewBuilder.Prefab<SkillNodeModel>("node");
            ViewBuilder.Ui(node.gameObject);
            ViewBuilder.Add<SkillNodePresenter>(node, Converged, ("_model", node), ("_dragNDropManager", dragging), ("_skillHintInfos", hintInfos),
                ("_frameNormal", Blank("full")), ("_frameActive", Blank("active")), ("_frameDisabled", Blank("disabled")));
            GameObject Line(string name)
            {
                var line = ViewBuilder.Prefab<Image>(name);
                ViewBuilder.Ui(line.gameObject);
                return line.gameObject;
            }
            var lines = new (string, object)[] { ("_nodePrefab", node.gameObject), ("_leftLineCornerPrefab", Line("leftCorner")),
                ("_rightLineCornerPrefab", Line("rightCorner")), ("_horizontalLinePrefab", Line("horizontalLine")), ("_verticalLinePrefab", Line("verticalLine")) };
            foreach (var position in new[] { TreePresenter.TreePosition.Left, TreePresenter.TreePosition.Right })
            {
                var tree = ViewBuilder.Build<TreePresenter>(position.ToString().ToLower(), root.transform,
                    lines.Concat(new (string, object)[] { ("_model", trees), ("_position", position) }).ToArray());
                ViewBuilder.Ui(tree.gameObject);
            }
            ViewBuilder.Build<SkillsTreePresenter>("Points", root.transform, Converged, ("_model", model));

            // The hint and its model on one object: the dialog's buttons find the model above them once it is moved into the modal.
            var hint = ViewBuilder.Build<SkillHintModel>("SkillHint", root.transform, ("_skillHintInfos", hintInfos));
            ViewBuilder.Ui(hint.gameObject);
            var view = ViewBuilder.Child<RectTransform>(hint.transform, "_view");
            var content = ViewBuilder.Child<RectTransform>(view, "_content");
            var contentPrefab = ViewBuilder.Child<RectTransform>(content, "_contentPrefab");
            contentPrefab.gameObject.SetActive(false);
            ViewBuilder.Add<SkillHintPresenter>(hint, ("_model", hint), ("_convergence", convergence), ("_view", view.gameObject), ("_content", content),
                ("_contentPrefab", contentPrefab), ("_captionPrefab", Texts("caption")), ("_paragraphPrefab", Texts("paragraph")),
                ("_nextLevelPrefab", Texts("nextLevel")), ("_requirementsPrefab", Texts("requirements", 2)),
                ("_gemsPrefab", Gems()), ("_dialogButtonsPrefab", ViewBuilder.Ui(ViewBuilder.Prefab<SkillHintDialogButtons>("dialogButtons").gameObject).gameObject));

            // The slots of the spells chosen for battle: the chosen ones, the next free one, the closed rest.
            var slotsModel = SceneBuilder.Add<SkillSlotsModel>("SlotsModel", root.transform, ("_model", model));
            var slots = new SkillSlot[4];
            var slotsView = new GameObject("Slots", typeof(RectTransform));
            slotsView.transform.SetParent(root.transform, false);
            for (var i = 0; i < slots.Length; i++)
            {
                slots[i] = ViewBuilder.Build<SkillSlot>("slot" + i, slotsView.transform, new[] { Converged, ("_dragNDropManager", dragging), ("_skillNodePrefab", node) }
                    .Concat(new[] { "Red", "Blue" }.SelectMany(side => new (string, object)[] { ("_blank" + side, Blank("occupied")), ("_ready" + side, Blank("ready")),
                        ("_closed" + side, Blank("closed")), ("_disabled" + side, Blank("disabled")) })).ToArray());
                ViewBuilder.Ui(slots[i].gameObject);
                var slot = slots[i];
                slot.transform.Find("_deleteButton").gameObject.AddComponent<Button>().onClick.AddListener(slot.Delete);
                Object.DestroyImmediate(slot.transform.Find("_deleteCtrlr").gameObject);
                SceneBuilder.Set(slot, "_deleteCtrlr", slot.transform.Find("_deleteButton").gameObject.AddComponent<SkillSlotDeleteButtonController>());
            }
            ViewBuilder.Add<SkillSlotsPresenter>(slotsView.transform, ("_model", slotsModel), ("_slots", slots), ("_hint", hint));

            // The windows: a spell for a slot (each entry its picture, a click chooses it), the reset's confirmation, the fading modal.
            var entry = ViewBuilder.Prefab<SkillSelectionPrefab>("skill", ("_skillInfos", hintInfos));
            ViewBuilder.Ui(entry.gameObject);
            ViewBuilder.Add<Skill>(entry, Converged);
            ServicesScene.Window<SkillSelectionWindow>("SkillSelectionWindow", Uis.SkillSelectionWindow, ("_convergence", convergence), ("_skillPrefab", entry.gameObject));
            ServicesScene.Window<ResetSkillPointsWindow>("ResetSkillPointsWindow", Uis.ResetSkillPointsWindow, ("_convergence", convergence));
            ServicesScene.Window<FadingModalView>("FadingModalView", Uis.FadingModalView, ("_convergence", convergence), ("_fadingTime", 0.1f));
        }

        /// <summary>A blank sprite named after what it shows.</summary>
        private static Sprite Blank(string name)
        {
            var sprite = Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        /// <summary>The gems' mana: each gem with its count's text.</summary>
        private static GameObject Gems()
        {
            var gems = ViewBuilder.Prefab<SkillHintGems>("gems");
            ViewBuilder.Ui(gems.gameObject);
            foreach (var count in new[] { "_redCount", "_greenCount", "_blueCount" }) gems.transform.Find(count).gameObject.AddComponent<TextMeshProUGUI>();
            return gems.gameObject;
        }

        /// <summary>A hint block: a text (or, for the requirements, its second child's text) under an object the hint places.</summary>
        private static GameObject Texts(string name, int textAt = 1)
        {
            var block = ViewBuilder.Prefab<RectTransform>(name);
            for (var i = 0; i < textAt; i++) ViewBuilder.Child<RectTransform>(block, "text" + i);
            block.GetChild(textAt - 1).gameObject.AddComponent<TextMeshProUGUI>();
            return block.gameObject;
        }
    }
}
