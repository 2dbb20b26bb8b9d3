// Stand-in for the Unity engine (UnityEngine): Android JNI bridge and Handheld. No Java VM here: every call is logged
// and answers its type's default (a Java object answer is a new stand-in object, so chained calls go on); the
// game's activity (UnityPlayer.currentActivity) is stubs/Plugins/AndroidActivity.cs.
using System;

namespace UnityEngine
{
    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
    public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string m_className;
        public AndroidJavaObject(string className, params object[] args) { m_className = className; Log("new", args); }
        internal AndroidJavaObject(string className, bool quiet) { m_className = className; }

        protected void Log(string call, object[] args) => Debug.Log("[AndroidJNI] " + m_className + "." + call + "(" + string.Join(", ", args ?? new object[0]) + ")");
        protected T Answer<T>(string call)
        {
            if (typeof(T) == typeof(AndroidJavaObject) && m_className == "com.unity3d.player.UnityPlayer" && call == "currentActivity") return (T)(object)new AndroidActivity();
            if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(m_className + "." + call, true);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(m_className + "." + call, true);
            return default(T);
        }

        public virtual void Call(string methodName, params object[] args) => Log(methodName, args);
        public virtual T Call<T>(string methodName, params object[] args) { Log(methodName, args); return Answer<T>(methodName); }
        public void CallStatic(string methodName, params object[] args) => Log(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) { Log(methodName, args); return Answer<T>(methodName); }
        public T Get<T>(string fieldName) { Log(fieldName, null); return Answer<T>(fieldName); }
        public void Set<T>(string fieldName, T val) => Log(fieldName, new object[] { val });
        public T GetStatic<T>(string fieldName) { Log(fieldName, null); return Answer<T>(fieldName); }
        public void SetStatic<T>(string fieldName, T val) => Log(fieldName, new object[] { val });
        public IntPtr GetRawObject() => IntPtr.Zero;
        public IntPtr GetRawClass() => IntPtr.Zero;
        /// <summary>
        /// Dispose does nothing in this stub, while Unity's releases the reference to the Java
        /// object.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { Log("class", null); }
        internal AndroidJavaClass(string className, bool quiet) : base(className, true) { }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { Debug.Log("[AndroidJNI] AttachCurrentThread()"); return 0; }
    }

    public static class Handheld
    {
        public static void Vibrate() => Debug.Log("[Handheld] Vibrate()");
        public static bool PlayFullScreenMovie(string path) => PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
        public static bool PlayFullScreenMovie(string path, Color bgColor) => PlayFullScreenMovie(path, bgColor, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) => PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit);
        /// <summary>
        /// This only logs and answers true, and no movie is shown; Unity plays the movie full
        /// screen.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("[Handheld] PlayFullScreenMovie(" + path + ", " + controlMode + ", " + scalingMode + ")");
            return true;
        }
    }
}
