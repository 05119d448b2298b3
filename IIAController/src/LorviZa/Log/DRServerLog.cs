/*
 * Static file logger. The static constructor creates the log folder under the user's
 * application-data directory if needed and deletes dated logs older than 30 days. Setting isLog to
 * true opens today's file for appending, and setting it to false closes it. While the file is
 * open, each info, error or warning call writes a timestamped line tagged with its level, flushes
 * it and echoes the bare message to Trace. While logging is off, nothing is written anywhere.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace LorviZa.Log
{
    /// <summary>
    /// 作为DRCommondServer的日志操作
    /// </summary>
    public static class DRServerLog
    {
      private static string logFilePath = "";
      private static StreamWriter streamWriter = null;
      private static string filePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Lorvolin", "Visual Software Suite", "logs");
      /// <summary>
      /// The date in the name is fixed when the class is initialized, so a process running past
      /// midnight keeps appending to the earlier day's file.
      /// </summary>
      private static string fileName = $"{"DRCommndLog"}_{System.DateTime.Now.ToString("yyyy-MM-dd")}.{"log"}";

      static DRServerLog()
      {
        if (!Directory.Exists(filePath))
        {
          Directory.CreateDirectory(filePath);
        }

        ClearHistoryLogFile(filePath, 30);
      }

      public static void Close()
      {
        if (streamWriter != null)
        {
          streamWriter.Close();
          streamWriter.Dispose();
          streamWriter = null;
        }
      }

    /// <summary>
    /// 删除过往的日志文件
    /// </summary>
    /// <param name="path">日志文件路径</param>
    /// <param name="keepThreshold">保护阈值，当前时间的往后推多少天，根据日志文件名判断删除</param>
    private static void ClearHistoryLogFile(string path, int keepThreshold = 1)
      {
        var deleteFilesName = new List<string>();
        // The threshold keeps the current time of day. With keepThreshold 30, a file dated 30 days
        // back parses to midnight, falls before the threshold and is deleted, while one dated 29
        // days back is kept. Files whose second underscore-separated part is not a yyyy-MM-dd date
        // are never touched.
        var threshold = System.DateTime.Now.AddDays(-keepThreshold);
        for (int fileNames = 0; fileNames < Directory.GetFiles(path).Length; fileNames++)
        {
          var file = Directory.GetFiles(path)[fileNames];
          var info = Path.GetFileNameWithoutExtension(file).Split(new[] { '_' });
          if (info.Length > 1 && DateTime.TryParseExact(info[1], "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out DateTime dt))
          {
            if (dt < threshold)
            {
              deleteFilesName.Add(file);
            }
          }
        }
        deleteFilesName.ForEach((filepath) => File.Delete(filepath));
        deleteFilesName.Clear();
      }

      public static bool isLog
      {
        set
        {
          if (value)
          {
            if (streamWriter == null)
            {
              logFilePath = Path.Combine(filePath, fileName);
              streamWriter = new StreamWriter(logFilePath, true);
            }
          }
          else
          {
            if (streamWriter != null)
            {
              Close();
            }
          }
        }
      }

      private static void Print(string log, string level)
      {
        if (streamWriter != null)
        {
          // Each line reads as the bracketed timestamp, four spaces, the level, then a slash and
          // the message.
          string content = $"[{System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}]    {level} /{log}";
          streamWriter.WriteLine(content);
          streamWriter.Flush();
          Trace.WriteLine(log);
        }
      }

      public static void LogInfo(string message)
      {
        Print(message, "INFO");
      }

      public static void LogError(string message)
      {
        Print(message, "ERROR");
      }

      public static void LogWarning(string message)
      {
        Print(message, "WORNING");
      }
    }
}
