/*
 * Signs in through the login test base and checks the current player model: fields filled from the
 * player's data file, textures loaded, and an update after the file changes. Both tests edit the
 * XML under DataDir by string replacement. One does so before start, to alter the avatar, clan and
 * rank pictures; the other after sign-in, to change health and level. The nested Responder counts
 * change notifications, so the update test knows when to assert.
 */
using System.IO;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.PlayerData;
using Xunit;
using Uncertain = Prividex.Code.Common.Abstractions.PlayerData.IUncertainPlayerModelProvider;

namespace Game.Tests.Hud
{
    public class PlayerModelTests : LoginTest
    {
        private class Responder : ICurrentPlayerModelChangeResponder
        {
            public int Changes;
            public void RespondToCurrentPlayerModelChange() => Changes++;
        }

        [Fact]
        public void AfterSignInThePlayerDataFillTheModelAndAnUpdateReadsTheChangedFile()
        {
            StartProgram();
            SignIn("hero", "hero123");
            var model = Ask<ICurrentPlayerModelProvider>().GetPlayerModel();
            // Waits for the populated flag and all four textures, so the assertions below do not
            // race their loading.
            RunUntil(() => model.IsPopulated && model.ClanTexture != null && model.RankTexture != null && model.CombatAvatarTexture != null
                && model.AccountFrameTexture != null);
            Assert.Equal((1001L, "hero", Races.Human, 5, 80, 100, 300, 1200, 10, 50), (model.PlayerId, model.Nickname, model.Race, model.Level,
                model.CurrentHealth, model.MaximumHealth, model.CurrentExperience, model.MaximumExperience, model.CurrentValor, model.MaximumValor));
            Assert.Equal((1500L, 12.5m, 30L, 4L, 7, "Iron Hammers", "Captain"), (model.CoinsTotal, model.PremiumMoney, model.TeethTotal,
                model.ArticuleMoney, model.ClanId, model.ClanName, model.RankName));
            // The same provider, cast to its uncertain-provider interface, must return this very
            // instance.
            Assert.Same(model, ((Uncertain)Ask<ICurrentPlayerModelProvider>()).GetPlayerModel());

            var file = Path.Combine(DataDir, "players", "hero.xml");
            // Health 80 becomes 45 and level 5 becomes 6, each matched together with its opening
            // tag.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<hp_cur>80", "<hp_cur>45").Replace("<level>5", "<level>6"));
            var responder = new Responder();
            // The responder is registered in the boot registry, and its count reaching 1 marks the
            // end of the update.
            Start.Boot.Registry.Register(responder);
            var events = "";
            model.OnCurrentHealthChange += () => events += "health ";
            model.OnLevelChanged += () => events += "level ";
            model.OnAllChanged += () => events += "all";
            Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
            RunUntil(() => responder.Changes == 1);
            // Expected: the health event, then the level event, then the all-changed event, with
            // the new values 45 and 6.
            Assert.Equal(("health level all", 45, 6), (events, model.CurrentHealth, model.Level));
        }

        [Fact]
        public void AFlashOrWebmAvatarIsAVideoAndAMissingImageOrFileLeavesNoTexture()
        {
            var file = Path.Combine(DataDir, "players", "hero.xml");
            // Before start, the combat avatar is switched to a .swf, the clan icon element is
            // removed and the rank points to a file named none.
            File.WriteAllText(file, File.ReadAllText(file).Replace("hero_combat.png", "hero.swf").Replace("<clan_icon>files/clans/7.png</clan_icon>", "")
                .Replace("files/ranks/3.png", "files/ranks/none.png"));
            StartProgram();
            SignIn("hero", "hero123");
            var model = Ask<ICurrentPlayerModelProvider>().GetPlayerModel();
            var rankChanged = false;
            model.OnRankTextureChange += () => rankChanged = true;
            RunUntil(() => rankChanged && model.AvatarTexture != null);
            // The .swf avatar is reported as a .webm video URL on the server and gets no texture.
            // The clan and rank are left without textures too.
            Assert.Equal((Server.Url + "files/avatars/hero.webm", null), (model.CombatAvatarVideoUrl, model.CombatAvatarTexture));
            Assert.Equal((null, null), (model.ClanTexture, model.RankTexture));
        }
    }
}
