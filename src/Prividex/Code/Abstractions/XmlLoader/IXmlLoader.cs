/*
 * Declares an asynchronous XML fetch contract whose overloads return nothing and report results
 * only through callbacks: a parsed XDocument to the success handler or a string message to the
 * error handler.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Prividex.Code.Abstractions.XmlLoader
{
    public interface IXmlLoader
    {
        void FetchAsync(string url, Dictionary<string, string> formData, Action<XDocument> successHandler,
            Action<string> errorHandler);

        void FetchAsync(string url, Dictionary<string, string> formData, Action<XDocument> successHandler,
            Action<string> errorHandler, bool allowMultipleAttempts);

        /// <summary>
        /// Callers that omit cache pass false.
        /// </summary>
        void FetchAsync(string url, Action<XDocument> successHandler, Action<string> errorHandler, bool cache = false);

        void FetchAsync(string url, Action<XDocument> successHandler, Action<string> errorHandler, bool cache,
            bool allowMultipleAttempts);

        void FetchAsync(string url, Action<XDocument> successHandler, Action<string> errorHandler, bool cache,
            bool allowMultipleAttempts, string cacheBreaker);

        /// <summary>
        /// Takes a success handler delegate, so callers keep a reference to the one they passed to
        /// FetchAsync.
        /// </summary>
        void RemoveSuccessHandler(Action<XDocument> successHandler);
    }
}
