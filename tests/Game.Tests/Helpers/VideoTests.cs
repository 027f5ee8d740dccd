/*
 * Boots the game, asks for the managed video player factory and checks that a manual player
 * created in a container plays a URL clip to its end. The prepare and loop-end events are recorded
 * in the order they fire. Afterwards the player must no longer report playing, and the VideoPlayer
 * under the container must carry the URL.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Interfaces.ManagedVideoPlayerSystem;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

namespace Game.Tests.Helpers
{
    public class VideoTests : GameTest
    {
        [Fact]
        public void FactoryPlayersGoThroughTheQueueAndPlay()
        {
            var factory = BootGame().Ask<IManagedVideoPlayerFactory>();
            var container = new GameObject("Container");
            var manual = factory.ProduceManualVideoPlayer(container);
            var events = new List<string>();
            manual.OnPrepareComplete += () => events.Add("prepared");
            manual.OnLoopPointReached += () => events.Add("end");
            manual.Source = VideoSource.Url;
            manual.Url = "clip.mp4";
            manual.Play();
            RunUntil(() => events.Contains("end"));
            Assert.Equal(new[] { "prepared", "end" }, events);
            Assert.False(manual.IsPlaying);
            Assert.Equal("clip.mp4", container.GetComponentInChildren<VideoPlayer>().url);

        }
    }
}
