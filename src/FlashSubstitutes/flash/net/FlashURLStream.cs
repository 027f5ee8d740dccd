using FlashSubstitutes.flash.events;
using FlashSubstitutes.flash.utils;
using UnityEngine.Networking;

namespace FlashSubstitutes.flash.net
{
    /// <summary>
    /// The program's substitute for Flash's URLStream: loads a request (its data posted as bytes) through the engine's
    /// web request; the answer's bytes are read with ReadBytes once "Complete" is dispatched, a failure raises
    /// "ioError".
    /// </summary>
    public class FlashURLStream : FlashEventDispatcher
    {
        public FlashEndian endian = FlashEndian.BigEndian;

        private FlashByteArray _in = new FlashByteArray();
        private UnityWebRequest _request;

        public void load(FlashURLRequest request)
        {
            close();
            var body = request.data is FlashByteArray bytes ? bytes.ToArray() : new byte[0];
            var webRequest = _request = request.method == FlashURLRequest.Method.Post
                ? new UnityWebRequest(request.url, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(body))
                : UnityWebRequest.Get(request.url);
            webRequest.SendWebRequest().completed += _ =>
            {
                if (webRequest != _request) return;
                _request = null;
                if (webRequest.result != UnityWebRequest.Result.Success)
                {
                    dispatchEvent(new FlashIOErrorEvent(FlashIOErrorEvent.IoError, false, false, webRequest.error));
                    return;
                }
                _in = new FlashByteArray(webRequest.downloadHandler.data ?? new byte[0]) { Endian = endian };
                dispatchEvent(new FlashEvent(FlashEvent.Complete, false));
            };
        }

        public void ReadBytes(FlashByteArray bytes, uint offset = 0, uint length = 0)
        {
            if (_in.BytesAvailable > 0) _in.ReadBytes(bytes, offset, length);
        }

        public void close() => _request = null;
    }
}
