// Stand-in for Unity's event system (UnityEngine.EventSystems): handler interfaces, event data, ExecuteEvents
// (handlers on the object, or bubbling to the first parent that has one) and EventSystem (selection, pointer state).
// The pointer is the console's: `click <path>` tells the stand-in that the pointer acted on an object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
        UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14, Submit = 15, Cancel = 16
    }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual bool used => m_Used;
        public virtual void Use() => m_Used = true;
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public Vector2 position { get; set; }
        public int clickCount { get; set; }
        public bool fullyExited { get; set; }
        public InputButton button { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public Vector3 worldPosition;
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        public virtual bool IsActive() => isActiveAndEnabled;
        public bool IsDestroyed() => this == null;
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        /// <summary>The first enabled event system.</summary>
        public static EventSystem current => systems.Count > 0 ? systems[0] : null;

        [NonSerialized] private GameObject selected;
        [NonSerialized] private bool selecting;

        public GameObject currentSelectedGameObject => selected ? selected : null;
        public bool alreadySelecting => selecting;

        protected override void OnEnable() { base.OnEnable(); systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); base.OnDisable(); }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
            selecting = true;
            var previous = currentSelectedGameObject;
            if (selected != previous)
            {
                ExecuteEvents.Execute(previous, pointer, ExecuteEvents.deselectHandler);
                this.selected = selected;
                ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            }
            selecting = false;
        }

        /// <summary>True while the console's pointer is on an object (the frame of a click).</summary>
        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
        public bool IsPointerOverGameObject(int pointerId) => Pointer.Over != null;

        /// <summary>The objects under the console's pointer, topmost first: the object it acted on and its parents with a raycast target.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var over = Pointer.Over;
            for (var t = over ? over.transform : null; t != null; t = t.parent)
            {
                if (t.gameObject != over && !t.GetComponents<UI.Graphic>().Any(g => g.raycastTarget && g.isActiveAndEnabled)) continue;
                raycastResults.Add(new RaycastResult { gameObject = t.gameObject, worldPosition = t.position });
            }
        }
    }

    /// <summary>The console's pointer: what it last acted on, for the frame of the press and the next (where the button is
    /// let go), and the text link named with it.</summary>
    internal static class Pointer
    {
        private static GameObject over;
        private static int frame = -1;
        private static Action release;
        internal static string Link { get; private set; }
        internal static GameObject Over => Time.frameCount - frame <= 1 && over ? over : null;
        /// <summary>True while a press waits for its release; the console's next commands wait with it.</summary>
        internal static bool Busy => release != null;

        internal static void Set(GameObject target, string link) { over = target; Link = link; frame = Time.frameCount; }
        internal static void Reset() { over = null; Link = null; release = null; }

        /// <summary>At a frame's start: the button pressed in the frame before is let go (up, and the click).</summary>
        internal static void Release()
        {
            var up = release;
            release = null;
            up?.Invoke();
        }

        /// <summary>
        /// `click <path>` (or `click <path> <link id>` to point at a link of the text there): pointer down in this frame,
        /// up and click in the next, as a player's press and release; on a world object, the mouse there and its button
        /// pressed (`click <tilemap> x,y` for a cell).
        /// </summary>
        internal static void Click(string argument)
        {
            string link = null;
            var target = Engine.EngineLoop.FindPath(argument);
            var space = argument.LastIndexOf(' ');
            if (target == null && space > 0)
            {
                target = Engine.EngineLoop.FindPath(argument.Substring(0, space));
                link = argument.Substring(space + 1);
            }
            if (target == null) { Console.WriteLine($"click: no object at {argument}"); return; }
            if (!target.activeInHierarchy) { Console.WriteLine($"click: {argument} is not active"); return; }
            Input.Press(KeyCode.Mouse0);
            release = () => Input.Release(KeyCode.Mouse0);
            if (Camera.main && (target.GetComponent<GridLayout>() || target.GetComponentInChildren<Renderer>())
                && ExecuteEvents.GetEventHandler<IPointerClickHandler>(target) == null && ExecuteEvents.GetEventHandler<IPointerDownHandler>(target) == null)
            {
                // A thing in the world (or, with "x,y", that cell of a grid or tilemap): the mouse goes where the main
                // camera shows it and its left button is pressed, as the game reads the mouse there.
                var cell = link?.Split(',');
                var grid = target.GetComponent<GridLayout>();
                var point = cell?.Length == 2 && grid ? grid.GetCellCenterWorld(new Vector3Int(int.Parse(cell[0]), int.Parse(cell[1]), 0)) : target.transform.position;
                var screen = Camera.main.WorldToScreenPoint(point);
                Input.mousePosition = new Vector3(screen.x, screen.y, 0);
                return;
            }
            Set(target, link);
            var system = EventSystem.current;
            var data = new PointerEventData(system)
            {
                position = target.transform.position, button = PointerEventData.InputButton.Left, pointerEnter = target, rawPointerPress = target,
                clickCount = 1
            };
            if (system && ExecuteEvents.GetEventHandler<ISelectHandler>(target) != system.currentSelectedGameObject)
                system.SetSelectedGameObject(null, data);
            var press = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler)
                        ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            data.pointerPress = press;
            release += () =>
            {
                ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
                if (press != null && press == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
                    ExecuteEvents.Execute(press, data, ExecuteEvents.pointerClickHandler);
            };
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
            => data as T ?? throw new ArgumentException($"Invalid type: {data?.GetType()} passed to event expecting {typeof(T)}");

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get; } = (h, d) => h.OnInitializePotentialDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IDropHandler> dropHandler { get; } = (h, d) => h.OnDrop(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IScrollHandler> scrollHandler { get; } = (h, d) => h.OnScroll(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IUpdateSelectedHandler> updateSelectedHandler { get; } = (h, d) => h.OnUpdateSelected(d);
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);
        public static EventFunction<IMoveHandler> moveHandler { get; } = (h, d) => h.OnMove(ValidateEventData<AxisEventData>(d));
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);
        public static EventFunction<ICancelHandler> cancelHandler { get; } = (h, d) => h.OnCancel(d);

        private static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
            => go == null || !go.activeInHierarchy ? new List<T>()
                : go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();

        /// <summary>Calls the handlers of type T on the object; true when it had one.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var handler in handlers)
            {
                try { functor(handler, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        /// <summary>Sends the event to the object or, when it has no handler, to the nearest parent that has one; returns that object.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root ? root.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Count > 0;

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }

    /// <summary>Calls the callbacks of its entries when it receives their pointer events.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] private List<Entry> m_Delegates;
        public List<Entry> triggers { get => m_Delegates ??= new List<Entry>(); set => m_Delegates = value; }

        private void Fire(EventTriggerType id, BaseEventData data)
        {
            foreach (var entry in triggers.ToList())
                if (entry.eventID == id) entry.callback?.Invoke(data);
        }

        public virtual void OnPointerDown(PointerEventData eventData) => Fire(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Fire(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Fire(EventTriggerType.PointerClick, eventData);
    }
}
