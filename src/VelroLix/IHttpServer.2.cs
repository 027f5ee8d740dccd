/*
 * HTTP client contract that returns observables for GET, POST with form values and PUT with a raw
 * body. Each comes in a byte-array form and a string form, with optional cookies, and
 * IsInitialized reports readiness as an observable.
 */
using System;
using System.Collections.Generic;

namespace VelroLix
{
	public interface IHttpServer
	{
		IObservable<bool> IsInitialized { get; }

		IObservable<byte[]> GetRequestBytesObservable( string url, string cookies = null );
		IObservable<byte[]> PostRequestBytesObservable( string url, IEnumerable<KeyValuePair<string, object>> formValues = null, string cookies = null );
		IObservable<byte[]> PutRequestBytesObservable( string url, byte[] bytes, string cookies = null );

		IObservable<string> GetRequestStringObservable( string url, string cookies = null );
		IObservable<string> PostRequestStringObservable( string url, IEnumerable<KeyValuePair<string, object>> formValues = null, string cookies = null );
		IObservable<string> PutRequestStringObservable( string url, byte[] bytes, string cookies = null );
	}
}
