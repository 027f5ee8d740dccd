using System;
using System.Collections.Generic;
using System.Reflection;

namespace Game.Tests
{
    /// <summary>
    /// A test double of any interface: named members answer as told (a property by its name), events
    /// are kept and raised on request, everything else answers the default; calls are logged.
    /// </summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        private readonly Dictionary<string, Func<object[], object>> answers = new Dictionary<string, Func<object[], object>>();
        private readonly Dictionary<string, Delegate> events = new Dictionary<string, Delegate>();
        public readonly List<string> Calls = new List<string>();

        public static T Of(params (string member, Func<object[], object> answer)[] answers) => Of(out _, answers);

        public static T Of(out Fake<T> fake, params (string member, Func<object[], object> answer)[] answers)
        {
            var proxy = Create<T, Fake<T>>();
            fake = (Fake<T>)(object)proxy;
            foreach (var (member, answer) in answers) fake.answers[member] = answer;
            return proxy;
        }

        /// <summary>A double of a module that must be ready at start: it is ready, and says so when readied up.</summary>
        public static T Ready(params (string member, Func<object[], object> answer)[] answers)
        {
            var proxy = Of(out var fake, answers);
            fake.answers.TryAdd("IsReady", _ => true);
            fake.answers.TryAdd("ReadyUp", _ => { fake.Raise("OnReady"); return null; });
            return proxy;
        }

        public void Raise(string evt, params object[] args) => events.GetValueOrDefault(evt)?.DynamicInvoke(args);

        protected override object Invoke(MethodInfo method, object[] args)
        {
            var name = method.Name;
            lock (Calls) Calls.Add(name);
            if (name.StartsWith("add_")) { events[name[4..]] = Delegate.Combine(events.GetValueOrDefault(name[4..]), (Delegate)args[0]); return null; }
            if (name.StartsWith("remove_")) { events[name[7..]] = Delegate.Remove(events.GetValueOrDefault(name[7..]), (Delegate)args[0]); return null; }
            if (answers.TryGetValue(name, out var answer) || name.StartsWith("get_") && answers.TryGetValue(name[4..], out answer)) return answer(args);
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }
}
