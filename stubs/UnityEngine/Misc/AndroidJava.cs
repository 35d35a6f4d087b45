// Stand-in for UnityEngine.AndroidJavaObject, AndroidJavaClass and AndroidJavaRunnable: no device, each call is logged and answers a placeholder.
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
            Log("<init>");
        }

        public void Call(string methodName, params object[] args) { Log(methodName); }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
        public void CallStatic(string methodName, params object[] args) { Log(methodName); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
        public T Get<T>(string fieldName) { return Answer<T>(fieldName); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }

        public void Dispose() { }

        void Log(string member) { Debug.Log("AndroidJava: " + m_ClassName + "." + member); }

        // A new placeholder object (named after the member) for an object, an empty array for an array, else the default.
        T Answer<T>(string member)
        {
            Log(member);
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
