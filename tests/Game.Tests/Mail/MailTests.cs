/*
 * Drives the running program through its mail window and checks two things: what the screen shows,
 * and what the server stores in the XML files under DataDir. Every test first signs in as hero
 * through OpenMail, which waits for the unread mail button and then the received list. OpenLetter
 * and WriteTo then move to the read and write views by clicking paths built from the path
 * constants. Screen checks search the scene dump for a path followed by two spaces and a quoted
 * value, while server checks read the mail, items and players files as text. The money sums across
 * the tests all agree with hero starting at 1500.
 */
using System.IO;
using System.Linq;
using Game.Tests.Items;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.PlayerData;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Mail
{
    /// <summary>The mail window, opened by the HUD's mail button: the letters, reading one, writing one, the name book.</summary>
    public class MailTests : ItemsTest
    {
        /// <summary>
        /// Prefix of the mail window; List, Read and Write are its three stage views, each a prefix
        /// to which a child path is appended.
        /// </summary>
        private const string Mail = "UI/regularContainer/MailMainWindow(Clone)/";
        private const string List = Mail + "stage/lettersList(Clone)/";
        private const string Read = Mail + "stage/readLetter(Clone)/";
        private const string Write = Mail + "stage/writeLetter(Clone)/";
        /// <summary>
        /// The name book opens in the overlay container, outside the mail window, so its prefix
        /// does not start from Mail.
        /// </summary>
        private const string Book = "UI/overlayContainer/MailNameBook(Clone)/";

        /// <summary>
        /// True when any part of the scene dump contains the text, so a bare prefix such as Book
        /// matches while any of its children are present.
        /// </summary>
        private static bool Shows(string text) => EngineLoop.Dump().Contains(text);

        /// <summary>
        /// Reads a login's stored mail as raw text; the tests check it with substring matches on
        /// attributes and elements.
        /// </summary>
        private string MailOf(string login) => File.ReadAllText(Path.Combine(DataDir, "mail", login + ".xml"));

        private string FileOf(string folder, string login) => File.ReadAllText(Path.Combine(DataDir, folder, login + ".xml"));

        /// <summary>Signs in as hero and opens the letters received with the HUD's mail button (he has unread letters).</summary>
        private void OpenMail()
        {
            StartProgram();
            SignIn("hero", "hero123");
            // Waits for the player model, the main square state and the unread variant of the mail
            // button, which shows only while hero has unread letters.
            RunUntil(() => Ask<ICurrentPlayerModelProvider>().GetPlayerModel().IsPopulated
                && Ask<IGameModelProvider>().GetGameModel().GameState == GameStates.MainSquare && Shows("HUD/Frame/mailButtonUnreadState"));
            Command("click HUD/Frame/mailButtonUnreadState");
            // Letter 1 showing its subject means the received list has loaded.
            RunUntil(() => Shows(List + "listContent/letter 1/Topic  \"Whetstones for you\""));
        }

        private void OpenLetter(int id, string subject)
        {
            // Letter rows are named by letter id, so the id, not the row's position, picks the
            // row.
            Command($"click {List}listContent/letter {id}/bg");
            // Waits until the read view shows the subject, so callers can assert its fields at
            // once.
            RunUntil(() => Shows(Read + $"Topic  \"{subject}\""));
        }

        [Fact]
        public void ALetterIsReadAndWhatItHoldsTaken()
        {
            OpenMail();
            Assert.Contains(List + "listContent/letter 2/Author  \"Administration\"", EngineLoop.Dump());
            OpenLetter(1, "Whetstones for you");
            Assert.Contains(Read + "SenderName  \"smith\"", EngineLoop.Dump());
            Assert.Contains(Read + "LetterText  \"Two whetstones and some silver for the road.\"", EngineLoop.Dump());
            // After opening, the stored letter carries read="1"; its attach and money="500" are
            // what GetButton then takes.
            Assert.Contains("id=\"1\" type=\"2\" ctime=\"1767225600\" expire=\"1900000000\" attach=\"1\" money=\"500\" read=\"1\"", MailOf("hero"));
            Command($"click {Read}GetButton");
            RunUntil(() => Message("You have taken what the letter held."));
            Assert.Contains("<title>Whetstone</title>", FileOf("items", "hero"));
            // 1500 plus the letter's 500 gives 2000.
            Assert.Contains("<user_money>2000</user_money>", FileOf("players", "hero"));
            // The whetstone has moved from the mail file into hero's items.
            Assert.DoesNotContain("<title>Whetstone</title>", MailOf("hero"));
            // The sender's info button opens his character info.
            Command($"click {Read}SenderInfo");
            // FindPath can return null until the info window exists, hence the null-conditional
            // and the comparison with true.
            RunUntil(() => EngineLoop.FindPath("UI/regularContainer/CharacterInfoFromIButton(Clone)/activateRightButton")?.activeInHierarchy == true);
        }

        [Fact]
        public void CashOnDeliveryIsPaidToTheSenderBeforeTheItemsAreTaken()
        {
            // Letter 3 is cash on delivery: taking it moves 300 from hero, 1500 down to 1200, and
            // smith's balance then reads 300.
            OpenMail();
            OpenLetter(3, "Your shield, cash on delivery");
            Command($"click {Read}GetButton");
            RunUntil(() => Message("You have taken what the letter held."));
            Assert.Contains("<title>Round shield</title>", FileOf("items", "hero"));
            Assert.Contains("<user_money>1200</user_money>", FileOf("players", "hero"));
            Assert.Contains("<user_money>300</user_money>", FileOf("players", "smith"));
        }

        [Fact]
        public void ALetterIsReturnedToItsSender()
        {
            OpenMail();
            OpenLetter(1, "Whetstones for you");
            Command($"click {Read}BackLetterButton");
            // Waits for both the message and a redrawn list showing letter 2, so the absence of
            // letter 1 is checked on the new list.
            RunUntil(() => Message("The letter is returned to its sender.") && Shows(List + "listContent/letter 2"));
            Assert.False(Shows(List + "listContent/letter 1"));
            Assert.Contains("<subject>Returned: Whetstones for you</subject>", MailOf("smith"));
            // The returned copy lands in smith's mail, marked retrieve="1" and with Returned:
            // before its subject.
            Assert.Contains("retrieve=\"1\"", MailOf("smith"));
        }

        [Fact]
        public void ALetterIsDeletedOnceConfirmed()
        {
            OpenMail();
            OpenLetter(2, "Welcome to the main square");
            // GetAndDeleteButton asks for a yes/no confirmation first; nothing is deleted until
            // yes is clicked.
            Command($"click {Read}GetAndDeleteButton");
            RunUntil(() => Shows("UI/overlayContainer/YesNoWindow(Clone)/messageTextField  \"Delete the letter?\""));
            Command("click UI/overlayContainer/YesNoWindow(Clone)/yesButton");
            // Letter 1 showing again marks the refreshed list after letter 2 is gone.
            RunUntil(() => Message("The letter is deleted.") && Shows(List + "listContent/letter 1"));
            Assert.DoesNotContain("Welcome to the main square", MailOf("hero"));
        }

        [Fact]
        public void TheCheckedLettersAreEmptiedTogether()
        {
            OpenMail();
            Command($"click {List}listContent/letter 1/CheckBox");
            Command($"click {List}listContent/letter 3/CheckBox");
            // Only the checked letters 1 and 3 are emptied: 1500 plus 500 minus the 300 paid on
            // delivery gives 1700.
            Command($"click {List}getAllButton");
            RunUntil(() => Message("You have taken what the letter held."));
            Assert.Contains("<title>Whetstone</title>", FileOf("items", "hero"));
            Assert.Contains("<title>Round shield</title>", FileOf("items", "hero"));
            Assert.Contains("<user_money>1700</user_money>", FileOf("players", "hero"));
        }

        [Fact]
        public void TheSentLettersShowOnTheirTabAndAreDeleted()
        {
            OpenMail();
            Command($"click {List}SendedTab");
            RunUntil(() => Shows(List + "listContent/letter 4/Topic  \"About the clan\""));
            // The take-all button is hidden on the sent tab.
            Assert.False(EngineLoop.FindPath(List + "getAllButton").activeInHierarchy);
            Command($"click {List}listContent/letter 4/CheckBox");
            Command($"click {List}deleteSenderButton");
            // The noLetters placeholder appears once letter 4, hero's only sent letter, is
            // deleted.
            RunUntil(() => Shows(List + "listContent/noLetters(Clone)"));
            Assert.DoesNotContain("About the clan", MailOf("hero"));
        }

        [Fact]
        public void ASentLetterIsReadAndItsTabShownAgain()
        {
            OpenMail();
            Command($"click {List}SendedTab");
            RunUntil(() => Shows(List + "listContent/letter 4/Topic  \"About the clan\""));
            OpenLetter(4, "About the clan");
            // ReturnButton goes back to the sent tab the letter was opened from, not to the
            // received tab.
            Command($"click {Read}ReturnButton");
            RunUntil(() => Shows(List + "listContent/letter 4/Topic  \"About the clan\""));
        }

        private void WriteTo(string addressee)
        {
            Command($"click {List}NewLetterButton");
            RunUntil(() => Shows(Write + "Title  \"A new letter\""));
            // A null addressee leaves ReceiverName empty, as the refusal test needs.
            if (addressee != null) Command($"type {Write}ReceiverName {addressee}");
        }

        [Fact]
        public void ALetterWithAnItemAndMoneyReachesTheAddressee()
        {
            OpenMail();
            WriteTo("smith");
            // The postage counts the sword's cost, which comes with its full data.
            RunUntil(() => ItemsIn(Mail + "Inventory/light/itemsContainer").Any(item => item.Model.Title == "Iron sword" && item.Model.IsFullDataSet));
            Command($"click {ItemPath(Mail + "Inventory/light/itemsContainer", "Iron sword")}/contextButton");
            RunUntil(() => Shows(Write + "ItemList/slot(Clone)/item/titleField  \"Iron sword\""));
            Command($"type {Write}Topic A sword");
            Command($"type {Write}LetterText Take good care of it.");
            // A 2 in the silver stepper is stored as money 200.
            Command($"type {Write}silverNumericStepper/inputField 2");
            // The postage: 10 a letter, 5 in 100 of what the sword costs (100) and of the money (200).
            Assert.Contains(Write + "TaxMoneyBar/coinField  \"25\"", EngineLoop.Dump());
            Command($"click {Write}SendButton");
            RunUntil(() => Message("The letter is sent.") && Shows(List + "listContent/letter 1"));
            var smith = MailOf("smith");
            Assert.Contains("<subject>A sword</subject>", smith);
            Assert.Contains("<message>Take good care of it.</message>", smith);
            Assert.Contains("<title>Iron sword</title>", smith);
            // Type 2 is also letter 1's type, a letter carrying items and money; cash on delivery
            // is stored as type 3.
            Assert.Contains("type=\"2\"", smith);
            Assert.Contains("money=\"200\"", smith);
            Assert.DoesNotContain("<title>Iron sword</title>", FileOf("items", "hero"));
            // Hero pays the 200 sent plus the 25 postage: 1500 - 225 = 1275.
            Assert.Contains("<user_money>1275</user_money>", FileOf("players", "hero"));
            // Hero's own mail file also keeps the sent letter.
            Assert.Contains("<subject>A sword</subject>", MailOf("hero"));
        }

        [Fact]
        public void CashOnDeliveryNeedsItsMoneyAndIsSentAsSuch()
        {
            OpenMail();
            WriteTo("smith");
            Command($"click {ItemPath(Mail + "Inventory/light/itemsContainer", "Leather cap")}/contextButton");
            Command($"click {Write}MoneyCheckBox");
            // Cash on delivery with no amount set is refused with a prompt for the amount.
            Command($"click {Write}SendButton");
            RunUntil(() => Message("Set the money the addressee pays."));
            // A 1 in the gold stepper becomes money 10000.
            Command($"type {Write}goldNumericStepper/inputField 1");
            Command($"click {Write}SendButton");
            RunUntil(() => Message("The letter is sent."));
            Assert.Contains("type=\"3\"", MailOf("smith"));
            // Postage is 10 plus 3 in 100 of 10000, that is 310, leaving 1500 - 310 = 1190.
            Assert.Contains("money=\"10000\"", MailOf("smith"));
            // Cash on delivery: the letter's 10 and 3 in 100 of the money, the money itself not taken.
            Assert.Contains("<user_money>1190</user_money>", FileOf("players", "hero"));
        }

        [Fact]
        public void AnEmptyAddresseeIsRefusedBeforeSending()
        {
            OpenMail();
            WriteTo(null);
            Command($"type {Write}Topic Hello");
            Command($"click {Write}SendButton");
            RunUntil(() => Message("Enter the addressee's nick."));
            // No request to srv/mail/send was made, so the empty addressee is stopped before the
            // server.
            Assert.DoesNotContain(Server.Requests, request => request.Path == "srv/mail/send");
        }

        [Fact]
        public void TheNameBookAddsAndDeletesContactsAndPicksTheAddressee()
        {
            OpenMail();
            Command($"click {List}NameBook");
            // smith is already in hero's name book when it opens.
            RunUntil(() => Shows(Book + "ContactList/contact(Clone)/NameText  \"smith\""));
            Command($"type {Book}nickNameInputField newbie");
            Command($"click {Book}AddButton");
            // newbie's row is matched by its text alone, since every row is named contact(Clone).
            RunUntil(() => Shows("NameText  \"newbie\""));
            // The added contact is stored at once as a friend_nick attribute in hero's mail file.
            Assert.Contains("friend_nick=\"newbie\"", MailOf("hero"));
            Contact("newbie");
            // Contact has renamed newbie's row, giving its delete button a unique path.
            Command($"click {Book}ContactList/newbie/deleteButton");
            RunUntil(() => !Shows("NameText  \"newbie\""));
            Assert.DoesNotContain("friend_nick=\"newbie\"", MailOf("hero"));
            // With newbie's row gone, contact(Clone)/NameText is smith's row; clicking a name
            // fills the addressee and closes the book.
            Command($"click {Book}ContactList/contact(Clone)/NameText");
            RunUntil(() => Shows(Write + "ReceiverName  input=\"smith\""));
            // Shows(Book) matches anything under the book's prefix, so false means the whole book
            // is gone.
            Assert.False(Shows(Book));
        }

        /// <summary>Names the name book's row of that nick after it (the rows share the prefab's name).</summary>
        private static void Contact(string nick) => EngineLoop.FindPath(Book + "ContactList").transform.Cast<UnityEngine.Transform>()
            .Single(row => row.gameObject.activeSelf && row.Find("NameText").GetComponent<TMPro.TextMeshProUGUI>().text == nick).name = nick;
    }
}
