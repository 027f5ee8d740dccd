/*
 * Replays a recorded client log against a Server. onTimer drains the queued items in _items: each
 * item whose Time offset plus _startTime has been reached by FlashUtils.getTimer goes to
 * processItem. processItem sends input data to Server.emulateInput, runs the special action, or
 * calls Server.emulateOutput. When the queue empties the timer stops, and every tick reports the
 * remaining count to UIInterface. loadLogFile empties the queue before requesting the log text
 * through CommonLoader.
 */
namespace VelroLix.FlashRewrittenClassStructure.log
{
    using FlashSubstitutes;
    using FlashSubstitutes.flash.events;
    using FlashSubstitutes.flash.net;
    using FlashSubstitutes.flash.utils;
    using VelroLix.FlashRewrittenClassStructure.loader;
    using VelroLix.FlashRewrittenClassStructure.net;
    using VelroLix.FlashRewrittenClassStructure.utils;
    using VelroLix.FlashRewrittenClassStructureEditor.ui;
    using UnityEngine;

    // Converted from Flash ActionScript
    public partial class LogPlayer
    {
        private FlashArray _items;
        private float _startNumber = GlobalSettings.LogStart;
        private float _startTime;
        private float _delay = 50f;
        private float _zeroTime = 0.0f;
        private FlashTimer _timer;
        private SharedObj _so;
        private bool _isLoadedFromSharedObj;
        private Server _server;

        public LogPlayer(Server s) {
            _server = s;
            _items = new FlashArray();
            // Maps the alias string to LogPlayerItem so serialized items stored under that name
            // are read back as LogPlayerItem objects.
            FlashNet.registerClassAlias("ru.solronex.log.LogPlayerItem", typeof(LogPlayerItem));
            _so = new SharedObj("logplayer");
            // A 1 ms delay makes onTimer poll as often as the timer allows once it runs.
            _timer = new FlashTimer(1);
            _timer.addEventListener("timer", onTimer);
        }

        public void init() {
        }

        private void onTimer(FlashEvent e) {
            // The loop stops at the first item not yet due, so items must be queued in Time order.
            // With _startTime 1000 and items at 200 and 900, a tick at getTimer 1500 plays both,
            // and a tick at 1100 plays only the first.
            while (_items.Length > 0 && ((LogPlayerItem)(_items[0])).Time + _startTime <= FlashUtils.getTimer())
            {
                processItem((LogPlayerItem)(_items.Shift()));
            }
            // An empty queue stops the timer and ends playback, and the status line below then
            // shows 0.
            if (_items.Length == 0)
            {
                _timer.stop();
                Debug.Log("onTimer: PLAY LOG COMPLETE");
            }
            UIInterface.instance.setStatus(_items.Length.ToString());
        }

        private void processItem(LogPlayerItem item)
        {
            UIInterface.instance.addLog(string.Format("* {0} *", item.Id));
            // Input items are either special, triggering performSpecialAction, or carry Data
            // replayed as server input; output items only make the server emulate output.
            if (!item.IsOutput)
            {
                if (item.IsSpecial)
                {
                    UIInterface.instance.addLog("performSpecialAction");
                    performSpecialAction();
                }
                else _server.emulateInput(item.Data);
            }
            else
            {
                UIInterface.instance.addLog("cmd out");
                _server.emulateOutput();
            }
        }

        private void performSpecialAction() {
        }

        public void loadLogFile(string url) {
            UIInterface.instance.addLog("loading " + url);
            // Clearing first keeps items from an earlier log out of the newly loaded one.
            clear();

            CommonLoader.instance.loadText(url, null, true, onLogLoaded);
        }

        public void clear()
        {
            // Splicing from index 0 with uint.MaxValue as the count removes every item while
            // keeping the same array object.
            if (_items != null) _items.Splice(0, uint.MaxValue);
        }
    }
}
