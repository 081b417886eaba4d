// Stand-in for Unity's Debug class and LogType: each log call prints one line to the console and raises Debug.Logged;
// DrawLine/DrawRay/Break do nothing.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        /// <summary>Raised for every log call with the printed line (e.g. "Warning: text").</summary>
        public static event Action<string> Logged;

        /// <summary>Raised for every log call with its type and the message text (for exceptions: "Type: message").</summary>
        public static event Action<LogType, string> LoggedWithType;

        /// <summary>When false nothing is printed; the events are still raised.</summary>
        public static bool WriteToConsole = true;

        public static bool isDebugBuild { get { return true; } }

        private static readonly object s_lock = new object();

        private static void Write(LogType type, string text)
        {
            if (text == null) text = "Null";
            string line;
            switch (type)
            {
                case LogType.Warning: line = "Warning: " + text; break;
                case LogType.Error: line = "Error: " + text; break;
                case LogType.Assert: line = "Assert: " + text; break;
                case LogType.Exception: line = "Exception: " + text; break;
                default: line = text; break;
            }
            line = line.Replace("\r\n", " | ").Replace("\n", " | ").Replace("\r", " | ");
            lock (s_lock)
            {
                if (WriteToConsole) Console.WriteLine(line);
            }
            Action<string> h = Logged;
            if (h != null) h(line);
            Action<LogType, string> h2 = LoggedWithType;
            if (h2 != null) h2(type, text);
        }

        private static string Str(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(LogType.Log, Str(message)); }
        public static void Log(object message, Object context) { Write(LogType.Log, Str(message)); }
        public static void LogWarning(object message) { Write(LogType.Warning, Str(message)); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, Str(message)); }
        public static void LogError(object message) { Write(LogType.Error, Str(message)); }
        public static void LogError(object message, Object context) { Write(LogType.Error, Str(message)); }
        public static void LogAssertion(object message) { Write(LogType.Assert, Str(message)); }

        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }

        public static void LogException(Exception exception) { Write(LogType.Exception, Describe(exception)); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, Describe(exception)); }

        // "Type: message (at Method)", the innermost exception of a reflection call being the one reported.
        private static string Describe(Exception e)
        {
            if (e == null) return "Null";
            while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
            string text = e.GetType().FullName + ": " + e.Message;
            string st = e.StackTrace;
            if (!string.IsNullOrEmpty(st))
            {
                string first = st.Split('\n')[0].Trim();
                if (first.StartsWith("at ")) first = first.Substring(3);
                text += " (at " + first + ")";
            }
            return text;
        }

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Str(message)); }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }
}
