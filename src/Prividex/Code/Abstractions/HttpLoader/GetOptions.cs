/*
 * Bundles one GET request's settings into a struct, so it is passed by copy and unset fields stay
 * null or false.
 */
using System;

namespace Prividex.Code.Abstractions.HttpLoader
{
	public struct GetOptions
	{
		public string urlWithoutCacheBreaker;
		public HttpTextResponseHandler successTextHandler;
		public HttpBinaryResponseHandler successBinaryHandler;
		public Action<string> errorHandler;
		public bool allowMultipleAttempts;
		public bool useMemoryCache;
		public string cacheBreaker;
		public bool disallowEmptyResponse;

	}
}
