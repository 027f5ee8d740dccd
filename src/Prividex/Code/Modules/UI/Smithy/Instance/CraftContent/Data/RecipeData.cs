/*
 * Describes one crafting recipe deserialized from a recipe element and runs its local craft
 * countdown. The server timestamps arrive as attributes. CurrentServerTime records a server clock
 * reading together with the local time it was set, and CurrentTime extrapolates from that pair, so
 * it must be set before the time-left values mean anything. TweenTimers then tweens the time left
 * for the current item, decrements CountCraft as each item finishes, pushes EndTime forward by
 * Cooldown, and raises OnOneDone and OnAllDone. StopTweeningTimers kills any pending tweens.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Prividex.Code.Modules.Tweener;
using Prividex.Code.Modules.Tweener.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.Data {
    [XmlRoot(ElementName = "recipe")]
    public class RecipeData {
        [XmlElement(ElementName = "name")]
        public string Title {
            get;
            set;
        }

        [XmlElement(ElementName = "descr")]
        public string Description {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "sort_index")]
        public int SortIndex {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "step")]
        public string Step {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "id")]
        public long Id {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "rcpt_id")]
        public long RcptId {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "img")]
        public string Img {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "cooldown")]
        public int Cooldown {
            get;
            set;
        }

        /// <summary>
        /// StartTime, EndTime and EndFullTime are compared with CurrentTime, which adds elapsed
        /// seconds to the server time, so they share that scale of seconds.
        /// </summary>
        [XmlAttribute(AttributeName = "starttime")]
        public long StartTime {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "endtime")]
        public long EndTime {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "endfulltime")]
        public long EndFullTime {
            get;
            set;
        }

        /// <summary>
        /// Number of crafts left in the batch; each completed item tween in TweenTimers lowers it
        /// by one.
        /// </summary>
        [XmlAttribute(AttributeName = "countcraft")]
        public int CountCraft {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "color")]
        public string Color {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "req")]
        public string Req {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "prof_id")]
        public string ProfessionId {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "result_id")]
        public long ResultId {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "result_amount")]
        public int ResultAmount {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "avail")]
        public bool IsAvailable {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "avail_ingr")]
        public bool AreResourcesSufficient {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "inst_price")]
        public string InstPrice {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "art_price")]
        public long ArtPrice {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "art_price_cnt")]
        public int ArtPriceCnt {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "rcpt_color")]
        public string RcptColor {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "favorite")]
        public bool IsFavorite {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "crafting")]
        public bool IsInProgress {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "required_mastery")]
        public int RequiredMastery {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "required_clan_mastery")]
        public string RequiredClanMastery {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "art_lvl")]
        public int ArtLvl {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "img_back")]
        public string ImgBack {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "divCraft")]
        public float DivCraft {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "clanRcp")]
        public string ClanRcp {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "rcpArtID")]
        public long RcpArtId {
            get;
            set;
        }

        /// <summary>
        /// The timeRcp attribute read as a bool; when it is true, IsMasterySufficient passes
        /// whatever the mastery is.
        /// </summary>
        [XmlAttribute(AttributeName = "timeRcp")]
        public bool IsTemporary {
            get;
            set;
        }

        /// <summary>
        /// OnOneDone fires for each finished item. OnAllDone fires once CountCraft reaches 0, or
        /// right away if the batch had already ended when TweenTimers was called.
        /// </summary>
        internal event Action<RecipeData> OnOneDone;
        internal event Action<RecipeData> OnAllDone;
        
        /// <summary>
        /// Setting this also stamps DateTime.Now, which CurrentTime uses as the starting point for
        /// elapsed local time. The getter returns the stored server value, not the extrapolated
        /// one.
        /// </summary>
        internal long CurrentServerTime {
            get => serverTimeWhenArrived;
            set {
                serverTimeWhenArrived = value;
                serverTimeArrivedAtLocalTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Example: a value set to 1000 and read 12.7 seconds later gives 1012, because the cast to
        /// long truncates.
        /// </summary>
        internal long CurrentTime => (long)(serverTimeWhenArrived + (DateTime.Now - serverTimeArrivedAtLocalTime).TotalSeconds);
        internal long TimeLeftForOne => EndTime - CurrentTime;
        internal long TimeLeftForAll => EndFullTime - CurrentTime;

        /// <summary>
        /// Total span of the batch taken from the server timestamps alone, independent of the local
        /// clock.
        /// </summary>
        internal long DurationForAll => EndFullTime - StartTime;

        /// <summary>
        /// True while the batch has not started by the extrapolated clock, for example with
        /// StartTime 1050 and CurrentTime 1012.
        /// </summary>
        internal bool IsInQueue => StartTime > CurrentTime;

        internal int CurrentMastery {
            get;
            set;
        }
        
        /// <summary>
        /// Example: RequiredMastery 5 with CurrentMastery 3 fails, unless IsTemporary is true.
        /// </summary>
        internal bool IsMasterySufficient => CurrentMastery >= RequiredMastery || IsTemporary;
        
        DateTime serverTimeArrivedAtLocalTime;
        long serverTimeWhenArrived;
        
        /// <summary>
        /// Item tweens that are still alive. The list is created on the first TweenTimers call and
        /// reused afterwards.
        /// </summary>
        List<ITween> tweens;
        /// <summary>
        /// Seconds left for the current item; the tween drives it from its starting value down to
        /// 0.
        /// </summary>
        long timeLeftForOne;
        long timeLeftForAll;

        internal void TweenTimers(ITweener tweener) {
            // A repeated call kills the previous tweens first, so only one countdown chain runs.
            if (tweens != null)
                StopTweeningTimers();
            else
                tweens = new List<ITween>();
            
            // If the whole batch has already ended, both events fire at once and no tween starts,
            // for example with EndFullTime 1000 and CurrentTime 1005. When the value is exactly 0,
            // the item tween still starts.
            if (TimeLeftForAll < 0) {
                OnOneDone?.Invoke(this);
                OnAllDone?.Invoke(this);
                return;
            }
            
            TweenTimeForOne();

            // A local function, so that each completion can start it again with the updated
            // EndTime, giving a chain of tweens with one per crafted item.
            void TweenTimeForOne() {
                timeLeftForOne = EndTime - CurrentTime;

                var tween = tweener.TweenAnythingTo(
                    getter: () => timeLeftForOne,
                    setter: value => timeLeftForOne = (long)value,
                    endValue: 0,
                    durationSeconds: timeLeftForOne
                );

                tweens.Add(tween);

                tween.OnComplete(
                    () => {
                        // Example: with CountCraft 3, Cooldown 60 and EndTime 1100, the first
                        // completion leaves CountCraft at 2 and sets EndTime to 1160, and the next
                        // tween counts down to that time.
                        var newCount = --CountCraft;
                        if (newCount > 0) {
                            EndTime = EndTime + Mathf.CeilToInt(Cooldown);

                            // The next tween starts before OnOneDone fires, so handlers already
                            // see the updated EndTime and CountCraft.
                            TweenTimeForOne();
                            OnOneDone?.Invoke(this);
                        } else {
                            OnOneDone?.Invoke(this);
                            OnAllDone?.Invoke(this);
                        }

                        // The finished tween is removed only after the restart, when its successor
                        // is already in the list.
                        tweens.Remove(tween);
                    }
                );
            }
        }

        /// <summary>
        /// Kills every tracked tween and empties the list but keeps it for reuse; does nothing
        /// before the first TweenTimers call.
        /// </summary>
        internal void StopTweeningTimers() {
            tweens?.ForEach(tween => tween.Kill());
            tweens?.Clear();
        }
    }
}
