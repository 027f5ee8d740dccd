using UnityEngine;
using System;
using System.Collections.Generic;

namespace VelroLix
{
    /// <summary>
    /// Basic testable http server for objects, which are processing requests by own logic.
    /// </summary>
    public interface IHttpServer
    {
        /// <summary>
        /// Return result for some url.
        /// </summary>
        IObservable<byte[]> GetRequestBytesObservable(string url, string cookies = null);

        /// <summary>
        /// Return result for some url.
        /// </summary>
        IObservable<string> GetRequestStringObservable(string url, string cookies = null);

        /// <summary>
        /// POST request to url with form values. Received string.
        /// </summary>
        IObservable<string> PostRequestStringObservable(string url,
                                                        IEnumerable<KeyValuePair<string, object>> formValues = null,
                                                        string cookies = null);

        /// <summary>
        /// POST request to url with form values. Received byte array.
        /// </summary>
        IObservable<byte[]> PostRequestBytesObservable(string url,
                                                       IEnumerable<KeyValuePair<string, object>> formValues = null,
                                                       string cookies = null);

        IObservable<byte[]> PutRequestBytesObservable(string url, byte[] bytes, string cookies = null);
        IObservable<string> PutRequestStringObservable(string url, byte[] bytes, string cookies = null);

        /// <summary>
        /// Object reactivity.
        /// </summary>
        IObservable<bool> IsInitialized { get; set; }
    }

    /// <summary>
    /// IHttpServer container for inspector.
    /// </summary>
    [Serializable]
    public class IHttpServerContainer : IUnifiedContainer<IHttpServer>
    {
    }
}
