using System;
using System.Reflection;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.UI.Management;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// Builds a view (a scene object or a prefab) in its plainest working form: the component, and
    /// a child per serialized field it binds, named after the field, holding what the field's type
    /// names (the project's own components filled the same way). No art.
    /// </summary>
    internal static class ViewBuilder
    {
        private static GameObject prefabs;

        /// <summary>An object holding a view; the given fields are set first, the others get their children.</summary>
        public static T Build<T>(string name, Transform parent, params (string field, object value)[] fields) where T : Component
            => (T)Build(typeof(T), name, parent, fields);

        /// <summary>A prefab: built under an inactive holder, so it stays asleep until instantiated.</summary>
        public static T Prefab<T>(string name, params (string field, object value)[] fields) where T : Component
        {
            if (!prefabs)
            {
                prefabs = new GameObject("Prefabs");
                prefabs.SetActive(false);
            }
            return Build<T>(name, prefabs.transform, fields);
        }

        /// <summary>Another view component on a view's object: the given fields set, the others bound to children.</summary>
        public static T Add<T>(Component to, params (string field, object value)[] fields) where T : Component
        {
            var active = to.gameObject.activeSelf;
            to.gameObject.SetActive(false);
            var component = to.gameObject.AddComponent<T>();
            foreach (var (field, value) in fields) SceneBuilder.Set(component, field, value);
            building.Add(component);
            try { Bind(component); }
            finally { building.Remove(component); }
            to.gameObject.SetActive(active);
            return component;
        }

        /// <summary>The views being built, outermost first: a part's field of an outer one's type refers back to it (a child's
        /// parent), as the prefab wires it.</summary>
        private static readonly System.Collections.Generic.List<Component> building = new System.Collections.Generic.List<Component>();

        private static Component Build(Type type, string name, Transform parent, (string field, object value)[] fields)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            var component = go.AddComponent(type);
            foreach (var (field, value) in fields) SceneBuilder.Set(component, field, value);
            building.Add(component);
            try { Bind(component); }
            finally { building.Remove(component); }
            go.SetActive(true);
            return component;
        }

        /// <summary>Fills each serialized Component or GameObject field still unset with a child named after it, and each event, list or array with an empty one.</summary>
        private static void Bind(Component component)
        {
            for (var type = component.GetType(); type != null && type.Assembly != typeof(MonoBehaviour).Assembly; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.GetValue(component) as UnityEngine.Object) continue;
                    var fieldType = field.FieldType;
                    if (fieldType == typeof(GameObject))
                    {
                        var child = new GameObject(field.Name);
                        child.transform.SetParent(component.transform, false);
                        field.SetValue(component, child);
                    }
                    else if (fieldType == component.GetType())
                    {
                        // Another of its own kind (the next in a chain): a plain view has none.
                    }
                    else if (building.FindLast(view => view.GetType() == fieldType) is Component outer)
                    {
                        field.SetValue(component, outer);
                    }
                    else if (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract)
                    {
                        field.SetValue(component, fieldType.Assembly == typeof(ViewBuilder).Assembly || fieldType.Assembly == typeof(UiManager).Assembly
                            ? Build(fieldType, field.Name, component.transform, new (string, object)[0])
                            : Plain(fieldType, field.Name, component.transform));
                    }
                    else if (field.GetValue(component) == null && (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(fieldType) || fieldType.IsArray
                                 || fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)))
                    {
                        // Events, lists and arrays come from a scene empty, never null.
                        field.SetValue(component, fieldType.IsArray ? Array.CreateInstance(fieldType.GetElementType(), 0) : Activator.CreateInstance(fieldType));
                    }
                }
            }
        }

        private static Component Plain(Type type, string name, Transform parent)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent, false);
            return typeof(Transform).IsAssignableFrom(type) ? child.GetComponent(type) ?? child.AddComponent(type) : child.AddComponent(type);
        }

        /// <summary>A button on the object that calls a view's method, with an argument, as a prefab's persistent call does
        /// (the target and argument are the clone's once the view is instantiated).</summary>
        public static void Call(Component on, Component target, string method, object argument = null)
        {
            var call = on.gameObject.AddComponent<ViewCall>();
            SceneBuilder.Set(call, "target", target);
            SceneBuilder.Set(call, "method", method);
            SceneBuilder.Set(call, "argument", argument);
            (on.GetComponent<Button>() ?? on.gameObject.AddComponent<Button>()).onClick.AddListener(call.Call);
        }

        /// <summary>A new child object under the parent, with the component (its own where the object has one).</summary>
        public static T Child<T>(Component parent, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child.GetComponent<T>() ?? child.AddComponent<T>();
        }

        /// <summary>Gives a UI object its rect transform, as the prefabs' objects have.</summary>
        public static RectTransform Ui(GameObject go) => go.GetComponent<RectTransform>() ?? go.AddComponent<RectTransform>();

        /// <summary>A button on the object that closes the window holding it, as the dialogs' prefabs wire theirs.</summary>
        public static void CloseButton(Component on)
        {
            var closer = on.gameObject.AddComponent<ViewCloseButton>();
            (on.GetComponent<Button>() ?? on.gameObject.AddComponent<Button>()).onClick.AddListener(closer.Close);
        }
    }

    /// <summary>A persistent call of a button: the view's method, with its argument if any.</summary>
    internal class ViewCall : MonoBehaviour
    {
        [SerializeField] private Component target;
        [SerializeField] private string method;
        [SerializeField] private object argument;

        public void Call() => target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Invoke(target, argument == null ? new object[0] : new[] { argument });
    }

    /// <summary>The window config a plain view's root carries (a prefab's config component).</summary>
    internal class ViewUiConfig : AbstractUiConfig
    {
    }

    /// <summary>Closes the window it sits in through the UI manager, as a dialog's close button does.</summary>
    internal class ViewCloseButton : MonoBehaviour
    {
        public void Close() => Prividex.Code.Modules.MainConvergenceShortcut.MainConvergence.Ask<UiManager>()
            .CloseUiInstanceWithCloseButton(GetComponentInParent<AbstractUiConfig>().gameObject);
    }

    /// <summary>
    /// The localizer a plain view's root carries (a prefab's): the plain views hold their texts in the game's language
    /// already, so once started it only tells the view's ILocalizationDoneResponders, which wait for it.
    /// </summary>
    internal class ViewLocalization : MonoBehaviour
    {
        private void Start()
        {
            foreach (var responder in GetComponentsInChildren<ILocalizationDoneResponder>(true)) responder.OnLocalizationDone();
        }
    }
}
