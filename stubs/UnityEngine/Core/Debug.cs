// A stand-in for UnityEngine.Debug, written from this project's callers.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static void Write(string i_Level, object i_Message)
        {
            string text = i_Message == null ? "Null" : i_Message.ToString();
            Console.Out.WriteLine("[" + i_Level + "] " + text.Replace("\r", "").Replace("\n", " | "));
        }

        public static void Log(object message)
        {
            Write("Log", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        /// <summary>
        /// The context object is ignored in this stub, while Unity uses it to highlight the object
        /// when the console entry is selected.
        /// </summary>
        public static void LogWarning(object message, Object context)
        {
            Write("Warning", message);
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error", message);
        }

        public static void LogException(Exception exception)
        {
            Exception shown = exception;
            while (shown is System.Reflection.TargetInvocationException && shown.InnerException != null)
            {
                shown = shown.InnerException;
            }
            string where = "";
            if (shown.StackTrace != null)
            {
                string[] frames = shown.StackTrace.Split('\n');
                where = " " + frames[0].Trim();
            }
            Write("Exception", shown.GetType().FullName + ": " + shown.Message + where);
        }
    }
}
