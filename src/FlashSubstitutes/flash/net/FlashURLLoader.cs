using System;
using System.Linq;
using FlashSubstitutes.flash.events;
using UnityEngine.Networking;

namespace FlashSubstitutes.flash.net
{
    /// <summary>
    /// The program's substitute for Flash's URLLoader: loads a request's address through the engine's web request (a
    /// POST sends the request's data, a FlashObject, as a form); the answer's text is kept in data and Complete is
    /// dispatched, a failure raises IoError and dispatches "ioError".
    /// </summary>
    public class FlashURLLoader : FlashEventDispatcher
    {
        public object data;

        public event Action<FlashEvent> IoError;
        public event Action<FlashEvent> SecurityError;

        public void Load(FlashURLRequest request)
        {
            var webRequest = request.method == FlashURLRequest.Method.Post
                ? UnityWebRequest.Post(request.url, (request.data as FlashObject ?? new FlashObject()).ToDictionary(p => System.Convert.ToString(p.Key), p => System.Convert.ToString(p.Value)))
                : UnityWebRequest.Get(request.url);
            webRequest.SendWebRequest().completed += _ =>
            {
                if (webRequest.result != UnityWebRequest.Result.Success)
                {
                    var error = new FlashIOErrorEvent(FlashIOErrorEvent.IoError, false, false, webRequest.error);
                    IoError?.Invoke(error);
                    dispatchEvent(error);
                    return;
                }
                data = webRequest.downloadHandler.text;
                dispatchEvent(new FlashEvent(FlashEvent.Complete));
            };
        }
    }
}
