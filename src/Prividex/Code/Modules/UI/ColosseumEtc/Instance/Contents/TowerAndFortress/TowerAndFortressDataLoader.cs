/*
 * Sends status and bid requests for the tower-and-fortress content over one channel guarded by a
 * busy flag. A status request is dropped while the channel is busy. A bid instead retries itself
 * every second through the tweener until the channel is free. Each callback checks isDestroyed
 * first, so a response arriving after OnDestroy does nothing. The loader registers itself in
 * MainConvergence so the content can find it.
 */
using System;
using System.Xml.Linq;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.Tweener.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.TowerAndFortress
{
  internal class TowerAndFortressDataLoader : MonoBehaviour
  {
    private ColosseumEtcInstancePathsProvider paths;
    private IXmlLoader xmlLoader;
    /// <summary>
    /// Set before each request and cleared in both the success and failure callbacks. Status and
    /// bid share it, so this loader has at most one of them in flight.
    /// </summary>
    private bool isStatusChannelBusy;
    private bool isDestroyed;
    private IMessageDisplay messageDisplay;
    private ITweener tweener;

    private void Awake()
    {
      MainConvergence.Register(this);
      this.xmlLoader = MainConvergence.Ask<IXmlLoader>();
      this.paths = MainConvergence.Ask<ColosseumEtcInstancePathsProvider>();
      this.messageDisplay = MainConvergence.Ask<IMessageDisplay>();
      this.tweener = MainConvergence.Ask<ITweener>();
    }

    internal void AskStatusNowIfNotBusy(Action<XDocument> handler)
    {
      if (this.isStatusChannelBusy)
        return;
      string towerAndFortressStatusUrl = this.paths.TowerAndFortressStatusUrl;
      this.isStatusChannelBusy = true;
      this.xmlLoader.FetchAsync(towerAndFortressStatusUrl, xDocument =>
      {
        if (this.isDestroyed)
          return;
        string error = xDocument.Root?.Attribute("error")?.Value;
        if (error != "0")
        {
          // A non-"0" error is only logged, and the handler still receives the document.
          Debug.LogError(string.IsNullOrWhiteSpace(error) ? "TowerAndFortressDataLoader got null error in 'status' response, sorry." : "TowerAndFortressDataLoader got error in 'status' response, sorry. Error: " + error);
        }
        // Cleared before the handler runs, so the handler may start another request at once.
        this.isStatusChannelBusy = false;
        handler(xDocument);
      }, errorMessage =>
      {
        if (this.isDestroyed)
          return;
        this.isStatusChannelBusy = false;
        throw new Exception("TowerAndFortressDataLoader could not make a 'status' request, sorry. Error: " + errorMessage);
      });
    }

    internal void Bid(long forValue, Action callback)
    {
      if (this.isStatusChannelBusy)
      {
        // Retries after 1 second, so a bid made during a status fetch goes out on the first retry
        // after that fetch completes.
        this.tweener.DelayedCall(1f, () => this.Bid(forValue, callback));
      }
      else
      {
        string bidUrl = this.paths.TowerAndFortressBidUrl + "?bid=" + forValue.ToString();
        this.isStatusChannelBusy = true;
        this.xmlLoader.FetchAsync(bidUrl, xDocument =>
        {
          if (this.isDestroyed)
            return;
          this.isStatusChannelBusy = false;
          string error = xDocument.Root?.Attribute("error")?.Value;
          if (error != "0")
          {
            this.messageDisplay.ShowMessage(error);
          }
          callback();
        }, errorMessage =>
        {
          if (this.isDestroyed)
            return;
          this.isStatusChannelBusy = false;
          throw new Exception("TowerAndFortressDataLoader could not make a bid request, sorry. URL: '" + bidUrl + "'. Error: " + errorMessage);
        });
      }
    }

    private void OnDestroy()
    {
      MainConvergence.Unregister(this);
      this.isDestroyed = true;
    }
  }
}
