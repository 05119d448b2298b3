/*
 * Reads the simulated camera JSON file at most once per process and keeps its text in a static
 * field shared by all callers.
 */
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.IO;
using System.Text.Json;

namespace LorviZa.ViewModels.Pages.Object.Device.Camera
{
    /// <summary>
    /// In this class include: Load Data from Json
    /// </summary>
    public class CameraJson
    {
        /// <summary>
        /// This relative path is resolved against the process's current working directory.
        /// </summary>
        private const string CameraDataFile = "Sim\\camera.json";
        private static string JsonData = "";

        public static string LoadDataFromJson()
        {
            // If the file is missing, the empty cache is returned and the next call checks again;
            // an empty file is also re-read on every call.
            if (string.IsNullOrEmpty(JsonData) && File.Exists(CameraDataFile))
            {
                JsonData = File.ReadAllText(CameraDataFile);
            }
            return JsonData;
        }
    }
}
