/*
 * Tests the generic loader that fetches an XML model from a page on the main host through the
 * registry. The scene gets a data provider holding the registry, a host double registered in it,
 * and a static interface exposing the registry. Fetches queue in the double until Deliver runs
 * them, so each test can make loads, change state such as closing or deactivating the view, and
 * only then let the replies arrive. Server and lookup errors are checked through the messages the
 * double records.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using com.rensavik.Unity.Convergence;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using Start;
using UnityEngine;
using VelroLix;
using Xunit;

namespace Game.Tests.VelroLix
{
    /// <summary>
    /// Target of XML deserialization: the element must be named "root", and its gold attribute
    /// fills Gold, so "&lt;root gold=\"5\"/&gt;" gives Gold 5.
    /// </summary>
    [XmlRoot("root")]
    public class ShopModel { [XmlAttribute("gold")] public int Gold; }

    /// <summary>Test doubles of the registry's XML loader, message display and host provider: replies wait for Deliver.</summary>
    public class XmlHostDoubles : IXmlLoader, IMessageDisplay, IMainHostNameProvider
    {
        public readonly Dictionary<string, string> Replies = new Dictionary<string, string>();
        public readonly List<string> Messages = new List<string>();
        private readonly List<Action> pending = new List<Action>();

        /// <summary>
        /// The queue is copied and cleared before any callback runs, so a callback that fetches
        /// again queues for the next Deliver instead of changing the list while it is walked.
        /// </summary>
        public void Deliver() { var now = pending.ToArray(); pending.Clear(); foreach (var a in now) a(); }
        /// <summary>
        /// The lookup happens when Deliver runs, not when the fetch is made, so replies set after
        /// the call still count; the cache flag is ignored.
        /// </summary>
        public void FetchAsync(string url, Action<XDocument> success, Action<string> error, bool cache) =>
            pending.Add(() => { if (Replies.TryGetValue(url, out var xml)) success(XDocument.Parse(xml)); else error("no such page " + url); });

        /// <summary>
        /// The tests' expected URLs join this value directly with page names such as "shop.php".
        /// </summary>
        public string GetMainHostUrl() => "http://127.0.0.1/";
        public void ShowMessage(string message) => Messages.Add(message);

        /// <summary>
        /// Only the four-argument fetch is backed; any call through these overloads throws, so the
        /// test fails if the loader uses one.
        /// </summary>
        public void FetchAsync(string url, Dictionary<string, string> formData, Action<XDocument> s, Action<string> e) => throw new NotSupportedException();
        public void FetchAsync(string url, Dictionary<string, string> formData, Action<XDocument> s, Action<string> e, bool multi) => throw new NotSupportedException();
        public void FetchAsync(string url, Action<XDocument> s, Action<string> e, bool cache, bool multi) => throw new NotSupportedException();
        public void FetchAsync(string url, Action<XDocument> s, Action<string> e, bool cache, bool multi, string breaker) => throw new NotSupportedException();
        public void RemoveSuccessHandler(Action<XDocument> successHandler) { }
        /// <summary>
        /// Callback overloads only record the message; the close callback is never called.
        /// </summary>
        public void ShowMessage(string message, Action callbackOnClose) => Messages.Add(message);
        public void ShowMessage(string message, string buttonLabel, Action callbackOnClose) => Messages.Add(message);
        public void ShowConnectionErrorMessage() { }
        public void ShowConnectionErrorMessage(string buttonLabel, Action callbackOnClose) { }
        public void ShowConnectionErrorMessageVerbose(string errorText) { }
        public void ShowUnknownErrorMessage() { }
        public void ShowUnknownErrorMessageVerbose(string errorText) { }
        public void ShowUnknownErrorMessage(string buttonLabel, Action callbackOnClose) { }
        /// <summary>
        /// Handlers are discarded and IsReady is always true, so nothing waits for readiness.
        /// </summary>
        public event Action OnReady { add { } remove { } }
        public bool IsReady => true;
        public void ReadyUp() { }
    }

    public class XmlModelTests : EngineTest
    {
        private readonly Convergence registry = SceneBuilder.Asset<Convergence>();
        private readonly XmlHostDoubles host = new XmlHostDoubles();

        /// <summary>
        /// Each test class instance builds its own registry and host double, so the queued fetches
        /// and recorded messages start empty for every test.
        /// </summary>
        public XmlModelTests()
        {
            SceneBuilder.Add<XmlDataProvider>("XmlDataProvider", ("convergence", registry));
            registry.Register(host);
            SceneBuilder.Add<ScriptableObjectsStaticInterface>("ScriptableObjectsStaticInterface", ("_scriptableObjects", new ScriptableObject[] { registry }));
        }

        [Fact]
        public void ModelIsFetchedThroughTheRegistryAndServerErrorsAreShown()
        {
            // Only id=1 has a reply, so the second load below fails with the double's "no such
            // page" text.
            host.Replies["http://127.0.0.1/shop.php?id=1"] = "<root gold=\"5\"/>";
            var controller = new RawModelLoaderController<ShopModel>("shop.php", registry, new GameObject("Shop"));
            ShopModel model = null;
            // Both loads are queued before Deliver; the second has no error callback, so its
            // failure is expected to appear as the single recorded message.
            controller.LoadRawModel(m => model = m, null, "?id=1");
            controller.LoadRawModel(m => model = m, null, "?id=2");
            host.Deliver();

            Assert.Equal(5, model.Gold);
            Assert.Equal(new[] { "no such page http://127.0.0.1/shop.php?id=2" }, host.Messages);
            // An error attribute of "0" counts as no error; any other text is shown through the
            // message display, becoming the second message.
            Assert.True("<root error=\"0\"/>".NoXmlError());
            Assert.False("<root error=\"Not enough gold\"/>".NoXmlError());
            Assert.Equal("Not enough gold", host.Messages[1]);
        }

        [Fact]
        public void RepliesAfterCloseOrToAnInactiveObjectAreDroppedAndForeignXmlGoesToTheErrorCallback()
        {
            // other.php answers XML whose root is not "root", so it cannot become a ShopModel.
            host.Replies["http://127.0.0.1/shop.php"] = "<root gold=\"5\"/>";
            host.Replies["http://127.0.0.1/other.php"] = "<other/>";
            var view = new GameObject("Shop");
            var shop = new RawModelLoaderController<ShopModel>("shop.php", registry, view);
            var calls = new List<string>();

            // The reply for this load is delivered only after OnUiClose, and its callback must not
            // run.
            shop.LoadRawModel(_ => calls.Add("closed"), null);
            shop.OnUiClose();
            host.Deliver();
            // The unreadable reply is expected to reach the error callback, giving the only entry
            // in calls.
            new RawModelLoaderController<ShopModel>("other.php", registry, view).LoadRawModel(_ => calls.Add("foreign"), () => calls.Add("unreadable"));
            host.Deliver();
            // With the view inactive, neither the shop reply nor the missing page's error may
            // produce a callback or a message.
            view.SetActive(false);
            shop.LoadRawModel(_ => calls.Add("inactive"), null);
            new RawModelLoaderController<ShopModel>("missing.php", registry, view).LoadRawModel(null, null);
            host.Deliver();

            Assert.Equal(new[] { "unreadable" }, calls);
            Assert.Empty(host.Messages);
        }
    }
}
