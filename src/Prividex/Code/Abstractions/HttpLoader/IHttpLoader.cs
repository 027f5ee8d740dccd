/*
 * Declares a callback-based loader contract: a form POST and three GET overloads report results
 * through handlers rather than return values, with the handler delegate types defined alongside.
 */
using System;
using System.Collections.Generic;

namespace Prividex.Code.Abstractions.HttpLoader
{
	public interface IHttpLoader
	{
		void Post(string url, Dictionary<string, string> formData, HttpTextResponseHandler successHandler, Action<string> errorHandler, bool allowMultipleAttempts);
		void Get(string url, HttpTextResponseHandler successHandler, Action<string> errorHandler, bool cacheToMemory = false, bool allowMultipleAttempts = false);
		void Get(string url, HttpTextResponseHandler successHandler, Action<string> errorHandler, bool cacheToMemory, bool allowMultipleAttempts, string cacheBreaker);
		/// <summary>
		/// Only overload that takes a binary handler or the empty-response flag, passed together in
		/// one GetOptions value.
		/// </summary>
		void Get(GetOptions getOptions);
	}

	public delegate void HttpTextResponseHandler(string httpResponseText);
	public delegate void HttpBinaryResponseHandler(byte[] httpResponseBytes);
}
