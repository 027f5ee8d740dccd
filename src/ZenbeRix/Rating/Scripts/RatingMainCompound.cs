/*
 * Drives a rating screen: Start resolves services and sibling components, registers two pooled
 * prefab types, then asks the data provider for the rating catalogue. When the catalogue arrives,
 * one category tab is built per distinct rating type, and type tabs are built for the active
 * category. Activating a type or period tab blocks the UI and requests that rating's items. The
 * reply fills the description, timers, player row and a virtualized table that keeps only about
 * twenty pooled rows alive, swapping them as the scrollbar moves. HandleUiClose undoes the pool
 * registrations, the type-tab subscription and any running coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Common.Xml;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Object = UnityEngine.Object;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Pool.Abstractions;

namespace ZenbeRix.Rating.Scripts
{
    public class RatingMainCompound : ConvergedMonoBehaviour, IUiCloseHandler
    {
        /// <summary>
        /// Category tabs are instantiated, not pooled, in the order their type first appears in the
        /// data; the tab handlers compare by reference against index 0 and index 1.
        /// </summary>
        private List<Tab> categoryTabs = new List<Tab>();
        /// <summary>
        /// Pooled type tabs for the active category; all are returned to the pool whenever the type
        /// tabs are rebuilt.
        /// </summary>
        private List<Tab> typeTabs = new List<Tab>();
        /// <summary>
        /// Pooled rows currently shown, kept in ascending item Index order so the first and last
        /// entries bound the visible window.
        /// </summary>
        private List<GameObject> ratingItems = new List<GameObject>();

        private IRawLocalizationDataProvider localization;
        private IPool pool;

        private RatingBindings bindings;
        private RatingMainDataProvider dataProvider;

        private RatingXmlStructures.RatingDataRoot ratingData;
        private RatingXmlStructures.Rating currentRating;
        private RatingXmlStructures.RatingItems currentRatingItems;
        /// <summary>
        /// Seconds left until the current rating expires; SetTimer decrements it once per second.
        /// </summary>
        private long timeLeft;

        /// <summary>
        /// Pool keys under which the type-tab and row prefabs are registered.
        /// </summary>
        private const string ratingTypeTabId = "ratingTypeTabId";
        private const string ratingItemId = "ratingItemId";

        /// <summary>
        /// Services and bindings must be resolved before the pool registrations that use them, and
        /// LoadRatings comes last because its callback relies on all of them.
        /// </summary>
        void Start()
        {
            // Resolve services
            localization = Convergence.Ask<IRawLocalizationDataProvider>();
            pool = Convergence.Ask<IPool>();

            //Resolve components
            bindings = GetComponent<RatingBindings>();
            dataProvider = GetComponent<RatingMainDataProvider>();

            // Register in pool
            if (!pool.IsPrefabTypeRegistered(ratingTypeTabId))
                pool.RegisterPrefabType(ratingTypeTabId, bindings.TypeTab.gameObject);

            if (!pool.IsPrefabTypeRegistered(ratingItemId))
                pool.RegisterPrefabType(ratingItemId, bindings.RatingItem);

            //Load rating data
            dataProvider.LoadRatings(OnRatingsLoaded);
        }

        /// <summary>
        /// Returns early if Start never ran, since bindings or pool would still be null.
        /// </summary>
        public void HandleUiClose()
        {
            if (bindings == null || pool == null)
                return;

            bindings.TypeTabGroup.OnTabActivation -= OnTypeTabActivation;

            if (pool.IsPrefabTypeRegistered(ratingTypeTabId))
                pool.UnregisterPrefabType(ratingTypeTabId);

            if (pool.IsPrefabTypeRegistered(ratingItemId))
                pool.UnregisterPrefabType(ratingItemId);

            // Ends a running SetTimer countdown.
            StopAllCoroutines();
        }

        private void OnRatingsLoaded(RatingXmlStructures.RatingDataRoot data)
        {
            // Unity's overloaded == is true for a destroyed component, so a reply that arrives
            // after the screen is gone is ignored.
            if (this == null)
                return;

            ratingData = data;

            UpdateView();
            // The container's scale is set to one only after the whole view has been filled.
            bindings.CommonContainer.GetComponent<RectTransform>().localScale = Vector3.one;
        }

        private void UpdateView()
        {
            if (this == null || gameObject == null)
                return;

            //Title
            bindings.Title.text = localization.GetLocalizedString("Ratings.Header").ToUpper();

            //Create Category Tabs
            List<string> categories = new List<string>();

            // Collects distinct types in order of first appearance; for example, ratings typed
            // user, clan, user give the categories [user, clan].
            foreach (var rating in ratingData.Rating)
                if (categories.IndexOf(rating.Type) < 0)
                    categories.Add(rating.Type);

            foreach (var category in categories)
            {
                var tab = Instantiate(bindings.CategoryTab, bindings.CategoryTabGroup.transform);

                // Only "user" and "clan" get a label; any other type still gets a tab, but Set is
                // never called on it.
                switch (category)
                {
                    case "user":
                        tab.GetComponent<RatingCategoryTabCompound>().Set(
                            localization.GetLocalizedString("Ratings.players").ToUpper(),
                            bindings.CategoryTabGroup
                        );
                        break;

                    case "clan":
                        tab.GetComponent<RatingCategoryTabCompound>().Set(
                            localization.GetLocalizedString("Ratings.clans").ToUpper(),
                            bindings.CategoryTabGroup
                        );
                        break;
                }

                categoryTabs.Add(tab);
            }

            //Compact tabs
            LayoutRebuilder.ForceRebuildLayoutImmediate(bindings.CategoryTabGroup.GetComponent<RectTransform>());
            bindings.CategoryTabGroup.GetComponent<MyHorizontalLayoutGroup>().enabled = false;

            //Activate 1st tab
            categoryTabs[0].Activate(false);

            bindings.CategoryTabGroup.OnTabActivation += OnCategoryTabActivation;
            bindings.PeriodTabGroup.OnTabActivation += OnPeriodTabActivation;

            //Update period tabs
            bindings.CurrentPeriodTabLabel.text = localization.GetLocalizedString("Ratings.current_period");
            bindings.LastPeriodTabLabel.text = localization.GetLocalizedString("Ratings.last_period");

            //Update type tabs
            UpdateTypeTabsView(bindings.CategoryTabGroup.CurrentlyActiveTab);

            //Description
            bindings.TimeLeftLabel.text = localization.GetLocalizedString("Ratings.data_time_left");
            bindings.TimeUpdatedLabel.text = localization.GetLocalizedString("Ratings.data_time_updated");

            //Rating table
            bindings.RatingHeaderNum.text = localization.GetLocalizedString("Ratings.table_header_number");
            bindings.RatingHeaderRace.text = localization.GetLocalizedString("Ratings.table_header_race");
            bindings.RatingHeaderNick.text = localization.GetLocalizedString("Ratings.table_header_name");
            // Clearing before adding keeps repeated calls from stacking scroll handlers.
            bindings.RatingScrollView.verticalScrollbar.onValueChanged.RemoveAllListeners();
            bindings.RatingScrollView.verticalScrollbar.onValueChanged.AddListener(OnRatingScrollbarValueChanged);

            // Static assignment, shared by every RatingItemCompound.
            RatingItemCompound.DataProvider = dataProvider;
        }

        /// <summary>
        /// A scrollbar value of 1 is the top. The offset is the overflow times (1 − value): content
        /// 2000, viewport 500 and value 0.6 give 600. With a row height of 50, 600/50 − 5 gives a
        /// window starting at 7, so rows 7..26 are shown. For 25 items, 7+19 ≥ 25, so the start is
        /// clamped to 25−1−19 = 5 and the window becomes 5..24.
        /// </summary>
        private void OnRatingScrollbarValueChanged(float value)
        {
            if (currentRatingItems == null)
                return;

            float height =
                (bindings.RatingContent.GetComponent<RectTransform>().rect.height - bindings.RatingScrollView.GetComponent<RectTransform>().rect.height) * (1f - value);

            var contentPos = bindings.RatingContent.GetComponent<RectTransform>().localPosition;
            // Clamps the content offset so it never exceeds the overflow.
            contentPos.y = Math.Min(height, bindings.RatingContent.GetComponent<RectTransform>().rect.height - bindings.RatingScrollView.GetComponent<RectTransform>().rect.height);
            bindings.RatingContent.GetComponent<RectTransform>().localPosition = contentPos;

            // With twenty items or fewer, UpdateItemsList already created every row.
            if (currentRatingItems.Items.Count <= 20) //no updating
                return;

            // Convert.ToInt32 rounds to the nearest integer; the −5 keeps a few rows above the
            // visible area.
            int startRange = Math.Max(0, Convert.ToInt32(height / bindings.RatingItem.GetComponent<RectTransform>().rect.height) - 5);
            if (startRange + 19 >= currentRatingItems.Items.Count)
                startRange = currentRatingItems.Items.Count - 1 - 19;

            UpdateItemsInItemsList(startRange, startRange + 19);
        }

        /// <summary>
        /// Item Index is 1-based, so a row's position is Index−1. Rows outside [startRange,
        /// endRange] are trimmed from both ends back to the pool, and then the gaps are filled. For
        /// example, showing positions 5..24 with a new range of 7..26 removes 5 and 6 and appends
        /// 25 and 26.
        /// </summary>
        private void UpdateItemsInItemsList(int startRange, int endRange)
        {
            while (ratingItems.Count > 0 && ratingItems[0].GetComponent<RatingItemCompound>().Index - 1 < startRange)
            {
                pool.CollectGameObjectToPool(ratingItems[0]);
                ratingItems.RemoveAt(0);
            }

            while (ratingItems.Count > 0 && ratingItems[ratingItems.Count - 1].GetComponent<RatingItemCompound>().Index - 1 > endRange)
            {
                pool.CollectGameObjectToPool(ratingItems[ratingItems.Count - 1]);
                ratingItems.RemoveAt(ratingItems.Count - 1);
            }

            // After a large jump no row overlaps the new range, so the whole range is recreated.
            if (ratingItems.Count == 0)
            {
                for (int i = startRange; i <= endRange; ++i)
                    AddRatingItemToList(currentRatingItems.Items[i]);

                return;
            }

            //First condition: to insert items item to start of collection
            for (int i = ratingItems[0].GetComponent<RatingItemCompound>().Index - 2; i >= startRange; --i)
                AddRatingItemToList(currentRatingItems.Items[i], false);

            //Second condition: to insert items item to end of collection
            for (int i = ratingItems[ratingItems.Count - 1].GetComponent<RatingItemCompound>().Index; i <= endRange; ++i)
                AddRatingItemToList(currentRatingItems.Items[i]);
        }

        /// <summary>
        /// User ratings show the nick with the level in brackets and the Uid. Other types show the
        /// title, the clan icon and the Cid.
        /// </summary>
        private void AddRatingItemToList(RatingXmlStructures.Item item, bool toEnd = true)
        {
            int index = item.Index;
            string title = currentRating.Type == "user" ? item.Nick + string.Format(" [{0}]", item.Level) : item.Title;
            long value = item.Value;
            int race = item.Race;
            string clanIcon = currentRating.Type == "user" ? null : item.ClanIcon;
            long ownerId = currentRating.Type == "user" ? item.Uid : item.Cid;

            var go = pool.TakeFromPool(ratingItemId, bindings.RatingContent.transform);
            // Placement is absolute and independent of list order: with a row height of 40, Index
            // 3 sits at y = −80.
            go.GetComponent<RectTransform>().localPosition =
                    new Vector3(2, -((index - 1) * bindings.RatingItem.GetComponent<RectTransform>().rect.height), 0);
            go.GetComponent<RatingItemCompound>().Set(index, title, value, race, clanIcon, ownerId);
            // Even indexes get a background, which gives alternating stripes.
            go.GetComponent<RatingItemCompound>().SetBgVisible(index % 2 == 0);

            if (toEnd) ratingItems.Add(go);
            else ratingItems.Insert(0, go);
        }

        /// <summary>
        /// The layout group and the fitter are enabled so new tabs lay out. The handler is detached
        /// while tabs are recycled and the first is activated, and it is reattached before the
        /// single explicit load below.
        /// </summary>
        private void UpdateTypeTabsView(Tab categoryTab)
        {
            //Compact type tabs
            bindings.TypeTabGroup.GetComponent<MyVerticalLayoutGroup>().enabled = true;
            bindings.TypeTabGroup.GetComponent<ContentSizeFitter>().enabled = true;

            //Create Type Tabs
            bindings.TypeTabGroup.OnTabActivation -= OnTypeTabActivation;
            typeTabs.ForEach(tab => pool.CollectGameObjectToPool(tab.gameObject));
            typeTabs.Clear();

            foreach (var rating in ratingData.Rating)
            {
                // The first category tab lists only "user" ratings and the second only "clan"
                // ones.
                if (ReferenceEquals(categoryTab, categoryTabs[0]) && rating.Type != "user") continue;
                if (categoryTabs.Count > 1 && ReferenceEquals(categoryTab, categoryTabs[1]) && rating.Type != "clan") continue;

                // Registration is checked again because HandleUiClose can unregister the type.
                if (!pool.IsPrefabTypeRegistered(ratingTypeTabId))
                    pool.RegisterPrefabType(ratingTypeTabId, bindings.TypeTab.gameObject);

                var tab = pool.TakeFromPool(ratingTypeTabId, bindings.TypeTabGroup.transform);

                tab.GetComponent<RatingTypeTabCompound>().Set(rating.Title, bindings.TypeTabGroup);
                if (typeTabs.Count == 0) tab.GetComponent<Tab>().Activate(true);

                typeTabs.Add(tab.GetComponent<Tab>());
            }

            //Compact tabs
            LayoutRebuilder.ForceRebuildLayoutImmediate(bindings.TypeTabGroup.GetComponent<RectTransform>());
            bindings.TypeTabGroup.GetComponent<MyVerticalLayoutGroup>().enabled = false;

            bindings.TypeTabGroup.OnTabActivation += OnTypeTabActivation;

            // Requires at least one matching rating, because typeTabs[0] is read here.
            OnTypeTabActivation(typeTabs[0]);

            //HACK
            var height = bindings.TypeTabGroup.GetComponent<RectTransform>().rect.height;
            bindings.TypeTabGroup.GetComponent<ContentSizeFitter>().enabled = false;
            bindings.TypeTabGroup.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(
                    RectTransform.Axis.Vertical,
                    height
                );
        }

        /// <summary>
        /// The player row is filled first with −1 placeholders so it shows even when the rating has
        /// no items. It is then refilled with the player's real index and value, or −1 if the
        /// player is absent.
        /// </summary>
        private void UpdateItemsList()
        {
            //Clear a previously shown list
            ratingItems.ForEach(go => pool.CollectGameObjectToPool(go));
            ratingItems.Clear();

            var player = Convergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel();

            //Fill rating of player
            bindings.PlayerRatingItem.GetComponent<RatingItemCompound>().Set(
                    -1, //index
                    currentRating.Type == "user" ? player.Nickname + string.Format(" [{0}]", player.Level) : player.ClanName, //nick || clan title
                    -1L, //value
                    (int)player.Race, //race
                    currentRating.Type == "user" ? null : player.ClanImagePath, //clanIcon
                    -1L //ownerId
                );

            //Fill items list
            currentRatingItems = currentRating.Items;
            if (currentRatingItems == null)
                return;

            // The player's entry is matched by Uid for user ratings and by ClanId against Cid
            // otherwise.
            RatingXmlStructures.Item item = (currentRating.Type == "user") ? 
                currentRatingItems.Items.Find(entry => entry.Uid == player.PlayerId) : 
                currentRatingItems.Items.Find(entry => entry.Cid == player.ClanId);

            int index = (item == null) ? -1 : item.Index;
            string title = (currentRating.Type == "user") ? player.Nickname + string.Format(" [{0}]", player.Level) : player.ClanName;
            long value = (item == null) ? -1L : item.Value;
            int race = (int)player.Race;
            string clanIcon = (currentRating.Type == "user") ? null : player.ClanImagePath;

            bindings.PlayerRatingItem.GetComponent<RatingItemCompound>().Set(index, title, value, race, clanIcon, -1L);

            //Make place for populating a big amount of items in future
            bindings.RatingContent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(
                    RectTransform.Axis.Vertical,
                    currentRatingItems.Items.Count * bindings.RatingItem.GetComponent<RectTransform>().rect.height
                );

            int lastIndexToBeDisplayed = Math.Min(20, currentRatingItems.Items.Count);
            for (int i = 0; i < lastIndexToBeDisplayed; ++i)
            {
                AddRatingItemToList(currentRatingItems.Items[i]);
            }

            // Returns the list to the top.
            bindings.RatingScrollView.verticalScrollbar.value = 1f;
        }

        /// <summary>
        /// The type tabs are rebuilt from CurrentlyActiveTab rather than from the argument.
        /// </summary>
        private void OnCategoryTabActivation(Tab tab)
        {
            if (ReferenceEquals(tab, categoryTabs[0]))
                bindings.RatingHeaderNick.text = localization.GetLocalizedString("Ratings.table_header_name");
            else if (ReferenceEquals(tab, categoryTabs[1]))
                bindings.RatingHeaderNick.text = localization.GetLocalizedString("Ratings.сlan");

            UpdateTypeTabsView(bindings.CategoryTabGroup.CurrentlyActiveTab);
        }

        /// <summary>
        /// A period change reloads the active type for the new period.
        /// </summary>
        private void OnPeriodTabActivation(Tab tab)
        {
            OnTypeTabActivation(bindings.TypeTabGroup.CurrentlyActiveTab);
        }

        /// <summary>
        /// The UI stays blocked until OnItemsListLoaded unblocks it. The rating is the first one
        /// whose Title equals the tab's title, and isLast is true whenever the active period tab is
        /// not the current-period tab.
        /// </summary>
        private void OnTypeTabActivation(Tab tab)
        {
            Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.BlockUI());

            var targetRating = ratingData.Rating.Find(rating => rating.Title == tab.GetComponent<RatingTypeTabCompound>().Title);

            bool isLast = !ReferenceEquals(bindings.PeriodTabGroup.CurrentlyActiveTab, bindings.CurrentPeriodTab);

            dataProvider.LoadRatingItems(targetRating.Id, isLast, OnItemsListLoaded);
        }

        /// <summary>
        /// Replaces &lt;br&gt; with newlines and turns each anchor into TextMeshPro tags. For
        /// example, &lt;a href="X"&gt;Y&lt;/a&gt; becomes
        /// &lt;u&gt;&lt;color="blue"&gt;&lt;link="X"&gt;Y&lt;/link&gt;&lt;/color&gt;&lt;/u&gt;.
        /// </summary>
        private void OnItemsListLoaded(RatingXmlStructures.RatingItemsDataRoot data)
        {
            if (this == null || gameObject == null)
                return;

            currentRating = data.Rating;
            

            //Rating description
            bindings.RatingDescriptionGroup.GetComponent<MyVerticalLayoutGroup>().enabled = true;
            bindings.RatingDescriptionGroup.GetComponent<LayoutElement>().minHeight = 0;

            string description = currentRating.Description;

            description = description.Replace("<br>", "\n");
            int leftIndex = description.IndexOf("<a href=\"");
            int safeCount = 0;
            while (leftIndex >= 0)
            {
                // The offset 9 is the length of <a href=", and 2 is the length of ">.
                int urlStart = (description.IndexOf("<a href=\"", leftIndex) + 9);
                int urlEnd = (description.IndexOf("\">", leftIndex));
                int linkStart = (description.IndexOf("\">", leftIndex) + 2);
                int linkEnd = (description.IndexOf("</a>", leftIndex));

                var url = description.Substring(urlStart, urlEnd - urlStart);
                var link = description.Substring(linkStart, linkEnd - linkStart);

                description = description.Replace("<a href=\"" + url + "\">" + link + "</a>", "<u><color=\"blue\"><link=\"" + url + "\">" + link + "</link></color></u>");

                leftIndex = description.IndexOf("<a href=\"");
                safeCount++;
                // Each pass searches from the start again, and the loop stops after at most 11
                // conversions.
                if (safeCount > 10)
                {
                    break;
                }
            }

            bindings.RatingDescription.text = description;

            string timerString = "";

            // Stops the previous countdown before a new one may start.
            StopAllCoroutines();

            // The time block is hidden when neither an expiry nor a last-update time is given.
            if (currentRating.Expire <= 0 && string.IsNullOrEmpty(currentRating.LastUpdate))
                bindings.RatingDescriptionTimeGO.SetActive(false);
            else
            {
                bindings.RatingDescriptionTimeGO.SetActive(true);
                if (currentRating.Expire > 0)
                {
                    timeLeft = currentRating.Expire;
                    // Days, hours and minutes are omitted when zero, and seconds appear only under
                    // one day. For example, 3725 seconds gives 1 hour, 2 minutes and 5 seconds,
                    // while 90061 seconds shows no seconds.
                    TimeSpan timespan = TimeSpan.FromSeconds(timeLeft);

                    if (timespan.Days > 0) timerString += timespan.Days.ToString() + localization.GetLocalizedString("hint.expire_days") + " ";
                    if (timespan.Hours > 0) timerString += timespan.Hours.ToString() + localization.GetLocalizedString("hint.expire_hours2") + " ";
                    if (timespan.Minutes > 0) timerString += timespan.Minutes.ToString() + localization.GetLocalizedString("hint.expire_minutes2") + " ";
                    if (timespan.Days == 0) timerString += timespan.Seconds.ToString() + " " + localization.GetLocalizedString("formManager.time_second") + ".";
                    bindings.TimeLeftValue.text = timerString;

                    // Unity cannot start a coroutine on an inactive object, so the countdown
                    // starts only when the GameObject is active.
                    if (gameObject.activeSelf) StartCoroutine(SetTimer());
                    bindings.TimeLeftGO.SetActive(true);
                }
                else bindings.TimeLeftGO.SetActive(false);

                if (!string.IsNullOrEmpty(currentRating.LastUpdate))
                {
                    timerString = "";
                    // LastUpdate holds Unix seconds as text. It is shown in local time as a
                    // zero-padded day, the month taken from a comma-separated localized list at
                    // Month−1, and the year.
                    DateTimeOffset time = DateTimeOffset.FromUnixTimeSeconds(Convert.ToInt64(currentRating.LastUpdate));
                    var datetime = time.LocalDateTime;

                    timerString += datetime.Day < 10 ? "0" + datetime.Day.ToString() + " " : datetime.Day.ToString() + " ";
                    timerString += localization.GetLocalizedString("rssNews.months").Split(',')[datetime.Month - 1] + " ";
                    timerString += datetime.Year.ToString() + " " + localization.GetLocalizedString("formManager.time_year") + ".";

                    bindings.TimeUpdatedValue.text = timerString;

                    bindings.TimeUpdatedGO.SetActive(true);
                }
                else bindings.TimeUpdatedGO.SetActive(false);
            }

            bindings.RatingHeaderValue.text = currentRating.ScoreName;

            // Must run after currentRating is set, since it reads it.
            UpdateItemsList();

            Convergence.AskAll<IUIBlocker>().ForEach(
                responder => responder.UnblockUI()
            );
        }

        /// <summary>
        /// Each second, decrements timeLeft and reformats it the same way as OnItemsListLoaded. On
        /// the first text change while the description layout is active, it pins the group's
        /// minHeight to its current height and disables the layout, so the ticking label does not
        /// resize it. The loop ends when timeLeft reaches zero.
        /// </summary>
        IEnumerator SetTimer()
        {
            while (timeLeft > 0)
            {
                yield return new WaitForSeconds(1.0f);
                timeLeft--;
                TimeSpan timespan = TimeSpan.FromSeconds(timeLeft);

                string timeString = "";
                if (timespan.Days > 0) timeString += timespan.Days.ToString() + localization.GetLocalizedString("hint.expire_days") + " ";
                if (timespan.Hours > 0) timeString += timespan.Hours.ToString() + localization.GetLocalizedString("hint.expire_hours2") + " ";
                if (timespan.Minutes > 0) timeString += timespan.Minutes.ToString() + localization.GetLocalizedString("hint.expire_minutes2") + " ";
                if (timespan.Days == 0) timeString += timespan.Seconds.ToString() + " " + localization.GetLocalizedString("formManager.time_second") + ".";

                if (bindings.TimeLeftValue.text != timeString && bindings.RatingDescriptionGroup.GetComponent<MyVerticalLayoutGroup>().enabled)
                {
                    bindings.RatingDescriptionGroup.GetComponent<LayoutElement>().minHeight = bindings.RatingDescriptionGroup.GetComponent<RectTransform>().rect.height;
                    bindings.RatingDescriptionGroup.GetComponent<MyVerticalLayoutGroup>().enabled = false;
                }

                bindings.TimeLeftValue.text = timeString;
            }

            if (timeLeft <= 0)
            {
                StopCoroutine(SetTimer());
            }
        }

    }
}
