/*
 * Shows the current location's title through a string event, with null meaning no title. Set
 * serves a cached title or asks the data extension provider, whose callback caches and publishes
 * it. Clear blanks the title and detaches any pending handler, and a locations reset also runs
 * Clear.
 */
using Prividex.Code.Modules.Locations.DataExtensionProvider.Abstractions;
using Prividex.Code.Modules.Locations.Main.Abstractions;
using UnityEngine;

using static Prividex.Code.Modules.Locations.LocationsConvergenceShortcut.LocationsConvergence;

namespace Prividex.Code.Modules.Locations.Actors
{
  internal class LocationNameplateKostylchik : MonoBehaviour,
                                               ILocationsResetHandler
  {
    [SerializeField]
    private UnityEngine.Events.UnityEvent<string> onLocationTitleChange;

    private ILocationsDataExtensionProvider extensionDataProvider;
    
    private int currentLocationId;
    private System.Collections.Generic.Dictionary<int,string> locationIdToTitle;
    /// <summary>
    /// True while a fetch for currentLocationId awaits its callback, telling Clear whether a
    /// handler must be removed.
    /// </summary>
    private bool isLoading;


    private void Awake()
    {
      locationIdToTitle = new System.Collections.Generic.Dictionary<int,string>();
      // Listeners start blank before any location is set.
      onLocationTitleChange.Invoke(null);
      
      Register(this);
    }

    private void Start()
    {
      // The provider is only fetched here, so Set can only start a fetch after Start has run.
      extensionDataProvider = Ask<ILocationsDataExtensionProvider>();
    }


    public void Set(int locationId)
    {
      if (locationId == currentLocationId)
      {
        return;
      }

      Clear();
      currentLocationId = locationId;
      // Zero means no location, so the title stays null after Clear.
      if (locationId == 0)
      {
        return;
      }

      if (locationIdToTitle.TryGetValue(currentLocationId, out string currentTitle))
      {
        onLocationTitleChange.Invoke(currentTitle);
      }
      else
      {
        isLoading = true;
        extensionDataProvider.FetchDataExtensionForLocation(
          locationId,
          HandleExtensionData,
          true
        );
      }
    }


    private void Clear()
    {
      if (currentLocationId == 0)
      {
        return;
      }
      
      onLocationTitleChange.Invoke(null);
      if (isLoading)
      {
        extensionDataProvider.RemoveHandlerForLocation(currentLocationId, HandleExtensionData);
        isLoading = false;
      }
    }


    private void HandleExtensionData(LocationDataExtensionRoot locationDataExtensionRoot)
    {
      isLoading = false;
      string title = locationDataExtensionRoot.Title;
      // currentLocationId still matches the fetched id, because Clear removes this handler
      // whenever the location changes.
      locationIdToTitle.Add(currentLocationId, title);
      
      onLocationTitleChange.Invoke(title);
    }

    public void HandleLocationsReset()
    {
      Clear();
    }
  }
}
