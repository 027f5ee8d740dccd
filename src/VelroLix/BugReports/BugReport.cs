/*
 * Listens to every Unity log message and, when one whose type matches the configured mask arrives
 * while the view is hidden, shows it with the messages gathered since the previous such trigger.
 * Events fire just before a report is shown and each time the view later closes. Every log since
 * Start is also kept in one list attached to each silent report published through the reactive
 * value. All subscriptions end with this component through AddTo.
 */
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace VelroLix.BugReports
{
    public class BugReport : MonoBehaviour
    {
        [SerializeField] private MaskableLogType _triggeringMessageTypes;

        [SerializeField] private BugReportView _view;

        [SerializeField] private StringReactiveStatelessValue _cheatStrings;

        [SerializeField] private ConvergenceConnectorValue _convergence;

        [SerializeField] private SilentBugReportReactiveStatelessValue _silentBugs;

        [SerializeField]
        private UnityEvent _beforeBugReportShowed = new UnityEvent();

        [SerializeField]
        private UnityEvent _afterBugReportClosed = new UnityEvent();

        private void Start()
        {
            #region Reactive bug logs receiver and processor

            // FromEvent turns the three-argument log callback into one args object; each
            // subscription attaches its own handler to logMessageReceived and removes it on
            // dispose.
            var messagesObservable = 
                Observable.FromEvent<Application.LogCallback, LogCallbackEventArgs>(
                    h => new Application.LogCallback((condition, stackTrace, type) => h(new LogCallbackEventArgs {Condition = condition, StackTrace = stackTrace, LogType = ToLogType(type)})),
                    h => Application.logMessageReceived += h,
                    h => Application.logMessageReceived -= h);

            // Flag test: a message passes when its mapped type shares any bit with
            // _triggeringMessageTypes.
            var triggeringMessagesObservable = messagesObservable.Where(msg => (msg.LogType & _triggeringMessageTypes) != 0);

            // Triggers arriving while the view is showing are dropped; their messages stay
            // buffered and reach the next report instead.
            var triggeringMessagesForAllExceptViewer = triggeringMessagesObservable.Where(_ => !_view.IsShowing);
            // Each passing trigger makes Buffer emit the messages gathered since the previous
            // trigger and start a new list.
            var messagesBeforeThat = messagesObservable.Buffer(triggeringMessagesForAllExceptViewer);

            // Zip pairs the nth buffer with the nth trigger, giving the reported message and its
            // preceding history.
            var reportObservable = messagesBeforeThat
                .Zip(triggeringMessagesForAllExceptViewer, (messagesBeforeThat, reportedMessage) => (reportedMessage, messagesBeforeThat));

            reportObservable
                .Do(_ =>
                {
                    _beforeBugReportShowed?.Invoke();
                })
                .Subscribe(args => _view.Show(args.reportedMessage, args.messagesBeforeThat))
                .AddTo(this);

            // Polls IsShowing every frame, emitting the current value first and then each change.
            var viewStateObserver = _view.ObserveEveryValueChanged(view => view.IsShowing);

            // Skip(1) drops the first false, the initial hidden state, so the event fires only on
            // real closes: false (skipped), true, false (fires).
            viewStateObserver
                .Where(showing => !showing)
                .Skip(1)
                .Subscribe(_ =>
                {
                    _afterBugReportClosed?.Invoke();
                })
                .AddTo(this);

            // Never emptied here, so it holds every message since Start; the same instance goes
            // with each silent report.
            var listOfLogs = new List<LogCallbackEventArgs>();
            
            messagesObservable.Subscribe(a => listOfLogs.Add(a)).AddTo(this);

            _silentBugs.ReactiveValue.Subscribe(silentBug =>
            {
                _view.SendSilentBug(silentBug, listOfLogs);
            }).AddTo(this);

            // Only the exact string "cheaterror" calls Throw; any other string is ignored.
            _cheatStrings.ReactiveValue.Subscribe(possibleCheat =>
            {
                if (possibleCheat == "cheaterror")
                {
                    Throw();
                }
            }).AddTo(this);

            #endregion
        }

        /// <summary>
        /// Publishes a fixed report; the subscription made in Start forwards it with the collected
        /// logs to _view.SendSilentBug.
        /// </summary>
        public void SilentBugTest()
        {
            _silentBugs.Publish.Invoke(
                new SilentBugReport()
                {
                    MailSubject = "testSubj",
                    Message = "My Test text MesSagE1!!1"
                });
        }

        public void SilentBugTestWithScreenShoot()
        {
            _silentBugs.Publish.Invoke(
                new SilentBugReport()
                {
                    MailSubject = "testSubj",
                    Message = "My Test text MesSagE1!!1",
                    NeedScreenshoot = true
                });
        }


        /// <summary>
        /// Maps Unity's LogType onto the flag enum the mask uses; any unlisted value becomes
        /// MaskableLogType.None.
        /// </summary>
        private static MaskableLogType ToLogType(LogType type)
        {
            switch (type)
            {
                case LogType.Error:
                    return MaskableLogType.Error;
                case LogType.Assert:
                    return MaskableLogType.Assert;
                case LogType.Warning:
                    return MaskableLogType.Warning;
                case LogType.Log:
                    return MaskableLogType.Log;
                case LogType.Exception:
                    return MaskableLogType.Exception;
                default:
                    return MaskableLogType.None;
            }
        }


        /// <summary>
        /// These context-menu entries produce an exception, a log or a warning on demand from the
        /// editor.
        /// </summary>
        [ContextMenu("Throw")]
        void Throw() => throw new ApplicationException("Abracadabra");

        [ContextMenu("Throw2")]
        void Throw2() => throw new ApplicationException("Abracadabra 2");


        [ContextMenu("Log")]
        void Log() => Debug.Log("Some log...");

        [ContextMenu("LogWarning")]
        void LogWarning() => Debug.LogWarning("Some warning...");

    }
}
