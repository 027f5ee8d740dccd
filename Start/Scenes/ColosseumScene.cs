/*
 * Builds the colosseum, dark vaults and tower window and registers the launcher that opens it.
 * Build creates the whole window once, through Window, and hands it to the launcher as its prefab.
 * Window sets up the shared frame. It then asks Colosseum, DarkVaults and Tower for one content
 * object each under the window. Mode tags each content, and the tags go into the window's mode
 * list. Fields are set by name through SceneBuilder and ViewBuilder.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.UI;
using Prividex.Code.Modules.UI.ColosseumEtc;
using Prividex.Code.Modules.UI.ColosseumEtc.Instance;
using Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.Colosseum;
using Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.DarkVaults;
using Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.TowerAndFortress;
using Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.TowerAndFortress.SubContents.Bidding;
using Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.TowerAndFortress.SubContents.Combat;
using Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.TowerAndFortress.SubContents.CoolDown;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;

namespace Start.Scenes
{
    /// <summary>
    /// The colosseum, dark vaults and tower of despair (029): the launcher, which opens the window on their game states,
    /// and the window in its plainest form: its title and description, its close button (shown while leaving is
    /// allowed) and a content per mode, the tower's by status.
    /// </summary>
    internal static class ColosseumScene
    {
        public static void Build()
        {
            // Window() is evaluated as an argument here, so the window and all three contents
            // exist before the launcher is registered.
            SceneBuilder.Add<ColosseumEtcLaunchController>("ColosseumEtc", ("prefab", Window()));
        }

        /// <summary>
        /// Creates the window with empty mode and hide lists, fills its private tab map, title,
        /// description and close parts, then appends the three mode contents; customCloseLogic is
        /// on, and the exit controller added here holds the close object.
        /// </summary>
        private static ColosseumEtcInstance Window()
        {
            var window = ViewBuilder.Prefab<ColosseumEtcInstance>("ColosseumEtc", ("ui", Uis.ColosseumEtc), ("layer", UiLayers.Regular), ("persistent", true),
                ("customCloseLogic", true), ("modeDependentThings", new List<ColosseumEtcModeImplementation>()),
                ("hideWhileCustomDescriptionIsPresent", new List<GameObject>()));
            // modeToTab is set through reflection to a fresh instance of its declared type. If the
            // field were absent, GetField would return null and SetValue would throw.
            // Activator.CreateInstance needs that type to have a public parameterless constructor.
            var modeToTab = typeof(ColosseumEtcInstance).GetField("modeToTab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            modeToTab.SetValue(window, Activator.CreateInstance(modeToTab.FieldType));
            // Title and description each get a one-element list holding a blank text child of the
            // window.
            SceneBuilder.Set(window, "titleFields", new List<TextMeshProUGUI> { ShopScene.Text(window.transform, "title", "") });
            SceneBuilder.Set(window, "descriptionFields", new List<TextMeshProUGUI> { ShopScene.Text(window.transform, "description", "") });
            window.gameObject.AddComponent<ColosseumEtcInstancePathsProvider>();
            var close = ShopScene.Child(window.transform, "closeButton");
            ViewBuilder.CloseButton(close.transform);
            // The exit controller sits on the window itself and gets the same close object that
            // ViewBuilder.CloseButton prepared just before.
            SceneBuilder.Set(window.gameObject.AddComponent<ColosseumEtcInstanceExitController>(), "closeButton", close);
            window.gameObject.AddComponent<ViewLocalization>();

            // The list read back is the one passed to the prefab at creation, so adding to it
            // fills the window's own mode list, in the order Colosseum, DarkVaults,
            // TowerOfDespair.
            var modes = SceneBuilder.Get<List<ColosseumEtcModeImplementation>>(window, "modeDependentThings");
            modes.Add(Mode(Colosseum(window.transform), ColosseumEtcMode.Colosseum));
            modes.Add(Mode(DarkVaults(window.transform), ColosseumEtcMode.DarkVaults));
            modes.Add(Mode(Tower(window.transform), ColosseumEtcMode.TowerOfDespair));
            return window;
        }

        /// <summary>The colosseum: the join form (with bots or not) until signed up, then the request, its teams and timer.</summary>
        private static GameObject Colosseum(Transform window)
        {
            // The member prefab is created outside the window and is only referenced by the
            // bindings as TeamMemberPrefab.
            var member = ViewBuilder.Prefab<ColosseumEntryTeamMember>("teamMember");
            var content = ShopScene.Child(window, "colosseum");
            content.AddComponent<ColosseumEntryDataLoader>();
            var bindings = ViewBuilder.Build<ColosseumEntryContentBindings>("bindings", content.transform, ("TeamMemberPrefab", member));
            // Under groups the join parts beneath NotEnteredSub and the request parts beneath
            // EnteredSub, so each sub-root carries its whole group.
            ShopScene.Under(bindings.NotEnteredSub, bindings.FightWithGhostsToggle, bindings.EnterButton);
            ShopScene.Under(bindings.EnteredSub, bindings.EntryNumber, bindings.MyTeamMembersCount, bindings.OpponentTeamMembersCount, bindings.Timer,
                bindings.TeamMembersContainer.transform);
            // The texts keep the %entry_id% and %time% tokens exactly as written.
            bindings.EntryNumber.text = "Request %entry_id%";
            bindings.Timer.text = "Starts in %time%";
            SceneBuilder.Set(content.AddComponent<ColosseumEntryContent>(), "bindings", bindings);
            return content;
        }

        /// <summary>The dark vaults: the team sizes, entries left (and buying one) and joining, then the wait.</summary>
        private static GameObject DarkVaults(Transform window)
        {
            // The slot purchase view is its own overlay prefab. Its money view is created with no
            // parent and moved under it on the next line with worldPositionStays false, keeping
            // its local layout.
            var buySlot = ViewBuilder.Prefab<BuyVaultSlot>("BuyVaultSlot", ("ui", Uis.BuyVaultSlot), ("layer", UiLayers.Overlay),
                ("moneyView", ShopScene.Money("price", null)));
            SceneBuilder.Get<GeneralMoneyView>(buySlot, "moneyView").transform.SetParent(buySlot.transform, false);
            var content = ShopScene.Child(window, "darkVaults");
            content.AddComponent<DarkVaultsEntryDataLoader>();
            var bindings = ViewBuilder.Build<DarkVaultsEntryContentBindings>("bindings", content.transform, ("BuySlotPrefab", buySlot));
            // Nesting builds three levels: NotEnteredSub holds SlotsRoot, SlotsRoot holds the
            // entries text and BuySlotButtonRoot, and that root holds the buy button.
            ShopScene.Under(bindings.NotEnteredSub, bindings.NotEnteredDwarfsMembersCount, bindings.NotEnteredHumansMembersCount, bindings.MaximumTeamSize,
                bindings.VacancyIndicator.transform, bindings.NoVacancyIndicator.transform, bindings.SlotsRoot.transform, bindings.EnterButton);
            ShopScene.Under(bindings.SlotsRoot, bindings.AvailableSlotsText, bindings.BuySlotButtonRoot.transform);
            ShopScene.Under(bindings.BuySlotButtonRoot, bindings.BuySlotButton);
            ShopScene.Under(bindings.EnteredSub, bindings.EnteredDwarfsMembersCount, bindings.EnteredHumansMembersCount, bindings.Timer);
            bindings.MaximumTeamSize.text = "Up to %max_team_size% a team";
            bindings.AvailableSlotsText.text = "Entries %current%/%total%";
            bindings.Timer.text = "Starts in %time%";
            SceneBuilder.Set(content.AddComponent<DarkVaultsEntryContent>(), "bindings", bindings);
            return content;
        }

        /// <summary>The tower: a part per status (cooling down, bidding, preparing, combat, finished), polled every 5 s.</summary>
        private static GameObject Tower(Transform window)
        {
            var content = ShopScene.Child(window, "tower");
            content.AddComponent<TowerAndFortressDataLoader>();
            var statuses = new List<TowerAndFortressStatusCodeImplementation>();
            // Status makes a child named after the code, for example "CoolingDown", and tags it
            // with that code. It records the tag in statuses and adds a text child when text is
            // given. The returned transform becomes the parent of that status's sub-content.
            Transform Status(TowerAndFortressStatusCodes code, string text = null)
            {
                var holder = ShopScene.Child(content.transform, code.ToString());
                SceneBuilder.Set(holder.AddComponent<TowerAndFortressStatusCodeImplementation>(), "StatusCode", code);
                // GetComponent returns the component added on the line before, so the list holds
                // the same tags the codes were set on.
                statuses.Add(holder.GetComponent<TowerAndFortressStatusCodeImplementation>());
                if (text != null) ShopScene.Text(holder.transform, "text", text);
                return holder.transform;
            }

            var coolDown = ViewBuilder.Build<TowerAndFortressCoolDownSubContent>("coolDown", Status(TowerAndFortressStatusCodes.CoolingDown));
            var coolDownBindings = SceneBuilder.Get<TowerAndFortressCoolDownSubBindings>(coolDown, "bindings");
            coolDownBindings.StartTime.text = "The next bidding at %start_time%";
            coolDownBindings.RemainingTime.text = "In %remaining_time%";

            var bidding = ViewBuilder.Build<TowerAndFortressBiddingSubContent>("bidding", Status(TowerAndFortressStatusCodes.Bidding));
            var biddingBindings = SceneBuilder.Get<TowerAndFortressBiddingSubBindings>(bidding, "bindings");
            // Each bound money object is destroyed at once and replaced by a money view of the
            // same name under the bindings. DestroyImmediate removes it now rather than at the end
            // of the frame.
            foreach (var money in new[] { "bonus", "bank", "minimumBid", "yourBid", "maximumBid" })
            {
                UnityEngine.Object.DestroyImmediate(SceneBuilder.Get<GameObject>(biddingBindings, money));
                SceneBuilder.Set(biddingBindings, money, ShopScene.Money(money, biddingBindings.transform).gameObject);
            }
            // maximumBid is read again after the loop, so the new money view, not the destroyed
            // one, moves under maximumBidRoot.
            ShopScene.Under(biddingBindings.maximumBidRoot, SceneBuilder.Get<GameObject>(biddingBindings, "maximumBid").transform);
            ShopScene.Under(biddingBindings.maximumBidButtonRoot, biddingBindings.MakeMaximumBidButton);
            biddingBindings.Timer.text = "Bidding ends in %time%";
            biddingBindings.StartTime.text = "The battle at %start_time%";

            // The preparing and finish statuses get only a text, with no sub-content component.
            Status(TowerAndFortressStatusCodes.PreparingForCombat, "The teams are getting ready.");

            var participant = ViewBuilder.Prefab<TowerAndFortressCombatParticipant>("participant", ("darkBackgrounds", new List<GameObject>()));
            var combat = ViewBuilder.Build<TowerAndFortressCombatSubContent>("combat", Status(TowerAndFortressStatusCodes.Combat));
            var combatBindings = SceneBuilder.Get<TowerAndFortressCombatSubBindings>(combat, "bindings");
            // The participant prefab object built into the bindings is destroyed, and the
            // separately created participant prefab is assigned in its place.
            UnityEngine.Object.DestroyImmediate(combatBindings.ParticipantPrefab.gameObject);
            combatBindings.ParticipantPrefab = participant;
            foreach (var money in new[] { "bonus", "bank" })
            {
                UnityEngine.Object.DestroyImmediate(SceneBuilder.Get<GameObject>(combatBindings, money));
                SceneBuilder.Set(combatBindings, money, ShopScene.Money(money, combatBindings.transform).gameObject);
            }
            combatBindings.TimeOfFinish.text = "Ends at %time_of_finish%";
            combatBindings.TimeTillFinish.text = "%time_till_finish% left";

            Status(TowerAndFortressStatusCodes.Finish, "The battle is over.");

            // main receives the three sub-contents and all five tagged holders, in the order
            // CoolingDown, Bidding, PreparingForCombat, Combat, Finish.
            var main = content.AddComponent<TowerAndFortressMainContent>();
            SceneBuilder.Set(main, "coolDownSubContent", coolDown);
            SceneBuilder.Set(main, "biddingSubContent", bidding);
            SceneBuilder.Set(main, "combatSubContent", combat);
            main.statusDependent = statuses;
            return content;
        }

        /// <summary>
        /// Adds the mode tag to the content object itself and sets its mode field, so each content
        /// carries its own mode.
        /// </summary>
        private static ColosseumEtcModeImplementation Mode(GameObject content, ColosseumEtcMode mode)
        {
            var implementation = content.AddComponent<ColosseumEtcModeImplementation>();
            SceneBuilder.Set(implementation, "mode", mode);
            return implementation;
        }
    }
}
