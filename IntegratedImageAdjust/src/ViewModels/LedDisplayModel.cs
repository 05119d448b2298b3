/*
 * Reads LED display models from Sim\led_display.json with Json.NET into one static list, then
 * hands out bindable copies of them. LoadLedDisplayList fills the list; GetLedDisplayModelList
 * returns an empty collection until a load has found the file and parsed a non-null LedDisplays
 * array.
 */
using LorviZa.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// LED ディスプレイの機種一覧（3D シミュレーションで選ぶ機種とその寸法・重量・解像度）。
    /// 起動時に Sim フォルダの JSON から読み込む（MediaProcFMPModel の media_proc.json と同じ形）
    /// </summary>
    public class LedDisplayModel
    {
        /// <summary>
        /// A bindable copy of one model; GetLedDisplayModelList fills each property from the
        /// LedDisplayModelData property of the same name, except Name, which takes ModelName.
        /// </summary>
        public class LedDisplayDevice
        {
            public string Name { get; set; } = string.Empty;
            public string Size { get; set; } = string.Empty;
            public string Weight { get; set; } = string.Empty;
            public string DisplayPanelSize { get; set; } = string.Empty;
            public string DisplayPanelWeight { get; set; } = string.Empty;
            public string ControlBoxSize { get; set; } = string.Empty;
            public string ControlBoxWeight { get; set; } = string.Empty;
            public string PowerBoxSize { get; set; } = string.Empty;
            public string PowerBoxWeight { get; set; } = string.Empty;
            public string ScreenSize { get; set; } = string.Empty;
            public string Resolution { get; set; } = string.Empty;
            public string Fov { get; set; } = string.Empty;
        }

        /// <summary>
        /// Matches the JSON root: a top-level LedDisplays array fills this field. A file without
        /// that key keeps the empty list, which then replaces the current one; an explicit null is
        /// skipped by the load.
        /// </summary>
        private class LedDisplayRootNode
        {
            public List<LedDisplayModelData> LedDisplays = new List<LedDisplayModelData>();
        }

        /// <summary>
        /// The path is relative, so File.Exists and File.OpenText resolve it against the process's
        /// current directory.
        /// </summary>
        private static String jsonFilePath = "Sim\\led_display.json";

        private static List<LedDisplayModelData> ledDisplayList = new List<LedDisplayModelData>();

        public static bool IsLedDisplayJsonFileExist()
        {
            return File.Exists(jsonFilePath);
        }

        public static ObservableCollection<LedDisplayDevice> GetLedDisplayModelList()
        {
            // Each call builds a new collection of new items, so edits to what is returned don't
            // reach ledDisplayList.
            ObservableCollection<LedDisplayDevice> devices = new ObservableCollection<LedDisplayDevice>();
            foreach (LedDisplayModelData node in ledDisplayList)
            {
                devices.Add(new LedDisplayDevice
                {
                    Name = node.ModelName,
                    Size = node.Size,
                    Weight = node.Weight,
                    DisplayPanelSize = node.DisplayPanelSize,
                    DisplayPanelWeight = node.DisplayPanelWeight,
                    ControlBoxSize = node.ControlBoxSize,
                    ControlBoxWeight = node.ControlBoxWeight,
                    PowerBoxSize = node.PowerBoxSize,
                    PowerBoxWeight = node.PowerBoxWeight,
                    ScreenSize = node.ScreenSize,
                    Resolution = node.Resolution,
                    Fov = node.Fov,
                });
            }
            return devices;
        }

        /// <summary>
        /// Returns 0 when the file is missing or loads, and -1 on a parse error; the previous list
        /// is kept in both of those cases.
        /// </summary>
        public static int LoadLedDisplayList()
        {
            int result = 0;
            // A missing file returns 0, the same as a successful load; IsLedDisplayJsonFileExist
            // tells the two apart.
            if (IsLedDisplayJsonFileExist() is false)
                return result;
            // File.OpenText is outside the try, so an I/O error while opening propagates instead
            // of returning -1; using disposes the reader even after a parse error.
            using (StreamReader file = File.OpenText(jsonFilePath))
            {
                JsonSerializer deser = new JsonSerializer();
                try
                {
                    LedDisplayRootNode? deserData = deser.Deserialize(file, typeof(LedDisplayRootNode)) as LedDisplayRootNode;
                    if (deserData != null && deserData.LedDisplays != null)
                    {
                        ledDisplayList = deserData.LedDisplays;
                    }
                }
                catch (Exception)
                {
                    // Malformed JSON or a value of the wrong type ends up here, and ledDisplayList
                    // keeps its earlier contents.
                    result = -1;
                }
            }
            return result;
        }
    }
}
