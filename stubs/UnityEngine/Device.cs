// Stand-in for UnityEngine's SystemInfo, Handheld, AndroidInput and Java bridge (the engine is not available here): plain device state, no device.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel { get { return Engine.DeviceModel; } }
    }

    public static class Handheld
    {
        internal static int s_vibrations;
        public static void Vibrate() { s_vibrations++; }
    }

    public static class AndroidInput
    {
        internal static Touch[] s_secondary;
        public static bool secondaryTouchEnabled { get { return s_secondary != null; } }
        public static int touchCountSecondary { get { return s_secondary == null ? 0 : s_secondary.Length; } }
        public static Touch GetSecondaryTouch(int index) { return s_secondary[index]; }
    }

    // No Java here: objects answer with a fresh handle for object results and the default value otherwise; the
    // configuration's navigationHidden is the host's (1: a slide-out game pad is open, 2: closed).
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return Result<T>(); }
        public T Get<T>(string fieldName) { return fieldName == "navigationHidden" ? (T)(object)Engine.NavigationHidden : Result<T>(); }
        public T GetStatic<T>(string fieldName) { return Result<T>(); }
        public void Dispose() { }
        static T Result<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("") : default(T); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
