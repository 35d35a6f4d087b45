// Stand-in for UnityEngine.AndroidJavaObject, AndroidJavaClass and AndroidJavaRunnable: no device, each call is logged with its
// arguments and answers a placeholder; a runnable handed to a call is run at once, as the device runs it on its UI thread.
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        internal string m_ClassName;

        internal AndroidJavaObject() { }

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            Log("<init>", args);
        }

        public void Call(string methodName, params object[] args) { Log(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public void CallStatic(string methodName, params object[] args) { Log(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public T Get<T>(string fieldName) { return Answer<T>(fieldName); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }

        public void Dispose() { }

        void Log(string member, object[] args = null)
        {
            if (args == null || args.Length == 0) { Debug.Log("AndroidJava: " + m_ClassName + "." + member); return; }
            Debug.Log("AndroidJava: " + m_ClassName + "." + member + "(" + string.Join(", ", Array.ConvertAll(args, a => a is AndroidJavaObject o ? o.m_ClassName : Convert.ToString(a))) + ")");
            foreach (object a in args) (a as AndroidJavaRunnable)?.Invoke();
        }

        // A new placeholder object (named after the member) for an object, an empty array for an array, else the default.
        T Answer<T>(string member, object[] args = null)
        {
            Log(member, args);
            Type t = typeof(T);
            if (typeof(AndroidJavaObject).IsAssignableFrom(t))
            {
                AndroidJavaObject o = t == typeof(AndroidJavaClass) ? new AndroidJavaClass() : new AndroidJavaObject();
                o.m_ClassName = member;
                return (T)(object)o;
            }
            if (t.IsArray) return (T)(object)Array.CreateInstance(t.GetElementType(), 0);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        internal AndroidJavaClass() { }

        public AndroidJavaClass(string className) { m_ClassName = className; }
    }
}
