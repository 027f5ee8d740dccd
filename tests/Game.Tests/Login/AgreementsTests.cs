/*
 * Covers the agreement step for an account that has not agreed yet: signing in shows the terms
 * instead of authenticating. Agreeing to the first document only moves on to the privacy document.
 * The agree request goes out, and sign-in completes, after the last one. Declining makes the
 * application quit without authenticating.
 */
using UnityEngine;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Login
{
    public class AgreementsTests : LoginTest
    {
        private const string View = "UI/regularContainer/Agreements(Clone)/";

        private static string ShownDocument() => EngineLoop.FindPath(View + "textField")?.GetComponent<TMPro.TextMeshProUGUI>().text;

        private void SignInAndSeeAgreements()
        {
            StartProgram();
            SignIn("newbie", "newbie123");
            RunUntil(() => ShownDocument()?.Contains("Terms of use") == true);
            Assert.False(Authenticated);
        }

        [Fact]
        public void APlayerWhoAgreesToEachDocumentIsSignedIn()
        {
            SignInAndSeeAgreements();
            Command($"click {View}agreeButton");
            Assert.Contains("Privacy", ShownDocument());
            // Nothing is sent after the first agree; consent reaches the server only once every
            // document has been accepted.
            Assert.False(Requested("xml/agreement_check.php?mode=agree"));
            Command($"click {View}agreeButton");
            RunUntil(() => Authenticated);
            Assert.True(Requested("xml/agreement_check.php?mode=agree"));
        }

        [Fact]
        public void APlayerWhoDeclinesQuits()
        {
            SignInAndSeeAgreements();
            Command($"click {View}declineButton");
            Assert.True(Application.IsQuitting);
            Assert.False(Authenticated);
        }
    }
}
