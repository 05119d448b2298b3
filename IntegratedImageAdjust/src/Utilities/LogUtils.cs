/*
 * Wraps one log4net logger in static helpers, one per level from Debug to Fatal. Each helper that
 * takes an optional exception uses the log4net overload with an exception only when one is given,
 * and an extension method logs a caught exception at error level.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Windows;
using log4net;

namespace LorviZa.Utilities
{
    public static class LogUtils
    {
        /// <summary>
        /// GetCurrentMethod runs inside LogUtils's static initializer, so the logger is named after
        /// LogUtils and every entry carries that name, whatever the calling class.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        public static void Fatal(object message, Exception? exception = null)
        {
            if (exception != null)
            {
                logger.Fatal(message, exception);
                return;
            }
            logger.Fatal(message);
        }

        public static void Info(object message, Exception? exception = null)
        {
            if (exception != null)
            {
                logger.Info(message, exception);
                return;
            }
            logger.Info(message);
        }

        public static void Warn(object message, Exception? exception = null)
        {
            if (exception != null)
            {
                logger.Warn(message, exception);
                return;
            }
            logger.Warn(message);
        }

        public static void Error(object message, Exception? exception = null)
        {
            if (exception != null)
            {
                logger.Error(message, exception);
                return;
            }
            logger.Error(message);
        }

        /// <summary>Logs a caught exception at error level: ex.Error().</summary>
        public static void Error(this Exception exception)
        {
            // This resolves to Error(object, Exception?), passing the exception as the message
            // object with no separate exception argument.
            Error(exception, null);
        }

        public static void Debug(object message)
        {
            logger.Debug(message);
        }

    }
}
