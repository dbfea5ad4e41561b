// Stand-in for the Unity engine (UnityEngine): the Android Java bridge as seen off Android - objects can be made and
// disposed, every call does nothing and answers default values (never throws); only the UnityPlayer class's
// currentActivity is the game's activity, whose store calls AndroidActivity.cs answers. Written from the project's callers.
using System;

#pragma warning disable CS8981 // jvalue is the engine's own lower-case name

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        readonly string m_className;

        public AndroidJavaObject(string className, params object[] args) { m_className = className; }

        public virtual void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => default(T);
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) => default(T);
        public T Get<T>(string fieldName) => default(T);
        public T GetStatic<T>(string fieldName) =>
            m_className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && AndroidActivity.Current is T activity
                ? activity : default(T);
        public IntPtr GetRawObject() => IntPtr.Zero;
        public IntPtr GetRawClass() => IntPtr.Zero;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public struct jvalue
    {
        public int i;
        public IntPtr l;
    }

    public static class AndroidJNI
    {
        public static IntPtr NewByteArray(int size) => IntPtr.Zero;
        public static byte[] FromByteArray(IntPtr array) => new byte[0];
        public static IntPtr FindClass(string name) => IntPtr.Zero;
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) => IntPtr.Zero;
        public static int CallIntMethod(IntPtr obj, IntPtr methodID, jvalue[] args) => 0;
        public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) => null;
        public static IntPtr ExceptionOccurred() => IntPtr.Zero;
        public static void ExceptionClear() { }
        public static void DeleteLocalRef(IntPtr obj) { }
    }
}
