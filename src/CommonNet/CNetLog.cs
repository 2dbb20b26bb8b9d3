/*
 * Static logging and assertion entry points, with __Function reporting a calling method's name and
 * source line taken from a captured stack trace.
 */
using UnityEngine;
using System.Diagnostics;

namespace CommonNet
{
    class CNetLog
    {
        public CNetLog()
        {
        }

        public static void OutputDebugString(string str)
        {
        }

        public static void Trace(string str)
        {
        }

        private static void Log(string str)
        {
        }

        /// <summary>
        /// Index 2 skips this overload and __Function(int), so the frame reported is whoever called
        /// __Function().
        /// </summary>
        public static string __Function()
        {
            return __Function(2);
        }

        public static string __Function(int nIndex)
        {
            StackTrace stackTrace = new StackTrace(true);
            if (stackTrace == null)
                return null;
            StackFrame frame = stackTrace.GetFrame(nIndex);
            if (frame == null)
                return null;
            // GetFileLineNumber gives 0 when no line information is available, so the result can
            // read like "Update(0)".
            return string.Format("{0}({1})", frame.GetMethod().Name, frame.GetFileLineNumber());

        }

        public static void AssertX(bool b, string str = null)
        {
            AssertXA(b, str);
        }

        public static void AssertXLog(bool b, string str = null)
        {
        }

        public static void AssertXA(bool b, string str = null)
        {
        }

    }
}
