using System;
using System.Collections.Generic;
using Prividex.Code.Modules.AgreementsChecker;
using Prividex.Code.Modules.UI.Agreements.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Login
{
    /// <summary>Stands in for 003's agreements view (left out until MyScrollRect lands): shows the documents' URLs.</summary>
    public class AgreementsView : AbstractAgreementsUI
    {
        public List<string> Urls;
        public Action Agree, Decline;

        public override void ShowAgreements(List<string> urls, Action handleAgree, Action handleDecline) =>
            (Urls, Agree, Decline) = (urls, handleAgree, handleDecline);
    }

    public class AgreementsTests : LoginTest
    {
        private AgreementsView SignInAndSeeAgreements()
        {
            StartProgram();
            var view = ViewBuilder.Prefab<AgreementsView>("Agreements", ("ui", Uis.Agreements), ("layer", UiLayers.Regular));
            var checker = UnityEngine.Object.FindObjectOfType<AgreementsChecker>() ??
                          SceneBuilder.Add<AgreementsChecker>("AgreementsChecker", ("convergence", Boot.Registry));
            SceneBuilder.Set(checker, "agreementsUIPrefab", view);
            SignIn("newbie", "newbie123");
            RunUntil(() => UnityEngine.Object.FindObjectOfType<AgreementsView>()?.Urls != null);
            var shown = UnityEngine.Object.FindObjectOfType<AgreementsView>();
            Assert.Equal(new[] { Server.Url + "agreements/1_terms.html", Server.Url + "agreements/2_privacy.html" }, shown.Urls);
            Assert.False(Authenticated);
            return shown;
        }

        [Fact]
        public void APlayerWhoAgreesIsSignedIn()
        {
            SignInAndSeeAgreements().Agree();
            RunUntil(() => Authenticated);
            Assert.True(Requested("xml/agreement_check.php?mode=agree"));
            Assert.Null(UnityEngine.Object.FindObjectOfType<AgreementsView>());
        }

        [Fact]
        public void APlayerWhoDeclinesQuits()
        {
            SignInAndSeeAgreements().Decline();
            Assert.True(Application.IsQuitting);
            Assert.False(Authenticated);
        }
    }
}
