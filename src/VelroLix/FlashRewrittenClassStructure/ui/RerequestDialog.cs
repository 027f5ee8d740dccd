/*
 * Builds a numbered yes/no dialog whose OK button is the retry action and whose optional cancel
 * button is the wait-more action. The text either comes verbatim from the caller or is a localized
 * message chosen by whether the info mentions #2032, with the raw info appended. The dialog
 * listens to its own close event, so close stops the timer whichever way the dialog gets closed.
 */
using FlashSubstitutes;
using FlashSubstitutes.flash.events;
using FlashSubstitutes.flash.utils;
using config = VelroLix.FlashRewrittenClassStructure.config;

namespace VelroLix.FlashRewrittenClassStructure.ui
{
    public partial class RerequestDialog : UIOYesNoDialog
    {
        /// <summary>
        /// Shared counter: each new dialog takes the current value and then increments it, so the
        /// first dialog is numbered 1, the next 2, and so on for the life of the process.
        /// </summary>
        private static int __UID = 1;
        private int id = __UID++;

        private FlashTimer _timer;
        private int _timeoutSeconds;
        private bool _haveWaitButton;
        private bool _isWaitForRetry;

        /// <summary>
        /// These values equal UIOForm.EventOk and UIOForm.EventCancel, so retry is the form's OK
        /// event and wait-more is its cancel event.
        /// </summary>
        public const string EventRetry = "eventOk";
        public const string EventWaitMore = "eventCancel";

        public RerequestDialog(string info, bool haveWaitButton, int timeoutSeconds, bool isWaitForRetry = false, bool isTextFromInfoParameterOnly=false)
        {
            _timeoutSeconds = timeoutSeconds;
            _isWaitForRetry = isWaitForRetry;

            if (isTextFromInfoParameterOnly) Text = info;
            else
            {
                // With info containing #2032 the localized stream error text is used; otherwise
                // the timeout text is used, filled with the configured answerTimeout. Either way,
                // info then follows on a new line.
                if (info.IndexOf("#2032") != -1)
                {
                    Text = Language.instance.format("LocationClient.RerequestDialog_streamError");
                }
                else
                {
                    FlashObject o = new FlashObject();
                    o["answerTimeout"] = config.LocationClientConfig.instance.AnswerTimeout;
                    Text = Language.instance.format("LocationClient.RerequestDialog_timeout", o);
                }
                if (info != null) Text = Text + "\n" + info;

            }
            // Prefixes the dialog number; for example, the third dialog's text reads "3. "
            // followed by the message.
            Text = string.Format("{0}. {1}", id, Text);

            LabelOk = Language.instance.format("LocationClient.RerequestDialog_labelOk");
            LabelCancel = Language.instance.format("LocationClient.RerequestDialog_labelCancel");
            InitCloseOnOk = true;
            InitHaveCancelButton = haveWaitButton;
            // Runs after Text, the labels and the button flags are set, because
            // UIOYesNoDialog.init copies Text into the label field at that moment.
            init();
            addEventListener(EventClose, close, false, 0, true);
        }

        /// <summary>
        /// Stops the countdown; called from outside (no event), it also closes the dialog. It listens to the dialog's
        /// own close too, so that close does not close it again.
        /// </summary>
        public void close(FlashEvent e)
        {
            _timer?.stop();
            if (e == null) Close();
        }
    }
}
