/*
 * Tests the migration window offered to a social-network player after sign-in. The player types an
 * e-mail and password and confirms; the client refuses an address without "@" before any request,
 * the server refuses short passwords, and a success rewrites the account in the server's accounts
 * file. A later sign-in with the new password must find no migration link and no window.
 */
using System.IO;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Windows
{
    /// <summary>The migration offer a social network's player gets once all is ready: it posts the e-mail and password to the migration link.</summary>
    public class MigrationTests : LoginTest
    {
        /// <summary>
        /// Path prefix of the migration window's controls in the scene dump.
        /// </summary>
        private const string Window = "UI/regularContainer/Migration(Clone)/";

        /// <summary>
        /// Waits for both the main square state and the offer's text, since the window shows only
        /// once all is ready.
        /// </summary>
        private void SignInAsSocial()
        {
            StartProgram();
            SignIn("social", "social123");
            RunUntil(() => Ask<IGameModelProvider>().GetGameModel().GameState == GameStates.MainSquare
                && EngineLoop.Dump().Contains(Window + "messageField  \"Bind your account to an e-mail and password to play it from anywhere.\""));
        }

        /// <summary>
        /// Types both fields and confirms; the order matters only in that the confirm click comes
        /// last.
        /// </summary>
        private void Send(string email, string password)
        {
            Command($"type {Window}loginInput {email}");
            Command($"type {Window}passwordInput {password}");
            Command($"click {Window}confirmButton");
        }

        [Fact]
        public void TheAccountIsBoundToTheEmailAndTheOfferIsGoneAtTheNextSignIn()
        {
            SignInAsSocial();
            Send("social@example.com", "secret77");
            RunUntil(() => Message("Your account is bound to social@example.com."));
            Assert.Null(EngineLoop.FindPath(Window + "confirmButton"));
            // The accounts file now pairs the login with the new password, followed by the
            // account's id.
            Assert.Contains("social secret77 1015", File.ReadAllText(Path.Combine(DataDir, "accounts.txt")));

            // Signing in with the new password proves it replaced the old one.
            StartAndSignIn("social", "secret77");
            Assert.Null(Ask<IGameModelProvider>().GetGameModel().MigrationLink);
            Assert.Null(EngineLoop.FindPath(Window + "confirmButton"));
        }

        [Fact]
        public void AnAddressWithoutAtIsRefusedBeforeSendingAndTheServersRefusalKeepsTheWindow()
        {
            SignInAsSocial();
            // The address has no "@", so the check fails in the client and no request to unsoc.php
            // is ever made.
            Send("social.example.com", "secret77");
            RunUntil(() => Message("The e-mail address is not valid."));
            Assert.DoesNotContain(Server.Requests, r => r.Path == "unsoc.php");

            // A five-character password passes the client but the server refuses it, and the
            // window must stay open for another try.
            Send("social@example.com", "short");
            RunUntil(() => Message("The password must have at least 6 characters and no spaces."));
            Assert.NotNull(EngineLoop.FindPath(Window + "confirmButton"));
        }
    }
}
