/*
 * Reads a JSON list of media processor models with their output modes and resolutions into a
 * static cache, and turns that cache into observable collections of FMPDevice and OutputMode for
 * binding. LoadMediaProcList has to run first; until it has run, GetMediaProcFMPModelList returns
 * an empty collection. The private node classes mirror the file's layout, and only the nested
 * public classes are handed to callers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Security.Authentication;
using Newtonsoft.Json;

namespace LorviZa.ViewModels.Pages.Object.Device.FMP
{
    /// <summary>
    /// All state is static, so every caller sees the list from the last successful load.
    /// </summary>
    public class MediaProcFMPModel
    {
        public class OutputMode
        {
            public String Mode
            {
                get { return _mode; }
                set { _mode = value; }
            }

            public List<String> ResolutionList
            {
                get { return _resolutionList; }
                set { _resolutionList = value; }
            }

            private String _mode = String.Empty;
            private List<String> _resolutionList = new List<string>();
        }

        public class FMPDevice
        {
            public String Name
            {
                get { return _name; }
                set { _name = value; }
            }

            public List<OutputMode> OutputModeList
            {
                get { return _outputModeList; }
                set { _outputModeList = value; }
            }

            private String _name = String.Empty;
            private List<OutputMode> _outputModeList = new List<OutputMode>();
        }

        /// <summary>
        /// Json file node
        /// </summary>
        private class OutputModeInfoNode
        {
            /// <summary>
            /// Newtonsoft fills these public fields by matching JSON property names, so renaming a
            /// field changes which key it reads.
            /// </summary>
            public String Mode = "";
            public List<String> Resolution = new List<String>();
        }

        /// <summary>
        /// Json file node
        /// </summary>
        private class MediaProcInfoNode
        {
            public String DisplayName = "";
            public String ModelName = "";
            public List<OutputModeInfoNode> OutputMode = new List<OutputModeInfoNode>();
        }

        /// <summary>
        /// Json file node
        /// </summary>
        private class MediaProcRootNode
        {
            public List<MediaProcInfoNode> MediaProcs = new List<MediaProcInfoNode>();
        }

        /// <summary>
        /// Json file path
        /// </summary>
        private static String jsonFilePath = "Sim\\media_proc.json";

        /// <summary>
        /// MediaProc list
        /// </summary>
        private static List<MediaProcInfoNode> mediaProcList = new List<MediaProcInfoNode>();

        /// <summary>
        /// get MediaProc
        /// </summary>
        /// <returns></returns>
        public static ObservableCollection<FMPDevice> GetMediaProcFMPModelList()
        {
            ObservableCollection<FMPDevice> fMPDevices = new ObservableCollection<FMPDevice>();

            // A new FMPDevice tree is built on each call; each node's ModelName becomes Name, and
            // each output mode keeps its file order.
            foreach (MediaProcInfoNode node in mediaProcList)
            {
                FMPDevice device = new FMPDevice();
                device.Name = node.ModelName;
                foreach (OutputModeInfoNode output in node.OutputMode)
                {
                    OutputMode mode = new OutputMode();
                    mode.Mode = output.Mode;
                    // The resolution list is assigned by reference, so a device's ResolutionList
                    // is the same List object as the cached node's.
                    mode.ResolutionList = output.Resolution;
                    device.OutputModeList.Add(mode);
                }
                fMPDevices.Add(device);
            }

            return fMPDevices;
        }

        /// <summary>
        /// Load Json list
        /// </summary>
        /// <returns></returns>
        public static int LoadMediaProcList()
        {
            // The result is 0 when the file is missing or loads without error and -1 when
            // deserialization throws; a missing file leaves the cached list untouched.
            int result = 0;
            // The relative path is resolved against the process's current working directory.
            if (File.Exists(jsonFilePath) is false)
                return result;
            using (StreamReader file = File.OpenText(jsonFilePath))
            {
                JsonSerializer deser = new JsonSerializer();
                deser.Formatting = Formatting.Indented;
                try
                {
                    MediaProcRootNode? deserData = deser.Deserialize(file, typeof(MediaProcRootNode)) as MediaProcRootNode;
                    // A null root or a null MediaProcs value keeps the previous list instead of
                    // clearing it.
                    if (deserData != null && deserData.MediaProcs != null)
                    {
                        mediaProcList = deserData.MediaProcs;
                    }
                }
                catch (Exception)
                {
                    // Only exceptions from deserialization are caught here; a failure inside
                    // File.OpenText happens outside the try and reaches the caller.
                    result = -1;
                }
            }

            return result;
        }
    }
}
