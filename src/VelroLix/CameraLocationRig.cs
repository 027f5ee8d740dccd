/*
 * Keeps the map grid layers aligned with the main camera. Initialize publishes the rig,
 * initializes the layers and subscribes to screen resolution and hero map offset. Resolution
 * changes rescale the grids so that one unit maps to one screen pixel and centre the rendering
 * rect on the map area. Hero offset changes shift every layer the opposite way. Each frame the rig
 * copies the camera pose and pushes each layer to its scaled Z, but only between Initialize and
 * Deinitialize.
 */
using UnityEngine;
using System;
using UniRx;

namespace VelroLix
{
    public sealed class CameraLocationRig : FastUpdatableMonoBehaviour, ISingleResponsibilityService
    {
        [SerializeField, Range(1f, 1000f)] private float _gridsZDistanceMultiplier = 2f;
        private Camera _camera;
        [SerializeField] private Vector2IntReactiveStatefulValue _screenResolution;
        [SerializeField] private RectValue    _mapArea;
        [SerializeField] private Vector3ReactiveStatefulValue _heroMapOffset;
        [SerializeField] private Transform    _gridsScale;
        [SerializeField] private Transform    _renderingRectOffset;
        [SerializeField] private GridWrapperZPair[] _layers;
        [SerializeField] private bool         _verbose;
        [SerializeField] private BoolValue    _verboseValue;
        [SerializeField] private CameraLocationRigValue _sahredData;

        private IDisposable _screenResolutionCT;
        private IDisposable _heroMapOffsetCT;

        private float _xScaleCoefficient;
        private float _yScaleCoefficient;

        private bool _updating;

        /// <summary>
        /// Index follows the serialized _layers order.
        /// </summary>
        public Transform GetGrid(int index) => _layers[index].GridWrapper.GetGridTransform();

        public void Initialize(Action callback = null, params object[] arguments)
        {
            _sahredData.Publish(this);
            _camera = Camera.main;

            for (int i = 0; i < _layers.Length; i++) _layers[i].GridWrapper.Initialize();

            // A zero resolution is filtered out, so the divisions by resolution in
            // onScreenResolutionChange never see zero.
            _screenResolutionCT = _screenResolution.ReactiveValue
                .Where(vector => vector != default(Vector2Int))
                .Subscribe(onScreenResolutionChange);
            _heroMapOffsetCT = _heroMapOffset.ReactiveValue.Subscribe(onHeroMapOffsetChange);

            // Gates FastUpdate, so _camera is only used after Initialize has cached it.
            _updating = true;

            if (_verbose || _verboseValue.Value) Debug.LogError("CameraLocationRig initialized.");
            callback?.Invoke();
        }

        public void Deinitialize(Action callback = null, params object[] arguments)
        {
            for (int i = 0; i < _layers.Length; i++) _layers[i].GridWrapper.Deinitialize();

            _updating = false;

            _screenResolutionCT?.Dispose();
            _screenResolutionCT = null;

            _heroMapOffsetCT?.Dispose();
            _heroMapOffsetCT = null;

            if (_verbose || _verboseValue.Value) Debug.LogError("CameraLocationRig deinitialized.");
            callback?.Invoke();
        }

        public void Responsibility(Action callback = null, params object[] arguments)
        {
            callback?.Invoke();
        }

        private void onHeroMapOffsetChange(Vector3 newOffset)
        {
            // Layers move opposite to the hero's offset so the hero stays in place on screen.
            Vector3 additionalOffset = -newOffset;
            for (int i = 0; i < _layers.Length; i++) _layers[i].GridWrapper.SetPosition(additionalOffset);
        }

        protected sealed override void FastUpdate()
        {
            if (!_updating) return;
            transform.position = _camera.transform.position;
            transform.localRotation = _camera.transform.localRotation;

            // Example: a multiplier of 2 and a layer Z of 3 give a layer depth of 3 × 10 = 30.
            float gridsZDistanceMultiplierAbs = _gridsZDistanceMultiplier * 5f;
            for (int i = 0; i < _layers.Length; i++) _layers[i].GridWrapper.SetZ(_layers[i].Z * gridsZDistanceMultiplierAbs);
        }

        private void onScreenResolutionChange(Vector2Int resolution)
        {
            // World units per pixel vertically. Example: orthographicSize 5 at 1080 pixels high
            // gives 10 / 1080 ≈ 0.00926.
            _yScaleCoefficient = _camera.orthographicSize * 2f / resolution.y;

            float screenWidth = _camera.orthographicSize * 2f * ((float)resolution.x / (float)resolution.y);
            // This reduces to the same value as the y coefficient, so the grids scale uniformly.
            _xScaleCoefficient = screenWidth / resolution.x;

            _gridsScale.localScale = new Vector3(_xScaleCoefficient, _yScaleCoefficient, _xScaleCoefficient);

            Rect rect = _mapArea.Value;
            // Map rect centre minus screen centre. This uses the stored resolution value, not the
            // parameter. Example: rect (100, 0, 800, 600) on 1920×1080 gives (-460, -240, 0).
            Vector3 offset = new Vector3(rect.xMin + (rect.width / 2f) - _screenResolution.Value.x / 2f, rect.yMin + (rect.height / 2f) - _screenResolution.Value.y / 2f, 0f);
            _renderingRectOffset.localPosition = offset;
        }
    }
}
