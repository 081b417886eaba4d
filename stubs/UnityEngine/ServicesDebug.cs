// Stand-in for Unity's Debug class and LogType: each log call prints one line to the console and raises Debug.Logged;
// DrawLine/DrawRay do nothing.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        /// <summary>Raised for every log call with the printed line (e.g. "Warning: text").</summary>
        public static event Action<string> Logged;

        /// <summary>
        /// Always true in this stub; Unity gives true only in the editor and in development builds.
        /// </summary>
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
                case LogType.Exception: line = "Exception: " + text; break;
                default: line = text; break;
            }
            line = line.Replace("\r\n", " | ").Replace("\n", " | ").Replace("\r", " | ");
            lock (s_lock)
            {
                Console.WriteLine(line);
            }
            Action<string> h = Logged;
            if (h != null) h(line);
        }

        private static string Str(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(LogType.Log, Str(message)); }
        public static void LogWarning(object message) { Write(LogType.Warning, Str(message)); }
        /// <summary>
        /// The context is ignored here; Unity uses it to highlight that object when the message is
        /// selected in the Console.
        /// </summary>
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, Str(message)); }
        public static void LogError(object message) { Write(LogType.Error, Str(message)); }

        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }

        public static void LogException(Exception exception) { Write(LogType.Exception, Describe(exception)); }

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

        /// <summary>
        /// These draw nothing in this stub; Unity draws the lines in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
