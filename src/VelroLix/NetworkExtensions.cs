/*
 * Runs Unity web requests as UniRx observables. Each public request method makes a WebResponse
 * holder. On subscription it starts a coroutine through ToObservable. The coroutine fills the
 * holder's Data with the downloaded bytes, and the observer then receives that same holder. GET
 * and POST retry up to three times and report the final failure as OnError. PUT tries once and
 * only logs failures. PostFieldData describes one form value, and the remaining helpers build URLs
 * and parameter dictionaries for the POST form.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;
using UniRx;

namespace VelroLix {
    public static class NetworkExtensions {

        /// <summary>
        /// Holds one form value as either text or binary data. The string constructors set IsString
        /// and an encoding, which is UTF-8 unless one is given. The byte[] constructor sets
        /// IsBinary, with an optional file name and MIME type. The POST coroutine reads IsString to
        /// choose AddField or AddBinaryData.
        /// </summary>
        public class PostFieldData {
            public readonly bool IsString, IsBinary;
            public readonly string String;
            public readonly byte[] Binary;
            public readonly string FileName;
            public readonly string MimeType;
            public readonly System.Text.Encoding Encoding;

            public PostFieldData(byte[] binary, string filename = null, string mimeType = null) {
                Binary = binary;
                IsBinary = true;
                FileName = filename;
                MimeType = mimeType;
            }

            public PostFieldData(string @string) {
                String = @string;
                IsString = true;
                Encoding = System.Text.Encoding.UTF8;
            }

            public PostFieldData(string @string, System.Text.Encoding encoding) {
                String = @string;
                IsString = true;
                Encoding = encoding;
            }

            /// <summary>
            /// Converting back returns only the field that was set, so a binary value read as
            /// string gives null, and the reverse also gives null. Strings converted in get UTF-8.
            /// </summary>
            public static implicit operator string(PostFieldData d) => d.String;
            public static implicit operator byte[](PostFieldData d) => d.Binary;
            public static implicit operator PostFieldData(string s) => new PostFieldData(s);
            public static implicit operator PostFieldData(byte[] b) => new PostFieldData(b);
        }

        /// <summary>
        /// The request coroutines fill this in place. Data stays null until a request succeeds.
        /// </summary>
        public class WebResponse<T> {
            public string[] SetCookieHeaders;
            public T Data;
        }

        public struct CookieRoutingStruct {
            public string Url, Cookie;

            /// <summary>
            /// Joins the two fields with '|'. For example, Url "x" and Cookie "y" give "x|y", and a
            /// null field adds nothing.
            /// </summary>
            public string Serialized {
                get {
                    return Url + "|" + Cookie;
                }
            }
        }

        /// <summary>
        /// The result holder is created once per call, outside Observable.Create. Every
        /// subscription therefore runs its own request, but all of them write into and emit the
        /// same WebResponse object. The inner subscription is not linked to the returned
        /// Disposable.Empty, so unsubscribing does not stop a request that has already started.
        /// </summary>
        public static IObservable<WebResponse<byte[]>> GetRequest(this string url, string cookie = null) {
            var result = new WebResponse<byte[]>();
            return Observable.Create<WebResponse<byte[]>>(observer => {
                unityWebRequestCoroutine(url, result, cookie).ToObservable().Subscribe(
                    v => observer.OnNext(result),
                    e => observer.OnError(e),
                    () => observer.OnCompleted()
                );

                return Disposable.Empty;
            });

        }

        /// <summary>
        /// Same pattern as GetRequest, except that formValues is encoded into a WWWForm before the
        /// first attempt.
        /// </summary>
        public static IObservable<WebResponse<byte[]>> PostRequest(string url, IEnumerable<KeyValuePair<string, object>> formValues, string cookie = null) {
            var result = new WebResponse<byte[]>();
            return Observable.Create<WebResponse<byte[]>>(observer => {
                unityPostWebRequestCoroutine(url, cookie, formValues, result).ToObservable().Subscribe(
                    v => observer.OnNext(result),
                    e => observer.OnError(e),
                    () => observer.OnCompleted()
                );

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Same pattern as GetRequest, but the coroutine raises no error. On failure, subscribers
        /// still receive the result, with Data left null.
        /// </summary>
        public static IObservable<WebResponse<byte[]>> PutRequest(string url, byte[] bytes, string cookie = null) {
            var result = new WebResponse<byte[]>();
            return Observable.Create<WebResponse<byte[]>>(observer => {
                unityPutWebRequestCoroutine(url, cookie, bytes, result).ToObservable().Subscribe(
                    v => observer.OnNext(result),
                    e => observer.OnError(e),
                    () => observer.OnCompleted()
                );

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Tries the GET up to numberOfTries times. Because the loop test uses post-increment, the
        /// default of 3 numbers the attempts 1, 2 and 3. A failed attempt logs a warning and loops
        /// again. The last failure throws ApplicationException, which ToObservable hands to the
        /// subscriber as OnError. Success stores the body and leaves the loop. With numberOfTries 0
        /// no request is sent.
        /// </summary>
        static IEnumerator unityWebRequestCoroutine(string url, WebResponse<byte[]> result, string cookie = null, int numberOfTries = 3) {

            int attemp = 0;
            while (attemp++ < numberOfTries) {
                var webRequest = UnityWebRequest.Get(url);
                // When a cookie is given, the coroutine clears the cookies Unity has cached for
                // this URL and then sets the header by hand. new Uri throws when the URL is not
                // absolute.
                if (!string.IsNullOrEmpty(cookie)) {
                    UnityWebRequest.ClearCookieCache(new Uri(url));
                    webRequest.SetRequestHeader("Cookie", cookie);
                }
                yield return webRequest.SendWebRequest();
                if (webRequest.isNetworkError || webRequest.isHttpError) {
                    if (webRequest.isNetworkError)
                        Debug.LogWarning($"isNetworkError: url ({url}): {webRequest.error}. It was try {attemp} of {numberOfTries}.");
                    else
                        Debug.LogWarning($"isHttpError: url ({url}): {webRequest.error}. It was try {attemp} of {numberOfTries}.");

                    if (attemp == numberOfTries) {
                        if (webRequest.isNetworkError)
                            throw new ApplicationException($"isNetworkError: url ({url}): {webRequest.error}");
                        else
                            throw new ApplicationException($"isHttpError: url ({url}): {webRequest.error}");
                    }
                }
                else {
                    result.Data = webRequest.downloadHandler.data;
                    break;
                }
            }
        }

        /// <summary>
        /// Builds the form once, then posts it under the same retry rules as the GET coroutine,
        /// reusing the form for every attempt.
        /// </summary>
        static IEnumerator unityPostWebRequestCoroutine(string url, string cookie, IEnumerable<KeyValuePair<string, object>> formValues, WebResponse<byte[]> result, int numberOfTries = 3) {
            var wwwForm = new UnityEngine.WWWForm();
            if (formValues != null) {
                foreach (var kvp in formValues) {
                    var data = kvp.Value;
                    // Array values become repeated fields named key + "[]". For example, key "ids"
                    // with {"1", "2"} adds ids[]=1 and ids[]=2. Elements that are not string,
                    // byte[] or PostFieldData are sent as their ToString text.
                    if (data is Array) {
                        var postValues = data as object[];
                        for (var i = 0; i < postValues.Length; i++) {
                            PostFieldData postValue;
                            if (postValues[i] is string) postValue = new PostFieldData(postValues[i] as string);
                            else if (postValues[i] is byte[]) postValue = new PostFieldData(postValues[i] as byte[]);
                            else if (postValues[i] is PostFieldData) postValue = (postValues[i] as PostFieldData);
                            else postValue = new PostFieldData(postValues[i].ToString());

                            if (postValue.IsString)
                                wwwForm.AddField(kvp.Key + "[]", postValue.String, postValue.Encoding);
                            else
                                wwwForm.AddBinaryData(kvp.Key + "[]", postValue.Binary, postValue.FileName, postValue.MimeType);
                        }
                    }
                    else {
                        // A single value is converted the same way under its plain key. A string
                        // or byte[] gets the default PostFieldData settings: UTF-8, and no file
                        // name or MIME type.
                        PostFieldData postValue;
                        if (data is string) postValue = new PostFieldData(data as string);
                        else if (data is byte[]) postValue = new PostFieldData(data as byte[]);
                        else if (data is PostFieldData) postValue = (data as PostFieldData);
                        else postValue = new PostFieldData(data.ToString());

                        if (postValue.IsString)
                            wwwForm.AddField(kvp.Key, postValue.String, postValue.Encoding);
                        else
                            wwwForm.AddBinaryData(kvp.Key, postValue.Binary, postValue.FileName, postValue.MimeType);
                    }
                }
            }

            int attemptIndex = 0;
            while (attemptIndex++ < numberOfTries) {
                var webRequest = UnityWebRequest.Post(url, wwwForm);
                if (!string.IsNullOrEmpty(cookie)) {
                    UnityWebRequest.ClearCookieCache(new Uri(url));
                    webRequest.SetRequestHeader("Cookie", cookie);
                }
                yield return webRequest.SendWebRequest();
                if (webRequest.isNetworkError || webRequest.isHttpError) {
                    if (webRequest.isNetworkError)
                        Debug.LogWarning($"Error requesting url ({url}): {webRequest.error}. It was try {attemptIndex} of {numberOfTries}.");
                    else
                        Debug.LogWarning($"Error requesting url ({url}): {webRequest.error}. It was try {attemptIndex} of {numberOfTries}.");

                    if (attemptIndex == numberOfTries) {
                        if (webRequest.isNetworkError)
                            throw new ApplicationException($"Error requesting url ({url}): {webRequest.error}");
                        else
                            throw new ApplicationException($"Error requesting url ({url}): {webRequest.error}");
                    }
                }
                else {
                    result.Data = webRequest.downloadHandler.data;
                    break;
                }
            }
        }

        /// <summary>
        /// Makes a single attempt with no retry. An error is only logged and the coroutine ends
        /// normally, so result.Data is left unset.
        /// </summary>
        static IEnumerator unityPutWebRequestCoroutine(string url, string cookie, byte[] bytes, WebResponse<byte[]> result) {
            var webRequest = UnityWebRequest.Put(url, bytes);
            if (!string.IsNullOrEmpty(cookie)) {
                UnityWebRequest.ClearCookieCache(new Uri(url));
                webRequest.SetRequestHeader("Cookie", cookie);
            }
            yield return webRequest.SendWebRequest();
            if (webRequest.isNetworkError || webRequest.isHttpError) {
                Debug.LogError("Error requesting url (" + url + "): " + webRequest.error);
            }
            else {
                result.Data = webRequest.downloadHandler.data;
            }
        }

        /// <summary>
        /// Starts an empty parameter dictionary for chained AddParam, AddRnd and AddFlTimeStamp
        /// calls.
        /// </summary>
        public static Dictionary<string, object> NewParameters() {
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// Prepends the value of the StringValue obtained for "HttpHost" by plain concatenation, so
        /// no separator is inserted between host and path.
        /// </summary>
        public static string FormatUrl(this string url) {
            var host = ScriptableObjectsStaticInterface.Get<StringValue>("HttpHost");
            url = host.Value + url;
            return url;
        }
        /// <summary>
        /// Works like FormatUrl but uses "AdminHttpHost", and logs both the host and the built URL
        /// as warnings.
        /// </summary>
        public static string FormatAdminUrl(this string url) {
            var host = ScriptableObjectsStaticInterface.Get<StringValue>("AdminHttpHost");
            Debug.LogWarning("admin host.Value = " + host.Value);
            url = host.Value + url;
            Debug.LogWarning("url = " + url);
            return url;
        }

        public static string AddRnd(this string url) {
            // Always appends with '?'. uint has no implicit conversion to int, so the float
            // overload of Random.Range is chosen. The value is therefore a random float between 0
            // and uint.MaxValue, written as float text.
            return string.Format("{0}?rnd={1}", url, UnityEngine.Random.Range(0, uint.MaxValue));
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the key is already present. Adding the same
        /// parameter twice, such as calling AddRnd twice on one dictionary, therefore fails. The
        /// same dictionary is returned for chaining.
        /// </summary>
        public static Dictionary<string, object> AddParam(this Dictionary<string, object> dict, string key, object value) {
            dict.Add(key, value);
            return dict;
        }
        public static Dictionary<string, object> AddRnd(this Dictionary<string, object> dict) {
            return dict.AddParam("rnd", UnityEngine.Random.Range(0, uint.MaxValue).ToString());
        }
        /// <summary>
        /// Stores the GetUnixTime value as returned rather than as a string. The POST coroutine
        /// later turns non-string values into text with ToString.
        /// </summary>
        public static Dictionary<string, object> AddFlTimeStamp(this Dictionary<string, object> dict) {
            return dict.AddParam("fl_request_timestamp", DateTimeExtensions.GetUnixTime());
        }

        /// <summary>
        /// Writes the pairs as "{key, value}" joined by ", ", so a=1 and b=2 give "{a, 1}, {b, 2}".
        /// The doubled braces in the format produce literal braces. An empty sequence gives an
        /// empty string.
        /// </summary>
        public static string PrintParams(this IEnumerable<KeyValuePair<string, object>> @params) {
            var sb = new StringBuilder();
            var index = 0;
            foreach (var kvp in @params) {
                if (index > 0)
                    sb.Append(", ");
                sb.Append(string.Format("{{{0}, {1}}}", kvp.Key, kvp.Value));
                index++;
            }
            return sb.ToString();
        }
    }
}
