using Prividex.Code.Common.UI;
using Prividex.Code.Modules.UI.ItemWorks.Item;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.SimpleHint;
using UnityEngine;
using ZenbeRix.Common.Scripts;
using ZenbeRix.GroupRaid.Scripts;

namespace Start.Scenes
{
    /// <summary>
    /// The group raids (133): the starter, which opens the main window when the game model's group_init is set, the
    /// main window (the raid, its groups and their members) and the extra window (creating a group), in their plainest
    /// form.
    /// </summary>
    internal static class GroupRaidsScene
    {
        public static void Build()
        {
            SceneBuilder.Add<GroupRaidsStarter>("GroupRaids");
            (string, object) convergence = ("_convergence", Boot.Registry);

            var player = ViewBuilder.Prefab<GroupRaidPlayerItemBindings>("player", ("_actionsEmitter", Boot.ChatValues.MenuActions));
            foreach (var hint in new[] { "_privateMsgButtonHint", "_onlineStatusIconHint", "_offlineStatusIconHint", "_infoButtonHint" })
                Part<SimpleHintInvoker>(player, hint);
            ViewBuilder.Add<GroupRaidPlayerItemCompound>(player, ("_bindings", player));
            ShopScene.Under(player.Button.gameObject, player.ButtonLabel);

            var group = ViewBuilder.Prefab<GroupRaidGroupItemBindings>("group", ("_playerItem", player.GetComponent<GroupRaidPlayerItemCompound>()));
            player.transform.SetParent(group.transform, false);
            player.gameObject.SetActive(false);
            Cost(group);
            ViewBuilder.Add<GroupRaidGroupItemCompound>(group, ("_bindings", group));
            ShopScene.Under(group.CostGroup, group.CostLabel, group.CostWallet, group.CostItem);
            foreach (var (button, label) in new[] { (group.JoinButton, group.JoinButtonLabel), (group.StartReadyCheckButton, group.StartReadyCheckButtonLabel),
                         (group.CancelButton, group.CancelButtonLabel), (group.ExitButton, group.ExitButtonLabel),
                         (group.StartRaidButton, group.StartRaidButtonLabel), (group.ConfirmButton, group.ConfirmButtonLabel) })
                ShopScene.Under(button.gameObject, label);

            var main = ViewBuilder.Prefab<GroupRaidMainWindowBindings>("GroupRaidMainWindow", ("_groupItem", group.GetComponent<GroupRaidGroupItemCompound>()));
            group.transform.SetParent(main.transform, false);
            group.gameObject.SetActive(false);
            ViewBuilder.CloseButton(main.CloseButton.transform);
            ViewBuilder.Add<GroupRaidMainWindowCompound>(main, convergence, ("_bindings", main));
            ShopScene.Under(main.NoGroupsGameObject, main.NoGroupsLabel);
            // Opened on a game state change (the starter's open check): it stays through the next ones.
            Window(main, Uis.GroupRaidMainWindow, false);

            var extra = ViewBuilder.Prefab<GroupRaidExtraWindowBindings>("GroupRaidExtraWindow");
            Cost(extra);
            ViewBuilder.Add<GroupRaidExtraWindowCompound>(extra, convergence, ("_bindings", extra));
            // Each mode's parts inside the view the window shows for that mode.
            ShopScene.Under(extra.CreateGroupView, extra.RaidName, extra.CreateGroupLabel, extra.StartedGroupsLabel, extra.StartedGroupsCount,
                extra.CostLabel, extra.CostWallet, extra.CostItem, extra.CreateOpenGroupButton, extra.CreateOpenGroupButtonLabel,
                extra.CreateCloseGroupButton, extra.CreateCloseGroupButtonLabel);
            ShopScene.Under(extra.CheckReadyView, extra.CheckReadyTitle, extra.CheckReadyDescription, extra.CheckReadyCloseButton, extra.CheckReadyCloseButtonLabel);
            ShopScene.Under(extra.LookingForPlayersView, extra.LookingForPlayersTitle, extra.LookingForPlayersDescription, extra.LookingForPlayersExitButton,
                extra.LookingForPlayersExitButtonLabel, extra.LookingForPlayersCancelButton, extra.LookingForPlayersCancelButtonLabel);
            ViewBuilder.CloseButton(Part<RectTransform>(extra, "close"));
            Window(extra, Uis.GroupRaidExtraWindow);
        }

        /// <summary>A window of custom close logic (the compound decides whether it closes).</summary>
        private static void Window(Component prefab, Uis ui, bool closeOnGameStateChange = true)
        {
            ClansScene.Window(prefab, ui, UiLayers.Regular, closeOnGameStateChange);
            SceneBuilder.Set(prefab.GetComponent<ViewUiConfig>(), "customCloseLogic", true);
        }

        /// <summary>The price: a wallet and an articule with its count.</summary>
        private static void Cost(Component bindings)
        {
            Part<GeneralMoneyView>(bindings, "_costWallet");
            Part<Item>(SceneBuilder.Get<CustomArticuleMoneyGroup>(bindings, "_costItem"), "_item");
        }

        /// <summary>A child of the view holding T, set in the view's field of that name when it is one (_name): for fields of abstract types.</summary>
        private static T Part<T>(Component view, string field) where T : Component
        {
            var part = ViewBuilder.Build<T>(field.TrimStart('_'), view.transform);
            if (field.StartsWith("_")) SceneBuilder.Set(view, field, part);
            return part;
        }
    }
}
