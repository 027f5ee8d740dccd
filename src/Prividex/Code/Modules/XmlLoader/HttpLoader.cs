/*
 * Sends GET and POST requests in coroutines on this component and hands the replies to callbacks.
 * Every request goes through Send, which builds a fresh request for each attempt, waits one second
 * between failed attempts and reports either success or the last error once. The Get overloads
 * fill in a GetOptions. The full Get adds the cache breaker as a cb parameter, then either serves
 * a reply cached in urlToData or sends the request and stores its reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.HttpLoader;
using UnityEngine;
using UnityEngine.Networking;

namespace Prividex.Code.Modules.XmlLoader
{
	/// <summary>
	/// XmlLoader's transport: GET and POST through UnityWebRequest. A GET asked to cache keeps the
	/// reply in memory by its full url (cache breaker included); a request that allows multiple
	/// attempts is tried up to maxAttempts times.
	/// </summary>
	public class HttpLoader : MonoBehaviour, IHttpLoader
	{
		[SerializeField]
		protected AbstractConvergence convergence;

		/// <summary>
		/// The total number of tries, the first one included, when retries are allowed; 3 means up
		/// to two retries.
		/// </summary>
		[SerializeField]
		private int maxAttempts = 3;

		/// <summary>
		/// Keyed by the url with the cache breaker added, so a different breaker misses the cache;
		/// nothing in this class removes entries.
		/// </summary>
		private readonly Dictionary<string, byte[]> urlToData = new Dictionary<string, byte[]>();

		private void Awake()
		{
			convergence.Register(this);
		}

		private void OnDestroy()
		{
			convergence?.Unregister(this);
		}

		public void Post(string url, Dictionary<string, string> formData, HttpTextResponseHandler successHandler, Action<string> errorHandler, bool allowMultipleAttempts)
		{
			// A null form is replaced by an empty one, and the factory lambda lets each attempt
			// build a new request, because a UnityWebRequest cannot be sent twice.
			StartCoroutine(Send(() => UnityWebRequest.Post(url, formData ?? new Dictionary<string, string>()), allowMultipleAttempts,
				request => successHandler?.Invoke(request.downloadHandler.text), errorHandler));
		}

		public void Get(string url, HttpTextResponseHandler successHandler, Action<string> errorHandler, bool cacheToMemory, bool allowMultipleAttempts)
		{
			Get(url, successHandler, errorHandler, cacheToMemory, allowMultipleAttempts, null);
		}

		public void Get(string url, HttpTextResponseHandler successHandler, Action<string> errorHandler, bool cacheToMemory, bool allowMultipleAttempts, string cacheBreaker)
		{
			Get(new GetOptions
			{
				urlWithoutCacheBreaker = url,
				successTextHandler = successHandler,
				errorHandler = errorHandler,
				useMemoryCache = cacheToMemory,
				allowMultipleAttempts = allowMultipleAttempts,
				cacheBreaker = cacheBreaker
			});
		}

		public void Get(GetOptions getOptions)
		{
			var url = getOptions.urlWithoutCacheBreaker;
			// For example, "a?x=1" with breaker "7" becomes "a?x=1&cb=7", and "a" becomes
			// "a?cb=7".
			if (getOptions.cacheBreaker != null)
				url += (url.Contains("?") ? "&" : "?") + "cb=" + UnityWebRequest.EscapeURL(getOptions.cacheBreaker);

			// A cache hit is delivered before Get returns; a miss is delivered later from the
			// coroutine.
			if (getOptions.useMemoryCache && urlToData.TryGetValue(url, out var cached))
			{
				Deliver(getOptions, cached);
				return;
			}

			StartCoroutine(Send(() => UnityWebRequest.Get(url), getOptions.allowMultipleAttempts, request =>
			{
				var data = request.downloadHandler.data ?? new byte[0];
				// With disallowEmptyResponse set, an empty body goes to the error handler and is
				// not cached.
				if (getOptions.disallowEmptyResponse && data.Length == 0)
				{
					getOptions.errorHandler?.Invoke("Empty response from " + url);
					return;
				}

				if (getOptions.useMemoryCache)
					urlToData[url] = data;
				Deliver(getOptions, data);
			}, getOptions.errorHandler));
		}

		private static void Deliver(GetOptions getOptions, byte[] data)
		{
			// Both handlers may be set, and each gets the same bytes; the text handler gets them
			// decoded as UTF-8.
			getOptions.successTextHandler?.Invoke(System.Text.Encoding.UTF8.GetString(data));
			getOptions.successBinaryHandler?.Invoke(data);
		}

		private IEnumerator Send(Func<UnityWebRequest> makeRequest, bool allowMultipleAttempts, Action<UnityWebRequest> successHandler, Action<string> errorHandler)
		{
			for (var attempt = 1; ; attempt++)
			{
				using (var request = makeRequest())
				{
					yield return request.SendWebRequest();

					if (request.result == UnityWebRequest.Result.Success)
					{
						successHandler(request);
						yield break;
					}

					// With maxAttempts 3 and retries allowed, failures on attempts 1 and 2 retry,
					// and a third failure is reported; without retries, the first failure is
					// reported.
					if (!allowMultipleAttempts || attempt >= maxAttempts)
					{
						errorHandler?.Invoke(request.error ?? request.result.ToString());
						yield break;
					}
				}

				// The wait comes after the using block, so the failed request is disposed before
				// the next one is made.
				yield return new WaitForSeconds(1);
			}
		}
	}
}
