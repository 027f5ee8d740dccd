using System.Collections.Generic;
using Prividex.Code.Common.UI.Dropdowns.ItemAndText;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.UI.ClanActions;
using Prividex.Code.Modules.UI.Clans;
using Prividex.Code.Modules.UI.ItemAndTextDropdownItemFactory;
using Prividex.Code.Modules.UI.Marriage;
using Prividex.Code.Modules.UI.Clans.ClanStatistics;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// The clans: the launcher (IClans, which the HUD's clans button asks for) and its windows, the clan panel (info,
    /// roster, statistics and clans list tabs) and the grade change dialog; the clan action and marriage windows the chat's context
    /// menu opens; in their plainest form.
    /// </summary>
    internal static class ClansScene
    {
        public static void Build()
        {
            var registry = Boot.Registry;
            (string, object) Convergence = ("convergence", registry);
            SceneBuilder.Add<ClansLauncher>("Clans", Convergence);

            // The panel's parts, built asleep and then put under the panel, as the prefab holds them.
            var info = ViewBuilder.Prefab<ClanInfoContent>("info", Convergence);
            var gradeBar = ViewBuilder.Prefab<ClanRosterMemberGradeBar>("grade");
            var member = ViewBuilder.Prefab<ClanRosterMemberRenderer>("member", Convergence);
            SceneBuilder.Get<TextMeshProUGUI>(member, "nicknameField").text = "Clan.MemberNickname";
            foreach (var action in new[] { "changeGrade", "kick", "quit" })
                SceneBuilder.Get<Button>(member, action + "Button").transform.SetParent(SceneBuilder.Get<GameObject>(member, action + "ButtonRoot").transform, false);
            var roster = ViewBuilder.Prefab<ClanRosterSubContent>("roster", Convergence, ("clanInfo", info),
                ("memberGradeBarPrefab", gradeBar), ("memberBarPrefab", member));

            var header = ViewBuilder.Prefab<ClanStatisticHeaderTitle>("column");
            SceneBuilder.Set(header, "OnSetTitle", Shows(header));
            header.gameObject.AddComponent<Button>().onClick.AddListener(header.TriggerSort);
            var value = ViewBuilder.Prefab<ClanStatisticsEntryValue>("value");
            SceneBuilder.Set(value, "OnSetValueText", Shows(value));
            var entry = ViewBuilder.Prefab<ClanStatisticsEntry>("row", ("valuePrefab", value));
            var result = ViewBuilder.Prefab<ClanStatisticsResultsValue>("value");
            SceneBuilder.Set(result, "OnSetValueText", Shows(result));
            var statistics = ViewBuilder.Prefab<ClanStatisticsSubContent>("statistics", Convergence, ("defaultSortAscending", true),
                ("headerTitlePrefab", header), ("entryPrefab", entry), ("resultsValuePrefab", result));

            // The clans list: a bar per clan (its leader, whom its mail button writes to, and its info button), search and race filters.
            var bar = ViewBuilder.Prefab<ClansListItemRenderer>("clan", ("convergence", registry));
            SceneBuilder.Get<TextMeshProUGUI>(bar, "membersCountField").text = "Clan.ClansListItem_members";
            SceneBuilder.Get<TextMeshProUGUI>(bar, "clanLeaderField").text = "Clan.ClansListItem_leader";
            SceneBuilder.Get<GameObject>(bar, "urlButtonWorkaroundGameObject").AddComponent<Button>().gameObject.AddComponent<Prividex.Code.Modules.OpenUrlWorkaround.OpenUrlButtonWorkaround>();
            SceneBuilder.Get<RawImage>(bar, "clanImage").gameObject.AddComponent<RectTransform>();
            var list = ViewBuilder.Prefab<ClansListContent>("list", ("convergence", registry), ("clansListItemPrefab", bar));
            SceneBuilder.Get<TextMeshProUGUI>(list, "foundCountField").text = "Found: %VALUE%";

            // The tabs: each shows its content, one at a time.
            var tabs = ViewBuilder.Prefab<MyHorizontalLayoutGroup>("tabs");
            var group = tabs.gameObject.AddComponent<TabGroup>();
            var tabsInOrder = new List<Tab>();
            foreach (var content in new Component[] { info, roster, statistics, list })
                tabsInOrder.Add(ViewBuilder.Build<Tab>(content.name + "Tab", tabs.transform,
                    ("tabGroup", group), ("linkActivityWithThese", new List<GameObject> { content.gameObject })));

            var panel = ViewBuilder.Prefab<ClansInstance>("Clans", ("topTabsLayout", tabs), ("tabsInOrder", tabsInOrder),
                ("clanInfoTab", tabsInOrder[0]), ("clanInfo", info), ("clanRoster", roster));
            foreach (var part in new Component[] { tabs, info, roster, statistics, list }) part.transform.SetParent(panel.transform, false);
            Object.DestroyImmediate(list.transform.Find("clansInstance").gameObject);
            SceneBuilder.Set(list, "clansInstance", panel);
            var close = new GameObject("closeButton");
            close.transform.SetParent(panel.transform, false);
            ViewBuilder.CloseButton(close.transform);
            Window(panel, Uis.Clans, UiLayers.Regular);

            var gradeToggle = ViewBuilder.Prefab<ClanToggle>("grade");
            var gradeChange = ViewBuilder.Prefab<ClanMemberGradeChange>("ClanMemberGradeChange", Convergence, ("togglePrefab", gradeToggle));
            SceneBuilder.Get<TextMeshProUGUI>(gradeChange, "messageField").text = "The new grade of %NICK%:";
            // None is chosen until the player picks one.
            SceneBuilder.Get<ToggleGroup>(gradeChange, "toggleGroup").allowSwitchOff = true;
            Window(gradeChange, Uis.ClanMemberGradeChange, UiLayers.Overlay);
            // The chat context menu's clan and marriage actions open their windows.
            (string, object)[] Converged = { ("convergenceScriptableObject", registry), ("registerInConvergence", true) };
            SceneBuilder.Add<ClanActionsLaunchController>("ClanActions", Converged[0], Converged[1], ("chatContextMenuActions", Boot.ChatValues.MenuActions));
            Window(ClanActions(), Uis.ClanActions, UiLayers.Overlay);
            SceneBuilder.Add<MarriageLaunchController>("Marriage", Converged[0], Converged[1],
                ("chatContextMenuActions", Boot.ChatValues.MenuActions), ("marriageUIPrefab", Marriage()));
        }

        /// <summary>The clan action window (invite or dismiss the player of a chat's context menu): a title a mode.</summary>
        private static ClanActionsInstance ClanActions()
        {
            var actions = ViewBuilder.Prefab<ClanActionsInstance>("ClanActions", ("convergenceScriptableObject", Boot.Registry));
            var bindings = SceneBuilder.Get<ClanActionsInstanceBindings>(actions, "bindings");
            foreach (var (mode, title) in new[] { ("Invite", "Invite to the clan:"), ("InviteConfirm", "Join the clan of"), ("Dismiss", "Dismiss from the clan:") })
            {
                var label = new GameObject(mode.ToLowerInvariant() + "Title").AddComponent<TextMeshProUGUI>();
                label.text = title;
                label.transform.SetParent(bindings.transform, false);
                label.transform.SetSiblingIndex(0);
                SceneBuilder.Set(bindings, "activeIn" + mode + "Mode", new List<GameObject> { label.gameObject });
            }
            return actions;
        }

        /// <summary>The marriage window: the partner's nick, the wish and the ring, chosen from a dropdown of the rings.</summary>
        private static MarriageUIMark Marriage()
        {
            var ring = ViewBuilder.Prefab<ItemAndTextDropdownItem>("ring");
            var dropdown = ViewBuilder.Prefab<ItemAndTextDropdown>("itemAndTextDropdown",
                ("dataProvider", ViewBuilder.Prefab<ItemAndTextDropdownDataProvider>("rings", ("data", new List<ItemAndTextDropdownItemData>()))),
                ("itemFactory", ViewBuilder.Prefab<ItemAndTextDropdownItemFactory>("ringsFactory", ("convergenceObject", Boot.Registry), ("itemPrefab", ring))));
            SceneBuilder.Get<GameObject>(dropdown, "itemsContainer").transform.SetParent(SceneBuilder.Get<GameObject>(dropdown, "listRoot").transform, false);
            foreach (var part in new Component[] { SceneBuilder.Get<Component>(dropdown, "dataProvider"), SceneBuilder.Get<Component>(dropdown, "itemFactory") })
                part.transform.SetParent(dropdown.transform, false);
            var bindings = ViewBuilder.Prefab<MarriageBindings>("bindings", ("itemAndTextDropdown", dropdown),
                ("nickname1Field", new GameObject("nickname1Field").AddComponent<TextMeshProUGUI>()));
            var visual = SceneBuilder.Get<GameObject>(bindings, "visualRoot").transform;
            foreach (var part in new[] { "commitButton", "nickname1Field", "nickname2InputField", "wishField", "itemAndTextDropdown" })
                SceneBuilder.Get<Component>(bindings, part).transform.SetParent(visual, false);
            var instance = ViewBuilder.Prefab<MarriageInstance>("instance", ("convergenceScriptableObject", Boot.Registry), ("bindings", bindings));
            bindings.transform.SetParent(instance.transform, false);
            var marriage = ViewBuilder.Prefab<MarriageUIMark>("Marriage", ("ui", Uis.Marriage), ("layer", UiLayers.Regular), ("instance", instance));
            instance.transform.SetParent(marriage.transform, false);
            marriage.gameObject.AddComponent<ViewLocalization>();
            return marriage;
        }

        /// <summary>
        /// A window prefab: its config and localizer on the root, and a place in the UI manager's list. A building's window,
        /// which its launcher opens as the building's game state comes, is persistent: the other windows close after the
        /// reload that brought the player in, and when other windows open; it closes as the state changes again.
        /// </summary>
        internal static void Window(Component prefab, Uis ui, UiLayers layer, bool closeOnGameStateChange = true, bool persistent = false)
        {
            var config = prefab.gameObject.AddComponent<ViewUiConfig>();
            SceneBuilder.Set(config, "ui", ui);
            SceneBuilder.Set(config, "layer", layer);
            SceneBuilder.Set(config, "closeOnGameStateChange", closeOnGameStateChange);
            SceneBuilder.Set(config, "persistent", persistent);
            prefab.gameObject.AddComponent<ViewLocalization>();
            ServicesScene.UiPrefabs.Add(prefab.gameObject);
        }

        /// <summary>An inspector event that shows its text on a label of the object (cloned with it).</summary>
        private static UnityEvent<string> Shows(Component on)
        {
            var label = new GameObject("label").AddComponent<TextMeshProUGUI>();
            label.transform.SetParent(on.transform, false);
            var shows = new UnityEvent<string>();
            shows.AddListener(label.SetText);
            return shows;
        }
    }
}
