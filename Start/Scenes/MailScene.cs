using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Modules.UI.ItemWorks.Item;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.SimpleHint;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZenbeRix.Mail.Scripts;

namespace Start.Scenes
{
    /// <summary>
    /// The mail (168): its starters (the letters, the letter to write, which a player's chat context menu also opens, and
    /// the name book) and its windows in their plainest form: the mail window, whose stage shows the letters list, a letter
    /// to read or one to write beside the inventory, and the name book.
    /// </summary>
    internal static class MailScene
    {
        private static (string, object)[] Converged => new (string, object)[]
            { ("convergenceScriptableObject", Boot.Registry), ("registerInConvergence", true) };

        private static (string, object) Convergence => ("convergenceScriptableObject", Boot.Registry);

        public static void Build()
        {
            SceneBuilder.Add<MailLettersListStarter>("MailLettersListStarter", Converged);
            SceneBuilder.Add<MailWriteLetterStarter>("MailWriteLetterStarter",
                Converged.Append(("chatMenuActionsController", Boot.ChatValues.MenuActions)).ToArray());
            SceneBuilder.Add<MailNameBookStarter>("MailNameBookStarter", Converged);

            var attached = AttachedItem();
            var list = LettersList();
            var read = ReadLetter(attached);
            var write = WriteLetter(attached);
            var window = ViewBuilder.Prefab<MailMainWindowCompound>("MailMainWindow", Converged.Concat(new (string, object)[] {
                ("lettersListDesktop", list), ("lettersListMobile", list), ("readLetterDesktop", read), ("readLetterMobile", read),
                ("writeLetterDesktop", write), ("writeLetterMobile", write) }).ToArray());
            var inventory = ItemsScene.Inventory(window.transform);
            inventory.RequestVariant = InventoryRequestVariants.Mail;
            inventory.gameObject.AddComponent<CanvasGroup>();
            ViewBuilder.Build<MailCloseInventoryButton>("closeInventory", inventory.transform, ("closeObject", inventory.gameObject)).gameObject.AddComponent<Button>();
            Object.DestroyImmediate(window.transform.Find("inventory").gameObject);
            SceneBuilder.Set(window, "inventory", inventory.gameObject);
            ViewBuilder.CloseButton(ViewBuilder.Child<RectTransform>(window, "close"));
            ClansScene.Window(window, Uis.MailMainWindow, UiLayers.Regular);

            NameBook();
        }

        /// <summary>Gives every object of the view a rect transform, as a UI prefab's objects have (the views size their texts).</summary>
        private static T Rects<T>(T view) where T : Component
        {
            foreach (var t in view.GetComponentsInChildren<Transform>(true))
                if (!t.GetComponent<RectTransform>()) t.gameObject.AddComponent<RectTransform>();
            return view;
        }

        /// <summary>The letters: the tabs (received, sent), filters, bulk actions, sortable headers and the rows.</summary>
        private static GameObject LettersList()
        {
            var icons = Enumerable.Range(0, 10).Select(icon => Sprite.Create(new Texture2D(1, 1) { name = ((MailLettersListItemCompound.ICONS)icon).ToString() },
                new Rect(0, 0, 1, 1), Vector2.zero)).ToList();
            var row = ViewBuilder.Prefab<MailLettersListItemBindings>("letter", ("IconList", icons));
            row.bg.gameObject.AddComponent<Button>();
            row.Topic.gameObject.AddComponent<SimpleHintInvoker>();
            ViewBuilder.Add<MailLettersListItemCompound>(Rects(row), Convergence);
            var empty = ViewBuilder.Prefab<TextMeshProUGUI>("noLetters");
            empty.text = "There are no letters.";

            var bindings = ViewBuilder.Prefab<MailLettersListBindings>("lettersList", ("listContentItemDesktop", row.gameObject),
                ("listContentItemMobile", row.gameObject), ("listContentEmptyItemDesktop", empty.gameObject), ("listContentEmptyItemMobile", empty.gameObject));
            foreach (var (tab, active) in new[] { (bindings.GettedTab, true), (bindings.SendedTab, false) })
            {
                SceneBuilder.Set(tab, "tabGroup", bindings.TabGroup);
                SceneBuilder.Set(tab, "isActive", active);
            }
            ViewBuilder.Add<MailLettersListDataProvider>(bindings, Convergence);
            ViewBuilder.Add<MailLettersListCompound>(bindings, Convergence);
            return Rects(bindings).gameObject;
        }

        /// <summary>A letter to read: sender (with its friend and online marks, info, reply, add to the name book), subject,
        /// dates, text, the items and money it holds, the tax, the wallet, and its buttons.</summary>
        private static GameObject ReadLetter(MailAttachedItemCompound attached)
        {
            var marks = new[] { "off", "on" }.Select(name => Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero)).ToList();
            var bindings = ViewBuilder.Prefab<MailReadLetterBindings>("readLetter", ("AttachedItem", attached.gameObject),
                ("SenderIconSprites", marks), ("SenderStatusSprites", marks));
            foreach (var hinted in new Component[] { bindings.SenderIcon, bindings.SenderStatus, bindings.SenderInfo.transform, bindings.SenderAddGroup })
                hinted.gameObject.AddComponent<SimpleHintInvoker>();
            bindings.SenderInfo.AddComponent<Button>();
            foreach (var bar in new[] { "AttachedMoneyBar", "TaxMoneyBar", "PlayerMoneyBar" })
                ViewBuilder.Add<GeneralMoneyView>(SceneBuilder.Get<GameObject>(bindings, bar).transform);
            // The labels of the buttons and groups the view shows per letter inside them, so a hidden one's label stays hidden.
            ShopScene.Under(bindings.AnswerButton.gameObject, bindings.AnswerButtonText);
            ShopScene.Under(bindings.GetButton.gameObject, bindings.GetButtonText);
            ShopScene.Under(bindings.BackLetterButton.gameObject, bindings.BackLetterButtonText);
            ShopScene.Under(bindings.AttachedMoneyGroup, bindings.AttachedMoneyTitle, bindings.AttachedMoneyBar.transform);
            ShopScene.Under(bindings.TaxMoneyGroup, bindings.TaxMoneyTitle, bindings.TaxMoneyBar.transform);
            ViewBuilder.Add<MailReadLetterDataProvider>(bindings, Convergence);
            ViewBuilder.Add<MailReadLetterCompound>(bindings, Convergence);
            return Rects(bindings).gameObject;
        }

        /// <summary>A letter to write: addressee (and the name book), subject, text, money in three steppers, cash on delivery,
        /// the wallet, the postage and what is missing, the items attached, and its buttons.</summary>
        private static GameObject WriteLetter(MailAttachedItemCompound attached)
        {
            var bindings = ViewBuilder.Prefab<MailWriteLetterBindings>("writeLetter", ("AttachedItemDesktop", attached.gameObject), ("AttachedItemMobile", attached.gameObject));
            bindings.NameBook.gameObject.AddComponent<SimpleHintInvoker>();
            bindings.SendButton.gameObject.AddComponent<CanvasGroup>();
            foreach (var bar in new[] { bindings.PlayerMoneyBar, bindings.PlayerNoMoneyBar, bindings.TaxMoneyBar })
                ViewBuilder.Add<GeneralMoneyView>(bar.transform);
            ShopScene.Under(bindings.PlayerNoMoneyGroup, bindings.PlayerNoMoneyTitle, bindings.PlayerNoMoneyBar.transform);
            ViewBuilder.Add<MailWriteLetterDataProvider>(bindings, Convergence);
            ViewBuilder.Add<MailWriteLetterCompound>(bindings, Convergence);
            return Rects(bindings).gameObject;
        }

        /// <summary>A slot of a letter's items: the item (shown once set), the empty slot's background and its add and delete icons.</summary>
        private static MailAttachedItemCompound AttachedItem()
        {
            var slot = ViewBuilder.Prefab<MailAttachedItemCompound>("slot", Convergence);
            Object.DestroyImmediate(slot.Item);
            slot.Item = ViewBuilder.Build<Item>("item", slot.transform).gameObject;
            foreach (var icon in new Component[] { slot.AddIcon, slot.DelIcon }) icon.gameObject.AddComponent<Button>();
            foreach (var part in new[] { slot.Item, slot.Bg.gameObject, slot.AddIcon.gameObject, slot.DelIcon.gameObject }) part.SetActive(false);
            return Rects(slot);
        }

        /// <summary>The name book: the contacts (their name picks one, a button deletes one) and a nick to add.</summary>
        private static void NameBook()
        {
            var contact = ViewBuilder.Prefab<MailNameBookItemBindings>("contact");
            foreach (var part in new Component[] { contact.clanIcon, contact.rankIcon }) part.gameObject.AddComponent<SimpleHintInvoker>();
            contact.NameText.gameObject.AddComponent<Button>();
            ViewBuilder.Add<MailNameBookItemCompound>(Rects(contact), Convergence);
            var book = ViewBuilder.Prefab<MailNameBookBindings>("MailNameBook", ("ContactPrefabDesktop", contact.gameObject), ("ContactPrefabMobile", contact.gameObject));
            ViewBuilder.Add<MailNameBookDataProvider>(book, Convergence);
            ViewBuilder.Add<MailNameBookCompound>(book, Convergence);
            ViewBuilder.CloseButton(ViewBuilder.Child<RectTransform>(Rects(book), "close"));
            ClansScene.Window(book, Uis.MailNameBook, UiLayers.Overlay);
        }
    }
}
