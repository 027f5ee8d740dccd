/*
 * Keeps an idle connection alive. After a successful handshake, as player or spectator, a 3000 ms
 * timer starts, and each tick sends a ping only if nothing has been flushed to the server for
 * longer than the configured NoopDelay.
 */
using FlashSubstitutes.flash.utils;
using FlashSubstitutes;
using FlashSubstitutes.flash.events;

namespace VelroLix.FlashRewrittenClassStructure.net
{
    public class Pinger
    {
        private const int ReconnectTimeout = 60000;

        private FlashTimer _pingTimer;

        private Server _server;

        public Pinger(Server s)
        {
            _server = s;
            _pingTimer = new FlashTimer(3000, 0);
            _pingTimer.addEventListener("timer", onTimer, false, 0, false);
            _server.addEventListener("CA_HANDSHAKE", onHandshake, false, 0, true);
            _server.addEventListener("CA_HANDSHAKE_SPECTATOR", onHandshake, false, 0, true);
        }

        private void onHandshake(FlashEvent unspecifiedEvent)
        {
            ServerCommandEvent serverCommandEvent = (ServerCommandEvent)unspecifiedEvent;
            if (serverCommandEvent.IsSuccess)
            {
                start();
                return;
            }
			UnityEngine.Debug.LogError("Handshake failed! That's probably ok.");
		}

        private void onTimer(FlashEvent e)
        {
			// With an elapsed time of 7000 and a NoopDelay of 5000, a ping is sent. Ticks are 3000
			// apart, so a ping can come up to one tick after the delay runs out. No ping is sent
			// while the app or its facade is missing.
			long num = new FlashDate().getTime() - _server.LastFlushTime;
			if (ClientApp.instance != null && ClientApp.instance.facade != null && num > (long)ClientApp.instance.facade.getConfig().NoopDelay)
			{
				_server.Ping();
			}
        }

        public void start()
        {
            _pingTimer.start();
        }

        public void stop()
        {
            _pingTimer.stop();
        }

        /// <summary>
        /// After dispose the timer is null, so start and stop must not be called again.
        /// </summary>
        public void dispose()
        {
            _pingTimer.stop();
            _pingTimer.removeEventListener("timer", onTimer);
            _server.removeEventListener("CA_HANDSHAKE", onHandshake);
            _server.removeEventListener("CA_HANDSHAKE_SPECTATOR", onHandshake);
            _pingTimer = null;
        }
    }
}
