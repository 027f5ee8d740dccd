using System;
using FlashSubstitutes.flash.events;
using UnityEngine.Networking;

namespace FlashSubstitutes.flash.net
{
    /// <summary>
    /// The program's substitute for Flash's URLLoader: loads a request's address (GET) through the engine's web request;
    /// the answer's text is kept in data and Complete is dispatched, a failure raises IoError.
    /// </summary>
    public class FlashURLLoader : FlashEventDispatcher
    {
        public object data;

        public event Action<FlashEvent> IoError;
        public event Action<FlashEvent> SecurityError;

        public void Load(FlashURLRequest request)
        {
            var webRequest = UnityWebRequest.Get(request.url);
            webRequest.SendWebRequest().completed += _ =>
            {
                if (webRequest.result != UnityWebRequest.Result.Success)
                {
                    IoError?.Invoke(new FlashIOErrorEvent(FlashIOErrorEvent.IoError));
                    return;
                }
                data = webRequest.downloadHandler.text;
                dispatchEvent(new FlashEvent(FlashEvent.Complete));
            };
        }
    }
}
