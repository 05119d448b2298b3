using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace LorviZa.Utilities
{
    /// <summary>
    /// Error-context helper. GetLocation records where a check is made (file, member, line of the
    /// caller); FormatMessage puts that place in front of the message of the exception or log
    /// entry that follows. The place is kept per thread.
    /// </summary>
    public static class DebugInfo
    {
        [ThreadStatic]
        private static string _location;

        /// <summary>
        /// Records the caller's file, member and line and returns them as "file:member:line".
        /// </summary>
        public static string GetLocation([CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
        {
            _location = $"{Path.GetFileName(filePath)}:{memberName}:{lineNumber}";
            return _location;
        }

        /// <summary>
        /// Formats the message with its arguments and prefixes the place last recorded by GetLocation
        /// on this thread.
        /// </summary>
        public static string FormatMessage(string message, params object[] args)
        {
            string text = (args != null && args.Length > 0) ? string.Format(message, args) : message;
            return string.IsNullOrEmpty(_location) ? text : $"[{_location}] {text}";
        }

        /// <summary>
        /// In a debug build, throws InvalidOperationException with the message when the condition
        /// does not hold.
        /// </summary>
        [Conditional("DEBUG")]
        public static void DebugAssert(bool condition, string message, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
        {
            if (!condition)
            {
                GetLocation(filePath, memberName, lineNumber);
                throw new InvalidOperationException(FormatMessage(message));
            }
        }

        /// <summary>Logs the message as an error with the caller's place.</summary>
        public static void LogError(string message, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
        {
            GetLocation(filePath, memberName, lineNumber);
            LogUtils.Error(FormatMessage(message));
        }

        /// <summary>Logs the message as an error with the caller's place.</summary>
        public static void Error(string message, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
            => LogError(message, filePath, memberName, lineNumber);

        /// <summary>Logs the message as an error with the caller's place.</summary>
        public static void ReportError(string message, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
            => LogError(message, filePath, memberName, lineNumber);

        /// <summary>Logs the message as an error with the caller's place.</summary>
        public static void Alert(string message, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
            => LogError(message, filePath, memberName, lineNumber);

        /// <summary>Builds the message only when it is logged, and logs it as an error.</summary>
        public static void ErrorFormat(Func<string> messageBuilder, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
            => LogError(messageBuilder?.Invoke(), filePath, memberName, lineNumber);

        /// <summary>Logs the message as an error together with the current stack trace.</summary>
        public static void PrintErrorStackTrack(string message, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
            => LogError(message + Environment.NewLine + Environment.StackTrace, filePath, memberName, lineNumber);
    }
}
