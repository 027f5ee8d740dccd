/*
 * Fetches XML from the main host URL plus a fixed path and optional suffix, deserializes it to T
 * and passes it to a callback, with services looked up through IConvergence. A response is dropped
 * once OnUiClose has run, or when the GameObject is destroyed or inactive.
 */
using System;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
public class RawModelLoaderController<T>
{
    private readonly IConvergence _convergence;
    private readonly GameObject _gameObject;
    private readonly string _xmlUrl;

    private bool _isSubscribed;

    public RawModelLoaderController(string xmlUrl, IConvergence convergence, GameObject gameObject)
    {
        _convergence = convergence;
        _gameObject = gameObject;
        _xmlUrl = xmlUrl;
    }

    public void OnUiClose() => _isSubscribed = false;

    public void LoadRawModel(Action<T> callback, Action onXmlDeserializationError, string addition = "",
        bool logXml = false)
    {
        var mainHostNameProvider = _convergence.Ask<IMainHostNameProvider>();
        var xmlDataProvider = _convergence.Ask<XmlDataProvider>();

        // Parts are joined with no separator: host "host/", path "cfg/items.xml" and addition
        // "?page=2" give "host/cfg/items.xml?page=2".
        var url = mainHostNameProvider.GetMainHostUrl() + _xmlUrl + addition;
        xmlDataProvider
            .FetchAsync(url,
                xml =>
                {
                    // Unity's null check on _gameObject is true for a destroyed object, so late
                    // responses after teardown are ignored.
                    if(!_isSubscribed || this == null || _gameObject == null || !_gameObject.activeSelf)
                        return;
                    if (logXml)
                        Debug.Log($"url = { url }, xml = { xml }");

                    // XML that cannot map to T goes to the error callback instead of reaching
                    // Deserialize.
                    if (!xml.CanToXml<T>())
                    {
                        onXmlDeserializationError?.Invoke();
                        return;
                    }

                    var xmlObject = xml.Deserialize<T>();
                    callback?.Invoke(xmlObject);
                }, onError, false);
        // A later OnUiClose clears this flag, so responses arriving afterwards are discarded.
        _isSubscribed = true;
    }

    /// <summary>
    /// Shows the error only while the GameObject is active; unlike the success path, it does not
    /// check the subscribed flag.
    /// </summary>
    private void onError(string errorMessage)
    {
        if (!_gameObject.activeSelf)
            return;
        var messageProvider = _convergence.Ask<IMessageDisplay>();
        messageProvider.ShowMessage(errorMessage);
    }
}
}
