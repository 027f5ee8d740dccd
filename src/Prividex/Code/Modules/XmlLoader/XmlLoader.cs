using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.HttpLoader;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Modules.BugReporter.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.XmlLoader
{
	public class XmlLoader : MonoBehaviour, IXmlLoader
	{

	#region SERIALIZABLES
		[SerializeField]
		protected AbstractConvergence convergence;
	#endregion

		/// <summary>
		/// Holds only documents fetched with cache set; an entry is added once and never removed.
		/// </summary>
		private Dictionary<string, XDocument> urlToXDocument;
		private IHttpLoader httpLoader;
		/// <summary>
		/// Pending callers per URL; a list with entries means a download for that URL is in
		/// progress.
		/// </summary>
		private Dictionary<string, List<Tuple<Action<XDocument>, Action<string>>>> urlToResponseHandlers;
		/// <summary>
		/// Success handlers whose requests are still pending; a handler missing here is skipped
		/// when its result arrives.
		/// </summary>
		private List<Action<XDocument>> validSuccessHandlers;


		private void Awake()
		{
			urlToXDocument = new Dictionary<string, XDocument>();
			urlToResponseHandlers = new Dictionary<string, List<Tuple<Action<XDocument>, Action<string>>>>();
			validSuccessHandlers = new List<Action<XDocument>>();

			convergence.Register(this);
		}


		private void Start()
		{
			// Looked up in Start rather than Awake so other components have had their Awake calls
			// and registered with convergence first.
			httpLoader = convergence.Ask<IHttpLoader>();

			if (httpLoader == null)
				throw new Exception("httpLoader is null, sorry. This really should not happen.");
		}


	#region PUBLIC_METHODS
		public void FetchAsync(string url, Dictionary<string, string> formData, Action<XDocument> successHandler, Action<string> errorHandler)
		{
			FetchAsync(url, formData, successHandler, errorHandler, false);
		}


		public void FetchAsync(string url, Dictionary<string, string> formData, Action<XDocument> successHandler, Action<string> errorHandler, bool allowMultipleAttempts)
		{
			validSuccessHandlers.Add(successHandler);

			httpLoader.Post(
				url,
				formData,
				response =>
				{
					StartCoroutine(ConvertDataIntoXml());

					IEnumerator ConvertDataIntoXml()
					{
						Task<XDocument> xDocumentParsingTask = ToXmlAsync(response);

						while (!xDocumentParsingTask.IsCompleted)
							yield return null;

						// The handler must still be registered; RemoveSuccessHandler or an earlier
						// completion takes it out, and a removed handler is not called.
						if (successHandler != null && validSuccessHandlers.Contains(successHandler))
						{
							validSuccessHandlers.Remove(successHandler);

							// A parse failure sends a bug report and passes the error to the error
							// handler for that request.
							if (xDocumentParsingTask.IsFaulted)
							{
								convergence.Ask<IBugReporter>().SendSilentBugReport("XmlLoader could not parse data as XML.", $"Exception message: {xDocumentParsingTask.Exception}\n\rURL: {url}\n\rData text:\n\r{response}", true);
								errorHandler?.Invoke(xDocumentParsingTask.Exception.GetBaseException().Message);
							}
							else
								successHandler(xDocumentParsingTask.Result);
						}
					}
				},
				error =>
				{
					if (successHandler != null)
						validSuccessHandlers.Remove(successHandler);

					errorHandler?.Invoke(error);
				},
				allowMultipleAttempts
			);
		}


		public void FetchAsync(string url, Action<XDocument> successHandler, Action<string> errorHandler, bool cache)
		{
			FetchAsync(url, successHandler, errorHandler, cache, false);
		}


		public void FetchAsync(string url, Action<XDocument> successHandler, Action<string> errorHandler, bool cache, bool allowMultipleAttempts)
		{
			FetchAsync(url, successHandler, errorHandler, cache, allowMultipleAttempts, null);
		}


		public void FetchAsync(string url, Action<XDocument> successHandler, Action<string> errorHandler, bool cache, bool allowMultipleAttempts, string cacheBreaker)
		{
			// A cached document is handed back at once without registering the handler, so
			// RemoveSuccessHandler has no effect on this path.
			if (cache && urlToXDocument.TryGetValue(url, out XDocument xDocument))
			{
				successHandler?.Invoke(xDocument);
				return;
			}

			// Registering before the request lets RemoveSuccessHandler cancel delivery while the
			// download or parse is still running.
			validSuccessHandlers.Add(successHandler);

			if (!urlToResponseHandlers.TryGetValue(url, out List<Tuple<Action<XDocument>, Action<string>>> handlersList))
			{
				handlersList = new List<Tuple<Action<XDocument>, Action<string>>>();
				urlToResponseHandlers.Add(url, handlersList);
			}

			handlersList.Add(new Tuple<Action<XDocument>, Action<string>>(successHandler, errorHandler));

			// If this is the first XML fetching request, perform the fetching
			if (handlersList.Count == 1)
			{
				httpLoader.Get(
					url,
					response => HandleResponse(url, response, null, cache),
					error => HandleResponse(url, null, error, cache),
					cache,
					allowMultipleAttempts,
					cacheBreaker
				);
			}

			// If this is not the first XML fetching request, the handling is happening after the current single request is processed.
		}


		public void RemoveSuccessHandler(Action<XDocument> successHandler)
		{
			if (successHandler != null && validSuccessHandlers.Contains(successHandler))
				validSuccessHandlers.Remove(successHandler);
		}
	#endregion


		private void HandleResponse(string url, string httpResponse, string error, bool cache)
		{
			List<Tuple<Action<XDocument>, Action<string>>> handlersList = urlToResponseHandlers[url];

			// When no error - parse the data...
			if (error == null)
			{
				StartCoroutine(ConvertDataIntoXml());

				IEnumerator ConvertDataIntoXml()
				{
					Task<XDocument> xDocumentParsingTask = ToXmlAsync(httpResponse);

					while (!xDocumentParsingTask.IsCompleted)
						yield return null;

					if (xDocumentParsingTask.IsFaulted)
					{
						// On a parse failure the error handlers are called and the handler list is
						// cleared, so later requests for this URL start a new download.
						convergence.Ask<IBugReporter>().SendSilentBugReport("XmlLoader could not parse data as XML.", $"Exception message: {xDocumentParsingTask.Exception}\n\rURL: {url}\n\rData text:\n\r{httpResponse}", true);
						convergence.Ask<IMessageDisplay>().ShowUnknownErrorMessage();
						ProceedWithHandling(xDocumentParsingTask.Exception.GetBaseException().Message, cache, url, null, handlersList);
						yield break;
					}

					XDocument xDocument = xDocumentParsingTask.Result;

					// Preprocess the data if necessary (like check for errors)
					PreprocessXDocument(xDocument, out error);

					ProceedWithHandling(error, cache, url, xDocument, handlersList);
				}
			}
			else
			{
				ProceedWithHandling(error, cache, url, null, handlersList);
			}
		}


		private void ProceedWithHandling(string error, bool cache, string url, XDocument xDocument, List<Tuple<Action<XDocument>, Action<string>>> handlersList)
		{
			// When error - just report the error...
			if (error != null)
			{
				// Iterates a copy taken before clearing, so a handler that starts a new fetch for
				// the same URL does not change the list being walked. Clearing first also resets
				// the count, so that new request starts a fresh download.
				var errorHandlers = handlersList.ToList();
				handlersList.Clear();
				errorHandlers
					.ForEach(tuple =>
					{
						var (successHandler, errorHandler) = tuple;

						if (successHandler != null)
							validSuccessHandlers.Remove(successHandler);

						errorHandler?.Invoke(error);
					});

				return;
			}

			// When no error...

			if (cache)
				urlToXDocument.Add(url, xDocument);

			// Send the data to the requesting clients...

			var successHandlers = handlersList.ToList();
			handlersList.Clear(); // Cleared before the handlers run, so a fetch they start for this URL begins a new download
			foreach (var (successHandler, _) in successHandlers)
			{
				// Only handlers still in validSuccessHandlers are called; RemoveSuccessHandler
				// drops a caller who no longer wants the result.
				if (successHandler != null && validSuccessHandlers.Contains(successHandler))
				{
					validSuccessHandlers.Remove(successHandler);
					successHandler(xDocument);
				}
			}

		}


		private void PreprocessXDocument(XDocument xDocument, out string error)
		{
			string result = xDocument.Root?.Attribute("error")?.Value;
			if (result == "session_expired")
			{
				error = result;
				convergence.Ask<ILogoutPerformer>().LogoutBySessionExpire();
				return;
			}

			error = null;
		}


		private static async Task<XDocument> ToXmlAsync(string httpResponse)
		{
			// An empty or whitespace body gives an empty XDocument with a null Root instead of a
			// parse exception.
			if (string.IsNullOrWhiteSpace(httpResponse))
				return new XDocument();

			// Parsing runs on the thread pool; the coroutines poll the task so the handlers run
			// back on the Unity main thread.
			return await Task.Run(() => XDocument.Parse(httpResponse));
		}
	}
}
