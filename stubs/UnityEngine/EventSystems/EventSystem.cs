// Stand-in for Unity's event system (UnityEngine.EventSystems): handler interfaces, event data, ExecuteEvents
// (handlers on the object, or bubbling to the first parent that has one) and EventSystem (selection, pointer state).
// The pointer is the console's: `click`, `hover` and `drag` move it onto an object, where it stays.
using System;
using System.Collections;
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

        /// <summary>True while the console's pointer is on an active object (where a click, hover or drag left it).</summary>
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

    /// <summary>The console's pointer: it stays over what it was last moved to (by a click, hover or drag), and the text
    /// link named with it; a press or drag under way takes a step at each frame's start, the console's next commands
    /// waiting for its end.</summary>
    internal static class Pointer
    {
        /// <summary>How long `drag` holds the button down before it moves, as long as the long presses the game waits for.</summary>
        private const float Hold = 2f;
        private static GameObject over;
        private static IEnumerator gesture;
        internal static string Link { get; private set; }
        internal static GameObject Over => over && over.activeInHierarchy ? over : null;
        internal static bool Busy => gesture != null;

        internal static void Reset() { over = null; Link = null; gesture = null; }

        /// <summary>At a frame's start: the gesture under way takes its next step (a click's release, a drag's move or release).</summary>
        internal static void Step()
        {
            if (gesture != null && !gesture.MoveNext()) gesture = null;
        }

        /// <summary>The object at the command's path, or, where the last word is no part of it, at the rest (the word a text's link).</summary>
        private static GameObject Find(string command, string argument, out string link)
        {
            link = null;
            var target = Engine.EngineLoop.FindPath(argument);
            var space = argument.LastIndexOf(' ');
            if (target == null && space > 0)
            {
                target = Engine.EngineLoop.FindPath(argument.Substring(0, space));
                link = argument.Substring(space + 1);
            }
            if (target == null) Console.WriteLine($"{command}: no object at {argument}");
            else if (!target.activeInHierarchy) Console.WriteLine($"{command}: {argument} is not active");
            return target && target.activeInHierarchy ? target : null;
        }

        /// <summary>The pointer moves onto the target (null: off the UI): pointer exit on the objects it leaves, enter on those it
        /// comes to, up to their common parent. (Input.mousePosition stays, unless a drag or world click moves it.)</summary>
        private static void MoveTo(GameObject target, string link, PointerEventData data)
        {
            Link = link;
            var old = over ? over.transform : null;
            over = target;
            data.pointerEnter = target;
            if (old == (target ? target.transform : null)) return;
            Transform common = null;
            for (var t = old; t != null && common == null; t = t.parent)
                if (target && target.transform.IsChildOf(t)) common = t;
            for (var t = old; t != null && t != common; t = t.parent) ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
            for (var t = target ? target.transform : null; t != null && t != common; t = t.parent) ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
        }

        /// <summary>Where the pointer is on the object: the middle of its rectangle (its place, for one that has none).</summary>
        private static Vector3 Point(GameObject target) => target.transform is RectTransform rect ? rect.TransformPoint(rect.rect.center) : target.transform.position;

        /// <summary>The left button pressed on the target: the pointer there, the selection left if it is elsewhere, pointer down.</summary>
        private static PointerEventData Press(GameObject target, string link)
        {
            var system = EventSystem.current;
            var data = new PointerEventData(system) { position = Point(target), button = PointerEventData.InputButton.Left, rawPointerPress = target, clickCount = 1 };
            MoveTo(target, link, data);
            Input.Press(KeyCode.Mouse0);
            if (system && ExecuteEvents.GetEventHandler<ISelectHandler>(target) != system.currentSelectedGameObject)
                system.SetSelectedGameObject(null, data);
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler)
                                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            return data;
        }

        /// <summary>
        /// `click <path>` (or `click <path> <link id>` to point at a link of the text there): pointer down in this frame,
        /// up and click in the next, as a player's press and release; on a world object, the mouse there (off the UI) and
        /// its button pressed (`click <tilemap> x,y` for a cell).
        /// </summary>
        internal static void Click(string argument)
        {
            var target = Find("click", argument, out var link);
            if (target == null) return;
            gesture = Camera.main && (target.GetComponent<GridLayout>() || target.GetComponentInChildren<Renderer>())
                && ExecuteEvents.GetEventHandler<IPointerClickHandler>(target) == null && ExecuteEvents.GetEventHandler<IPointerDownHandler>(target) == null
                ? WorldClick(target, link) : Click(target, link);
            Step();
        }

        private static IEnumerator Click(GameObject target, string link)
        {
            var data = Press(target, link);
            yield return null;
            Input.Release(KeyCode.Mouse0);
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (data.pointerPress != null && data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
        }

        /// <summary>A thing in the world (or, with "x,y", that cell of a grid or tilemap): the mouse goes where the main camera
        /// shows it and its left button is pressed, as the game reads the mouse there.</summary>
        private static IEnumerator WorldClick(GameObject target, string link)
        {
            var cell = link?.Split(',');
            var grid = target.GetComponent<GridLayout>();
            var point = cell?.Length == 2 && grid ? grid.GetCellCenterWorld(new Vector3Int(int.Parse(cell[0]), int.Parse(cell[1]), 0)) : target.transform.position;
            MoveTo(null, null, new PointerEventData(EventSystem.current));
            var screen = Camera.main.WorldToScreenPoint(point);
            Input.mousePosition = new Vector3(screen.x, screen.y, 0);
            Input.Press(KeyCode.Mouse0);
            yield return null;
            Input.Release(KeyCode.Mouse0);
        }

        /// <summary>`hover <path>` (or `hover <path> <link id>`): the pointer moves onto the object and stays (enter; exit once it
        /// goes elsewhere).</summary>
        internal static void Hover(string argument)
        {
            var target = Find("hover", argument, out var link);
            if (target != null) MoveTo(target, link, new PointerEventData(EventSystem.current) { position = Point(target) });
        }

        /// <summary>`drag <from> <to>`: the button pressed on one (down, initialize-potential-drag), held, then the pointer and the
        /// mouse moved onto the other (begin drag, drag, exit and enter), and let go there in the next frame (up, drop, end drag).</summary>
        internal static void Drag(string argument)
        {
            for (var space = argument.IndexOf(' '); space > 0; space = argument.IndexOf(' ', space + 1))
            {
                var from = Engine.EngineLoop.FindPath(argument.Substring(0, space));
                var to = Engine.EngineLoop.FindPath(argument.Substring(space + 1));
                if (from == null || to == null) continue;
                if (!from.activeInHierarchy || !to.activeInHierarchy) break;
                gesture = Drag(from, to);
                Step();
                return;
            }
            Console.WriteLine($"drag: no two active objects at {argument}");
        }

        private static IEnumerator Drag(GameObject from, GameObject to)
        {
            Input.mousePosition = Point(from);
            var data = Press(from, null);
            var drag = ExecuteEvents.GetEventHandler<IDragHandler>(from);
            ExecuteEvents.Execute(drag, data, ExecuteEvents.initializePotentialDrag);
            for (var end = Time.time + Hold; Time.time < end;) yield return null;
            if (drag != null)
            {
                ExecuteEvents.Execute(drag, data, ExecuteEvents.beginDragHandler);
                if (data.pointerPress != drag)
                {
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                    data.pointerPress = null;
                }
            }
            Input.mousePosition = data.position = Point(to);
            MoveTo(to, null, data);
            ExecuteEvents.Execute(drag, data, ExecuteEvents.dragHandler);
            yield return null;
            Input.Release(KeyCode.Mouse0);
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (drag != null) ExecuteEvents.ExecuteHierarchy(to, data, ExecuteEvents.dropHandler);
            ExecuteEvents.Execute(drag, data, ExecuteEvents.endDragHandler);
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
