/*
 * Unity component that forwards XML fetching. Every public method is marked obsolete and passes
 * its arguments unchanged to the IXmlLoader it gets from the convergence. Awake registers this
 * component with that same convergence. The loader is looked up again on each call, so each
 * request goes to whatever the convergence returns at that moment.
 */
using System;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.XmlLoader;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace Prividex.Code.Common.Xml {
    [Obsolete("Use IXmlLoader instead")]
    public class XmlDataProvider : MonoBehaviour {
        /// <summary>
        /// Assigned in the Unity inspector. Awake and every method dereference it, so it must be
        /// set before the component wakes.
        /// </summary>
        [SerializeField]
        private AbstractConvergence convergence;

        /// <summary>
        /// Registration happens in Awake, which Unity runs before any Start in the scene.
        /// </summary>
        private void Awake() {
            convergence.Register(this);
        }

        /// <summary>
        /// Fetches a new XML from given url.
        /// </summary>
        [Obsolete("Use IXmlLoader instead")]
        public void FetchAsync(String url, Dictionary<String, String> formData, Action<XDocument> successHandler,
                               Action<String> errorHandler = null) {
            // Forwards the url, form data and both handlers unchanged. errorHandler defaults to
            // null.
            convergence.Ask<IXmlLoader>().FetchAsync(url, formData, successHandler, errorHandler);
        }
        
        [Obsolete("Use IXmlLoader instead")]
        public void FetchAsync(String url, Dictionary<String, String> formData, Action<XDocument> successHandler,
                               Action<String> errorHandler, Boolean allowMultipleAttempts) {
            // Same as the overload above, plus allowMultipleAttempts, which is passed straight
            // through.
            convergence.Ask<IXmlLoader>().FetchAsync(url, formData, successHandler, errorHandler, allowMultipleAttempts);
        }

        /// <summary>
        /// Fetches a new XML from given url.
        /// </summary>
        [Obsolete("Use IXmlLoader instead")]
        public void FetchAsync(String url, Action<XDocument> successHandler, Action<String> errorHandler = null, Boolean cache = false) {
            // Overload without form data. cache defaults to false and errorHandler to null.
            convergence.Ask<IXmlLoader>().FetchAsync(url, successHandler, errorHandler, cache);
        }
        
        [Obsolete("Use IXmlLoader instead")]
        public void FetchAsync(String url, Action<XDocument> successHandler, Action<String> errorHandler, Boolean cache,
                               Boolean allowMultipleAttempts) {
            // Adds allowMultipleAttempts to the cache overload and has no defaults, so every
            // argument must be given.
            convergence.Ask<IXmlLoader>().FetchAsync(url, successHandler, errorHandler, cache, allowMultipleAttempts);
        }

        [Obsolete("Use IXmlLoader instead")]
        public void RemoveSuccessHandler(Action<XDocument> successHandler) {
            convergence.Ask<IXmlLoader>().RemoveSuccessHandler(successHandler);
        }
    }
}
