/*
 * Checks the paperdoll part of the inventory window. The single equipped item must sit exactly on
 * its BodyArmor slot, and the avatar must change from a still picture to a video after the copied
 * player file is edited on disk and the game is asked to re-read the player model.
 */
using System.IO;
using System.Linq;
using Prividex.Code.Common.Interfaces.PlayerData;
using UnityEngine;
using UnityEngine.Engine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Items
{
    public class PaperdollTests : ItemsTest
    {
        private const string Paperdoll = Window + "Paperdoll/";

        [Fact]
        public void ThePaperdollShowsTheEquippedItemsInTheirSlotsAndTheAvatarPictureOrVideo()
        {
            OpenInventory();
            RunUntil(() => Titles(Paperdoll + "itemsContainer").Any());
            var armour = ItemsIn(Paperdoll + "itemsContainer").Single();
            Assert.Equal("Leather armour", armour.Model.Title);
            Assert.Equal(EngineLoop.FindPath(Paperdoll + "BodyArmor").transform.position, armour.Transform.position);
            var avatar = EngineLoop.FindPath(Paperdoll + "avatar").GetComponent<RawImage>();
            RunUntil(() => avatar.enabled);
            Assert.IsType<Texture2D>(avatar.texture);

            var player = Path.Combine(DataDir, "players", "hero.xml");
            File.WriteAllText(player, File.ReadAllText(player).Replace("files/avatars/hero.png", "files/avatars/hero.webm"));
            Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
            // A RenderTexture rather than a Texture2D marks the video path, so waiting on both
            // conditions keeps the check from passing on the old picture.
            RunUntil(() => avatar.enabled && avatar.texture is RenderTexture);
            Assert.EndsWith("files/avatars/hero.webm", Ask<ICurrentPlayerModelProvider>().GetPlayerModel().AvatarVideoUrl);
        }
    }
}
