/*
 * Shows floating battle notices one after another. ShowInstantNotification queues an unstarted
 * Notify coroutine for each model, and a loop started in Start runs them in order. Notify picks a
 * color and a text from the model's type, spawns the prefab under the container, and passes both
 * to OneBattleNotificationView. It then tweens the notice 200 units up while fading it out over 3
 * seconds, and destroys it at the end. Convergence must be set before Start, or the services are
 * never fetched and the queue is never drained.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Tweener.Abstractions;
using com.rensavik.Unity.Convergence.Abstractions;
using ITweener = Prividex.Code.Modules.Tweener.Abstractions.ITweener;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.Battle.Battlefield.Notifications
{
    internal class BattleNotificationsView : MonoBehaviour
    {
        [SerializeField] private GameObject notificationsContainer;
        [SerializeField] private GameObject notificationPrefab;
        [SerializeField] private Color whiteColor;
        [SerializeField] private Color greenColor;
        [SerializeField] private Color redColor;
        [SerializeField] private Color pinkColor;
        [SerializeField] private Color cyanColor;
        [SerializeField] private Color orangeColor;
        [SerializeField] private Color rubyColor;
        [SerializeField] private Color emeraldColor;
        [SerializeField] private Color aquaColor;
        [SerializeField] private Color yellowColor;
        [SerializeField] private Color violetColor;

        private ITweener tweener;
        /// <summary>
        /// Holds coroutines whose bodies have not yet run. Entries added before the drain loop
        /// starts, or when it never starts, stay here.
        /// </summary>
        private Queue<IEnumerator> notificationsQueue;
        private IBattleLocalizationProvider localizationProvider;

        /// <summary>
        /// Set by other code and read only in Start. A value assigned after Start has run is
        /// ignored.
        /// </summary>
        internal IConvergence Convergence { private get; set; }

        private void Awake()
        {
            // The queue is created in Awake, ahead of every Start, so other objects can queue
            // notices during their own Start.
            notificationsQueue = new Queue<IEnumerator>();
        }

        private void Start()
        {
            // A battle's field gets its convergence from the notifications' controller; the tutorial's field (020), which
            // no controller is told of, shows no notices.
            if (Convergence == null)
                return;
            // Both services are resolved once here, and Notify depends on both of them.
            tweener = Convergence.Ask<ITweener>();
            localizationProvider = Convergence.Ask<IBattleLocalizationProvider>();
            StartCoroutine(QueueProcessor());
        }

        internal void ShowInstantNotification(OneBattleNotificationModel notificationModel)
        {
            MyAssert.IsNotNull(notificationsQueue, "BattleNotificationsView, ShowInstantNotification, notificationsQueue");
            // Calling Notify only creates the iterator. Its body runs when the drain loop starts
            // it, so the color and text come from the model's values at that later time.
            notificationsQueue.Enqueue(Notify(notificationModel));
        }

        private IEnumerator Notify(OneBattleNotificationModel notificationModel)
        {
            MyAssert.IsNotNull(notificationModel, "BattleNotificationsView, Notify, notificationModel");
            Color color;
            // Type is a plain Enum, so cases from both InstantNotificationTypes and
            // CustomBattleNotificationTypes can match. Any type not listed gets white.
            switch (notificationModel.Type)
            {
                case InstantNotificationTypes.Miss:
                case CustomBattleNotificationTypes.Miss:
                case CustomBattleNotificationTypes.MissThenHeal:
                    color = redColor;
                    break;
                case InstantNotificationTypes.BurnDMG:
                case CustomBattleNotificationTypes.Dodge:
                case CustomBattleNotificationTypes.DodgeThenHeal:
                    color = orangeColor;
                    break;
                case CustomBattleNotificationTypes.Heal:
                case CustomBattleNotificationTypes.HealThenHeal:
                    color = greenColor;
                    break;
                case InstantNotificationTypes.ManaCollect1:
                    color = rubyColor;
                    break;
                case InstantNotificationTypes.ManaCollect2:
                    color = emeraldColor;
                    break;
                case InstantNotificationTypes.ManaCollect3:
                    color = aquaColor;
                    break;
                case InstantNotificationTypes.ManaCollect10:
                    color = yellowColor;
                    break;
                case InstantNotificationTypes.ManaCollect11:
                    color = violetColor;
                    break;
                case InstantNotificationTypes.ManaCollect12:
                case CustomBattleNotificationTypes.FullRowBonus1:
                case CustomBattleNotificationTypes.FullRowBonus2:
                    color = pinkColor;
                    break;
                case InstantNotificationTypes.AddMP:
                    // This changes the shared model itself, so a stored 2 is shown as 3.
                    notificationModel.Value += 1; //workaround
                    color = whiteColor;
                    break;
                default:
                    color = whiteColor;
                    break;
            }

            string text;
            // The six mana collection types show a TextMeshPro sprite tag followed by the raw
            // value. Every other type goes through the localization provider.
            switch (notificationModel.Type)
            {
                case InstantNotificationTypes.ManaCollect1:
                    text = $"<sprite name=\"chip_ruby\">+{notificationModel.Value}";
                    break;
                case InstantNotificationTypes.ManaCollect2:
                    text = $"<sprite name=\"chip_emerald\">+{notificationModel.Value}";
                    break;
                case InstantNotificationTypes.ManaCollect3:
                    text = $"<sprite name=\"chip_aqua\">+{notificationModel.Value}";
                    break;
                case InstantNotificationTypes.ManaCollect10:
                    text = $"<sprite name=\"chip_yellow\">+{notificationModel.Value}";
                    break;
                case InstantNotificationTypes.ManaCollect11:
                    text = $"<sprite name=\"chip_violet\">+{notificationModel.Value}";
                    break;
                case InstantNotificationTypes.ManaCollect12:
                    text = $"<sprite name=\"chip_pink\">+{notificationModel.Value}";
                    break;
                default:
                    // The provider gets only the magnitude, so -7 is passed as "7". Math.Abs
                    // throws OverflowException on int.MinValue.
                    text = localizationProvider.GetText(notificationModel.Type, Math.Abs(notificationModel.Value).ToString());
                    break;
            }
            
            MyAssert.IsNotNull(notificationPrefab, "BattleNotificationsView, Notify, notificationPrefab");
            MyAssert.IsNotNull(notificationsContainer, "BattleNotificationsView, Notify, notificationsContainer");
            // Passing false makes the prefab's local position apply relative to the container.
            var notificationGameObject = Instantiate(notificationPrefab, notificationsContainer.transform, false);
            MyAssert.IsNotNull(notificationGameObject, "BattleNotificationsView, Notify, notificationGameObject");
            var oneBattleNotificationView = notificationGameObject.GetComponent<OneBattleNotificationView>();
            MyAssert.IsNotNull(oneBattleNotificationView, "BattleNotificationsView, Notify, oneBattleNotificationView");
            oneBattleNotificationView.Show(text, color);

            MyAssert.IsNotNull(tweener, "BattleNotificationsView, Notify, tweener");
            // The notice moves up from wherever it was spawned, easing out over the same 3 seconds
            // the fade takes.
            tweener.TweenTransformLocalPositionTo(notificationGameObject.transform,
                    notificationGameObject.transform.localPosition + new Vector3(0, 200, 0), 3f)
                .SetEase(TweenerEasing.OutQuad);
            //canvasGroup
            var canvasGroup = notificationGameObject.GetComponent<CanvasGroup>();
            MyAssert.IsNotNull(canvasGroup, "BattleNotificationsView, Notify, canvasGroup");
            var tween = tweener.TweenCanvasGroupAlphaTo(canvasGroup, 0f, 3f);
            tween.SetEase(TweenerEasing.InQuad);
            // The fade's completion destroys the notice, so each spawned notice removes itself.
            tween.OnComplete(() => { Destroy(notificationGameObject); });

            // The wait holds the drain loop for half a second, then the next notice starts. Each
            // animation lasts 3 seconds, so about six notices can be visible at once.
            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Runs endlessly. Each queued coroutine is awaited in turn, which includes its 0.5-second
        /// wait, and the loop checks again each frame once the queue is empty.
        /// </summary>
        private IEnumerator QueueProcessor()
        {
            while (true)
            {
                while (notificationsQueue.Count > 0)
                {
                    yield return StartCoroutine(notificationsQueue.Dequeue());
                }

                yield return null;
            }
        }
    }
}
