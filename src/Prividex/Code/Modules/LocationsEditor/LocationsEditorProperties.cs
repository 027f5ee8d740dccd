/*
 * Drives the properties panel of a location editor: it mirrors the selected object's data and the
 * location's cell maps into UI controls through serialized UnityEvents, and writes user edits back
 * into that data. After Awake registers the component with the connector, the connector's handler
 * calls deliver the location data, object type list, actions and action icons, and report
 * selection, deselection and position changes. Only one edit mode is active at a time, and
 * SetEditMode switches between them. Update uses the active mode to turn mouse clicks on grid
 * cells into changes to access cells, viscosity, level or race passability. Each change writes
 * both the data and the matching tilemap, so the view and the data stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.UI.Hints;
using Prividex.Code.Common.Interfaces.UI.YesNoWindow;
using Prividex.Code.Modules.Locations.Commons;
using Prividex.Code.Modules.Locations.Objects.Abstractions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;

namespace Prividex.Code.Modules.LocationsEditor
{
  internal class LocationsEditorProperties : MonoBehaviour, ILocationDataHandler, ILocationsEditorHandler,
    ILocationsObjectsDataExtensionsHandler, IObjectSelectionHandler, ISelectedObjectDeselectionHandler,
    ISelectedObjectPositionChangeHandler, IActionsDatasHandler, IActionsIconsDatasHandler
  {
    [SerializeField] private AbstractConvergence mainConvergence;
    [SerializeField] private LocationsEditorConnector connector;
    [SerializeField] private Camera cameraa;
    [SerializeField] private UnityEvent OnAwake;
    [SerializeField] private UnityEvent OnSelection;
    [SerializeField] private UnityEvent OnDeselection;

    [SerializeField] private UnityEvent<string> OnSetId;
    [SerializeField] private UnityEvent<string> OnSetTypeId;
    [SerializeField] private UnityEvent<string> OnSetSwf;
    [SerializeField] private UnityEvent<string> OnSetTitle;
    [SerializeField] private UnityEvent OnLayersClear;
    [SerializeField] private UnityEvent<List<string>> OnPopulateLayersTitles;
    [SerializeField] private UnityEvent<int> OnSetLayerIndexWithoutNotify;

    [SerializeField] private UnityEvent OnActionsClear;
    [SerializeField] private UnityEvent<List<string>> OnPopulateActionsTitles;
    [SerializeField] private UnityEvent<int> OnSetActionIndexWithoutNotify;

    [SerializeField] private UnityEvent OnActionsIconsClear;
    [SerializeField] private UnityEvent<List<string>> OnPopulateActionsIconsTitles;
    [SerializeField] private UnityEvent<int> OnSetActionIconIndexWithoutNotify;

    [SerializeField] private UnityEvent OnActionIsPresent;
    [SerializeField] private UnityEvent OnActionIsAbsent;

    [SerializeField] private UnityEvent<string> OnSetObjectPositionX;
    [SerializeField] private UnityEvent<string> OnSetObjectPositionY;
    [SerializeField] private UnityEvent<string> OnSetObjectFps;

    [SerializeField] private UnityEvent<bool> OnIsAnimation;
    [SerializeField] private UnityEvent<bool> OnAlwaysShowAnimation;
    [SerializeField] private UnityEvent<bool> OnIsNewRazmap;

    [SerializeField] private Tilemap gridViewTilemap;
    [SerializeField] private TileBase gridTile;
    [SerializeField] private UnityEvent<bool> OnSetGridTilemapVisibility;

    [SerializeField] private UnityEvent OnAccessTypeCustom;
    [SerializeField] private UnityEvent OnAccessTypeAll;
    [SerializeField] private Tilemap accessTilemap;
    [SerializeField] private TileBase accessTile;
    [SerializeField] private UnityEvent<bool> OnSetAccessEditMode;
    [SerializeField] private UnityEvent<bool> OnSetPivotEditMode;

    [SerializeField] private Tilemap viscosityTilemap;
    [SerializeField] private UnityEvent<int> OnSetViscosityBrushIndex;
    [SerializeField] private UnityEvent<bool> OnSetViscosityEditMode;
    [SerializeField] private TileBase[] unsafeViscosityTiles;
    [SerializeField] private TileBase[] safeViscosityTiles;

    [SerializeField] private Tilemap levelTilemap;
    [SerializeField] private UnityEvent<int> OnSetLevelBrushIndex;
    [SerializeField] private UnityEvent<bool> OnSetLevelEditMode;
    [SerializeField] private TileBase[] levelTiles;

    [SerializeField] private Tilemap racePassabilityTilemap;
    [SerializeField] private UnityEvent<int> OnSetRacePassabilityBrushIndex;
    [SerializeField] private UnityEvent<bool> OnSetRacePassabilityEditMode;
    [SerializeField] private TileBase commonRacePassabilityTile;
    [SerializeField] private TileBase humanRacePassabilityTile;
    [SerializeField] private TileBase dwarfRacePassabilityTile;

    [SerializeField] private UnityEvent OnNewObjectsListClear;
    [SerializeField] private UnityEvent<List<string>> OnPopulateNewObjectsList;
    /// <summary>
    /// The selected object's data, or null while nothing is selected; most public setters read it
    /// without a null check, so they rely on a selection existing.
    /// </summary>
    private LocationsObjectData locationsObjectData;

    /// <summary>
    /// Indexed in step with layersTitles: the dropdown index shown to the user is the position in
    /// this array, so both arrays must keep the same order and length.
    /// </summary>
    private LocationsProtocol.RenderingLayers[] layersEnums;
    private string[] layersTitles;

    /// <summary>
    /// Indexed in step with racesPassabilitiesTiles, so one brush index picks both the races
    /// written to a cell and the tile that shows them.
    /// </summary>
    private List<Races>[] racesPassabilitiesValues;
    private TileBase[] racesPassabilitiesTiles;

    private List<LocationsEditorActionData> actionsDatas;
    private List<LocationsEditorActionIconData> actionsIconsDatas;

    /// <summary>
    /// Every tilemap is drawn on the z = 0 plane; the names only mark which tilemap each constant
    /// is used with.
    /// </summary>
    private const int GridTilesZ = 0;
    private const int AccessTilesZ = 0;
    private const int ViscosityTilesZ = 0;
    private const int LevelTilesZ = 0;
    private const int RacePassabilityTilesZ = 0;

    /// <summary>
    /// Guards against re-entry while a brush index event is being raised; see
    /// SetViscosityBrushIndex.
    /// </summary>
    private bool settingViscosityBrushIndex = false;
    private bool settingLevelBrushIndex = false;
    private int viscosityIndex;
    private int levelIndex;

    private LocationData locationData;

    private bool settingRacePassabilityBrushIndex = false;
    private int racePassabilityIndex;

    private bool isEditMode = false;
    private LocationsEditorEditModes currentEditMode;

    private List<LocationsEditorDataExtensionRoot.LocationsObjectType> objectsDataExtensions;

    private int newObjectIndex;

    /// <summary>
    /// The cell whose coordinate hint is currently open, or null when no hint is shown; it lets
    /// Update call ShowHint only when the cursor moves to a different cell.
    /// </summary>
    private Vector2Int? cellHintShownForCell = null;

    [SerializeField]
    private String AllDisplayLayersLabel;

    [SerializeField] private UnityEvent OnDisplayLayersClear;
    [SerializeField] private UnityEvent<List<string>> OnPopulateDisplayLayers;
    [SerializeField] private UnityEvent<int> OnSetDisplayLayerIndex;

    /// <summary>
    /// Holds the strings last sent to the display layer dropdown, so a selected index maps back to
    /// its layer name; entry 0 is always AllDisplayLayersLabel.
    /// </summary>
    private string[] displayLayersArray;


    /// <summary>
    /// Builds the lookup tables, draws a grid tile on every cell of the location, registers with
    /// the connector, and then sends the initial state of every edit-mode toggle and of the grid
    /// visibility, so the UI starts in step with currentEditMode.
    /// </summary>
    private void Awake()
    {
      layersEnums = new LocationsProtocol.RenderingLayers[]
      {
        LocationsProtocol.RenderingLayers.Bottom,
        LocationsProtocol.RenderingLayers.BelowActors,
        LocationsProtocol.RenderingLayers.Actors,
        LocationsProtocol.RenderingLayers.AboveActors,
        LocationsProtocol.RenderingLayers.Top
      };

      layersTitles = new string[]
      {
        "Ниже всего",
        "Ниже актёров",
        "Актёры",
        "Выше актёров",
        "Выше всего"
      };

      racesPassabilitiesValues = new List<Races>[]
      {
        new () {Races.Human, Races.Dwarf},
        new () {Races.Human},
        new () {Races.Dwarf},
      };

      // Tiles are read from serialized fields here, so they must be assigned in the Inspector
      // before Awake runs.
      racesPassabilitiesTiles = new TileBase[]
      {
        commonRacePassabilityTile,
        humanRacePassabilityTile,
        dwarfRacePassabilityTile
      };

      OnActionsClear.Invoke();

      gridViewTilemap.ClearAllTiles();
      accessTilemap.ClearAllTiles();
      viscosityTilemap.ClearAllTiles();
      levelTilemap.ClearAllTiles();
      racePassabilityTilemap.ClearAllTiles();

      // The grid tilemap is filled once for every cell of the location; later calls only show or
      // hide it.
      for (int x = 0; x < LocationsConstants.CellsPerLocation.x; x++)
      {
        for (int y = 0; y < LocationsConstants.CellsPerLocation.y; y++)
        {
          gridViewTilemap.SetTile(new Vector3Int(x, y, GridTilesZ), gridTile);
        }
      }

      // Registering makes this component reachable through the connector, and the connector then
      // delivers data to the handler interfaces this class implements.
      connector.RegisterHandler(this);

      OnSetAccessEditMode.Invoke(currentEditMode == LocationsEditorEditModes.Access);
      OnSetPivotEditMode.Invoke(currentEditMode == LocationsEditorEditModes.Pivot);
      OnSetViscosityEditMode.Invoke(currentEditMode == LocationsEditorEditModes.Viscosity);
      OnSetLevelEditMode.Invoke(currentEditMode == LocationsEditorEditModes.Level);
      OnSetRacePassabilityEditMode.Invoke(currentEditMode == LocationsEditorEditModes.RacePassability);
      UpdateGridViewVisibility();


      OnAwake.Invoke();
    }

    /// <summary>
    /// Draws the viscosity, level and race passability tilemaps from the location's cell maps and
    /// keeps a reference to the data, so later brush and fill edits write into the same
    /// dictionaries.
    /// </summary>
    public void HandleLocationData(LocationData locationData)
    {
      this.locationData = locationData;

      foreach (var (cell, viscosityValue) in locationData.CellInLocationToViscosity)
      {
        // The safety flag picks which tile set to use, and the viscosity value is the index into
        // it; for example, a value of 2 with safety false draws unsafeViscosityTiles[2].
        bool isSafe = locationData.CellInLocationToSafety[cell];
        viscosityTilemap.SetTile(new Vector3Int(cell.x, cell.y, ViscosityTilesZ),
          isSafe
            ? safeViscosityTiles[viscosityValue]
            : unsafeViscosityTiles[viscosityValue]);
      }

      foreach (var (cell, levelValue) in locationData.CellInLocationToLevel)
      {
        levelTilemap.SetTile(new Vector3Int(cell.x, cell.y, LevelTilesZ),
          levelTiles[levelValue]);
      }

      // The race set is reduced to one of three tiles: both races, human only, or dwarf only. A
      // cell that allows neither race gets no tile at all.
      foreach (var (cell, allowedRaces) in locationData.CellInLocationToAllowedRaces)
      {
        bool containsHumanRace = allowedRaces.Contains(Races.Human);
        bool containsDwarfRace = allowedRaces.Contains(Races.Dwarf);

        if (containsHumanRace && containsDwarfRace)
        {
          racePassabilityTilemap.SetTile(new Vector3Int(cell.x, cell.y, RacePassabilityTilesZ),
            commonRacePassabilityTile);
        }
        else if (containsHumanRace)
        {
          racePassabilityTilemap.SetTile(new Vector3Int(cell.x, cell.y, RacePassabilityTilesZ),
            humanRacePassabilityTile);
        }
        else if (containsDwarfRace)
        {
          racePassabilityTilemap.SetTile(new Vector3Int(cell.x, cell.y, RacePassabilityTilesZ),
            dwarfRacePassabilityTile);
        }
      }
    }

    /// <summary>
    /// Receives the list of placeable object types and fills two dropdowns from it: the new-object
    /// list and the display layer filter. When the list is empty, both controls are cleared and
    /// left empty, and displayLayersArray keeps its previous contents.
    /// </summary>
    public void HandleLocationsObjectsDataExtensions(
      List<LocationsEditorDataExtensionRoot.LocationsObjectType> datas)
    {
      objectsDataExtensions = datas;
      OnNewObjectsListClear.Invoke();

      OnDisplayLayersClear.Invoke();

      if (objectsDataExtensions.Count > 0)
      {
        // Each entry reads as "TypeId, Hit_area: Title". The order matches objectsDataExtensions,
        // so AddObject can use the dropdown index directly.
        OnPopulateNewObjectsList.Invoke(objectsDataExtensions
          .Select(extension =>
            $"{extension.TypeId}, {extension.Hit_area.ToString()}: {extension.Title}")
          .ToList());

        // The "all" label comes first, followed by each distinct layer name in sorted order. For
        // example, layers B, A, B give [All, A, B].
        List<string> displayLayers = new List<string> {AllDisplayLayersLabel};
        displayLayers.AddRange(objectsDataExtensions.Select(extension => extension.EditorDisplayLayer)
          .Distinct()
          .OrderBy(layer => layer));

        displayLayersArray = displayLayers.ToArray();
        OnPopulateDisplayLayers.Invoke(displayLayers);
        // Selecting index 0 resets the filter to the "all" entry.
        OnSetDisplayLayerIndex.Invoke(0);
      }
    }

    public void SetDisplayLayerVisibility(int index)
    {
      InnerUpdateDisplayLayersRelatedVisibility(index);
    }

    /// <summary>
    /// Maps a dropdown index back to its layer name. If the "all" label is chosen, the connector
    /// receives null instead of a layer name; for example, with [All, A, B], index 2 passes "B".
    /// </summary>
    private void InnerUpdateDisplayLayersRelatedVisibility(int index)
    {
      var selectedDisplayLayer = displayLayersArray[index];
      connector.ChangeDisplayLayer(
        selectedDisplayLayer == AllDisplayLayersLabel ? null : selectedDisplayLayer);
    }

    /// <summary>
    /// Stores the action list. Dropdown indices map into this list in order, and ChangeActionIndex
    /// treats index 0 as the "no action" entry.
    /// </summary>
    public void HandleActionsDatas(List<LocationsEditorActionData> actionsDatas)
    {
      this.actionsDatas = actionsDatas;
      OnActionsClear.Invoke();
      OnPopulateActionsTitles.Invoke(this.actionsDatas.Select(data => data.Name).ToList());
    }

    public void HandleActionsIconsDatas(List<LocationsEditorActionIconData> actionsIconsDatas)
    {
      this.actionsIconsDatas = actionsIconsDatas;
      OnActionsIconsClear.Invoke();
      OnPopulateActionsIconsTitles.Invoke(actionsIconsDatas.Select(data => data.Label).ToList());
    }

    /// <summary>
    /// Copies the selected object's fields into the panel. The layer dropdown index is the position
    /// of the object's layer in layersEnums. A missing type shows "NoType", and Hit_area is padded
    /// to eight digits, so 1234 becomes "00001234".
    /// </summary>
    public void HandleObjectSelection(ILocationsObject locationsObject)
    {
      locationsObjectData = locationsObject.LocationsObjectData;
      OnSelection.Invoke();
      OnSetId.Invoke(locationsObjectData.Id.ToString());
      OnSetTypeId.Invoke(locationsObjectData.TypeId.ToString());
      var locationsObjectTypeData = locationsObject.LocationsObjectTypeData;
      OnSetSwf.Invoke(locationsObjectTypeData?.Hit_area.ToString("D8") ?? "NoType");
      OnSetTitle.Invoke(locationsObjectTypeData?.Title ?? "NoType");
      OnLayersClear.Invoke();
      OnPopulateLayersTitles.Invoke(layersTitles.ToList());
      var currentLayerIndex = layersEnums.ToList().IndexOf(locationsObjectData.Layer);
      OnSetLayerIndexWithoutNotify.Invoke(currentLayerIndex);

      OnAlwaysShowAnimation.Invoke(locationsObjectData.AlwaysShowAnimation);
      OnIsAnimation.Invoke(locationsObjectData.IsConsideredAnimation);
      OnIsNewRazmap.Invoke(locationsObjectData.RazmapType == LocationsObjectData.RazmapTypes.NewRazmap);

      // The action is refreshed before the access cells. Both may leave Access edit mode, because
      // access cells are only editable while an action is set.
      UpdateActionStuff();
      UpdateActionIconStuff();
      UpdateAccessRelatedStuff();
      UpdatePosition();
      UpdateFps();
    }

    /// <summary>
    /// Finds where the object's action id sits in actionsDatas and selects that entry without
    /// notifying. An ActionId of 0 counts as no action: it hides the action-dependent controls and
    /// leaves Access mode.
    /// </summary>
    private void UpdateActionStuff()
    {
      var currentActionId = locationsObjectData.ActionId;
      var currentActionData = actionsDatas.Find(data => data.Id == currentActionId);
      var currentActionIndex = actionsDatas.IndexOf(currentActionData);
      OnSetActionIndexWithoutNotify.Invoke(currentActionIndex);

      if (locationsObjectData.ActionId == 0)
      {
        OnActionIsAbsent.Invoke();
        if (currentEditMode == LocationsEditorEditModes.Access)
          ToggleAccessEditMode();
      }
      else
      {
        OnActionIsPresent.Invoke();
      }
    }

    /// <summary>
    /// Finds where the object's action icon id sits in actionsIconsDatas and selects that entry
    /// without notifying.
    /// </summary>
    private void UpdateActionIconStuff()
    {
      var currentActionIconId = locationsObjectData.ActionIconId;
      var currentActionIconData =
        actionsIconsDatas.Find(data => data.Id == currentActionIconId);
      var currentActionIconIndex = actionsIconsDatas.IndexOf(currentActionIconData);
      OnSetActionIconIndexWithoutNotify.Invoke(currentActionIconIndex);
    }

    /// <summary>
    /// The selection is cleared before the access view is refreshed, so UpdateAccessRelatedStuff
    /// takes its null branch: it empties the access tilemap and leaves Access mode.
    /// </summary>
    public void HandleSelectedObjectDeselection()
    {
      locationsObjectData = null;
      OnDeselection.Invoke();
      UpdateAccessRelatedStuff();
    }

    /// <summary>
    /// Switches between Access and None. The toggle's state is sent again afterwards, so the
    /// control matches currentEditMode even when SetEditMode returned early.
    /// </summary>
    public void ToggleAccessEditMode()
    {
      SetEditMode(currentEditMode == LocationsEditorEditModes.Access
        ? LocationsEditorEditModes.None
        : LocationsEditorEditModes.Access);
      OnSetAccessEditMode.Invoke(currentEditMode == LocationsEditorEditModes.Access);
    }

    public void TogglePivotEditMode()
    {
      SetEditMode(currentEditMode == LocationsEditorEditModes.Pivot
        ? LocationsEditorEditModes.None
        : LocationsEditorEditModes.Pivot);
      OnSetPivotEditMode.Invoke(currentEditMode == LocationsEditorEditModes.Pivot);
    }

    /// <summary>
    /// Turns off the event of the mode being left, turns on the event of the mode being entered,
    /// stores the new mode, tells every IEditModeStateChangeHandler the connector returns, and
    /// refreshes the grid visibility. Switching to the current mode does nothing.
    /// </summary>
    private void SetEditMode(LocationsEditorEditModes newEditMode)
    {
      if (newEditMode == currentEditMode)
        return;
      switch (currentEditMode)
      {
        case LocationsEditorEditModes.Access:
        {
          OnSetAccessEditMode.Invoke(false);
          break;
        }

        case LocationsEditorEditModes.Viscosity:
        {
          OnSetViscosityEditMode.Invoke(false);
          break;
        }
        case LocationsEditorEditModes.Level:
        {
          OnSetLevelEditMode.Invoke(false);
          break;
        }
        case LocationsEditorEditModes.RacePassability:
        {
          OnSetRacePassabilityEditMode.Invoke(false);
          break;
        }
        case LocationsEditorEditModes.Pivot:
        {
          OnSetPivotEditMode.Invoke(false);
          break;
        }
      }

      if (newEditMode != LocationsEditorEditModes.None)
      {
        switch (newEditMode)
        {
          case LocationsEditorEditModes.Access:
          {
            OnSetAccessEditMode.Invoke(true);
            break;
          }

          case LocationsEditorEditModes.Viscosity:
          {
            OnSetViscosityEditMode.Invoke(true);
            break;
          }
          case LocationsEditorEditModes.Level:
          {
            OnSetLevelEditMode.Invoke(true);
            break;
          }
          case LocationsEditorEditModes.RacePassability:
          {
            OnSetRacePassabilityEditMode.Invoke(true);
            break;
          }
          case LocationsEditorEditModes.Pivot:
          {
            OnSetPivotEditMode.Invoke(true);
            break;
          }
        }
      }

      currentEditMode = newEditMode;
      connector.GetHandlers<IEditModeStateChangeHandler>()
        .ForEach(handler => { handler.HandleEditModeStateChange(currentEditMode); });

      UpdateGridViewVisibility();
    }

    /// <summary>
    /// The grid is shown in every edit mode except None and Pivot.
    /// </summary>
    private void UpdateGridViewVisibility()
    {
      OnSetGridTilemapVisibility.Invoke(currentEditMode != LocationsEditorEditModes.None &&
                                        currentEditMode != LocationsEditorEditModes.Pivot);
    }

    /// <summary>
    /// Redraws the access tilemap from scratch. Drawn access cells and the "custom" state appear
    /// only when the object has an action and at least one access cell; otherwise the panel shows
    /// "all". With no selection, Access mode is left.
    /// </summary>
    private void UpdateAccessRelatedStuff()
    {
      accessTilemap.ClearAllTiles();
      if (locationsObjectData == null)
      {
        if (currentEditMode == LocationsEditorEditModes.Access)
          ToggleAccessEditMode();
      }
      else
      {
        if (locationsObjectData.ActionId != 0 && locationsObjectData.AccessCells.Count > 0)
        {
          var accessCells = locationsObjectData.AccessCells;
          foreach (var cell in accessCells)
          {
            var vector3Int = new Vector3Int(cell.x, cell.y, AccessTilesZ);
            accessTilemap.SetTile(vector3Int, accessTile);
          }

          OnAccessTypeCustom.Invoke();
        }
        else
        {
          OnAccessTypeAll.Invoke();
        }
      }
    }

    /// <summary>
    /// With existing access cells, clearing waits for the user to confirm in the dialog, and
    /// declining leaves the cells as they are. Without cells, it clears and refreshes at once.
    /// </summary>
    public void SetAccessTypeToAll()
    {
      if (locationsObjectData.AccessCells?.Count > 0)
      {
        mainConvergence.Ask<IYesNoWindow>().Show(
          "Выставленные точки доступа для данного объекта будут удалены.", "Ок", "О, нет!", () =>
          {
            locationsObjectData.AccessCells.Clear();
            UpdateAccessRelatedStuff();
          });
      }
      else
      {
        locationsObjectData.AccessCells.Clear();
        UpdateAccessRelatedStuff();
      }
    }

    /// <summary>
    /// These setters write the value into the selected object's data, then send the same value back
    /// so the toggle shows the stored state.
    /// </summary>
    public void SetIsAnimation(bool value)
    {
      locationsObjectData.IsConsideredAnimation = value;
      OnIsAnimation.Invoke(value);
    }

    public void SetIsNewRazmap(bool value)
    {
      locationsObjectData.RazmapType =
        value ? LocationsObjectData.RazmapTypes.NewRazmap : LocationsObjectData.RazmapTypes.LegacyRazmap;
      OnIsNewRazmap.Invoke(value);
    }

    public void SetAlwaysShowAnimation(bool value)
    {
      locationsObjectData.AlwaysShowAnimation = value;
      OnAlwaysShowAnimation.Invoke(value);
    }

    private void UpdatePosition()
    {
      OnSetObjectPositionX.Invoke(locationsObjectData.WorldRelativePosition.x.ToString());
      OnSetObjectPositionY.Invoke(locationsObjectData.WorldRelativePosition.y.ToString());
    }

    private void UpdateFps()
    {
      OnSetObjectFps.Invoke(locationsObjectData.Fps.ToString());
    }


    /// <summary>
    /// The dropdown index picks the layer from layersEnums. The connector is then told, so the
    /// selected object's rendering follows the new layer.
    /// </summary>
    public void ChangeLayerIndex(int newIndex)
    {
      locationsObjectData.Layer = layersEnums[newIndex];
      OnSetLayerIndexWithoutNotify.Invoke(newIndex);
      connector.UpdateSelectedObjectLayer();
    }

    public void ChangeActionIconIndex(int newIndex)
    {
      locationsObjectData.ActionIconId = actionsIconsDatas[newIndex].Id;
      UpdateActionIconStuff();
    }

    /// <summary>
    /// Index 0 is the "no action" entry (noneTypeId is compared with the dropdown index, not with
    /// an action id). Choosing it while access cells exist asks for confirmation first. Confirming
    /// clears the cells, leaves Access mode and calls
    /// KostylSetSelectedLocationsObjectIdToRegularId. Declining calls UpdateActionStuff, which
    /// moves the dropdown back to the stored action.
    /// </summary>
    public void ChangeActionIndex(int newIndex)
    {
      const int noneTypeId = 0;
      if (newIndex == noneTypeId && locationsObjectData.AccessCells.Count > 0)
      {
        mainConvergence.Ask<IYesNoWindow>().Show(
          "Выставленные точки доступа для данного объекта будут удалены.", "Ок", "О, нет!",
          () =>
          {
            locationsObjectData.ActionId = actionsDatas[newIndex].Id;

            locationsObjectData.AccessCells.Clear();
            if (currentEditMode == LocationsEditorEditModes.Access)
              ToggleAccessEditMode();
            connector.KostylSetSelectedLocationsObjectIdToRegularId();

            UpdateAccessRelatedStuff();
            UpdateActionStuff();
          }, UpdateActionStuff);
      }
      else
      {
        // Without a dialog, the action is stored at once. Index 0 takes the same clearing path as
        // confirming above, and any other index calls KostylSetSelectedLocationsObjectIdToTypeId.
        locationsObjectData.ActionId = actionsDatas[newIndex].Id;
        if (newIndex == noneTypeId)
        {
          locationsObjectData.AccessCells.Clear();
          if (currentEditMode == LocationsEditorEditModes.Access)
            ToggleAccessEditMode();
          connector.KostylSetSelectedLocationsObjectIdToRegularId();
        }
        else
        {
          connector.KostylSetSelectedLocationsObjectIdToTypeId();
        }

        UpdateAccessRelatedStuff();
        UpdateActionStuff();
      }
    }

    /// <summary>
    /// Refreshes only the position fields; the position itself is read from locationsObjectData.
    /// </summary>
    public void HandleSelectedObjectPositionChange()
    {
      UpdatePosition();
    }

    /// <summary>
    /// Text that does not parse as an integer is ignored. The other axis keeps its current value,
    /// so typing "12" into X moves the object to (12, current y).
    /// </summary>
    public void HandleInputPositionChangeX(string x)
    {
      var success = int.TryParse(x, out int intValue);
      if (success)
      {
        connector.MoveSelectedObject(new Vector2Int(intValue, locationsObjectData.WorldRelativePosition.y));
      }
    }

    public void HandleInputPositionChangeY(string y)
    {
      var success = int.TryParse(y, out int intValue);
      if (success)
      {
        connector.MoveSelectedObject(new Vector2Int(locationsObjectData.WorldRelativePosition.x, intValue));
      }
    }

    /// <summary>
    /// Non-integer text is ignored; valid input goes to the connector and is not written directly
    /// here.
    /// </summary>
    public void HandleInputFpsChange(string fpsString)
    {
      var success = int.TryParse(fpsString, out int intValue);
      if (success)
      {
        connector.SetSelectedObjectFps(intValue);
      }
    }

    /// <summary>
    /// Stores the brush index and sends it to the UI. The flag makes the method throw if that event
    /// leads straight back into this setter, for example through a control that notifies on change.
    /// </summary>
    public void SetViscosityBrushIndex(int index)
    {
      if (settingViscosityBrushIndex)
      {
        throw new Exception(
          "Viscosity brush index setting is already underway, sorry. " +
          "This is probably caused by setting a control WITH notify.");
      }

      settingViscosityBrushIndex = true;
      viscosityIndex = index;
      OnSetViscosityBrushIndex.Invoke(index);
      settingViscosityBrushIndex = false;
    }

    /// <summary>
    /// Shift is read when the fill is requested, before the dialog opens. After confirmation, every
    /// cell number is converted to a cell, both its safety and viscosity are overwritten, and its
    /// tile is redrawn.
    /// </summary>
    public void FillViscosity()
    {
      bool safe = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
      mainConvergence.Ask<IYesNoWindow>().Show(
        $"Залить всё {(safe ? "*безопасной* " : "")}вязкостью {viscosityIndex}?", "Да", "О, нет!", () =>
        {
          for (int cellNumber = 0; cellNumber < LocationsConstants.CellsPerLocationCount; cellNumber++)
          {
            var cell = LocationsUtils.CellNumberToCellInLocation(cellNumber);
            locationData.CellInLocationToSafety[cell] = safe;
            // The brush index is narrowed to a byte, so it must stay within the range of the
            // viscosity tile arrays.
            locationData.CellInLocationToViscosity[cell] = (byte) viscosityIndex;

            viscosityTilemap.SetTile(new Vector3Int(cell.x, cell.y, ViscosityTilesZ),
              safe
                ? safeViscosityTiles[viscosityIndex]
                : unsafeViscosityTiles[viscosityIndex]);
          }
        });
    }

    /// <summary>
    /// Uses the same re-entry guard as SetViscosityBrushIndex.
    /// </summary>
    public void SetLevelBrushIndex(int index)
    {
      if (settingLevelBrushIndex)
      {
        throw new Exception(
          "Level brush index setting is already underway, sorry. " +
          "This is probably caused by setting a control WITH notify.");
      }

      settingLevelBrushIndex = true;
      levelIndex = index;
      OnSetLevelBrushIndex.Invoke(index);
      settingLevelBrushIndex = false;
    }

    /// <summary>
    /// After confirmation, every cell of the location gets the current level brush index, and its
    /// tile is taken from levelTiles at that index.
    /// </summary>
    public void FillLevel()
    {
      mainConvergence.Ask<IYesNoWindow>().Show(
        $"Залить всё минимальным уровнем {levelIndex}?", "Да", "О, нет!", () =>
        {
          for (int cellNumber = 0; cellNumber < LocationsConstants.CellsPerLocationCount; cellNumber++)
          {
            var cell = LocationsUtils.CellNumberToCellInLocation(cellNumber);
            locationData.CellInLocationToLevel[cell] = (byte) levelIndex;

            levelTilemap.SetTile(new Vector3Int(cell.x, cell.y, LevelTilesZ), levelTiles[levelIndex]);
          }
        });
    }

    /// <summary>
    /// Same toggle pattern as ToggleAccessEditMode, for the Viscosity mode.
    /// </summary>
    public void ToggleViscosityEditMode()
    {
      SetEditMode(currentEditMode == LocationsEditorEditModes.Viscosity
        ? LocationsEditorEditModes.None
        : LocationsEditorEditModes.Viscosity);
      OnSetViscosityEditMode.Invoke(currentEditMode == LocationsEditorEditModes.Viscosity);
    }

    public void ToggleLevelEditMode()
    {
      SetEditMode(currentEditMode == LocationsEditorEditModes.Level
        ? LocationsEditorEditModes.None
        : LocationsEditorEditModes.Level);
      OnSetLevelEditMode.Invoke(currentEditMode == LocationsEditorEditModes.Level);
    }

    /// <summary>
    /// Uses the same re-entry guard. The index selects both the race list and the tile from the
    /// parallel tables built in Awake.
    /// </summary>
    public void SetRacePassabilityBrushIndex(int index)
    {
      if (settingRacePassabilityBrushIndex)
      {
        throw new Exception(
          "Race Passability brush index setting is already underway, sorry. " +
          "This is probably caused by setting a control WITH notify.");
      }

      settingRacePassabilityBrushIndex = true;
      racePassabilityIndex = index;
      OnSetRacePassabilityBrushIndex.Invoke(index);
      settingRacePassabilityBrushIndex = false;
    }

    public void ToggleRacePassabilityEditMode()
    {
      SetEditMode(currentEditMode == LocationsEditorEditModes.RacePassability
        ? LocationsEditorEditModes.None
        : LocationsEditorEditModes.RacePassability);
      OnSetRacePassabilityEditMode.Invoke(currentEditMode == LocationsEditorEditModes.RacePassability);
    }

    /// <summary>
    /// Each frame, shows a hint with the coordinates and cell number of the cell under the cursor,
    /// and applies a left click to that cell according to the edit mode. If the pointer is over UI
    /// or no mode is active, it only closes an open hint.
    /// </summary>
    private void Update()
    {
      if (EventSystem.current.IsPointerOverGameObject())
      {
        if (cellHintShownForCell.HasValue)
        {
          mainConvergence.Ask<ISimpleHintManager>().CloseHint();
          cellHintShownForCell = null;
        }

        return;
      }

      if (currentEditMode == LocationsEditorEditModes.None)
      {
        if (cellHintShownForCell.HasValue)
        {
          mainConvergence.Ask<ISimpleHintManager>().CloseHint();
          cellHintShownForCell = null;
        }

        return;
      }

      Vector3 mousePosition = Input.mousePosition;
      Vector3 mousePositionInWorld = cameraa.ScreenToWorldPoint(mousePosition);
      // The mouse is mapped to a cell through accessTilemap's grid, and that cell is used for
      // every mode. Casting to Vector2Int drops the z coordinate.
      Vector3Int cellPositionInGrid = accessTilemap.WorldToCell(mousePositionInWorld);
      Vector2Int triggeredCell = (Vector2Int) cellPositionInGrid;
      if (triggeredCell.x >= 0 && triggeredCell.x < LocationsConstants.CellsPerLocation.x && triggeredCell.y >= 0 &&
          triggeredCell.y < LocationsConstants.CellsPerLocation.y)
      {
        // The hint is reopened only when the cell changes, not on every frame the cursor stays on
        // the same cell.
        if (!(cellHintShownForCell.HasValue && cellHintShownForCell == triggeredCell))
        {
          mainConvergence.Ask<ISimpleHintManager>().ShowHint(
            $"({triggeredCell.x},{triggeredCell.y}) - {LocationsUtils.CellInLocationToCellNumber(triggeredCell)}");
          cellHintShownForCell = triggeredCell;
        }
      }
      else
      {
        if (cellHintShownForCell.HasValue)
        {
          mainConvergence.Ask<ISimpleHintManager>().CloseHint();
          cellHintShownForCell = null;
        }
      }


      if (Input.GetMouseButtonDown(0))
      {
        // Clicks outside the location's cell range are ignored.
        if (triggeredCell.x < 0 || triggeredCell.x >= LocationsConstants.CellsPerLocation.x || triggeredCell.y < 0 ||
            triggeredCell.y >= LocationsConstants.CellsPerLocation.y)
        {
          return;
        }

        switch (currentEditMode)
        {
          case LocationsEditorEditModes.Access:
          {
            // Clicking toggles the cell: if Remove finds the cell it is taken out, and otherwise
            // the cell is added.
            if (!locationsObjectData.AccessCells.Remove(triggeredCell))
              locationsObjectData.AccessCells.Add(triggeredCell);

            UpdateAccessRelatedStuff();
            break;
          }
          case LocationsEditorEditModes.Viscosity:
            // Holding Shift while clicking paints the cell as safe.
            bool safetyIsSafe = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            locationData.CellInLocationToSafety[triggeredCell] = safetyIsSafe;
            locationData.CellInLocationToViscosity[triggeredCell] = (byte) viscosityIndex;
            viscosityTilemap.SetTile(new Vector3Int(triggeredCell.x, triggeredCell.y, ViscosityTilesZ),
              safetyIsSafe
                ? safeViscosityTiles[viscosityIndex]
                : unsafeViscosityTiles[viscosityIndex]);
            break;
          case LocationsEditorEditModes.Level:
            locationData.CellInLocationToLevel[triggeredCell] = (byte) levelIndex;
            levelTilemap.SetTile(new Vector3Int(triggeredCell.x, triggeredCell.y, LevelTilesZ),
              levelTiles[levelIndex]);
            break;
          case LocationsEditorEditModes.RacePassability:
            // The cell is given the list object from racesPassabilitiesValues itself, so every
            // cell painted with the same brush refers to the same list instance.
            locationData.CellInLocationToAllowedRaces[triggeredCell] =
              racesPassabilitiesValues[racePassabilityIndex];
            racePassabilityTilemap.SetTile(new Vector3Int(triggeredCell.x, triggeredCell.y, RacePassabilityTilesZ),
              racesPassabilitiesTiles[racePassabilityIndex]);
            break;
        }
      }
    }

    /// <summary>
    /// Stores the new-object dropdown index; AddObject uses it as an index into
    /// objectsDataExtensions.
    /// </summary>
    public void SetNewObjectIndex(int index)
    {
      newObjectIndex = index;
    }

    public void AddObject()
    {
      connector.AddObject(objectsDataExtensions[newObjectIndex].TypeId);
    }

    /// <summary>
    /// The object id is read when the user confirms, not when the delete button is pressed.
    /// </summary>
    public void DeleteSelectedObject()
    {
      mainConvergence.Ask<IYesNoWindow>().Show(
        "Выбранный объект будет удалён!", "Ок", "О, нет!", () =>
        {
          connector.DeleteObject(locationsObjectData.Id);
        });
    }

    public void ToggleObjectsBounds()
    {
      connector.ToggleObjectsBounds();
    }
  }
}
