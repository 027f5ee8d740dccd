/*
 * Collects requests for per-location extension data, sends them to the main host as one batched
 * XML request, and caches the parsed results by location id. Callers queue handlers through
 * FetchDataExtensionForLocation. Ids not already pending are gathered while a coroutine waits a
 * frame, and then one URL carrying all of them goes to the XML loader. On success, each returned
 * location is cached and its queued handlers run once. On error, all pending state is dropped.
 * Awake creates the collections and Start resolves services, so fetches must come after Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Locations.DataExtensionProvider.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.DataExtensionProvider
{
  internal class LocationsDataExtensionProvider
    : MonoBehaviour,
      ILocationsDataExtensionProvider
  {
    [SerializeField]
    private AbstractConvergence mainConvergence;
    [SerializeField]
    private AbstractConvergence locationsConvergence;
    private Dictionary<int, LocationDataExtensionRoot> locationIdToCachedData;
    /// <summary>
    /// Ids collected for the next batch. It is emptied once that batch is sent.
    /// </summary>
    private HashSet<int> accumulatedLocationsIdsForRequesting;
    /// <summary>
    /// Ids that are queued or awaiting a response. It stops a second request for the same id while
    /// one is pending.
    /// </summary>
    private HashSet<int> alreadyRequestedLocationsIds;
    private IMainHostNameProvider hostnameProvider;
    private IXmlLoader xmlLoader;
    /// <summary>
    /// True while a DelayedRequest coroutine is running, so each batch uses only one coroutine.
    /// </summary>
    private bool isDataRequestForming;
    private Dictionary<int, List<Action<LocationDataExtensionRoot>>> locationIdToHandlersList;
    private WaitForSeconds wait;

    private void Awake()
    {
      // A null yield resumes on the next frame, so every fetch made in the same frame joins one
      // request.
      this.wait = null;
      this.mainConvergence.Register((object) this);
      this.locationsConvergence.Register((object) this);
      this.locationIdToCachedData = new Dictionary<int, LocationDataExtensionRoot>();
      this.accumulatedLocationsIdsForRequesting = new HashSet<int>();
      this.alreadyRequestedLocationsIds = new HashSet<int>();
      this.locationIdToHandlersList = new Dictionary<int, List<Action<LocationDataExtensionRoot>>>();
    }

    private void Start()
    {
      this.hostnameProvider = this.mainConvergence.Ask<IMainHostNameProvider>();
      this.xmlLoader = this.mainConvergence.Ask<IXmlLoader>();
    }

    public void RemoveHandlerForLocation(int locationId, Action<LocationDataExtensionRoot> successHandler)
    {
      if (!this.locationIdToHandlersList.TryGetValue(locationId, out List<Action<LocationDataExtensionRoot>> actionList))
        return;
      // Removes every matching entry. Nothing happens if the handler was never added.
      actionList?.RemoveAll(handler => handler == successHandler);
    }

    public void FetchDataExtensionForLocation(
      int locationId,
      Action<LocationDataExtensionRoot> dataHandler,
      bool tryCache)
    {
      LocationDataExtensionRoot extensionRoot;
      // A cached result is used only when tryCache is set. A null handler is then skipped.
      if (tryCache && this.locationIdToCachedData.TryGetValue(locationId, out extensionRoot) && extensionRoot != null)
      {
        if (dataHandler == null)
          return;
        dataHandler(extensionRoot);
      }
      else
      {
        this.locationIdToHandlersList.TryGetValue(locationId, out List<Action<LocationDataExtensionRoot>> actionList);
        if (actionList == null)
        {
          actionList = new List<Action<LocationDataExtensionRoot>>();
          this.locationIdToHandlersList.Add(locationId, actionList);
        }
        // A null handler may be queued here, since handlers are later invoked with a null check.
        actionList.Add(dataHandler);
        // If the id is already pending, the handler just waits for that response.
        if (!this.alreadyRequestedLocationsIds.Add(locationId))
          return;
        this.accumulatedLocationsIdsForRequesting.Add(locationId);
        if (this.isDataRequestForming)
          return;
        this.StartCoroutine(this.DelayedRequest());
      }
    }

    private IEnumerator DelayedRequest()
    {
      this.isDataRequestForming = true;
      yield return this.wait;
      if (this.accumulatedLocationsIdsForRequesting.Any<int>())
      {
        string mainHostUrl = this.hostnameProvider.GetMainHostUrl();
        // For example, ids 5 and 7 queued in one frame give "...&u=5,7".
        string url = mainHostUrl + "xml/locationxml.php?t=objecttype&u=" + string.Join<int>(',', this.accumulatedLocationsIdsForRequesting);
        this.xmlLoader.FetchAsync(url, new Action<XDocument>(this.HandleLocationData), new Action<string>(this.HandleLocationDataError), false, true);
        // Clearing after sending lets later calls start a new batch.
        this.accumulatedLocationsIdsForRequesting.Clear();
      }
      this.isDataRequestForming = false;
    }

    private void HandleLocationDataError(string error)
    {
      this.mainConvergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage();
      this.accumulatedLocationsIdsForRequesting.Clear();
      // Queued handlers are discarded without being called. Clearing the pending ids lets later
      // fetches request them again.
      this.locationIdToHandlersList.Clear();
      this.alreadyRequestedLocationsIds.Clear();
    }

    private void HandleLocationData(XDocument xDocument)
    {
      this.StartCoroutine(this.DelayedParse(xDocument));
    }

    private IEnumerator DelayedParse(XDocument xDocument)
    {
      Task<LocationsDataExtensionRoot> parseTask = XmlSerialization.DeserializeAsync<LocationsDataExtensionRoot>(xDocument.Root);
      // Polls the parse task once per frame until it completes.
      while (!parseTask.IsCompleted)
        yield return null;
      LocationsDataExtensionRoot xml = parseTask.Result;
      foreach (LocationDataExtensionRoot location in xml.Locations)
      {
        // Ids that are absent from the response stay pending, and their handlers stay queued.
        this.alreadyRequestedLocationsIds.Remove(location.LocID);
        this.locationIdToCachedData[location.LocID] = location;
        this.locationIdToHandlersList.TryGetValue(location.LocID, out List<Action<LocationDataExtensionRoot>> handlers);
        if (handlers != null)
        {
          foreach (Action<LocationDataExtensionRoot> handler in handlers)
            handler?.Invoke(location);
          // Clearing the list keeps a later response for this id from calling these handlers a
          // second time.
          handlers.Clear();
        }
      }
    }
  }
}
