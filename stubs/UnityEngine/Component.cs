// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: lifecycle messages are run by the engine stand-in's loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] private GameObject owner;

        public GameObject gameObject { get => owner; internal set => owner = value; }
        public Transform transform => owner?.transform;
        public override string name { get => owner?.name ?? base.name; set { if (owner != null) owner.name = value; else base.name = value; } }
        public string tag { get => owner.tag; set => owner.tag = value; }
        public bool CompareTag(string tag) => owner.CompareTag(tag);

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public Component[] GetComponents(Type type) => owner.GetComponents(type);
        public void GetComponents<T>(List<T> results) => owner.GetComponents(results);
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => owner.GetComponentInChildren(type);
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => owner.GetComponentsInChildren(results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => owner.GetComponentsInChildren(includeInactive, results);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => owner.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => owner.GetComponentInParent<T>(includeInactive);
        public Component GetComponentInParent(Type type) => owner.GetComponentInParent(type);
        public T[] GetComponentsInParent<T>() => owner.GetComponentsInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive) => owner.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName) => owner.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => owner.SendMessage(methodName, value);

        internal override void DestroyNow() => Engine.Lifecycle.DestroyComponent(this);
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool awoken;
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (destroyed || gameObject == null || !gameObject.activeInHierarchy || !awoken) return;
                Engine.Lifecycle.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => !destroyed && isEnabled && gameObject != null && gameObject.activeInHierarchy && awoken;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject || !gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            Engine.EngineLoop.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.Lifecycle.Call(this, methodName));

        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopCoroutine(IEnumerator routine) => coroutines.Find(c => c.Runs(routine))?.Stop();
        /// <summary>
        /// Invoke and InvokeRepeating run as coroutines in the same list here, so StopAllCoroutines
        /// also cancels pending invokes, unlike Unity, where it leaves Invoke calls running and
        /// only CancelInvoke stops them.
        /// </summary>
        public void StopAllCoroutines() { foreach (var c in coroutines.ToArray()) c.Stop(); }

        public void Invoke(string methodName, float time) => StartCoroutine(InvokeLater(methodName, time, -1));
        public void InvokeRepeating(string methodName, float time, float repeatRate) => StartCoroutine(InvokeLater(methodName, time, repeatRate));
        public void CancelInvoke() { foreach (var c in coroutines.ToArray()) if (c.invokeName != null) c.Stop(); }
        public void CancelInvoke(string methodName) { foreach (var c in coroutines.ToArray()) if (c.invokeName == methodName) c.Stop(); }
        public bool IsInvoking(string methodName) => coroutines.Exists(c => c.invokeName == methodName && !c.done);

        private IEnumerator InvokeLater(string methodName, float time, float repeatRate)
        {
            coroutines[coroutines.Count - 1].invokeName = methodName;
            yield return new WaitForSeconds(time);
            do
            {
                Engine.Lifecycle.Call(this, methodName);
                if (repeatRate < 0) yield break;
                yield return new WaitForSeconds(repeatRate);
            } while (true);
        }

        public static void print(object message) => Debug.Log(message);
    }
}
