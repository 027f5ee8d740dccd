/*
 * Keeps the game's link to a location server: it sends named commands and receives numbered
 * packets, either over a socket or over polled HTTP POST requests to a proxy, and can instead let
 * an in-process emulator answer. Each command is serialized into _bufferOut and written by flush,
 * and each one raises the count of awaited answers. Incoming bytes gather in _bufferIn,
 * parsePacket sorts them into command answers and server events, and parseCache dispatches them,
 * holding events back until every awaited answer has been dispatched. A single lazily built
 * instance must get init before connect or any send, because init creates the socket, proxy
 * stream, buffers and timers. Socket errors, proxy errors and failed script requests all lead back
 * into connect; after four socket tries it dispatches EventConnectFailed and disposes itself.
 */
using UnityEngine;
using FlashSubstitutes;
using FlashSubstitutes.flash.events;
using FlashSubstitutes;
using System;
using System.Text;
using FlashSubstitutes.flash.utils;
using VelroLix.FlashRewrittenClassStructure.config;
using VelroLix.FlashRewrittenClassStructure.utils;
using VelroLix.FlashRewrittenClassStructure.popup;
using VelroLix.FlashRewrittenClassStructure.ui;
using VelroLix.FlashRewrittenClassStructure.io;
using VelroLix.FlashRewrittenClassStructure.options;
using FlashSubstitutes.flash.net;
using VelroLix.FlashRewrittenClassStructure.loader;
using System.Xml;
using static System.ValueTuple;

namespace VelroLix.FlashRewrittenClassStructure.net
{
    /// <summary>
    /// Dispatches a ServerCommandEvent for each command answer, a ServerEventEvent for each server
    /// event, a ServerScriptEvent for script replies, and the connection events named by the string
    /// constants below.
    /// </summary>
    public class Server : FlashEventDispatcher
    {
        /// <summary>
        /// Delay handed to setTimeout before connect is called again after a socket or proxy I/O
        /// error.
        /// </summary>
        private const int _reconnectTimeout = 1000;
        /// <summary>
        /// Interval of the emulator timer; each tick dispatches at most one queued emulator answer.
        /// </summary>
        private const int _emulatorAnswerDelay = 100;
        public const string EventScriptMove = "eventScriptMove";
        public const string EventScriptMoveFailed = "eventScriptMoveFailed";
        public const string EventScriptTeleport = "eventScriptTeleport";
        public const string EventScriptTeleportFailed = "eventScriptTeleportFailed";
        public const string EventScriptMapInfo = "eventScriptMapInfo";
        public const string EventScriptConnectionParameters = "eventScriptConnectionParameters";
        public const string EventConnectFailed = "eventConnectFailed";
        public const string EventConnectClose = "eventConnectClose";
        public const string EventConnected = "eventConnected";
        /// <summary>
        /// Cleared by dispose, so the next read of instance builds a new Server that needs init
        /// again.
        /// </summary>
        private static Server __instance;
        private LocationClientFacade _facade;
        private VelroLix.FlashRewrittenClassStructure.utils.ILogger _cLog;
        /// <summary>
        /// Set true on socket connect or connectByProxy; while false, flush drops outgoing data and
        /// the proxy poll timer stops rescheduling itself.
        /// </summary>
        private bool _online = false;
        /// <summary>
        /// Chooses the HTTP proxy path in flush, disconnect and onScriptIOError. In the shown code
        /// only connectByProxy sets it true.
        /// </summary>
        public bool IsProxyMode;
        /// <summary>
        /// True while a POST carrying data is in flight; flush then queues new output in
        /// _proxyOutCache instead of sending it. onProxyComplete and connect clear it.
        /// </summary>
        private bool _isProxyBusy;
        /// <summary>
        /// First-in, first-out list of unprefixed command bodies waiting for the proxy; each
        /// completed request sends one of them.
        /// </summary>
        private FlashArray _proxyOutCache;
        /// <summary>
        /// While false, requestMove keeps only the latest requested target in _movingParams instead
        /// of sending it.
        /// </summary>
        private bool _allowMoving = true;
        /// <summary>
        /// Packet id expected next from the server. The value -1 means unknown, and the first
        /// packet after connect sets it.
        /// </summary>
        private int _lastPacketId;
        /// <summary>
        /// Number of sent commands whose answer has not yet been dispatched. Events are held while
        /// it is above zero, and isReady reports true only at zero.
        /// </summary>
        private int _waitingAnswersFromCommandsCount;
        /// <summary>
        /// Raised once per sent command and returned by requestMapInfo and getNPCInfo, so callers
        /// can match it with the RequestId of an answer.
        /// </summary>
        private int _lastRequestIdOut;
        /// <summary>
        /// Raised once per dispatched answer and stamped on it. Both counters start at 0, so the
        /// Nth answer carries N when answers come back one per command in send order.
        /// </summary>
        private int _lastRequestIdIn;
        /// <summary>
        /// Each entry is [packetid, expected id, cmdid, cmdrc, payload, arrival time], the array
        /// that ServerCommandEvent is built from.
        /// </summary>
        private FlashArray _commandsCache;
        /// <summary>
        /// Each entry is [packetid, expected id, cmdlen, payload, arrival time], the array that
        /// ServerEventEvent is built from.
        /// </summary>
        private FlashArray _eventsCache;
        /// <summary>
        /// Gathers received bytes from the socket, the proxy or emulateInput until parseBufferIn
        /// takes them.
        /// </summary>
        private FlashByteArray _bufferIn;
        /// <summary>
        /// Holds the command body that flush writes next; flush adds the length prefix itself.
        /// </summary>
        private FlashByteArray _bufferOut;
        private FlashSocket _socket;
        private FlashURLStream _proxy;
        private FlashURLRequest _proxyRequest;
        /// <summary>
        /// Built with a repeat count of 1, so every tick has to be reset and started again by
        /// onProxyTikTimer or onProxyComplete.
        /// </summary>
        private FlashTimer _proxyTikTimer;
        /// <summary>
        /// Set on every flush and compared with ProxyDelay by the proxy tick to decide whether an
        /// empty poll is due.
        /// </summary>
        public long LastFlushTime;
        private Pinger _pinger;
        private int _requestMoveTime;
        private int _requestMoveX;
        private int _requestMoveY;
        /// <summary>
        /// Counts calls to connectBySocket; once it reaches 4, connect gives up instead of trying
        /// again.
        /// </summary>
        private int _socketConnectTries;
        private int _proxyConnectTries;
        private bool _forceProxy;
        /// <summary>
        /// Created on first use by sendCommandToEmulator or concatWithMainEmulator.
        /// </summary>
        private ServerEmulator _emulator;
        /// <summary>
        /// Set by freeze; while true, parseBufferIn leaves incoming bytes in _bufferIn.
        /// </summary>
        private bool _isFreezed;
        /// <summary>
        /// When true, connect skips the socket and calls onSocketConnect directly, and sendCommand
        /// hands every command to the emulator.
        /// </summary>
        public bool AlwaysUseEmulator;
        /// <summary>
        /// Emulator answers waiting for the next tick of the _emulatorIId interval.
        /// </summary>
        private FlashArray _emulatorAnswerQueue;
        private uint _emulatorIId;
        /// <summary>
        /// Timer ids from setTimeout; 0 marks that no timer is pending.
        /// </summary>
        private uint _socketConnectTimeoutTId;
        private uint _proxyTimeoutTimerTId;
        private bool _isDisposed;
        private RerequestDialog _rerequestDialog;
        /// <summary>
        /// Holds the arguments of a move deferred while _allowMoving was false; it is replayed when
        /// allowMoving is set back to true.
        /// </summary>
        private FlashObject _movingParams;
        private string _locationScriptUrl;
        /// <summary>
        /// When true, sent commands do not raise the awaited-answer count, Ping sends nothing and
        /// reconnect events are ignored.
        /// </summary>
        private bool _isPlayLogMode;
        /// <summary>
        /// Invoked after each packet that passes the packet-id check and is cached.
        /// </summary>
        public Action ParsePacketCallback;
        int _locIdForNode = 0;
        /// <summary>
        /// Connection values copied from config in init and replaced from the connection-parameter
        /// XML after a reconnect event; the close request uses _proxyUrl.
        /// </summary>
        private string _host;
        private int _port;
        private int _cdPort;
        private string _proxyUrl;
        private int _lastIdChangeLocation;

        public Server()
        {
            Cc.logch("Server", "server new inctance");


        }

        /// <summary>
        /// Builds the Server on first access, or again after dispose has cleared the stored
        /// instance.
        /// </summary>
        public static Server instance
        {
            get
            {
                if (!FlashSubstitutes.FlashSubstitutes.IsTrue(__instance))
                {
                    __instance = new Server();
                }
                return __instance;
            }
        }

        /// <summary>
        /// Must run once before connect or any send. Without a facade it only logs an error and
        /// leaves the buffers, socket and timers unset. Otherwise it copies connection values from
        /// config and wires up the socket and proxy stream. It also subscribes to three of its own
        /// event types, so any dispatch on this object of CE_STATUS, CE_RELOAD or CE_RECONNECT,
        /// including server events, reaches the handlers below.
        /// </summary>
        public void init(LocationClientFacade initFacade)
        {
            Cc.logch("Server", "Server init");
            if (!FlashSubstitutes.FlashSubstitutes.IsTrue(initFacade))
            {
                TMLogger.instance.error("Server.init: not facade");
            }
            else
            {
                _facade = initFacade;
                _host = _facade.getConfig().Host;
                _port = _facade.getConfig().Port;
                _cdPort = _facade.getConfig().CdPort;
                _proxyUrl = _facade.getConfig().ProxyUrl;
                _cLog = _facade.Log;
                _cLog.add("<b>ft_IO</b>");
                _proxyOutCache = new FlashArray();
                _commandsCache = new FlashArray();
                _eventsCache = new FlashArray();
                _bufferIn = new FlashByteArray();
                _socket = new FlashSocket();
                // The same byte order is used for the 16-bit length prefix written in flush.
                _socket.endian = FlashEndian.LittleEndian;
                _socket.addEventListener("connect", onSocketConnect, false, 0, true);
                _socket.addEventListener("close", onSocketClose, false, 0, true);
                _socket.addEventListener("ioError", onSocketIoError, false, 0, true);
                _socket.addEventListener("securityError", onSecurityError, false, 0, true);
                _socket.addEventListener("socketData", onSocketData, false, 0, true);
                _proxy = new FlashURLStream();
                _proxy.endian = FlashEndian.LittleEndian;
                _proxy.addEventListener("Complete", onProxyComplete, false, 0, true);
                _proxy.addEventListener("progress", onProxyProgress, false, 0, true);
                _proxy.addEventListener("ioError", onProxyIoError, false, 0, true);
                _proxy.addEventListener("securityError", onProxySecurityError, false, 0, true);
                _proxy.addEventListener("httpStatus", onProxyHttpStatus, false, 0, true);
                // The user id and auth id travel as query parameters i0 and i1; flush rebuilds
                // this request for every send that carries data.
                _proxyRequest = new FlashURLRequest(_facade.getConfig().ProxyUrl + "/data?i0=" + _facade.getConfig().UserId + "&i1=" + _facade.getConfig().AuthId);
                _proxyRequest.method = FlashURLRequest.Method.Post;
                _pinger = new Pinger(this);
                // Fires once after ProxyDelay; onProxyComplete shortens the delay to 1 while
                // answers are still awaited.
                _proxyTikTimer = new FlashTimer(_facade.getConfig().ProxyDelay, 1);
                _proxyTikTimer.addEventListener("timer", onProxyTikTimer, false, 0, true);
                _locationScriptUrl = _facade.getConfig().LocationScriptUrl;
                addEventListener("CE_STATUS", onPlayerStatusForCountLag);
                addEventListener("CE_RELOAD", onReloadEvent);
                addEventListener("CE_RECONNECT", onReconnectServerEvent);
            }
        }

        /// <summary>
        /// Clears only one counter: the proxy try count when it is nonzero, and the socket try
        /// count otherwise. With proxy tries 0 and socket tries 3, the socket count goes back to 0.
        /// With proxy tries 2, only the proxy count is cleared and the socket count stays.
        /// </summary>
        private void resetConnectCounts()
        {
            if (!FlashSubstitutes.FlashSubstitutes.IsTrue(_proxyConnectTries))
            {
                _socketConnectTries = 0;
            }
            else
            {
                _proxyConnectTries = 0;
            }
        }

        /// <summary>
        /// Does nothing after dispose. It starts a fresh stream: the proxy queue is emptied and the
        /// expected packet id goes back to -1, so the first packet of the new connection sets the
        /// baseline. Unless the emulator is in use, it tries the socket and arms a 7000 timeout;
        /// when that timeout fires, the socket is closed and connect runs again. Every try counts,
        /// so four failed tries make the fifth call dispatch EventConnectFailed with (host, port)
        /// and dispose the server.
        /// </summary>
        public void connect(bool needToResetConnectCounts = false, bool forceProxy = false)
        {
            if (_isDisposed)
            {
                FlashSubstitutes.FlashSubstitutes.trace("connect: is disposed");
            }
            else
            {
                if (needToResetConnectCounts)
                {
                    resetConnectCounts();
                }
                _proxyOutCache = new FlashArray();
                _isProxyBusy = false;
                _lastPacketId = -1;
                bool isForcedProxy = LocationClientConfig.instance.ForceProxy == 1 || _socketConnectTries >= 4 || forceProxy || _forceProxy || SettingsManager.instance.options.useProxy.value;
                if (AlwaysUseEmulator)
                {
                    onSocketConnect(null);
                }
                else if (_socketConnectTries >= 4)
                {
                    dispatchEvent(new FlashEvent(EventConnectFailed, true, false, new ValueTuple<string,int>(_facade.getConfig().Host, _facade.getConfig().Port)));
                    dispose();
                }
                else
                {
                    // Cancels the timeout of an earlier try first, so only one timeout is pending
                    // at a time.
                    resetSocketConnectTimeoutTimer();
                    connectBySocket();
                    if (!_socket.connected)
                    {
                        _socketConnectTimeoutTId = FlashSubstitutes.flash.utils.FlashUtils.setTimeout(new FlashSubstitutes.FlashFunction(new Action(onSocketConnectTimeout)), 7000, new object[] { });
                    }
                }
            }
        }

        private void resetSocketConnectTimeoutTimer()
        {
            if (FlashSubstitutes.FlashSubstitutes.IsTrue(_socketConnectTimeoutTId))
            {
                FlashSubstitutes.flash.utils.FlashUtils.clearTimeout(_socketConnectTimeoutTId);
                _socketConnectTimeoutTId = 0;
            }
        }

        /// <summary>
        /// Any exception from close is swallowed so that connect still runs; that call counts as
        /// another socket try.
        /// </summary>
        private void onSocketConnectTimeout()
        {
            try
            {
                Debug.LogWarning("Location socket closing because of onSocketConnectTimeout");
                _socket.close();
            }
            catch (Exception)
            {
            }
            connect(false);
        }

        /// <summary>
        /// Raises the try count before connecting, so the count includes the current try; the log's
        /// "Try N" is the number of this try. WebGL builds use WsPort, and all other platforms use
        /// the binary Port. An exception from connect is only logged, and the timeout armed by
        /// connect then drives the retry.
        /// </summary>
        private void connectBySocket()
        {
            Cc.logch("Server", "connectBySocket", _socket.connected);
            if (_socketConnectTries > 0)
            {
                Debug.LogWarning(string.Format("Reconnecting to locations socket server. Try {0}", (_socketConnectTries + 1)));
            }
            this._socketConnectTries++;
            if (_socket.connected)
            {
                Debug.LogWarning("TIP: socket already connected");
                _cLog.add("TIP: socket already connected", 153);
            }
            else
            {
                try
                {

                    if (Application.platform == RuntimePlatform.WebGLPlayer)
                    {
                        Debug.LogWarning(string.Format("connect to web socket {0}:{1}...", _facade.getConfig().Host, _facade.getConfig().WsPort));
                        logProtocol(string.Format("connect to web socket {0}:{1}...", _facade.getConfig().Host, _facade.getConfig().WsPort));
                        _socket.connect(_facade.getConfig().Host, _facade.getConfig().WsPort);
                    }
                    else
                    {
                        Debug.LogWarning(string.Format("connect to binary socket {0}:{1}...", _facade.getConfig().Host, _facade.getConfig().Port));
                        logProtocol(string.Format("connect to binary socket {0}:{1}...", _facade.getConfig().Host, _facade.getConfig().Port));
                        _socket.connect(_facade.getConfig().Host, _facade.getConfig().Port);
                    }
                }
                catch (Exception e)
                {
                    _cLog.add("ERR: " + e.Message, 16711680);
                    Debug.LogError(e.Message ?? "");
                    _cLog.top();
                }
            }
        }

        public bool IsConnected()
        {
            return _socket != null && _socket.connected;
        }

        /// <summary>
        /// Sets _online to false in both modes, which makes flush drop output. In socket mode it
        /// closes the socket; in proxy mode it only resets the poll timer, which stops polling.
        /// </summary>
        public void disconnect()
        {
            logProtocol("disconnect");
            _online = false;
            if (!IsProxyMode)
            {
                if (FlashSubstitutes.FlashSubstitutes.IsTrue(_socket) && _socket.connected)
                {
                    Debug.LogWarning("Location socket closing because of disconnect()");
                    _socket.close();
                }
                else
                {
                    FlashSubstitutes.FlashSubstitutes.trace("disconnect : socket not connected");
                }
            }
            else
            {
                _proxyTikTimer.reset();
            }
        }

        /// <summary>
        /// Marks the proxy path as active and online and then sends the handshake, which goes out
        /// through the proxy branch of flush.
        /// </summary>
        private void connectByProxy()
        {
            _proxyConnectTries++;
            logProtocol("connect to proxy " + _facade.getConfig().ProxyUrl);
            clear();
            _online = true;
            IsProxyMode = true;
            sendHandShake();
        }

        public bool isReady()
        {
            return _waitingAnswersFromCommandsCount == 0;
        }

        /// <summary>
        /// Runs on every new connection so that no answer count, cached packet or partial input
        /// from the last connection gets parsed.
        /// </summary>
        private void clear()
        {
            _waitingAnswersFromCommandsCount = 0;
            _commandsCache = new FlashArray();
            _eventsCache = new FlashArray();
            _bufferIn = new FlashByteArray();
        }

        /// <summary>
        /// Also called with a null event by connect when AlwaysUseEmulator is set, so the event
        /// argument is not read here.
        /// </summary>
        private void onSocketConnect(FlashEvent e)
        {
            logProtocol("connected");
            resetConnectCounts();
            resetSocketConnectTimeoutTimer();
            clear();
            _online = true;
            dispatchEvent(new FlashEvent(EventConnected, true, false));
        }

        public void loginByTestUser()
        {
            login(GlobalSettings.TestUserEmail, GlobalSettings.TestUserPassword);
        }

        private void onSocketClose(FlashEvent e)
        {
            Debug.LogWarning("onSocketClose");
            logProtocol("onSocketClose");
            _online = false;
            dispatchEvent(new FlashEvent(EventConnectClose, true, false));
        }

        /// <summary>
        /// Retries after _reconnectTimeout without resetting counts, so repeated I/O errors add up
        /// toward the limit of four socket tries. onScriptIOError also calls this with a null
        /// event.
        /// </summary>
        private void onSocketIoError(FlashEvent e)
        {
            Debug.LogError("connect failed");
            logProtocol("connect failed");
            resetSocketConnectTimeoutTimer();
            _online = false;
            FlashSubstitutes.flash.utils.FlashUtils.setTimeout(new FlashSubstitutes.FlashFunction(new Action<bool, bool>(connect)), _reconnectTimeout, false, false);
        }

        /// <summary>
        /// Unlike the I/O error handler, this retries at once with no delay.
        /// </summary>
        private void onSecurityError(FlashEvent e)
        {
            Debug.LogError("connect security error");
            logProtocol("connect security error");
            resetSocketConnectTimeoutTimer();
            _online = false;
            connect();
        }

        /// <summary>
        /// Copies the received bytes into _bufferIn starting at its current length, then parses.
        /// </summary>
        private void getProxyData(FlashByteArray tmp)
        {
            Debug.Log("getProxyData: " + Hex.fromArray(tmp, true));
            tmp.ReadBytes(_bufferIn, _bufferIn.Length);
            parseBufferIn();
        }

        /// <summary>
        /// Takes the oldest queued body; onProxyComplete clears _isProxyBusy before calling this,
        /// so flush sends it as a new POST right away.
        /// </summary>
        private void sendProxyCache()
        {
            if (_proxyOutCache.Length != 0)
            {
                _bufferOut = (FlashByteArray)_proxyOutCache.Shift();
                flush();
            }
        }

        /// <summary>
        /// Closes any timeout dialog, takes the rest of the response, sends one queued body and
        /// dispatches whatever is parsable. Then it re-arms polling: with a delay of 1 while
        /// answers are still awaited, or ProxyDelay when none are.
        /// </summary>
        private void onProxyComplete(FlashEvent e)
        {
            logProtocol("proxy complete");
            stopProxyTimeoutTimer();
            if (_rerequestDialog != null)
            {
                _rerequestDialog.close(null);
            }
            resetConnectCounts();
            _isProxyBusy = false;
            FlashByteArray tmp = new FlashByteArray();
            _proxy.ReadBytes(tmp);
            if (tmp.Length != 0)
            {
                getProxyData(tmp);
            }
            sendProxyCache();
            parseCache();
            if (_waitingAnswersFromCommandsCount > 0)
            {
                _proxyTikTimer.delay = 1;
            }
            else
            {
                _proxyTikTimer.delay = _facade.getConfig().ProxyDelay;
            }
            _proxyTikTimer.reset();
            _proxyTikTimer.start();
        }

        /// <summary>
        /// Takes response bytes as they arrive, so a packet can be parsed before the request
        /// completes. The completion handler reads whatever comes after.
        /// </summary>
        private void onProxyProgress(FlashEvent e)
        {
            logProtocol("proxy progress");
            stopProxyTimeoutTimer();
            if (_rerequestDialog != null)
            {
                _rerequestDialog.close(null);
            }
            FlashByteArray tmp = new FlashByteArray();
            _proxy.ReadBytes(tmp);
            logProtocol("\t\t\t\t\t\t#-RAW-DATA-IN-# " + Hex.fromArray(tmp, true));
            if (tmp.Length != 0)
            {
                getProxyData(tmp);
            }
        }

        /// <summary>
        /// Ignored after dispose. Otherwise it stops the timeout and polling and calls connect
        /// again after _reconnectTimeout; onScriptIOError also calls this with a null event.
        /// </summary>
        private void onProxyIoError(FlashEvent e)
        {
            logProtocol("proxy io error");
            if (_isDisposed)
            {
                FlashSubstitutes.FlashSubstitutes.trace("onProxyIoError: is disposed");
            }
            else
            {
                stopProxyTimeoutTimer();
                _online = false;
                _proxyTikTimer.stop();
                FlashSubstitutes.flash.utils.FlashUtils.setTimeout(new FlashSubstitutes.FlashFunction(new Action<bool, bool>(connect)), _reconnectTimeout);
            }
        }

        private void onProxySecurityError(FlashEvent unspecifiedEvent)
        {
            FlashSecurityErrorEvent errorEvent = (FlashSecurityErrorEvent)unspecifiedEvent;
            logProtocol("proxy security error: " + errorEvent.Text);
            stopProxyTimeoutTimer();
            _online = false;
            _proxyTikTimer.stop();
            connect();
        }

        /// <summary>
        /// Only statuses above 200 are written to the client log; for example, 404 is logged and
        /// 200 is only traced.
        /// </summary>
        private void onProxyHttpStatus(FlashEvent unspecifiedEvent)
        {
            FlashHTTPStatusEvent statusEvent = (FlashHTTPStatusEvent)unspecifiedEvent;
            logProtocol("proxy http status: " + statusEvent.Status);
            stopProxyTimeoutTimer();
            if (statusEvent.Status > 200)
            {
                _cLog.add("ft_IO:proxy_httpStatus_handler");
                _cLog.add(" " + statusEvent, 16711680);
            }
        }

        /// <summary>
        /// Moves all bytes the socket has into the end of _bufferIn and parses them.
        /// </summary>
        private void onSocketData(FlashEvent e)
        {
            FlashByteArray _binData = new FlashByteArray();
            _socket.ReadBytes(_binData);
            _binData.ReadBytes(_bufferIn, _bufferIn.Length);
            parseBufferIn();
        }

        /// <summary>
        /// Lets the emulator feed raw packet bytes through the same parsing path as socket data.
        /// </summary>
        public void emulateInput(FlashByteArray data)
        {
            FlashByteArray _binData = new FlashByteArray();
            data.ReadBytes(_binData, 0, 0);
            logProtocol("\t\t\t\t\t#EMU#-RAW-DATA-IN-# " + Hex.fromArray(_binData, true));
            _binData.ReadBytes(_bufferIn, _bufferIn.Length);
            parseBufferIn();
        }

        /// <summary>
        /// Raises the awaited-answer count without sending anything, so events stay held until an
        /// answer is fed in through emulateInput.
        /// </summary>
        public void emulateOutput()
        {
            FlashSubstitutes.FlashSubstitutes.trace("emulateOutput");
            _waitingAnswersFromCommandsCount++;
        }

        /// <summary>
        /// Moves every buffered byte into currentData and swaps in a buffer holding whatever is
        /// left. All bytes buffered at this moment are then parsed as one packet.
        /// </summary>
        private void parseBufferIn()
        {
            if (_isFreezed)
            {
                return;
            }
            FlashByteArray currentData = new FlashByteArray();
            _bufferIn.ReadBytes(currentData, 0, _bufferIn.BytesAvailable);
            FlashByteArray r = new FlashByteArray();
            _bufferIn.ReadBytes(r);
            _bufferIn = r;
            parsePacket(currentData);
        }

        /// <summary>
        /// Header layout: a 4-byte unsigned packet id, then a 2-byte command id. Command id 4 marks
        /// a server event, followed by a 2-byte length; any other command id is an answer, followed
        /// by a 2-byte return code. The rest of the data is the payload. Fewer than 6 bytes throws.
        /// </summary>
        private void parsePacket(FlashByteArray packetData)
        {
            if (packetData.BytesAvailable >= 6)
            {
                long time = new FlashDate().getTime();
                uint packetid = packetData.ReadUnsignedInt();
                short cmdid = packetData.ReadShort();
                FlashByteArray _packet = new FlashByteArray();
                if (cmdid == 4)
                {
                    short cmdlen = packetData.ReadShort();
                    packetData.ReadBytes(_packet);
                    // Packet ids must be consecutive. With 17 expected, packet 17 is cached and 18
                    // becomes expected; packet 19 goes to onWrongPacketId, and nothing is cached
                    // or dispatched.
                    if (_lastPacketId == -1)
                    {
                        _lastPacketId = (int)packetid;
                    }
                    else if (packetid != _lastPacketId)
                    {
                        onWrongPacketId(_lastPacketId, packetid);
                        return;
                    }
                    _eventsCache.Push(new FlashArray{packetid, _lastPacketId, cmdlen, _packet, time});
                    _lastPacketId++;
                    parseCache();
                }
                else
                {
                    short cmdrc = packetData.ReadShort();
                    packetData.ReadBytes(_packet);
                    if (_lastPacketId == -1)
                    {
                        _lastPacketId = (int)packetid;
                    }
                    else if (packetid != _lastPacketId)
                    {
                        onWrongPacketId(_lastPacketId, packetid);
                        return;
                    }
                    _commandsCache.Push(new FlashArray{packetid, _lastPacketId, cmdid, cmdrc, _packet, time});
                    _lastPacketId++;
                    parseCache();
                }
                ParsePacketCallback?.Invoke();
                return;
            }
            throw new ApplicationException("Server.parsePacket: length ength not enought for cmd id");
        }

        /// <summary>
        /// Disconnects first, so no more output is flushed, and then shows a restart dialog naming
        /// the expected and arrived ids.
        /// </summary>
        private void onWrongPacketId(int expectedPacketId, uint arrivedPacketId)
        {
            disconnect();
            var msg = Language.instance.format("LocationClient.wrongPacketId", new FlashObject {{"expectedPacketId", expectedPacketId}, {"arrivedPacketId", arrivedPacketId}});
            FatalErrorDialog.show(msg, FatalErrorDialogType.Restart);
        }

        /// <summary>
        /// Server events wait until every awaited answer has been dispatched; then all cached
        /// events go out in arrival order.
        /// </summary>
        private void parseEvents()
        {
            if (_eventsCache.Length < 1)
            {
                return;
            }
            if (_waitingAnswersFromCommandsCount > 0)
            {
                return;
            }
            while (_eventsCache.Length != 0)
            {
                parseNextEvent();
            }
        }

        private void parseNextEvent()
        {
            object a = _eventsCache.Shift();
            FlashArray a1 = (FlashArray)a;
            ServerEventEvent e = new ServerEventEvent(a1);
            logProtocol($"[*IN*][{e.PacketId}] event.name{e.Name}({e.Args})");
            dispatchEvent(e);
        }

        /// <summary>
        /// Dispatches at most one answer per call. It returns true when none is cached or none is
        /// still awaited, which tells parseCache that events may be dispatched. For example, two
        /// commands sent give a count of 2; the first answer brings it to 1 and returns false, so
        /// events stay cached; the second answer brings it to 0 and returns true.
        /// </summary>
        private bool parseCommands()
        {
            if (_commandsCache.Length < 1)
            {
                return true;
            }
            FlashArray a1 = (FlashArray)_commandsCache.Shift();
            _lastRequestIdIn++;
            ServerCommandEvent e = new ServerCommandEvent(a1);
            e.RequestId = _lastRequestIdIn;
            logProtocol($"[*IN*][{e.PacketId}][{e.Status}] {e.Name}({e.Args})");
            dispatchEvent(e);
            _waitingAnswersFromCommandsCount--;
            if (_waitingAnswersFromCommandsCount <= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs after every cached packet and every completed proxy request, so each answer packet
        /// releases one answer.
        /// </summary>
        private void parseCache()
        {
            bool isRefreshEvents = parseCommands();
            if (isRefreshEvents)
            {
                parseEvents();
            }
        }

        /// <summary>
        /// Does nothing while offline. Socket mode writes a 16-bit signed length and then the body,
        /// so the body has to fit within 32767 bytes. In proxy mode an idle channel gets a new POST
        /// with a length-prefixed body and a running answer timeout. A busy channel queues the body
        /// without a prefix; sendProxyCache later makes it _bufferOut again, and flush adds the
        /// prefix then.
        /// </summary>
        private void flush()
        {
            if (!_online)
            {
                FlashSubstitutes.FlashSubstitutes.trace("flush: is offline");
            }
            else
            {
                LastFlushTime = new FlashDate().getTime();
                if (!IsProxyMode)
                {
                    // An online socket that is no longer connected ends in a restart dialog, and
                    // the buffer is not sent.
                    if (!_socket.connected)
                    {
                        FatalErrorDialog.show("socket not connected", FatalErrorDialogType.Restart);
                    }
                    else
                    {
                        _socket.WriteShort((short)_bufferOut.Length);
                        _socket.WriteBytes(_bufferOut);
                        _socket.Flush();
                    }
                }
                else
                {
                    FlashByteArray ba = new FlashByteArray();
                    if (!_isProxyBusy)
                    {
                        FlashByteArray ba0 = new FlashByteArray();
                        ba0.WriteShort((short)_bufferOut.Length);
                        ba0.WriteBytes(_bufferOut);
                        _isProxyBusy = true;
                        ba.WriteShort((short)_bufferOut.Length);
                        ba.WriteBytes(_bufferOut);
                        // The URL comes from the config instance, not from _proxyUrl.
                        _proxyRequest = new FlashURLRequest(VelroLix.FlashRewrittenClassStructure.config.LocationClientConfig.instance.ProxyUrl + "/data?i0=" + VelroLix.FlashRewrittenClassStructure.config.LocationClientConfig.instance.UserId + "&i1=" + VelroLix.FlashRewrittenClassStructure.config.LocationClientConfig.instance.AuthId);
                        _proxyRequest.method = FlashURLRequest.Method.Post;
                        _proxyRequest.data = ba;
                        startProxyTimeoutTimer();
                        // Only the part of the URL before "?" is traced.
                        FlashSubstitutes.FlashSubstitutes.trace("flush: request: " + _proxyRequest.url?.Split('?')[0]);
                        this._proxy.load(_proxyRequest);
                    }
                    else
                    {
                        FlashSubstitutes.FlashSubstitutes.trace("flush: to proxy out cache: " + _proxyRequest.url?.Split('?')[0]);
                        ba.WriteBytes(_bufferOut);
                        _proxyOutCache.Push(ba);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the last request again with no body as a poll for pending server data. It does not
        /// set _isProxyBusy or start the answer timeout; its completion re-arms the poll timer.
        /// </summary>
        private void sendProxyNull()
        {
            _proxyRequest.data = null;
            _proxy.load(_proxyRequest);
        }

        /// <summary>
        /// Sends the user id, the auth id and the value 1 as handshake arguments.
        /// </summary>
        public void sendHandShake()
        {
            OptionsModel opts = new OptionsModel();
            sendCommand("CA_HANDSHAKE", _facade.getConfig().UserId, _facade.getConfig().AuthId, 1);
        }

        public void sendHandshakeSpectator()
        {
            sendCommand("CA_HANDSHAKE_SPECTATOR", _locIdForNode);
        }

        public void sendChangeLocation(int loc, int x, int y)
        {
            sendCommand("CA_CHANGE_LOCATION", loc, x, y);
        }

        /// <summary>
        /// With AlwaysUseEmulator set, the command only goes to the emulator, whose answer is
        /// queued and later dispatched by the emulator timer. Otherwise the command is serialized,
        /// counted as an awaited answer unless in play-log mode, given the next outgoing request id
        /// and flushed.
        /// </summary>
        private void sendCommand(string name, params object[] args)
        {
            logProtocol("[OUT*] " + name + "(" + args + ")");
            StringBuilder sb = new StringBuilder("Send command. Name: " + name + ". Args =");
            for (int i = 0; i < args.Length; i++)
            {
                sb.Append(" " + args[i].ToString());
            }
            bool isSent = true;
            if (!isSent || AlwaysUseEmulator)
            {
                _lastRequestIdOut++;
                isSent = !sendCommandToEmulator(name, (FlashArray)args);
            }
            if (isSent && !AlwaysUseEmulator)
            {
                Command inst = new Command(name, (FlashArray)args);
                _bufferOut = inst.ToByteArray();
                if (!_isPlayLogMode)
                {
                    _waitingAnswersFromCommandsCount++;
                }
                _lastRequestIdOut++;
                flush();
            }
        }

        /// <summary>
        /// Setting it to true replays a move that was deferred while moving was blocked.
        /// </summary>
        public bool allowMoving
        {
            get
            {
                return _allowMoving;
            }
            set
            {
                _allowMoving = value;
                if (value && FlashSubstitutes.FlashSubstitutes.IsTrue(_movingParams))
                {
                    new FlashFunction(new Action<int, int>(requestMove)).Apply(null, _movingParams);
                }
            }
        }

        /// <summary>
        /// While moving is blocked, only the last request is kept. After requestMove(3,4) and then
        /// requestMove(5,6), allowing moves sends only CA_MOVE(5,6).
        /// </summary>
        public void requestMove(int x, int y)
        {
            if (!_allowMoving)
            {
                _movingParams = new FlashArguments(new FlashFunction(new Action<int, int>(requestMove)), new object[] { x, y });
            }
            else
            {
                _movingParams = null;
                sendCommand("CA_MOVE", x, y);
            }
        }

        /// <summary>
        /// CA_NOOP counts as an awaited answer like any other command, so events are held until its
        /// answer comes.
        /// </summary>
        public void Ping()
        {
            if (_isPlayLogMode)
            {
            }
            else
            {
                sendCommand("CA_NOOP");
            }
        }

        public void requestMapCellInfos()
        {
            sendCommand("CA_MAP_GET");
        }

        public void requestMapCellInfosById(int id)
        {
            sendCommand("CA_LOCID_MAP_GET", id);
        }

        public void requestPlayerInfo()
        {
            sendCommand("CA_INFO");
        }

        public void requestPlayerStatus()
        {
            sendCommand("CA_STATUS");
        }

        /// <summary>
        /// While offline, it returns without restarting the timer, so polling stops. While a
        /// request is in flight, it just waits another period. With answers awaited, it polls at
        /// once. Otherwise it polls only when no flush happened within ProxyDelay: with a delay of
        /// 500, a last flush 600 ago gives a poll, and 200 ago only re-arms the timer.
        /// </summary>
        private void onProxyTikTimer(FlashEvent e)
        {
            if (!_online)
            {
                return;
            }
            if (_isProxyBusy)
            {
                _proxyTikTimer.reset();
                _proxyTikTimer.start();
            }
            else if (_waitingAnswersFromCommandsCount > 0)
            {
                sendProxyNull();
            }
            else
            {
                long time = new FlashDate().getTime();
                long lastFlushDelta = time - LastFlushTime;
                if (lastFlushDelta > _facade.getConfig().ProxyDelay)
                {
                    sendProxyNull();
                }
                else
                {
                    _proxyTikTimer.reset();
                    _proxyTikTimer.start();
                }
            }
        }

        /// <summary>
        /// A second call does nothing. Init has to have run, because the pinger and the poll timer
        /// are used without checks. It closes the socket, ignoring errors, removes all listeners
        /// and clears the singleton. Later connect calls return early, and instance builds a new
        /// Server.
        /// </summary>
        public void dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            FlashSubstitutes.FlashSubstitutes.trace("server dispose");
            _facade = null;
            _cLog = null;
            _bufferIn = null;
            _bufferOut = null;
            _proxyOutCache = null;
            _commandsCache = null;
            _eventsCache = null;
            if (FlashSubstitutes.FlashSubstitutes.IsTrue(_socket))
            {
                if (_socket.connected)
                {
                    try
                    {
                        Debug.LogWarning("Location socket closing because of dispose()");
                        _socket.close();
                    }
                    catch (Exception)
                    {
                    }
                }
                _socket.removeEventListener("connect", onSocketConnect);
                _socket.removeEventListener("close", onSocketClose);
                _socket.removeEventListener("ioError", onSocketIoError);
                _socket.removeEventListener("securityError", onSecurityError);
                _socket.removeEventListener("socketData", onSocketData);
                _socket = null;
            }
            if (FlashSubstitutes.FlashSubstitutes.IsTrue(_proxy))
            {
                _proxy.removeEventListener("Complete", onProxyComplete);
                _proxy.removeEventListener("progress", onProxyProgress);
                _proxy.removeEventListener("ioError", onProxyIoError);
                _proxy.removeEventListener("securityError", onProxySecurityError);
                _proxy.removeEventListener("httpStatus", onProxyHttpStatus);
                _proxy = null;
            }
            _proxyRequest = null;
            _pinger.dispose();
            _proxyTikTimer.stop();
            _proxyTikTimer.removeEventListener("timer", onProxyTikTimer);
            _proxyTikTimer = null;
            __instance = null;
            _isDisposed = true;
        }

        /// <summary>
        /// Returns the request id of this command so the caller can find the answer carrying the
        /// same RequestId.
        /// </summary>
        public int requestMapInfo(int locationId = 0)
        {
            sendCommand("CA_MAP_INFO", locationId);
            return _lastRequestIdOut;
        }

        /// <summary>
        /// When MoveScriptUrl is set, it requests ChangeLocationScriptUrl with the transition id
        /// added to the query. Otherwise it uses the location script URL with action, uid and
        /// trans_id parameters. On failure it dispatches "&lt;root /&gt;", so listeners always get
        /// XML text. The emulator path returns a null loader.
        /// </summary>
        public LoaderEnhancer requestTeleport(int transitionId)
        {
            LoaderEnhancer loader = null;
            string url = _locationScriptUrl;
            FlashObject paramz = null;
            if (FlashSubstitutes.FlashSubstitutes.IsTrue(_facade.getConfig().MoveScriptUrl))
            {
                url = string.Format("{0}&param[trans_id]={1}", _facade.getConfig().ChangeLocationScriptUrl, transitionId);
            }
            else
            {
                FlashObject obj = new FlashObject();
                obj.Add("action", "client_teleport");
                obj.Add("uid", _facade.getConfig().UserId);
                obj.Add("trans_id", transitionId);
                paramz = obj;
            }
            if (AlwaysUseEmulator)
            {
                _emulator.emulateScriptLaunch(url);
            }
            else
            {
                loader = ScriptLauncher.instance.launch(url, paramz, new FlashFunction(new Action<string>(xml => dispatchEvent(new ServerScriptEvent(EventScriptTeleport, xml)))), new FlashFunction(new Action(() => dispatchEvent(new ServerScriptEvent(EventScriptTeleportFailed, "<root />")))));
            }
            return loader;
        }

        public bool IsOnline
        {
            get
            {
                return _online;
            }
        }

        /// <summary>
        /// Posts the credentials to login.php and, on success, loads location.php, whose handler
        /// connects. A failure goes to onScriptIOError and is treated as a connection error.
        /// </summary>
        public void login(string email, string pass)
        {
            string scriptUrl = GlobalSettings.OuterPlaceForLocal + "login.php";
                var fo = new FlashObject {{"act", "login"}};
                var logindata = fo;
                logindata["data[login]"] = email;
                logindata["data[password]"] = pass;
                ScriptLauncher.instance.launch(scriptUrl, logindata, new FlashFunction(new Action<string>(data => loadLocationPhp())), new FlashFunction(new Action(() => onScriptIOError(scriptUrl))), FlashURLRequest.Method.Post, true);
        }

        public void loginForce(string url)
        {
            ScriptLauncher.instance.launch(url, null, new FlashFunction(new Action<string>(data => loadLocationPhp())), new FlashFunction(new Action(() => onScriptIOError(url))), FlashURLRequest.Method.Get, true);
        }

        /// <summary>
        /// Parses the response of location.php into the config and then connects with its values.
        /// </summary>
        private void loadLocationPhp()
        {
            string scriptUrl = GlobalSettings.OuterPlaceForLocal + "location.php";
            LoaderEnhancer loader = null;
            loader = ScriptLauncher.instance.launch(scriptUrl, null, new FlashFunction(new Action<string>(data => {
                    FlashSubstitutes.FlashSubstitutes.trace(string.Format("loadLocationPHP: {0}", loader.urlLoader.data));
                    VelroLix.FlashRewrittenClassStructure.config.LocationClientConfig.instance.ParseLocationPHP(loader.urlLoader.data);
                    connect();
            })), new FlashFunction(new Action(() => onScriptIOError(scriptUrl))), FlashURLRequest.Method.Get, true);
        }

        private void logProtocol(string s)
        {
            Cc.warnch("Server log", "logProtocol: " + "[PROTOCOLLOG][" + TMStringUtil.formatDateTime() + "] " + s);
        }

        /// <summary>
        /// Reads id, x, y and rank from the event arguments. When x and y match the stored move
        /// request, it logs the time since _requestMoveTime.
        /// </summary>
        private void onPlayerStatusForCountLag(FlashEvent unspecifiedEvent)
        {
            ServerEventEvent e = (ServerEventEvent)unspecifiedEvent;
            int id = (int)e.Args[0];
            int x = (int)e.Args[1];
            int y = (int)e.Args[2];
            int rank = (int)e.Args[3];
            if (_requestMoveX == x && _requestMoveY == y)
            {
                int timerate = FlashSubstitutes.flash.utils.FlashUtils.getTimer() - _requestMoveTime;
                logProtocol("move lag time: " + timerate);
            }
        }

        private void onReloadEvent(FlashEvent e)
        {
        }

        /// <summary>
        /// From now on, incoming bytes stay in _bufferIn without being parsed.
        /// </summary>
        private void freeze()
        {
            _isFreezed = true;
        }

        /// <summary>
        /// Allows only one action request at a time; both the success callback and the failure
        /// callback clear it.
        /// </summary>
        bool _actionRequestProcess = false;

        /// <summary>
        /// A call made while another is pending is ignored. Without ActionScriptUrl it logs an
        /// error and falls back to the location script URL. The response must be well-formed XML,
        /// because LoadXml throws otherwise. A reload="true" attribute on its root element asks the
        /// page through JavaScript to reload.
        /// </summary>
        public void doAction(int objectId)
        {
            if (_actionRequestProcess)
            {
                return;
            }
            _actionRequestProcess = true;
            string actionScriptUrl = _locationScriptUrl;
            if (FlashSubstitutes.FlashSubstitutes.IsTrue(_facade.getConfig().ActionScriptUrl))
            {
                actionScriptUrl = _facade.getConfig().ActionScriptUrl + "&obj_id=" + objectId + "&obj_type=7";
            }
            else
            {
                TMLogger.instance.error("no actionScriptUrl");
            }
            ScriptLauncher.instance.launch(actionScriptUrl, null, new FlashFunction(new Action<string>(_ => {
                _actionRequestProcess = false;
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(_);
                XmlAttribute reload = xml.DocumentElement?.Attributes["reload"];
                if (reload != null && reload.InnerText == "true")
                {
                    JavaScriptManager.call("js_locFrame", "fl_location_client", "main", "reload");
                }
            })), new FlashFunction(new Action(() => {
                _actionRequestProcess = false;
                onScriptIOError(actionScriptUrl);
            })), FlashURLRequest.Method.Get);
        }

        /// <summary>
        /// Adds one locids[] parameter per id; for ids 5 and 9 it appends
        /// "&amp;locids[]=5&amp;locids[]=9".
        /// </summary>
        public void requestMapInfoByScript(FlashArray locationIds)
        {
            string scriptUrl = LocationClientConfig.instance.locationInfoXmlUrl;
            for (int i = 0; i < locationIds.Length; i++)
            {
                scriptUrl += "&locids[]=" + locationIds[i];
            }
            ScriptLauncher.instance.launch(scriptUrl, null, new FlashFunction(new Action<string>(_ => dispatchEvent(new ServerScriptEvent(EventScriptMapInfo, _)))), new FlashFunction(new Action(() => onScriptIOError(scriptUrl))));
        }

        public void requestConnectionParameters()
        {
            string scriptUrl = LocationClientConfig.instance.ConnectXmlUrl;

            Cc.logch("Server", "requestConnectionParameters url:", scriptUrl);

            ScriptLauncher.instance.launch(scriptUrl, null, new FlashFunction(new Action<string>(_ => dispatchEvent(new ServerScriptEvent(EventScriptConnectionParameters, _)))), new FlashFunction(new Action(() => onScriptIOError(scriptUrl))));
        }

        /// <summary>
        /// Removes itself, so it acts on only one reply. It disconnects, clears the client, applies
        /// the new parameters and connects with the try counts reset.
        /// </summary>
        private void onScriptConnectionParameters(FlashEvent unspecifiedEvent)
        {
            ServerScriptEvent e = (ServerScriptEvent)unspecifiedEvent;


            Cc.logch("Server", "onScriptConnectionParameters -> ClientApp.instance.clear()");
            

            removeEventListener(EventScriptConnectionParameters, onScriptConnectionParameters);
            disconnect();
            ClientApp.instance.Clear();
            LocationClientConfig.instance.SetConnectionParameters(e.Data);
            connect(true);
        }

        /// <summary>
        /// In proxy mode it first sends a close=1 request to the old proxy URL. It then disconnects
        /// and listens once for new connection parameters, which the next handler applies.
        /// </summary>
        private void onReconnectServerEvent(FlashEvent e)
        {
            if (_isPlayLogMode)
            {
                return;
            }
            if (IsProxyMode)
            {
                _proxyRequest = new FlashURLRequest(_proxyUrl + "/data?i0=" + _facade.getConfig().UserId + "&i1=" + _facade.getConfig().AuthId + "&close=1");
                _proxyRequest.method = FlashURLRequest.Method.Post;
                _proxyRequest.data = null;
                FlashSubstitutes.FlashSubstitutes.trace("onReconnectServerEvent: request close script: " + _proxyRequest.url?.Split('?')[0]);
                _proxy.load(_proxyRequest);
            }
            disconnect();
            addEventListener(EventScriptConnectionParameters, onScriptConnectionParametersAfterReconnectServerEvent, false, 0, true);
            requestConnectionParameters();
        }

        /// <summary>
        /// The XML needs host, port, cd_port and proxy_url child nodes; a missing node makes
        /// InnerText throw a NullReferenceException. Passing IsProxyMode as forceProxy carries the
        /// current mode into the new connection.
        /// </summary>
        private void onScriptConnectionParametersAfterReconnectServerEvent(FlashEvent unspecified)
        {
            ServerScriptEvent e = (ServerScriptEvent)unspecified;
            removeEventListener(EventScriptConnectionParameters, onScriptConnectionParametersAfterReconnectServerEvent);
            LocationClientConfig.instance.SetConnectionParameters(e.Data);
            XmlNode doc = e.Data;
            _host = doc.SelectSingleNode("host").InnerText;
            _port = FlashSubstitutes.FlashSubstitutes.parseInt(doc.SelectSingleNode("port").InnerText);
            _cdPort = FlashSubstitutes.FlashSubstitutes.parseInt(doc.SelectSingleNode("cd_port").InnerText);
            _proxyUrl = doc.SelectSingleNode("proxy_url").InnerText;
            connect(true, IsProxyMode);
        }

        internal void reconnect(int timeout = 0)
        {
        }

        /// <summary>
        /// A failed script request is handled as an I/O error of the current transport, which calls
        /// connect again after the reconnect delay.
        /// </summary>
        private void onScriptIOError(string scriptUrl)
        {
            FlashSubstitutes.FlashSubstitutes.trace("onScriptIOError: " + scriptUrl);
            if (IsProxyMode)
            {
                onProxyIoError(null);
            }
            else
            {
                onSocketIoError(null);
            }
        }

        /// <summary>
        /// Returns the request id that the answer will carry, as requestMapInfo does.
        /// </summary>
        public int getNPCInfo(int x, int y)
        {
            sendCommand("CA_GET_NPC_INFO", x, y);
            return _lastRequestIdOut;
        }

        public void getCellClientIds(int x, int y, int updateIdex, int offset, int maxCount)
        {
            sendCommand("CA_GET_CLIENT_IDS", x, y, updateIdex, offset, maxCount);
        }

        public void getCellClientIdsLockId(int lockId, int x, int y, int updateIdex, int offset, int maxCount)
        {
            sendCommand("CA_LOCID_GET_CLIENT_IDS", lockId, x, y, updateIdex, offset, maxCount);
        }

        /// <summary>
        /// The cast to object[] turns each id into its own command argument, whereas the LockId
        /// variant below passes the whole array as one argument.
        /// </summary>
        public void getCellClientInfos(FlashArray ids)
        {
            sendCommand("CA_GET_CLIENT_INFO", (object[])ids);
        }

        public void getCellClientInfosLockId(int lockId, FlashArray ids)
        {
            sendCommand("CA_LOCID_GET_CLIENT_INFO", lockId, ids);
        }

        /// <summary>
        /// Starts a timer that dispatches one queued emulator answer per _emulatorAnswerDelay.
        /// </summary>
        private void createEmulator()
        {
            _emulator = new ServerEmulator();
            _emulator.addEventListener("eventServerEventAnswer", onEmulatorServerEventAnswer);
            _emulator.addEventListener("eventServerScriptAnswer", onEmulatorServerScriptAnswer);
            _emulator.init();
            _emulatorAnswerQueue = new FlashArray();
            _emulatorIId = FlashSubstitutes.flash.utils.FlashUtils.setInterval(new FlashFunction(new Action(performAnswerFromEmulatorQueue)), _emulatorAnswerDelay, new object[] { });
        }

        /// <summary>
        /// These answers are dispatched directly and skip parseCache and the awaited-answer count.
        /// </summary>
        private void performAnswerFromEmulatorQueue()
        {
            if (FlashSubstitutes.FlashSubstitutes.IsTrue(_emulatorAnswerQueue) && FlashSubstitutes.FlashSubstitutes.IsTrue(_emulatorAnswerQueue.Length))
            {
                ServerCommandEvent e = (ServerCommandEvent)_emulatorAnswerQueue.Shift();
                logProtocol($"[EIN*][{e.PacketId}] {e.Name}({e.Args})");
                dispatchEvent(e);
            }
        }

        /// <summary>
        /// Returns true when the emulator has an answer for the command; the answer is stamped with
        /// the current outgoing request id and queued.
        /// </summary>
        private bool sendCommandToEmulator(string name, FlashArray args)
        {
            if (!FlashSubstitutes.FlashSubstitutes.IsTrue(_emulator))
            {
                createEmulator();
            }
            ServerCommandEvent e = _emulator.getCommandAnswer(name, args);
            if (FlashSubstitutes.FlashSubstitutes.IsTrue(e))
            {
                e.RequestId = _lastRequestIdOut;
                _emulatorAnswerQueue.Push(e);
                return true;
            }
            return false;
        }

        public void concatWithMainEmulator(ServerEmulator anotherEmulator)
        {
            if (!FlashSubstitutes.FlashSubstitutes.IsTrue(_emulator))
            {
                createEmulator();
            }
            _emulator.concat(anotherEmulator);
        }

        private void onEmulatorServerEventAnswer(FlashEvent e)
        {
            ServerEmulatorEvent e1 = (ServerEmulatorEvent)e;
            dispatchEvent(e1.ServerEvent);
        }

        /// <summary>
        /// Script answers go to both ScriptLauncher and this dispatcher.
        /// </summary>
        private void onEmulatorServerScriptAnswer(FlashEvent e)
        {
            ServerEmulatorEvent e1 = (ServerEmulatorEvent)e;
            ScriptLauncher.instance.dispatchEvent(e1.ServerScriptEvent);
            dispatchEvent(e1.ServerScriptEvent);
        }

        /// <summary>
        /// Cancels any pending timeout first, so only one is ever armed; it fires after
        /// AnswerTimeout unless progress or completion stops it.
        /// </summary>
        private void startProxyTimeoutTimer()
        {
            stopProxyTimeoutTimer();
            _proxyTimeoutTimerTId = FlashSubstitutes.flash.utils.FlashUtils.setTimeout(new FlashFunction(new Action(onProxyTimeout)), VelroLix.FlashRewrittenClassStructure.config.LocationClientConfig.instance.AnswerTimeout, new object[] { });
        }

        private void stopProxyTimeoutTimer()
        {
            if (FlashSubstitutes.FlashSubstitutes.IsTrue(_proxyTimeoutTimerTId))
            {
                FlashSubstitutes.flash.utils.FlashUtils.clearTimeout(_proxyTimeoutTimerTId);
                _proxyTimeoutTimerTId = 0;
            }
        }

        /// <summary>
        /// Offers a dialog whose retry button sends the last request again and whose wait button
        /// re-arms the timeout. Progress or completion of the request closes the dialog.
        /// </summary>
        private void onProxyTimeout()
        {
            string msg = string.Format("proxy timeout*{0}", VelroLix.FlashRewrittenClassStructure.config.LocationClientConfig.instance.AnswerTimeout);
            _rerequestDialog = new RerequestDialog(msg, true, VelroLix.FlashRewrittenClassStructure.config.LocationClientConfig.instance.RetryDialogTimeout);
            _rerequestDialog.addEventListener("eventOk", onRerequestDialogRetry, false, 0, true);
            _rerequestDialog.addEventListener("eventCancel", onRerequestDialogWaitMore, false, 0, true);
            _rerequestDialog.addEventListener("eventClose", onRerequestDialogClose, false, 0, true);
            GlobalPopupManager.instance.showPopup(_rerequestDialog);
        }

        private void onRerequestDialogRetry(FlashEvent e)
        {
            if (FlashSubstitutes.FlashSubstitutes.IsTrue(_proxyRequest))
            {
                startProxyTimeoutTimer();
                FlashSubstitutes.FlashSubstitutes.trace("onRerequestDialogRetry: request: " + _proxyRequest.url?.Split('?')[0]);
                _proxy.load(_proxyRequest);
            }
        }

        private void onRerequestDialogWaitMore(FlashEvent e)
        {
            startProxyTimeoutTimer();
        }

        private void onRerequestDialogClose(FlashEvent e)
        {
            _rerequestDialog = null;
        }

        private void onScriptMove(string data)
        {
            dispatchEvent(new ServerScriptEvent(EventScriptMove, data));
        }

        /// <summary>
        /// Sends "&lt;root /&gt;" as the payload so move listeners always get XML text, even on
        /// failure.
        /// </summary>
        private void onScriptMoveFailed()
        {
            dispatchEvent(new ServerScriptEvent(EventScriptMoveFailed, "<root />"));
        }
    }
}
