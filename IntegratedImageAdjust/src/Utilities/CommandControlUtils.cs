using System;
using System.Collections.Generic;
using LorviZa.Models;

namespace LorviZa.Utilities
{
    /// <summary>
    /// The command-control scripts (read from pjCommand.Json at start) and the log of the commands
    /// sent to projectors.
    /// </summary>
    public static class CommandControlUtils
    {
        public static List<ScriptModel> ScriptModels { get; set; } = new List<ScriptModel>();

        public static List<CommandControlLogModel> LogList { get; } = new List<CommandControlLogModel>();

        /// <summary>Logs one command: where it went, what was sent and what came back, stamped with the time.</summary>
        public static void AddLog(string destination, string send, string receive)
        {
            LogList.Add(new CommandControlLogModel(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff"), destination, send, receive));
        }

        public static void DeleteLog()
        {
            LogList.Clear();
        }
    }
}
