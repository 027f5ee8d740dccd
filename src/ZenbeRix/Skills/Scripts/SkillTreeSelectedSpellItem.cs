/*
 * Shows one selected-spell cell whose icon can be dragged. UpdateView stores the spell and flags
 * and, once Start has fetched the texture factory, sets the background, add button and inactive
 * layer and loads the level icon asynchronously. A press on a filled cell detaches the icon.
 * Update then drags it and, on release, reports a quick click, each cell under the pointer and a
 * drop outside GroupArea through the public callbacks.
 */
using System;
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.TexturesFactory;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenbeRix.Skills.Scripts
{
    public class SkillTreeSelectedSpellItem : ConvergedMonoBehaviour, IPointerDownHandler
    {
        [SerializeField]
        private Button _addButton;
        [SerializeField]
        private Image _bg;
        [SerializeField]
        private Image _icon;
        [SerializeField] 
        private GameObject _inactiveLayer;

        [SerializeField]
        private Sprite _mainSprite;
        [SerializeField] 
        private Sprite _lockedSprite;
        [SerializeField]
        private Sprite _addNewSprite;
        
        [SerializeField]
        private Button _cursorButton;

        public Transform DragTransform { get; set; }
        public GameObject GroupArea { get; set; }
        public float WindowScale { get; set; }

        public Action<SkillTreeSelectedSpellItem, Spell, bool> OnSpellButtonClick;
        public Action OnAddButtonClick;
        public Action<SkillTreeSelectedSpellItem, SkillTreeSelectedSpellItem> OnMoveToAnotherCell;
        public Action<bool> OnDragStateChanged;

        private ITexturesFactory _texturesFactory;
        private string _baseUrl;
        private Spell _model;
        private bool _locked;
        private bool _add;
        private bool isStarted;

        /// <summary>
        /// Replays a call to UpdateView made before Start, but only when that call passed a
        /// non-empty base URL.
        /// </summary>
        private void Start()
        {
            _texturesFactory = Convergence.Ask<ITexturesFactory>();
            _addButton.onClick.AddListener(() => { OnAddButtonClick?.Invoke(); });
            isStarted = true;
            if (!string.IsNullOrEmpty(_baseUrl))
                UpdateView(_baseUrl, _model, _locked, _add);
        }

        /// <summary>
        /// Values are stored before the started check so the latest call wins when Start replays
        /// it; before Start nothing visible changes.
        /// </summary>
        public void UpdateView(string baseUrl, Spell model, bool locked, bool add = false)
        {
            _baseUrl = baseUrl;
            _model = model;
            _locked = locked;
            _add = add;
            if (!isStarted)
                return;
            
            if (_locked)
                _bg.sprite = _lockedSprite;
            else if (_add)
                _bg.sprite = _addNewSprite;
            else
                _bg.sprite = _mainSprite;
            
            _addButton.gameObject.SetActive(_add);

            if (_icon.sprite != null && _model == null)
            {
                Destroy(_icon.sprite);
                _icon.sprite = null;
            }

            _inactiveLayer.SetActive(false);
            
            if (_model != null)
            {
                // The shown level is CurLevel minus one, clamped at zero: CurLevel 3 reads
                // Levels[2], while 0 and 1 both read Levels[0].
                LoadTextureData(_icon, baseUrl + _model.Levels[Mathf.Max(0, _model.CurLevel - 1)].Pic);
                // The greyed layer shows only when that level's NoActive text is exactly "1"; for
                // any other value it stays switched off.
                _inactiveLayer.SetActive(!string.IsNullOrEmpty(_model.Levels[Mathf.Max(0, _model.CurLevel - 1)].NoActive) &&
                    _model.Levels[Mathf.Max(0, _model.CurLevel - 1)].NoActive == "1");
            }

            _cursorButton.interactable = _model != null;
        }

        private void LoadTextureData(Image img, string path, Action callback = null)
        {
            _texturesFactory.GetRemoteTextureAsync(path, texture =>
            {
                // The texture arrives later, so the image may be gone or the cell cleared; the old
                // sprite is destroyed before the model check.
                if (img == null) return;

                Destroy(img.sprite);
                img.sprite = null;

                if (_model == null)
                    return;

                img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
                    new Vector2(0.5f, 0.5f), 1f);

                img.SetNativeSize();

                callback?.Invoke();
            });
        }

        private Vector3 _lastPosition;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (_model == null)
                return;
            
            // The press time lets Update tell a tap from a drag; reparenting with world position
            // kept lets the icon float freely without jumping.
            _dragging = true;
            _draggingStart = DateTime.Now;
            OnDragStateChanged?.Invoke(true);
            _icon.GetComponent<LayoutElement>().ignoreLayout = true;
            _icon.transform.SetParent(DragTransform, true);
            _lastPosition = Input.mousePosition;
        }

        private bool _dragging;
        private DateTime _draggingStart;

        public void Update()
        {
            if (_model == null)
                return;
            
            if (_dragging)
            {
                // Mouse movement is in screen pixels, so it is divided by WindowScale: moving 20
                // pixels at scale 2 shifts the icon by 10 local units.
                var delta = Input.mousePosition - _lastPosition;
                delta.x /= WindowScale;
                delta.y /= WindowScale;
                delta.z /= WindowScale;
                _icon.transform.localPosition += delta;
                _lastPosition = Input.mousePosition;

                if (!Input.GetMouseButton(0))
                {
                    // A release within 200 ms of the press counts as a click with the flag false,
                    // and drop handling still follows.
                    if ((DateTime.Now - _draggingStart).TotalMilliseconds < 200)
                        OnSpellButtonClick?.Invoke(this, _model, false);
                    
                    _dragging = false;
                    OnDragStateChanged?.Invoke(false);
                    _icon.transform.SetParent(transform, true);
                    _icon.GetComponent<LayoutElement>().ignoreLayout = false;

                    var results = new List<RaycastResult>();
                    EventSystem.current.RaycastAll(
                        new PointerEventData(EventSystem.current) {position = Input.mousePosition}, results);
                    var withGroupArea = false;
                    // Each cell component hit under the pointer raises OnMoveToAnotherCell, so one
                    // release can report several targets.
                    foreach (var raycastResult in results)
                    {
                        if (raycastResult.gameObject == GroupArea)
                            withGroupArea = true;
                        if (raycastResult.gameObject.TryGetComponent(out SkillTreeSelectedSpellItem otherSpell))
                        {
                            OnMoveToAnotherCell?.Invoke(this, otherSpell);
                        }
                    }

                    // A drop outside GroupArea raises the click callback with the flag true, even
                    // after a quick click already raised it with false.
                    if (!withGroupArea)
                        OnSpellButtonClick?.Invoke(this, _model, true);
                }
            }
        }
    }
}
