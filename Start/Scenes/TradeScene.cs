using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VelroLix;
using VelroLix.Drill;
using Object = UnityEngine.Object;

namespace Start.Scenes
{
    /// <summary>
    /// The deals of 007 (the mandatory "Trade" scene): Tradehooks, which opens each deal's window on its game state and
    /// sends the chat menu's trade invitation, the invitation dialog, the trade window (the newer trade model with its
    /// presenter, both sides' items, money rows and the inventory) and the drilling window. The spirit collector's
    /// (Starjevshik, the junkman's older twin) is not made: 113's junkman is the autobuy building's screen.
    /// </summary>
    internal static class TradeScene
    {
        public static void Build()
        {
            var values = Boot.ChatValues;
            SceneBuilder.Add<Tradehooks>("Tradehooks", ("convergenceScriptableObject", Boot.Registry), ("_httpServer", values.HttpServer),
                ("_httpHost", values.HttpHost), ("_heroNick", values.HeroNick), ("_chatActions", values.MenuActions),
                ("_chatMessageLinkOnMouseClick", values.LinkClick));

            // The invitation's dialog: its execute button runs the invitation, its close button closes it.
            var dialog = ViewBuilder.Prefab<ExecuteTradeDialogWindow>("TradeInvite");
            ClansScene.Window(dialog, Uis.PreloaderTradeInvite, UiLayers.Overlay);

            Trade(values);
            Drilling(values);
        }

        private static (string, object)[] Server(ChatScene.Values values) =>
            new (string, object)[] { ("_convergence", values.Convergence), ("_httpServer", values.HttpServer), ("_httpHost", values.HttpHost), ("_pool", values.Pool) };

        /// <summary>The trade window: the state's three views, both sides' items and money, ready, confirm, cancel and the money picker; the inventory offers items.</summary>
        private static void Trade(ChatScene.Values values)
        {
            var model = ViewBuilder.Prefab<TradeNewModel>("Trade", Server(values));
            var presenter = Presenter<TradelikePresenter>(model, values);
            var services = new List<ServiceContainer> { Service(presenter) };
            foreach (var side in new[] { TradeUserType.We, TradeUserType.NotWe })
            {
                var items = ViewBuilder.Build<TradingMiniViewPresenter>(side + "Items", model.transform, ("_type", side), ("_model", model),
                    ("_itemBackgroundPrototype", Slot()), ("_pool", values.Pool), ("_convergence", values.Convergence), ("_tradePresenter", presenter));
                services.Add(Service(items));
            }
            foreach (var money in new[] { "_ourMoneyModel", "_ourTaxModel", "_theirMoneyModel", "_theirTaxModel" })
                MoneyRow(money.Substring(1).Replace("Model", ""), model.transform, Field<TradelikeUserMoneyModel>(model, money));
            Window(model, Uis.Trade, InventoryRequestVariants.Trade, services);
        }

        /// <summary>The drilling window: both players, the item to drill and the drills, the money the client pays, ready and confirm (the driller's).</summary>
        private static void Drilling(ChatScene.Values values)
        {
            var model = ViewBuilder.Prefab<DrillModel>("Drilling", Server(values).Append(("_heroId", values.HeroId)).ToArray());
            var content = new GameObject("content");
            content.SetActive(false);
            content.transform.SetParent(model.transform, false);
            var presenter = Presenter<DrillPresenter>(model, values, ("_gos", new[] { content }), ("_subscribeOnInventoryOnInit", false));
            SceneBuilder.Set(presenter, "_payingEnabled", Enabling(Field<Button>(presenter, "_moneyButton")));
            foreach (var (money, name) in new[] { ("_moneyModel", "Money"), ("_taxModel", "Tax") })
                MoneyRow(name, model.transform, Field<TradelikeUserMoneyModel>(model, money));
            Window(model, Uis.CustomDrillingWithInventory, InventoryRequestVariants.Default, new List<ServiceContainer> { Service(presenter) });
        }

        /// <summary>A deal's presenter: its buttons, views and texts, the money picker, the item picker, and the confirm button enabled as the model allows.</summary>
        private static T Presenter<T>(TradelikeModel model, ChatScene.Values values, params (string, object)[] fields) where T : TradelikePresenter
        {
            var presenter = ViewBuilder.Build<T>("presenter", model.transform, fields.Concat(new (string, object)[] { ("_convergence", values.Convergence),
                ("_model", model), ("_moneyPickerWindowPrefab", MoneyPicker()), ("_itemPicker", Picker(model.transform, values)),
                ("_readyColor", Color.green), ("_notReadyColor", Color.red) }).ToArray());
            SceneBuilder.Set(presenter, "_cancelTradelikingButtons", new[] { "cancelWaiting", "cancelCanceled", "cancelButton" }
                .Select(name => ViewBuilder.Child<Button>(presenter.transform, name)).ToArray());
            SceneBuilder.Set(presenter, "_confirmEnabled", Enabling(Field<Button>(presenter, "_confirmButton")));
            return presenter;
        }

        /// <summary>A deal's window: the UI manager opens it by its kind; its inventory loads the items for it and its services start with it.</summary>
        private static void Window(Component window, Uis ui, InventoryRequestVariants variant, List<ServiceContainer> services)
        {
            var inventory = ItemsScene.Inventory(window.transform);
            SceneBuilder.Set(inventory, "requestItemsFor", variant);
            SceneBuilder.Add<ServicesStarter>("services", window.transform, ("_services", services));
            ClansScene.Window(window, ui, UiLayers.Regular);
        }

        /// <summary>The amount picker a stack of several goes through (its item in the middle, a stepper, ok and cancel).</summary>
        private static ItemPickerUtility Picker(Transform window, ChatScene.Values values)
        {
            var picker = ViewBuilder.Prefab<ItemsAmountPickerWindow>("ItemsAmountPicker", ("_convergence", values.Convergence));
            return ViewBuilder.Build<ItemPickerUtility>("itemPicker", window, ("_itemsAmountPickerPrefab", picker));
        }

        /// <summary>The money picker (gold, silver, copper wheels; ok, cancel, close).</summary>
        private static MoneyPickerWindow MoneyPicker()
        {
            var picker = ViewBuilder.Prefab<MoneyPickerWindow>("MoneyPicker");
            foreach (var wheel in picker.GetComponentsInChildren<IntegerWheel>(true))
                SceneBuilder.Set(wheel, "_value", new UniRx.IntReactiveProperty());
            return picker;
        }

        /// <summary>A money row showing a side's sum as gold, silver and copper.</summary>
        private static void MoneyRow(string name, Transform parent, IMoneyRowModel model)
        {
            var row = ViewBuilder.Child<MoneyRowPresenter>(parent, name);
            SceneBuilder.Set(row, "_model", Container((Object)model));
            Bind(row);
        }

        private static void Bind(MoneyRowPresenter row)
        {
            foreach (var coin in new[] { "Gold", "Silver", "Copper" })
            {
                var text = ViewBuilder.Child<TextMeshProUGUI>(row.transform, coin.ToLower());
                SceneBuilder.Set(row, $"_{coin.ToLower()}Coins", text);
                SceneBuilder.Set(row, $"_{coin.ToLower()}CoinsGroup", new[] { text.gameObject });
            }
        }

        /// <summary>An empty item slot.</summary>
        private static GameObject Slot() => ViewBuilder.Prefab<RectTransform>("ItemSlot").gameObject;

        /// <summary>An inspector event that sets the button's interactable (cloned with it).</summary>
        private static BoolUnityEvent Enabling(Button button)
        {
            var enabling = new BoolUnityEvent();
            enabling.AddListener((UnityAction<bool>)Delegate.CreateDelegate(typeof(UnityAction<bool>), button, typeof(Selectable).GetProperty("interactable").SetMethod));
            return enabling;
        }

        private static IMoneyRowModelContainer Container(Object model)
        {
            var container = new IMoneyRowModelContainer();
            SceneBuilder.Set(container, "_object", model);
            return container;
        }

        private static ServiceContainer Service(Object service)
        {
            var container = new ServiceContainer();
            SceneBuilder.Set(container, "_object", service);
            return container;
        }

        private static T Field<T>(object owner, string field)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic
                    | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
                if (info != null) return (T)info.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, field);
        }
    }
}
