/*
 * Drives small UI helper components in a test scene and checks what each one does: a copy button
 * filling the clipboard, a link button recording opened links, a chat command requesting a page
 * from a local server, autoscroll keeping a scroll view at the bottom, a pooled dropdown and the
 * notification settings screen. Each test builds its objects with SceneBuilder or plain
 * GameObjects, boots the game with fakes where needed, then advances frames or sends click
 * commands before asserting. The two private helpers hang child objects under a parent and make an
 * inactive holder for prefabs. The nested Setting and Group classes are in-memory models fed to
 * the notification screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.UI.Autoscroll;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.UI.Dropdowns.ItemAndText;
using Prividex.Code.Modules.ChatCommands.Abstractions;
using Prividex.Code.Modules.CopyToClipboardWorkaround;
using Prividex.Code.Modules.CopyToClipboardWorkaround.Abstractions;
using Prividex.Code.Modules.NotificationsSettings.Abstractions;
using Prividex.Code.Modules.OpenUrlWorkaround;
using Prividex.Code.Modules.UI.ItemAndTextDropdownItemFactory;
using Prividex.Code.Modules.UI.NotificationsSettings;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Helpers
{
    public class UiHelpersTests : GameTest
    {
        /// <summary>
        /// Creates a GameObject with the given name and parents it under parent without keeping
        /// world position (the false argument). It returns the T component added to it and is used
        /// to hang viewports, contents, labels and buttons under other test objects.
        /// </summary>
        private static T Child<T>(Component parent, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child.AddComponent<T>();
        }

        /// <summary>
        /// Returns a deactivated holder, so anything created under it as a prefab starts in an
        /// inactive hierarchy.
        /// </summary>
        private static GameObject Prefabs()
        {
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            return holder;
        }

        [Fact]
        public void CopyButtonCopiesTheTextOfThePressOnlyWhenInteractable()
        {
            var button = SceneBuilder.Add<Button>("Copy");
            button.gameObject.AddComponent<CopyToClipboardButtonWorkaround>();
            var text = "item #1";
            // The text is handed over as a lambda over the captured local, so reassigning text
            // below changes what a later copy would produce.
            button.GetComponent<ICopyToClipboardButtonWorkaround>().Setup(() => text);
            Frames(1);
            EngineLoop.Command("click Copy");
            Frames(1);
            Assert.Equal("item #1", GUIUtility.systemCopyBuffer);
            // The button is now non-interactable and the text changed. The buffer still holding
            // item #1 after the click shows the second click copied nothing.
            button.interactable = false;
            text = "item #2";
            EngineLoop.Command("click Copy");
            Frames(1);
            Assert.Equal("item #1", GUIUtility.systemCopyBuffer);
        }

        [Fact]
        public void UrlButtonOpensItsLinkUntilCleared()
        {
            // OpenedUrls is static, so it is emptied first. The final assertion then expects
            // exactly the one link opened before Clear.
            Application.OpenedUrls.Clear();
            var button = SceneBuilder.Add<Button>("Link");
            var link = button.gameObject.AddComponent<OpenUrlButtonWorkaround>();
            link.SetUrl("http://127.0.0.1/forum", "_blank");
            Frames(1);
            Command("click Link");
            // After Clear the second click must open nothing, so the list keeps a single entry.
            link.Clear();
            Command("click Link");
            Assert.Equal(new[] { "http://127.0.0.1/forum" }, Application.OpenedUrls);
        }

        [Fact]
        public void OpenUrlChatCommandRequestsTheMainHostPage()
        {
            // The server's handler returns an empty string for any request. The fake host provider
            // points GetMainHostUrl at it, so the responder's request lands there.
            using var server = new LocalServer(_ => "");
            var host = Fake<IMainHostNameProvider>.Ready(("GetMainHostUrl", _ => server.Url));
            var registry = BootGame(host);
            registry.Ask<IOpenUrlChatCommandResponder>().RespondToOpenUrlChatCommand("news.php?id=7");
            RunUntil(() => server.Requests.Count == 1);
            // The relative link is resolved against the host URL, so news.php?id=7 arrives as the
            // path /news.php?id=7.
            Assert.Equal("/news.php?id=7", server.Requests.Single().PathAndQuery);
        }

        [Fact]
        public void AutoscrollFollowsGrowingContentUntilTheUserScrollsUp()
        {
            var registry = BootGame();
            var scroll = SceneBuilder.Add<ScrollRect>("Scroll");
            scroll.viewport = Child<RectTransform>(scroll, "Viewport");
            scroll.content = Child<RectTransform>(scroll.viewport, "Content");
            // The viewport is 200 high and the content 50, so at first the content fits and there
            // is nothing to scroll.
            scroll.viewport.sizeDelta = new Vector2(100, 200);
            scroll.content.sizeDelta = new Vector2(100, 50);
            // Autoscroll gets the booted registry and the scroll view through named serialized
            // fields.
            SceneBuilder.Add<Autoscroll>("Autoscroll", ("convergenceScriptableObject", registry), ("scrollRect", scroll));
            Frames(1);
            // Content of 300 is taller than the 200 viewport, and the view must sit at the bottom,
            // which is vertical position 0.
            scroll.content.sizeDelta = new Vector2(100, 300);
            Frames(1);
            Assert.Equal(0f, scroll.verticalNormalizedPosition);
            // Setting 0.6 stands for the user scrolling up. When the content then grows to 400 the
            // position must stay 0.6, so autoscroll has stopped following.
            scroll.verticalNormalizedPosition = 0.6f;
            scroll.content.sizeDelta = new Vector2(100, 400);
            Frames(1);
            Assert.Equal(0.6f, scroll.verticalNormalizedPosition);
        }

        [Fact]
        public void DropdownShowsEntriesFromThePoolAndSelectsTheClickedOne()
        {
            var registry = BootGame();
            // The item prefab sits under the inactive holder. Its text and button fields are wired
            // to children made here.
            var itemPrefab = SceneBuilder.Add<ItemAndTextDropdownItem>("Item", Prefabs().transform);
            SceneBuilder.Set(itemPrefab, "text", Child<TextMeshProUGUI>(itemPrefab, "Text"));
            SceneBuilder.Set(itemPrefab, "button", Child<Button>(itemPrefab, "Button"));
            var factory = SceneBuilder.Add<ItemAndTextDropdownItemFactory>("Factory", ("convergenceObject", registry), ("itemPrefab", itemPrefab));
            var toggle = SceneBuilder.Add<Button>("Toggle");
            var list = new GameObject("List");
            var headerText = new GameObject("HeaderText").AddComponent<TextMeshProUGUI>();
            // List serves as both the root that is shown or hidden and the items container.
            // Opening and closing are read from list.activeSelf, and the items are found under it.
            // The data provider starts empty.
            var dropdown = SceneBuilder.Add<ItemAndTextDropdown>("Dropdown", ("toggleButton", toggle), ("listRoot", list), ("itemsContainer", list),
                ("headerItem", SceneBuilder.Add<ItemAndTextDropdownItem>("Header", ("text", headerText))),
                ("dataProvider", SceneBuilder.Add<ItemAndTextDropdownDataProvider>("Data", ("data", new List<ItemAndTextDropdownItemData>()))),
                ("itemFactory", factory));
            var changes = new List<string>();
            dropdown.OnValueChange += data => changes.Add(data.Text);
            var ringA = new ItemAndTextDropdownItemData { Text = "Ring A" };
            var ringB = new ItemAndTextDropdownItemData { Text = "Ring B" };
            // Two entries must yield two items under the list, labelled in the same order.
            dropdown.DataProvider.SetItemsData(new List<ItemAndTextDropdownItemData> { ringA, ringB });
            var items = list.GetComponentsInChildren<ItemAndTextDropdownItem>(true);
            Assert.Equal(new[] { "Ring A", "Ring B" }, items.Select(i => i.GetComponentInChildren<TextMeshProUGUI>(true).text));

            // Toggling opens the list. Clicking the second item selects Ring B, writes its text
            // into the header and closes the list.
            toggle.onClick.Invoke();
            Assert.True(list.activeSelf);
            items[1].GetComponentInChildren<Button>().onClick.Invoke();
            Assert.Same(ringB, dropdown.GetSelected());
            Assert.Equal("Ring B", headerText.text);
            Assert.False(list.activeSelf);

            // With one entry the list must hold a single item, and it must be one of the two made
            // earlier. That shows the pool reused an item rather than creating a new one.
            var ringC = new ItemAndTextDropdownItemData { Text = "Ring C" };
            dropdown.DataProvider.SetItemsData(new List<ItemAndTextDropdownItemData> { ringC });
            var reused = list.GetComponentsInChildren<ItemAndTextDropdownItem>(true).Single();
            Assert.Contains(reused, items);
            reused.GetComponentInChildren<Button>(true).onClick.Invoke();
            // OnValueChange fired once per click, so the log holds both selections in order.
            Assert.Equal(new[] { "Ring B", "Ring C" }, changes);
        }

        /// <summary>
        /// Setting's IsEnabled setter raises OnEnableChange on every assignment, even when the
        /// value is unchanged. The group test flips Drops through it and expects the group state to
        /// follow.
        /// </summary>
        private class Setting : INotificationSettingModel
        {
            private bool enabled;
            public string Name { get; set; }
            public bool IsEnabled { get => enabled; set { enabled = value; OnEnableChange?.Invoke(); } }
            public event Action OnEnableChange;
        }

        private class Group : INotificationsSettingsGroupModel
        {
            public string Title { get; set; }
            public List<INotificationSettingModel> Settings { get; set; }
        }

        [Fact]
        public void NotificationSettingsShowTheGroupsAndTheGroupSwitchFollowsItsSettings()
        {
            // shown gathers each title, name and on/off value the prefabs' events report, in
            // firing order. groupStates gathers each group switch state.
            var shown = new List<string>();
            var groupStates = new List<bool>();
            // With Drops on and Buffs off, the group switch is expected to report false at first.
            var drops = new Setting { Name = "Drops", IsEnabled = true };
            var buffs = new Setting { Name = "Buffs" };
            var groups = new List<INotificationsSettingsGroupModel> { new Group { Title = "Effects", Settings = new List<INotificationSettingModel> { drops, buffs } } };
            var model = Fake<INotificationsSettingsModel>.Of(("GetAllGroupsModels", _ => groups));
            // IsReady answers true at once, so the screen can build its groups within the first
            // frame.
            BootGame(Fake<INotificationsSettingsModelProvider>.Of(("IsReady", _ => true), ("GetModel", _ => model)), Fake<IGlobalPreloader>.Of());

            var prefabs = Prefabs().transform;
            var onName = new UnityEvent<string>();
            onName.AddListener(shown.Add);
            var onEnabled = new UnityEvent<bool>();
            onEnabled.AddListener(on => shown.Add(on ? "on" : "off"));
            // The setting and group prefabs publish what they display through UnityEvents. The
            // test reads the display by listening to them, not through text components.
            var settingPrefab = SceneBuilder.Add<NotificationSetting>("Setting", prefabs, ("OnSetName", onName), ("OnSetEnabled", onEnabled));
            var onTitle = new UnityEvent<string>();
            onTitle.AddListener(shown.Add);
            var onGroupState = new UnityEvent<bool>();
            onGroupState.AddListener(groupStates.Add);
            var groupPrefab = SceneBuilder.Add<NotificationsSettingsGroup>("Group", prefabs, ("OnSetTitle", onTitle), ("settingPrefab", settingPrefab),
                ("OnEnabledStateChange", onGroupState));
            // The group prefab gets a child container that its setting rows go into.
            SceneBuilder.Set(groupPrefab, "settingsContainer", Child<RectTransform>(groupPrefab, "Settings"));
            var screen = SceneBuilder.Add<NotificationsSettings>("Notifications", ("groupPrefab", groupPrefab), ("groupsContainer", new GameObject("Groups").transform));
            Frames(1);
            // Expected order: the group title first, then each setting's name followed by its
            // state.
            Assert.Equal(new[] { "Effects", "Drops", "on", "Buffs", "off" }, shown);
            Assert.Equal(new[] { false }, groupStates);

            var group = GameObject.Find("Groups").GetComponentInChildren<NotificationsSettingsGroup>();
            // Switching the whole group on must also turn Buffs on and report true. Turning Drops
            // off afterwards must bring the group state back to false.
            group.SetChildrenEnabledState(true);
            Assert.True(buffs.IsEnabled);
            Assert.True(groupStates.Last());
            drops.IsEnabled = false;
            Assert.False(groupStates.Last());
        }

        [Fact]
        public void NotificationSettingsHiddenWhileLoadingLiftTheBlockerAndWaitAgainWhenShown()
        {
            // ready is captured by the IsReady lambda, so flipping it later changes what the
            // provider reports.
            var ready = false;
            var model = Fake<INotificationsSettingsModel>.Of(("GetAllGroupsModels", _ => new List<INotificationsSettingsGroupModel>()));
            // The preloader fake hands back its call log as blocker.
            BootGame(Fake<INotificationsSettingsModelProvider>.Of(("IsReady", _ => ready), ("GetModel", _ => model)), Fake<IGlobalPreloader>.Of(out var blocker));
            var screen = SceneBuilder.Add<NotificationsSettings>("Notifications", ("groupsContainer", new GameObject("Groups").transform));
            // While not ready the screen calls LoadBegin, and hiding it must call LoadEnd so the
            // blocker is lifted.
            Frames(2);
            screen.gameObject.SetActive(false);
            Assert.Equal(new[] { "LoadBegin", "LoadEnd" }, blocker.Calls);
            ready = true;
            // Shown again, now ready, the screen must begin and end a second load, so the log
            // holds the pair twice.
            screen.gameObject.SetActive(true);
            Frames(1);
            Assert.Equal(new[] { "LoadBegin", "LoadEnd", "LoadBegin", "LoadEnd" }, blocker.Calls);
        }
    }
}
