/*
 * Exercises the sign-in form end to end: a wrong and then a right password, remembered credentials
 * across restarts, and registration through to the agreements. Each StartProgram acts like a fresh
 * process within the same test, so PlayerPrefs written by one start are read by the next, while
 * cookies are cleared. Results are checked through PlayerPrefs, the form's fields and the requests
 * the server recorded.
 */
using System.Linq;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.Restart.RestartAbstractions;
using UnityEngine;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Login
{
    public class SignInTests : LoginTest
    {
        [Fact]
        public void AWrongPasswordShowsTheServersErrorAndTheRightOneSignsIn()
        {
            StartProgram();
            SignIn("hero", "wrong");
            RunUntil(() => Shown("MessageDisplay") == "Wrong login or password.");
            Assert.False(Authenticated);

            SignIn("hero", "hero123");
            RunUntil(() => Authenticated && Ask<IAuthentication>().IsReady);
            Assert.Equal("1001", PlayerPrefs.GetString("uid"));
            // The session id must be exactly 32 lowercase hex digits.
            Assert.Matches("^[0-9a-f]{32}$", PlayerPrefs.GetString("sid"));
            Assert.Equal(Server.Url, Ask<IMainHostNameProvider>().GetMainHostUrl());
            Assert.Null(EngineLoop.FindPath(Form + "signInButton"));
        }

        [Fact]
        public void TheNextStartRemembersTheLoginAndAfterARestartSignsInWithTheStoredSession()
        {
            StartProgram();
            Command($"click {Form}rememberMeToggle");
            SignIn("hero", "hero123");
            RunUntil(() => Authenticated);

            StartProgram();
            RunUntil(() => EngineLoop.FindPath(Form + "loginInput") != null);
            Assert.Equal("hero", EngineLoop.FindPath(Form + "loginInput").GetComponent<TMPro.TMP_InputField>().text);
            Assert.Equal("hero123", EngineLoop.FindPath(Form + "passwordInput").GetComponent<TMPro.TMP_InputField>().text);
            // Each restart responder is told a restart is coming, so the next start can sign in
            // with the stored session and skip the form.
            Boot().AskAll<IRestartImminentResponder>().ForEach(responder => responder.HandleRestartImminent());

            StartProgram();
            RunUntil(() => Authenticated);
            // Across all three starts, login.php is called once; the last start authenticates
            // through auth.php, sending the sid kept in PlayerPrefs.
            Assert.Single(Server.Requests, r => r.Path == "login.php");
            Assert.Contains(Server.Requests, r => r.Path == "auth.php" && r.Form["sid"] == PlayerPrefs.GetString("sid"));
        }

        [Fact]
        public void RegistrationSendsItsFormAndSignsIn()
        {
            StartProgram();
            RunUntil(() => EngineLoop.FindPath(Form + "registerButton") != null);
            Command($"click {Form}registerButton");
            Command($"type {Form}registerNicknameInput rookie");
            Command($"type {Form}registerEmailInput rookie@example.org");
            Command($"type {Form}registerPassword1Input secret1");
            Command($"type {Form}registerPassword2Input secret1");
            Command($"click {Form}charactersToggleGroup/DwarfFemale");
            Command($"click {Form}createCharacterButton");
            // A new player agrees to the documents first.
            RunUntil(() => EngineLoop.FindPath("UI/regularContainer/Agreements(Clone)/textField")?.GetComponent<TMPro.TextMeshProUGUI>().text.Length > 0);
            Command("click UI/regularContainer/Agreements(Clone)/agreeButton");
            Command("click UI/regularContainer/Agreements(Clone)/agreeButton");
            RunUntil(() => Authenticated);
            var form = Server.Requests.Single(r => r.Path == "reg/reg.php").Form;
            // The form's passw2 field holds the repeated password typed into the second password
            // input.
            Assert.Equal(("rookie", "rookie@example.org", "secret1", "2", "reg"),
                (form["data[nick]"], form["data[email]"], form["data[passw2]"], form["data[rd]"], form["act"]));
        }

        /// <summary>
        /// The main registry, whose AskAll returns every registered responder of a type.
        /// </summary>
        private static com.rensavik.Unity.Convergence.Convergence Boot() => Start.Boot.Registry;
    }
}
