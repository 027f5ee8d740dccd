/*
 * Visual part of a hexagon, holding references for its color, editor and history display. Of
 * these, only the renderer and default play-mode color are used by the methods shown.
 * HexagonController sets Cell and calls Initialize and Deinitialize in step with its own
 * lifecycle.
 */
using System;
using VelroLix;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;
using DG.Tweening;

namespace VelroLix
{
    public class HexagonView : MonoBehaviour
    {
        #region DefaultColor

        #region fields

        [SerializeField] private ColorValue _defaultPlayModeColor;
        [SerializeField] private ColorValue _defaultEditorModeValue;
        [SerializeField] private EditingStateReactiveStatefulValue _editingState;

        IDisposable _editingStateCt;

        #endregion

        #endregion

        #region ViscosityColor

        #region fields

        [SerializeField] private ColorValue _viscosity0Color;
        [SerializeField] private ColorValue _viscosity1Color;
        [SerializeField] private ColorValue _viscosity129Color;
        [SerializeField] private IntReactiveStatefulValue _showViscosityOnLocation;
        [SerializeField] private NullableIntValue _viscosityBrush;

        IDisposable _showViscosityCt;

        #endregion

        #endregion

        #region RaceColor

        #region fields

        [SerializeField] private ColorValue _raceColorGnome;
        [SerializeField] private ColorValue _raceColorHuman;
        [SerializeField] private ColorValue _raceColorCommon;
        [SerializeField] private IntReactiveStatefulValue _showRaceOnLocation;
        [SerializeField] private NullableIntValue _raceBrush;

        IDisposable _showRaceCt;

        #endregion

        #endregion

        #region accessablity

        #region fields

        [SerializeField] private ColorValue _accessableColor;
        [SerializeField] private ColorValue _nonaccessableColor;

        #endregion

        #endregion

        #region EditorView

        #region fields

        [SerializeField] private BoolReactiveStatefulValue _isEditor;
        [SerializeField] private GameObject _editorViewPrefab;

        GameObject _editorViewInstance;

        #endregion

        #endregion

        #region Highliter        

        #region fields

        [SerializeField] private Renderer _renderer;

        Material _materialCache;

        #endregion

        #endregion

        #region Other        

        #region fields

        [SerializeField] private LocationEditorObjectsEditInfoReactiveStatefulVelue _objectsClicked;
        [SerializeField] protected NewLocationGraphValue _mapGraph;
        [SerializeField] private MapUpdatePlaybackCellInfoRecordReactiveStatelessValue _mapUpdates;
        [SerializeField] private UnitReactiveStatelessValue _clearHistory;
        [SerializeField] private MapUpdatePlaybackCellInfoRecordListReactiveStatefulValue _currentShowedHistory;

        Renderer _viewRenderer;
        IDisposable _mapUpdatesCt;
        IDisposable _clearHistoryCt;

        #endregion

        #endregion

        #region props

        /// <summary>
        /// Settable only within the assembly; HexagonController assigns it before calling
        /// Initialize.
        /// </summary>
        public NewLocationGraph.Cell Cell { get; internal set; }

        #endregion
        internal void Initialize()
        {
            // This writes to sharedMaterial, the material asset shared by every renderer that uses
            // it. The play-mode color therefore applies to all such hexagons at once, not only to
            // this one.
            _renderer.sharedMaterial.color = _defaultPlayModeColor.Value;
        }

        /// <summary>
        /// Called from HexagonController.Deinitialize; it currently has nothing to undo.
        /// </summary>
        internal void Deinitialize()
        {
        }
    }
}
