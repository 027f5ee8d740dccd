using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using Ex = System.Exception;

namespace VelroLix
{
    /// <summary>
    /// Basic testable http server for objects, which are processing requests by own logic.
    /// </summary>
    [CreateAssetMenu(fileName = @"HttpServer", menuName = "ElteDex/Values/Server/HttpServer")]
    public class HttpServer : EditorBuildSimulatedScriptableObject, IHttpServer
    {
        /// <summary>
        /// Return result for some url.
        /// </summary>
        public IObservable<byte[]> GetRequestBytesObservable(string url, string cookies = null)
        {
            // Nothing is sent until someone subscribes, and each subscription issues its own
            // request.
            var observable = Observable.Create<byte[]>((observer) =>
            {
                // Bytes, errors and completion of the inner request are forwarded to subscribers
                // of this stream.
                var disposable = NetworkExtensions.GetRequest(url, cookies)
                                                  .Subscribe(bytesWebRexponse => observer.OnNext(bytesWebRexponse.Data),
                                                             ex => observer.OnError(ex),
                                                             () => observer.OnCompleted());

                // Disposing the outer subscription disposes the inner request subscription.
                return disposable;
            });

            return observable;
        }

        /// <summary>
        /// Return result for some url.
        /// </summary>
        public IObservable<string> GetRequestStringObservable(string url, string cookies = null)
        {
            // The reply is decoded as UTF-8 regardless of any charset the server declares; invalid
            // byte sequences become replacement characters rather than errors.
            return GetRequestBytesObservable(url, cookies).Select(bin => Encoding.UTF8.GetString(bin));
        }

        /// <summary>
        /// POST request to url with form values. Received byte array.
        /// </summary>
        public IObservable<byte[]> PostRequestBytesObservable(string url,
                                                              IEnumerable<KeyValuePair<string, object>> formValues =
                                                                  null, string cookies = null)
        {
            var observable = Observable.Create<byte[]>((observer) =>
            {
                // As with GET, inner completion is forwarded, so this stream signals
                // OnCompleted.
                var disposable = NetworkExtensions.PostRequest(url, formValues, cookies)
                                                  .Subscribe(bytesWebRexponse => observer.OnNext(bytesWebRexponse.Data),
                                                             ex => observer.OnError(ex),
                                                             () => observer.OnCompleted());

                return disposable;
            });

            return observable;
        }

        /// <summary>
        /// POST request to url with form values. Received string.
        /// </summary>
        public IObservable<string> PostRequestStringObservable(string url,
                                                               IEnumerable<KeyValuePair<string, object>> formValues =
                                                                   null, string cookies = null)
        {
            // Decoded as UTF-8, the same as the GET string variant.
            return PostRequestBytesObservable(url, formValues, cookies).Select(bin => Encoding.UTF8.GetString(bin));
        }

        /// <summary>
        /// PUT request to url with content.
        /// </summary>
        public IObservable<byte[]> PutRequestBytesObservable(string url, byte[] bytes, string cookies = null)
        {
            // Not wrapped; completion from the request passes through to subscribers, as with
            // GET and POST.
            return NetworkExtensions.PutRequest(url, bytes, cookies)
                                    .Select(bytesWebRexponse => bytesWebRexponse.Data);
        }

        /// <summary>
        /// PUT request to url with content.
        /// </summary>
        public IObservable<string> PutRequestStringObservable(string url, byte[] bytes, string cookies = null)
        {
            // Decoded as UTF-8, the same as the other string variants.
            return PutRequestBytesObservable(url, bytes, cookies).Select(bin => Encoding.UTF8.GetString(bin));
        }

        /// <summary>
        /// Object reactivity.
        /// </summary>
        public IObservable<bool> IsInitialized { get; set; } = new ReactiveProperty<bool>();
    }
}
