/*
 * Asset exposing a player's id, race, level, gender and nick as reactive properties. Subscribers
 * can react to each property, or to AllUpdated, which fires when a publisher calls the explicit
 * AllPublished action after setting several values. ResetState returns every property to zero, or
 * null for the nick. Only level and nick carry the mutable-state attribute.
 */
using System;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "PlayerInfo", menuName = "TMagic/Location/Actors/PlayerInfo")]
    public class PlayerInfo : ScriptableObject, IPlayerInfo, IMultipleValueSourcePublisherInterface
    {
        public IntReactiveProperty Id => _id;
        public IntReactiveProperty RaceId => _raceId;
        public IntReactiveProperty Level => _level;
        public IntReactiveProperty Gender => _gender;
        public StringReactiveProperty Nick => _nick;

        public IObservable<Unit> AllUpdated => _allUpdated;

        [SerializeField] private IntReactiveProperty _id = new IntReactiveProperty();
        [SerializeField] private IntReactiveProperty _raceId = new IntReactiveProperty();
        [MutableStateAttribute, SerializeField] private IntReactiveProperty _level = new IntReactiveProperty();
        [SerializeField] private IntReactiveProperty _gender = new IntReactiveProperty();
        [MutableState, SerializeField] private StringReactiveProperty _nick = new StringReactiveProperty();

        private Subject<Unit> _allUpdated = new Subject<Unit>();

        /// <summary>
        /// Each access returns a new delegate, but every one of them pushes to the same subject.
        /// </summary>
        Action IMultipleValueSourcePublisherInterface.AllPublished => () => _allUpdated.OnNext(Unit.Default);

        public void ResetState()
        {
            Id.Value = 0;
            RaceId.Value = 0;
            Level.Value = 0;
            Gender.Value = 0;
            Nick.Value = null;
        }
    }
}
