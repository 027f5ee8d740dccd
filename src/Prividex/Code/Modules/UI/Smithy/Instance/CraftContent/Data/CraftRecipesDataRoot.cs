/*
 * Deserializes the root of the crafting recipes response: recipes, professions and multipliers
 * arrive as child elements, and an error text, a shared recipes timer, a clan-craft flag and the
 * current time arrive as attributes. TweenTimers starts a countdown of the shared timer through
 * the given tweener, and StopTweeningTimers kills it. The tween handle is the only state kept
 * besides the serialized properties.
 */
using System.Xml.Serialization;
using Prividex.Code.Modules.Tweener;
using Prividex.Code.Modules.Tweener.Abstractions;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.Data {
    [XmlRoot(ElementName = "root")]
    public class CraftRecipesDataRoot {
        
        [XmlElement(ElementName = "recipes")]
        public Recipes Recipes {
            get;
            set;
        }

        [XmlElement(ElementName = "profs")]
        public Profs Profs {
            get;
            set;
        }

        [XmlElement(ElementName = "mults")]
        public Multipliers Multipliers {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "error")]
        public string Error {
            get;
            set;
        }

        /// <summary>
        /// Used as a count of seconds, since TweenTimers passes it as the tween duration; for
        /// example, 90 ticks down to 0 over 90 seconds while the tween runs.
        /// </summary>
        [XmlAttribute(AttributeName = "timeRcp")]
        public int AllRecipesTime {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "allowClanCraft")]
        public bool AllowClanCraft {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "currentTime")]
        public int CurrentTime {
            get;
            set;
        }

        /// <summary>
        /// Handle of the running countdown, or null when none is running.
        /// </summary>
        ITween allRecipesTimeTween;

        /// <summary>
        /// Counts AllRecipesTime down to 0 over as many seconds, overwriting the property on every
        /// step, so the deserialized value is only the start.
        /// </summary>
        internal void TweenTimers(ITweener tweener) {
            // durationSeconds is read once, when the tween is created, so later writes through the
            // setter do not change how long the tween runs.
            allRecipesTimeTween = tweener.TweenAnythingTo(
                getter: () => AllRecipesTime,
                setter: value => AllRecipesTime = value,
                endValue: 0,
                durationSeconds: AllRecipesTime
            );
            
            // Clearing the field on completion means a later StopTweeningTimers does not call Kill
            // on a tween that has already finished.
            allRecipesTimeTween.OnComplete(() => allRecipesTimeTween = null);
        }

        /// <summary>
        /// Can be called when no tween is running, because the null-conditional skips Kill.
        /// </summary>
        internal void StopTweeningTimers() {
            allRecipesTimeTween?.Kill();
            allRecipesTimeTween = null;
        }
    }
}
