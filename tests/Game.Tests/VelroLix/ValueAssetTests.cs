/*
 * Checks the value assets on their own, without signing in: stateful values that keep and replay a
 * state, stateless values that only forward what is published, lookup of assets by name or type
 * through the scene's static interface, the WhenAll combinator, and one option's default. Assets
 * are created by SceneBuilder and named through Named, because the static interface matches them
 * by asset name.
 */
using System;
using System.Collections.Generic;
using Start;
using UniRx;
using UnityEngine;
using VelroLix;
using VelroLix.FlashRewrittenClassStructure.options;
using VelroLix.Values.Simple;
using Xunit;

namespace Game.Tests.VelroLix
{
    public class ValueAssetTests : EngineTest
    {
        /// <summary>
        /// Sets the given serialized fields and then the asset name, which is the key used by
        /// ScriptableObjectsStaticInterface.Get.
        /// </summary>
        private static T Named<T>(string name, params (string, object)[] fields) where T : ScriptableObject
        {
            var asset = SceneBuilder.Asset<T>(fields);
            asset.name = name;
            return asset;
        }

        [Fact]
        public void StatefulValuesKeepAndPublishStatelessOnlyPublishAndTheSceneHandsThemOutByName()
        {
            // Hp starts at its default state of 10; Mp is left without one.
            var hp = Named<IntReactiveStatefulValue>("Hp", ("_defaultState", 10));
            var mp = Named<IntReactiveStatefulValue>("Mp");
            var hits = Named<IntReactiveStatelessValue>("Hits");
            var muted = Named<BoolValue>("Muted", ("_defaultState", true));
            SceneBuilder.Add<ScriptableObjectsStaticInterface>("ScriptableObjectsStaticInterface",
                ("_scriptableObjects", new ScriptableObject[] { hp, mp, hits, muted }));

            var seenHp = new List<int>();
            // An immediate subscriber receives the current 10 first.
            hp.ReactiveValue.Subscribe(seenHp.Add);
            var publisher = new IntReactiveStatefulValuePublisherInterfaceContainer();
            SceneBuilder.Set(publisher, "_object", hp);
            publisher.Interface.Publish(20);
            // Publishing the same 20 a second time adds nothing to seenHp, as its final contents
            // show.
            publisher.Interface.Publish(20);
            var late = 0;
            hp.ReactiveValue.Subscribe(v => late = v);
            // A subscriber that joins after the publish gets the kept 20 right away.
            Assert.Equal(20, late);
            // Resetting publishes the default 10 again, which is the third entry.
            publisher.Interface.ResetState();
            Assert.Equal(new[] { 10, 20, 10 }, seenHp);
            Assert.Equal(10, hp.Value);

            // Published before anyone listens; a stateless value keeps nothing, so seenHits never
            // receives 1.
            hits.Publish(1);
            var seenHits = new List<int>();
            var subscriber = new IntReactiveValueSubscriberInterfaceContainer();
            SceneBuilder.Set(subscriber, "_object", hits);
            subscriber.Interface.ReactiveValue.Subscribe(seenHits.Add);
            hits.OnNext += v => seenHits.Add(-v);
            hits.Publish(2);
            // One publish reaches both listeners: 2 through the reactive stream, then -2 through
            // OnNext.
            Assert.Equal(new[] { 2, -2 }, seenHits);

            Assert.Same(mp, ScriptableObjectsStaticInterface.Get<IntReactiveStatefulValue>("Mp"));
            // Asked by interface with no name, Get returns hp, which is listed before mp.
            Assert.Same(hp, ScriptableObjectsStaticInterface.Get<IValueReaderInterface<int>>());
            Assert.True(ScriptableObjectsStaticInterface.Get<BoolValue>("Muted").Value);
            // An unknown name throws instead of returning null.
            Assert.Throws<ApplicationException>(() => ScriptableObjectsStaticInterface.Get<IntReactiveStatefulValue>("Sp"));
        }

        [Fact]
        public void WhenAllWaitsForEverySourceAndHoldsEachSourcesLatestValueInItsOwnSlot()
        {
            var first = new Subject<IEnumerable<object>>();
            var second = new Subject<IEnumerable<object>>();
            var rounds = new List<object[][]>();
            // WhenAll emits nothing until every source has emitted. A later value replaces the
            // earlier one in the same slot, so a2 overwrites a1 before b1 arrives, and a single
            // round of [a2] and [b1] results.
            global::VelroLix.ObservableExtensions.WhenAll(first, second).Subscribe(rounds.Add);
            first.OnNext(new object[] { "a1" });
            first.OnNext(new object[] { "a2" });
            second.OnNext(new object[] { "b1" });
            Assert.Equal(new[] { new object[] { "a2" }, new object[] { "b1" } }, Assert.Single(rounds));
        }

        [Fact]
        public void TheChatAvatarsOptionIsBuiltWithTheOthersAndShowsAvatarsByDefault()
        {
            // The Language instance is set before the options model is constructed.
            Language.instance = new Language(null);
            Assert.True(new OptionsModel().chatShowAvatars.value);
        }
    }
}
