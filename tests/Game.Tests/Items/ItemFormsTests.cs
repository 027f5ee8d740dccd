/*
 * Runs each form reached from the Artisan's kit actions and checks the exact request it posts.
 * Choose opens the kit's popup and clicks an action row by its label. Commit then waits for the
 * form's commit button, clicks it and compares the new action.php request, joined as a link, with
 * the expected one. It then waits for the form to close and the inventory to reload. Choose looks
 * the kit up again among the reloaded items, so each Choose follows the previous Commit. Control
 * finds a form's controls, which sit under a uiRoot child once that child exists.
 */
using System.Linq;
using TMPro;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Items
{
    public class ItemFormsTests : ItemsTest
    {
        private const string Popup = "UI/overlayContainer/ItemCustomActions(Clone)/";
        private const string Forms = "UI/regularContainer/";

        /// <summary>Opens the kit's actions and clicks the row of the action with that title.</summary>
        private void Choose(string action)
        {
            Settle();
            Command($"click {ItemPath(Inventory + "itemsContainer", "Artisan's kit")}/customActionsButton");
            RunUntil(() => EngineLoop.FindPath(Popup + "customButtonsContainer") != null);
            // Takes the parent of the label whose text equals the action as the row; Single throws
            // if no label, or more than one, matches.
            var row = EngineLoop.FindPath(Popup + "customButtonsContainer").GetComponentsInChildren<TextMeshProUGUI>().Single(label => label.text == action)
                .transform.parent;
            // Renaming the row to the action gives the click command a path segment that reaches
            // this row alone.
            row.name = action;
            Command($"click {Popup}customButtonsContainer/{action}/button");
        }

        /// <summary>A control of the form, under the root it shows once its lists are in (the murder form has none).</summary>
        private static string Control(string form, string control) =>
            EngineLoop.FindPath($"{Forms}{form}(Clone)/uiRoot") == null ? $"{Forms}{form}(Clone)/{control}" : $"{Forms}{form}(Clone)/uiRoot/{control}";

        private void Commit(string form, string link)
        {
            RunUntil(() => EngineLoop.FindPath(Control(form, "commitButton"))?.activeInHierarchy == true);
            // Counting action.php requests before the click makes the wait below end on the
            // request this commit sends. The kit's current model is kept to detect the reload.
            var count = Server.Requests.Count(r => r.Path == "action.php");
            var kit = ItemsIn(Inventory + "itemsContainer").Single(item => item.Model.Title == "Artisan's kit").Model;
            Command($"click {Control(form, "commitButton")}");
            RunUntil(() => Server.Requests.Count(r => r.Path == "action.php") > count);
            var request = Server.Requests.Last(r => r.Path == "action.php");
            // The request's query pairs followed by its form pairs, each written key=value and
            // joined with &, must equal link exactly, order included.
            Assert.Equal(link, string.Join("&", request.Query.Concat(request.Form).Select(q => q.Key + "=" + q.Value)));
            // Waits for the form's clone to be gone before checking for the reload.
            RunUntil(() => EngineLoop.FindPath(Forms + form + "(Clone)") == null);
            // The inventory reloads after the action: its items are new ones, their data coming in.
            RunUntil(() => ItemsIn(Inventory + "itemsContainer").All(item => item.Model != kit));
        }

        [Fact]
        public void EachFormPostsItsLinkWithItsFields()
        {
            OpenInventory();
            Choose("Apply a rune");
            // Each pair of calls picks an action and commits its form. obj_id=104 recurs in every
            // expected link, and only the acode and the fields after it differ.
            Commit("ApplyRuneToItem", "acode=enchant&xml=1&obj_id=104&param[item_id]=107");
            Choose("Take the rune out");
            Commit("PickRuneOut", "acode=rune_out&xml=1&obj_id=104&param[item_id]=108");
            Choose("Destroy the rune");
            Commit("DestroyRune", "acode=uugrune&xml=1&obj_id=104&param[item_id]=108");
            Choose("Set a gem");
            Commit("EncrustItem", "acode=pastegem&xml=1&obj_id=104&param[item_id]=106&param[slot_id]=1");
            Choose("Take a gem out");
            Commit("PickGemOut", "acode=gemgetout&xml=1&obj_id=104&param[item_id]=106&param[slotNumber]=2");
            Choose("Enchant");
            Commit("EnchantItem", "acode=sharpen&xml=1&obj_id=104&param[item_id]=101");
            Choose("Disenchant");
            Commit("DisenchantItem", "acode=unsrpn&xml=1&obj_id=104&param[item_id]=108");
            Choose("Improve");
            Commit("ImproveItem", "acode=itemimpr&xml=1&obj_id=104&param[item_id]=101");
            Choose("Use krine");
            Commit("UseKrine", "acode=random&xml=1&obj_id=104&art_id=1004&item_link=1001&item_link_id=101&count=1");
            Choose("Unpack");
            Commit("UnpackItem", "acode=unpack&xml=1&obj_id=104&art_id=1011&item_link=1012&item_link_id=112&count=1");
            Choose("Apply the stamp");
            Commit("ApplySeal", "acode=pechatinv&xml=1&obj_id=104&param[nick]=hero&param[i]=104&acnt=1&param[money]=0&param[tax]=0");
            Choose("Exchange");
            Commit("Transfor", "acode=transfor&xml=1&obj_id=104&art_id=1010&item_link=1004&count=1");
            Choose("Use on a player");
            // The murder and gift forms need a nickname typed into their input before committing.
            Command($"type {Control("Murder", "inputField")} newbie");
            Commit("Murder", "acode=murder&xml=1&obj_id=104&param[nick]=newbie");
            Choose("Give as a gift");
            Command($"type {Control("GiftAnItem", "nicknameInput")} newbie");
            Commit("GiftAnItem", "acode=giftme&xml=1&obj_id=104&param[nick]=newbie&newClient=1");
        }

        [Fact]
        public void AFormShowsTheErrorOfAnEmptyFieldOrOfTheServer()
        {
            OpenInventory();
            Choose("Use on a player");
            RunUntil(() => EngineLoop.FindPath(Control("Murder", "commitButton")) != null);
            Command($"click {Control("Murder", "commitButton")}");
            // With the nickname empty, the commit shows a message at once and no action.php
            // request is sent.
            Assert.True(ShowsMessage("Enter the player's nickname."));
            Assert.DoesNotContain(Server.Requests, r => r.Path == "action.php");

            Command($"type {Control("Murder", "inputField")} nobody");
            Command($"click {Control("Murder", "commitButton")}");
            // An unknown nickname brings the server's message, and item 104's amount in the file
            // stays 20.
            RunUntil(() => ShowsMessage("There is no player named nobody."));
            Assert.Equal("20", (string)System.Xml.Linq.XDocument.Load(System.IO.Path.Combine(DataDir, "items", "hero.xml")).Root
                .Descendants("item").Single(i => (string)i.Attribute("id") == "104").Attribute("amount"));
        }
    }
}
