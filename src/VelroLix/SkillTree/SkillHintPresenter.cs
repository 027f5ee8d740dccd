/*
 * Draws the skill hint that SkillHintModel describes. On every FastUpdate it polls the model's
 * state: Closed hides the view and any modal, Hint shows the view at the mouse, and Dialog opens a
 * fading modal once and moves the view into it. It also switches the backgrounds between a light
 * and a dark sprite set. Each non-empty push on the model's Data calls fillData. fillData removes
 * the old content and runs a micro-coroutine that stacks the caption, paragraphs, gems,
 * requirements and dialog buttons downward with a running Y offset. That coroutine waits until the
 * view is active, reads text heights a frame after creating them, and then resizes the panel to
 * fit.
 */
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Modules.UI.Management.Abstractions;
using System;
using System.Collections;
using System.IO;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.SkillTree
{
    public class SkillHintPresenter : FastUpdatableMonoBehaviour
    {
        const string _iconsPath = "files/spells";

        [SerializeField] private SkillHintModel _model;
        [SerializeField] private GameObject _view;
        [SerializeField] private ConvergenceConnectorValue _convergence;

        [SerializeField] private RectTransform _content;
        [SerializeField] private RectTransform _contentPrefab;
        [SerializeField] private Image _spellImageGif;
        [SerializeField] private GameObject _captionPrefab;
        [SerializeField] private GameObject _nextLevelPrefab;
        [SerializeField] private GameObject _paragraphPrefab;
        [SerializeField] private GameObject _requirementsPrefab;
        [SerializeField] private GameObject _gemsPrefab;
        [SerializeField] private GameObject _dialogButtonsPrefab;
        [SerializeField] private CanvasGroup _canvasGroup;

        /// <summary>
        /// Added to the pointer's world position. With x 20 and y -24 the hint sits right of and
        /// below the cursor.
        /// </summary>
        [SerializeField] private Vector3 _hintMouseOffset = new Vector3(20, -24);

        [SerializeField] private Image _bg1;
        [SerializeField] private Image _bg2;
        [SerializeField] private Image _bg3;
        [SerializeField] private Sprite _lightBg1;
        [SerializeField] private Sprite _darkBg1;

        [SerializeField] private Sprite _lightBg2;
        [SerializeField] private Sprite _darkBg2;

        [SerializeField] private Sprite _lightBg3;
        [SerializeField] private Sprite _darkBg3;

        [SerializeField] private Sprite _lightGemsBg;
        [SerializeField] private Sprite _darkGemsBg;

        /// <summary>
        /// Set by the theme methods and handed to each gems block when it is built.
        /// </summary>
        private Sprite _gemsBg;
        /// <summary>
        /// Handle to the running fill coroutine. Disposing it stops the fill.
        /// </summary>
        private IDisposable _coroutineCt;
        private RectTransform _rectTransform;
        private Canvas _parentCanvas;
        private FadingModalView _modal;
        /// <summary>
        /// Kept so the modal's show callback can rebuild the content after the view is moved into
        /// the modal.
        /// </summary>
        private (Cont cont, Cont parentCont) _lastData;
        /// <summary>
        /// Starts false, so the first update in the Closed or Hint state applies the light theme.
        /// </summary>
        private bool _graphicIsLight;

        protected override void FastUpdate()
        {
            switch (_model.CurrentState)
            {
                case SkillHintModel.State.Closed:
                    if (_view.activeSelf)
                    {
                        _view.SetActive(false);
                        // A fill still running would build into the hidden view.
                        _coroutineCt?.Dispose();
                    }
                    // A modal left open when the model closes is hidden here.
                    if (_modal != null)
                    {
                        _modal.Hide();
                        _modal = null;
                    }
                    break;
                case SkillHintModel.State.Hint:
                    _view.SetActive(true);

                    // Converts the screen mouse position into the canvas's local space through the
                    // canvas camera, then back to world space. This keeps the hint on the pointer
                    // for camera-space canvases too.
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(_parentCanvas.transform as RectTransform, Input.mousePosition, _parentCanvas.worldCamera, out var localMousePosition);

                    var viewPos = _parentCanvas.transform.TransformPoint(localMousePosition);
                    transform.position = viewPos + _hintMouseOffset;
                    break;
                case SkillHintModel.State.Dialog:
                    // A non-null _modal stops the dialog from opening again on every frame. Show
                    // takes three callbacks: after fade-in with the modal's root, on hide, and
                    // when closed.
                    if (_modal == null)
                    {
                        _view.SetActive(false);
                        // The modal's fade-in fills the view anew.
                        _coroutineCt?.Dispose();

                        var ui = _convergence.Value.Ask<IUiManager>();
                        _modal = ui.OpenArbitraryUi(Uis.FadingModalView).GetComponent<FadingModalView>();
                        // Captured so the hide callback can move the view back to where it came
                        // from.
                        var nativeParent = transform.parent;
                        _modal.Show(delegate (Transform root)
                        {
                            _rectTransform.PutUnder(root);
                            _rectTransform.pivot = new Vector2(0.5f, 0.5f);
                            // In touch mode the view is centred in the modal. Otherwise it is
                            // raised by half its height, so a height of 300 gives y 150.
                            _rectTransform.anchoredPosition = new Vector2(0, ApplicationConfig.IsTouchMode ? 0 : _rectTransform.sizeDelta.y * 0.5f);
                            _view.SetActive(true);
                            fillData(_lastData);
                            _canvasGroup.interactable = true;
                            _canvasGroup.blocksRaycasts = true;
                        }, delegate ()
                        {
                            _canvasGroup.interactable = false;
                            _canvasGroup.blocksRaycasts = false;
                            _view.SetActive(false);
                            _rectTransform.PutUnder(nativeParent);
                        }, delegate ()
                        {
                            // Clearing this lets the next Dialog state open a fresh modal.
                            _modal = null;
                        });
                    }
                    break;
            }

            // Dialog uses the dark set and every other state uses the light set. The flag means
            // sprites are reassigned only on a change, not on every frame.
            switch (_model.CurrentState)
            {
                case SkillHintModel.State.Dialog:
                    if (_graphicIsLight)
                        setDarkTheme();
                    break;
                default:
                    if (!_graphicIsLight)
                        setLightTheme();
                    break;
            }
        }

        private void setLightTheme()
        {
            _bg1.sprite = _lightBg1;
            _bg2.sprite = _lightBg2;
            _bg3.sprite = _lightBg3;
            _gemsBg = _lightGemsBg;
            _graphicIsLight = true;
        }

        private void setDarkTheme()
        {
            _bg1.sprite = _darkBg1;
            _bg2.sprite = _darkBg2;
            _bg3.sprite = _darkBg3;
            _gemsBg = _darkGemsBg;
            _graphicIsLight = false;
        }

        private void Start()
        {
            _rectTransform = GetComponent<RectTransform>();
            _parentCanvas = GetComponentInParent<Canvas>();
            // Skips pushes without a skill, such as the ReactiveProperty's default (null, null)
            // value sent on subscribe.
            _model.Data.Where(data => data.cont != null).Subscribe(fillData);
        }

        private void OnDestroy()
        {
            _coroutineCt?.Dispose();
            _coroutineCt = null;
        }

        private void fillData((Cont cont, Cont parentCont) data)
        {
            // Stored before the fill starts, so a later modal fade-in rebuilds the latest data.
            _lastData = data;

            // The previous fill is stopped before its content is removed, so two fills never
            // interleave in _content.
            _coroutineCt?.Dispose();
            clear();
            _coroutineCt = Observable.FromMicroCoroutine(() => fillDataCoroutine(data)).Subscribe();
        }

        IEnumerator fillDataCoroutine((Cont cont, Cont parentCont) data)
        {
            // The content is built in the view, which a request finds hidden: a hint's shows on the next update, a
            // dialog's once its modal has faded in (which fills it anew).
            while (!_view.activeInHierarchy)
                yield return null;
            // clear keeps only the first child of _content, so this instance is what the next
            // clear removes.
            RectTransform newContent = _contentPrefab.InstantiateUnder<RectTransform>(_content);
            newContent.anchoredPosition = Vector2.zero;
            // The offset grows downward. Each block is placed at y = -currentY, and the offset
            // then grows by the block's height.
            float currentY = 0;
            currentY = showCaption(data.cont.Title, currentY, newContent);
            // Clears the old icon so it does not show while the new texture loads.
            _spellImageGif.sprite = null;
            switch (_model.CurrentMode)
            {
                case Mode.Full:
                    {
                        int cur_level = Convert.ToInt32(data.cont.Cur_level);
                        // Cur_level is one-based: level 2 reads Level[1], and level 0 reads
                        // Level[0].
                        Level level = data.cont.Level[Mathf.Clamp(cur_level - 1, 0, data.cont.Level.Count)];

                        string url = Path.Combine(_iconsPath, level.Pic);
                        LoadTextureData(_spellImageGif, url);

                        // The body is split on the literal "<br>" into separate paragraph blocks.
                        string[] bodyParagraphs = level.Body.Split(new string[] { "<br>" }, StringSplitOptions.None);
                        for (int i = 0; i < bodyParagraphs.Length; i++)
                        {
                            var getter = showParagraph(bodyParagraphs[i], currentY, newContent);
                            // Waits one frame so TextMeshPro has laid out the text before its
                            // height is read.
                            yield return null;
                            currentY += getter();
                        }

                        currentY = showGems(level, currentY, newContent);
                        break;
                    }
                case Mode.InProgress:
                    {
                        int cur_level = Convert.ToInt32(data.cont.Cur_level);
                        Level level = data.cont.Level[Mathf.Clamp(cur_level - 1, 0, data.cont.Level.Count)];

                        string url = Path.Combine(_iconsPath, level.Pic);
                        LoadTextureData(_spellImageGif, url);

                        string[] bodyParagraphs = level.Body.Split(new string[] { "<br>" }, StringSplitOptions.None);
                        for (int i = 0; i < bodyParagraphs.Length; i++)
                        {
                            var getter = showParagraph(bodyParagraphs[i], currentY, newContent);
                            yield return null;
                            currentY += getter();
                        }

                        currentY = showGems(level, currentY, newContent);

                        // The next level is shown only from level 1 up to one below the level
                        // count. With 3 levels, levels 1 and 2 show Level[1] and Level[2], and
                        // level 3 shows nothing more.
                        if (cur_level > 0 && cur_level < data.cont.Level.Count)
                        {
                            // Cur_level is already the zero-based index of the following level.
                            Level nextLevel = data.cont.Level[Mathf.Clamp(cur_level, 0, data.cont.Level.Count)];
                            currentY = showNextLevelSign(currentY, newContent);
                            bodyParagraphs = nextLevel.Body.Split(new string[] { "<br>" }, StringSplitOptions.None);
                            for (int i = 0; i < bodyParagraphs.Length; i++)
                            {
                                var getter = showParagraph(bodyParagraphs[i], currentY, newContent);
                                yield return null;
                                currentY += getter();
                            }

                            currentY = showGems(nextLevel, currentY, newContent);
                        }
                    }
                    break;
                case Mode.NotAvailable:
                    {
                        int cur_level = Convert.ToInt32(data.cont.Cur_level);
                        Level level = data.cont.Level[Mathf.Clamp(cur_level - 1, 0, data.cont.Level.Count)];

                        string url = Path.Combine(_iconsPath, level.Pic);
                        LoadTextureData(_spellImageGif, url);

                        // The requirements block comes first and names the parent skill, and its
                        // height is also read after one frame.
                        var getter = showRequirements(data.parentCont, currentY, newContent);
                        yield return null;
                        currentY += getter();

                        string[] bodyParagraphs = level.Body.Split(new string[] { "<br>" }, StringSplitOptions.None);
                        for (int i = 0; i < bodyParagraphs.Length; i++)
                        {
                            getter = showParagraph(bodyParagraphs[i], currentY, newContent);
                            yield return null;
                            currentY += getter();
                        }

                        currentY = showGems(level, currentY, newContent);

                        break;
                    }
                case Mode.NextStep:
                    {
                        int cur_level = Convert.ToInt32(data.cont.Cur_level);
                        // Shows the level after the current one, clamped to the last. With 3
                        // levels, level 0 reads Level[0] and level 3 reads Level[2].
                        Level level = data.cont.Level[Mathf.Clamp(cur_level, 0, data.cont.Level.Count - 1)];

                        string url = Path.Combine(_iconsPath, level.Pic);
                        LoadTextureData(_spellImageGif, url);

                        string[] bodyParagraphs = level.Body.Split(new string[] { "<br>" }, StringSplitOptions.None);
                        for (int i = 0; i < bodyParagraphs.Length; i++)
                        {
                            var getter = showParagraph(bodyParagraphs[i], currentY, newContent);
                            yield return null;
                            currentY += getter();
                        }

                        currentY = showGems(level, currentY, newContent);
                        break;
                    }
            }

            // Buttons are added only while the model is in the dialog state.
            if (_model.CurrentState == SkillHintModel.State.Dialog)
                currentY = showDialogButtons(currentY, newContent);

            RectTransform rect = GetComponent<RectTransform>();
            // Only a finite, non-negative height is applied, plus 70 of padding, so content of 230
            // makes the panel 300 tall.
            if (!(float.IsNaN(currentY) || currentY < 0 || currentY >= float.MaxValue))
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, currentY + 70);

        }

        private float showDialogButtons(float currentY, RectTransform root)
        {
            var newCaption = _dialogButtonsPrefab.InstantiateUnder<RectTransform>(root);
            newCaption.anchoredPosition = Vector2.down * currentY;

            // Adds 12 of spacing below the buttons.
            currentY += newCaption.sizeDelta.y + 12;
            return currentY;
        }

        private float showNextLevelSign(float currentY, RectTransform root)
        {
            RectTransform newCaption = _nextLevelPrefab.InstantiateUnder<RectTransform>(root);
            newCaption.anchoredPosition = Vector2.down * currentY;
            currentY += newCaption.sizeDelta.y;
            return currentY;
        }

        Func<float> showRequirements(Cont parentCont, float currentY, RectTransform root)
        {
            // The text sits in the requirements prefab's second child, and that child's parent is
            // the block that gets positioned.
            var newCapt = _requirementsPrefab.InstantiateUnder<Transform>(root).GetChild(1).GetComponent<TextMeshProUGUI>();
            newCapt.text = _convergence.Value.Ask<IRawLocalizationDataProvider>().GetLocalizedString("spell.points_req") + " " + parentCont.Title;
            RectTransform capRect = newCapt.GetComponent<RectTransform>();
            RectTransform newCaption = newCapt.transform.parent.GetComponent<RectTransform>();
            newCaption.anchoredPosition = Vector2.down * currentY;
            // Height is taken later as text height minus its anchored y plus 4. A height of 40 at
            // y -10 gives 54.
            return () => capRect.sizeDelta.y - capRect.anchoredPosition.y + 4;
        }

        private float showGems(Level level, float currentY, RectTransform root)
        {
            int mp1 = level.Mp1.ToInt32();
            int mp2 = level.Mp2.ToInt32();
            int mp3 = level.Mp3.ToInt32();

            // When all three gem values are zero, no block is added and the offset is unchanged.
            if (mp1 == 0 && mp2 == 0 && mp3 == 0)
                return currentY;
            else
            {
                SkillHintGems gems = _gemsPrefab.InstantiateUnder<SkillHintGems>(root);
                gems.Show(mp1, mp2, mp3, _gemsBg);
                gems.GetComponent<RectTransform>().anchoredPosition = Vector2.down * currentY;
                currentY += gems.GetComponent<RectTransform>().sizeDelta.y;
                return currentY;
            }
        }

        /// <summary>
        /// Returns a getter instead of a height, because the rendered size is known only after
        /// layout. The getter gives 4 plus the height of the visible text.
        /// </summary>
        private Func<float> showParagraph(string body, float currentY, RectTransform root)
        {
            TextMeshProUGUI newCaption = _paragraphPrefab.InstantiateUnder<TextMeshProUGUI>(root);
            newCaption.text = body;
            RectTransform cont = newCaption.transform.parent.GetComponent<RectTransform>();
            cont.anchoredPosition = Vector2.down * currentY;
            RectTransform capRect = newCaption.GetComponent<RectTransform>();
            return delegate ()
            {
                float r = 4;
                try
                {
                    // If GetRenderedValues throws IndexOutOfRangeException, the paragraph counts
                    // as 4 tall.
                    r += newCaption.GetRenderedValues(true).y;
                }
                catch (IndexOutOfRangeException)
                {

                }
                return r;
            };
        }

        private float showCaption(string title, float currentY, RectTransform root)
        {
            TextMeshProUGUI newCaption = _captionPrefab.InstantiateUnder<TextMeshProUGUI>(root);
            newCaption.text = title;
            RectTransform cont = newCaption.transform.parent.GetComponent<RectTransform>();
            cont.anchoredPosition = Vector2.down * currentY;
            // The caption advances by its container's set height, not by the rendered text.
            currentY += cont.sizeDelta.y;
            return currentY;
        }

        void clear()
        {
            // Unity's null check also catches a destroyed presenter or content.
            if (this == null || _content == null)
                return;

            // SetParent(null) detaches the child at once, so childCount drops now. Destroy runs
            // only at the end of the frame, so without the detach this loop would never end.
            while (_content.childCount > 1)
            {
                Transform go = _content.GetChild(1);
                go.SetParent(null);
                Destroy(go.gameObject);
            }
        }

        /// <summary>
        /// Both providers are asked for on each call, not cached.
        /// </summary>
        void LoadTextureData(Image img, string path)
        {
            var mainProvider = _convergence.Value.Ask<IMainHostNameProvider>();
            var textureProvider = _convergence.Value.Ask<ITextureProvider>();

            textureProvider.GetRemoteTextureAsync(mainProvider.GetMainHostUrl() + path, delegate (Texture2D texture)
            {
                // Only the image is checked here, so a texture for a destroyed image is dropped.
                if (img != null)
                {
                    img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1);
                }
            }, false);
        }
    }
}
