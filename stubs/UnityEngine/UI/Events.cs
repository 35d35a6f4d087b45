// Stand-in for UnityEngine.Events: UnityEvent with inspector-style persistent calls and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public enum PersistentArgument { None, Int, Float, String, Bool, Object }

    [Serializable]
    public class PersistentCall
    {
        public UnityEngine.Object target;
        public string methodName;
        public PersistentArgument argument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;
        public UnityEngine.Object objectArgument;

        object[] Stored()
        {
            switch (argument)
            {
                case PersistentArgument.Int: return new object[] { intArgument };
                case PersistentArgument.Float: return new object[] { floatArgument };
                case PersistentArgument.String: return new object[] { stringArgument };
                case PersistentArgument.Bool: return new object[] { boolArgument };
                case PersistentArgument.Object: return new object[] { objectArgument };
                default: return null;
            }
        }

        // The method to call and its arguments: the stored argument, else the event's, else none.
        internal MethodInfo Resolve(Type type, object[] eventArgs, Type[] eventTypes, out object[] args)
        {
            object[] stored = Stored();
            if (stored != null)
            {
                args = stored;
                MethodInfo found = Find(type, stored.Length, p => Fits(p[0].ParameterType, stored[0], argument == PersistentArgument.Object));
                Type first = found == null ? null : found.GetParameters()[0].ParameterType;
                if (first != null && first.IsEnum) args = new[] { Enum.ToObject(first, intArgument) };
                return found;
            }
            args = eventArgs;
            MethodInfo m = Find(type, eventTypes.Length, p =>
            {
                for (int i = 0; i < p.Length; i++)
                    if (p[i].ParameterType != eventTypes[i]) return false;
                return true;
            });
            if (m != null || eventTypes.Length == 0) return m;
            args = new object[0];
            return Find(type, 0, p => true);
        }

        static bool Fits(Type param, object value, bool isObject)
        {
            if (isObject) return typeof(UnityEngine.Object).IsAssignableFrom(param) && (value == null || param.IsInstanceOfType(value));
            if (param.IsEnum) return value is int;
            return value == null ? !param.IsValueType : param == value.GetType();
        }

        MethodInfo Find(Type type, int count, Func<ParameterInfo[], bool> ok)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(all))
                {
                    if (m.Name != methodName) continue;
                    ParameterInfo[] p = m.GetParameters();
                    if (p.Length == count && ok(p)) return m;
                }
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        readonly List<Delegate> m_Runtime = new List<Delegate>();

        protected abstract Type[] EventTypes { get; }

        protected List<Delegate> Runtime => m_Runtime;

        public void RemoveAllListeners() { Runtime.Clear(); }

        // Stand-in only: wires a call as the inspector does (argument: int or enum, float, string, bool or an Object).
        public void AddPersistentListener(UnityEngine.Object target, string methodName)
        {
            Add(new PersistentCall { target = target, methodName = methodName });
        }

        public void AddPersistentListener(UnityEngine.Object target, string methodName, object argument)
        {
            var c = new PersistentCall { target = target, methodName = methodName };
            if (argument is Enum) argument = Convert.ToInt32(argument);
            if (argument is int) { c.argument = PersistentArgument.Int; c.intArgument = (int)argument; }
            else if (argument is float) { c.argument = PersistentArgument.Float; c.floatArgument = (float)argument; }
            else if (argument is string) { c.argument = PersistentArgument.String; c.stringArgument = (string)argument; }
            else if (argument is bool) { c.argument = PersistentArgument.Bool; c.boolArgument = (bool)argument; }
            else if (argument == null || argument is UnityEngine.Object) { c.argument = PersistentArgument.Object; c.objectArgument = (UnityEngine.Object)argument; }
            else throw new ArgumentException("a persistent argument must be int, float, string, bool or a UnityEngine.Object");
            Add(c);
        }

        void Add(PersistentCall c)
        {
            object[] args;
            if (ReferenceEquals(c.target, null) || c.Resolve(c.target.GetType(), null, EventTypes, out args) == null)
                throw new ArgumentException("no method " + c.methodName + " fitting this event on " + (ReferenceEquals(c.target, null) ? "null" : c.target.GetType().Name));
            m_PersistentCalls.Add(c);
        }

        protected void InvokeAll(object[] eventArgs)
        {
            foreach (PersistentCall c in m_PersistentCalls.ToArray())
            {
                // Every stored call runs here; Unity skips those whose call state is Off.
                if (c.target == null || string.IsNullOrEmpty(c.methodName)) continue;
                object[] args;
                MethodInfo m = c.Resolve(c.target.GetType(), eventArgs, EventTypes, out args);
                if (m == null) { Debug.LogError("Invalid method " + c.methodName + " on " + c.target.name); continue; }
                try { m.Invoke(m.IsStatic ? null : c.target, args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            foreach (Delegate d in Runtime.ToArray()) InvokeRuntime(d, eventArgs);
        }

        protected abstract void InvokeRuntime(Delegate d, object[] eventArgs);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        protected override Type[] EventTypes { get { return Type.EmptyTypes; } }
        public void AddListener(UnityAction call) { Runtime.Add(call); }
        public void Invoke() { InvokeAll(new object[0]); }
        protected override void InvokeRuntime(Delegate d, object[] eventArgs) { ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        protected override Type[] EventTypes { get { return new[] { typeof(T0) }; } }
        public void AddListener(UnityAction<T0> call) { Runtime.Add(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
        protected override void InvokeRuntime(Delegate d, object[] eventArgs) { ((UnityAction<T0>)d)((T0)eventArgs[0]); }
    }
}
