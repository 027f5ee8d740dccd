/*
 * Checks how the context launcher routes each kind of context: an item-info context reaches the
 * registered item-info UI together with the rest of the stack, an ammunition-group context raises
 * the launcher's private event, and any other kind throws NotImplementedException.
 */
using System;
using System.Collections.Generic;
using Game.Tests.Services;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Modules.UI.ItemWorks.AmmunitionGroupInfo.Abstractions;
using Prividex.Code.Modules.UI.ItemWorks.ItemInfo.Abstractions;
using Prividex.Code.Modules.UI.UiContext;
using Prividex.Code.Modules.UI.UiContext.Abstractions;
using UnityEngine.Engine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.UiHelpers
{
    public class UiContextTests : ServicesTest
    {
        /// <summary>
        /// The launcher has no case for this type, so launching it takes the
        /// NotImplementedException path.
        /// </summary>
        private class OtherContext : IAbstractUiContext
        {
        }

        [Fact]
        public void ThePreviousContextReopensItsWindowWithTheRestOfTheStack()
        {
            SceneManager.LoadScene("UiHelpers");
            Frames(1);
            object[] reopened = null;
            // The fake's Launch stores its argument array, so the test can inspect the context and
            // the stack it was handed.
            Register<IItemInfoUI>(out _, ("Launch", args => reopened = args));
            var launcher = Ask<IUiContextLauncher>();
            var rest = new List<IAbstractUiContext> { new AmmunitionGroupInfoContext { CooldownGroupId = 3 } };
            var item = Fake<IItemModel>.Of();

            launcher.Launch(new ItemInfoContext { ItemModel = item }, rest);
            Assert.Same(item, ((ItemInfoContext)reopened[0]).ItemModel);
            Assert.Same(rest, reopened[1]);

            // The event is private, so the test reaches it through reflection on the launcher
            // component in the loaded scene.
            var group = 0;
            ((UnityEvent<AmmunitionGroupInfoContext, List<IAbstractUiContext>>)typeof(UiContextLauncher)
                .GetField("onLaunchAmmunitionGroupInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(EngineLoop.FindPath("UiContextLauncher").GetComponent<UiContextLauncher>()))
                .AddListener((context, stack) => group = context.CooldownGroupId);
            launcher.Launch(rest[0], rest);
            Assert.Equal(3, group);

            Assert.Throws<NotImplementedException>(() => launcher.Launch(new OtherContext(), rest));
        }
    }
}
