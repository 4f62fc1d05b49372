// Stand-in for the Unity engine (UnityEngine.Events): UnityAction and UnityEvent.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }

        // For Instantiate: a new event of the same type; listeners whose target `map` gives a copy of now call the copy.
        public UnityEvent Clone(System.Func<object, object> map)
        {
            var e = (UnityEvent)System.Activator.CreateInstance(GetType());
            foreach (var l in listeners)
            {
                object t = l.Target == null ? null : map(l.Target);
                e.listeners.Add(t == null || t == l.Target ? l : (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), t, l.Method));
            }
            return e;
        }
    }
}
