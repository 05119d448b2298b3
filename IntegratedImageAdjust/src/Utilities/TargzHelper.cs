/*
 * Extracts a tar archive that may be split across numbered part files, using one static
 * BackgroundWorker. Begin stores the input and output paths in static fields and starts the
 * worker. worker_DoWork checks that the input is a tar, collects the parts with GetAllPartFile and
 * sums their sizes into allFileSize. It then joins the parts into a temporary file with MergeFile,
 * unpacks that file with UnzipFile and deletes it. MergeFile reports 0–50 percent and UnzipFile
 * 50–100, both scaled by allFileSize, and the outcome arrives through the same ProgressChanged
 * callback as 200, 201 or 202.
 */
using System.ComponentModel;
using System.IO;
using System.Text;

using SharpCompress.Archives.Tar;
using SharpCompress.Common;
using SharpCompress.Common.Tar;
using SharpCompress.Readers.Tar;
using System;
using System.Collections.Generic;

namespace LorviZa.Utilities
{
    public static class TargzHelper
    {
        /// <summary>
        /// Set true when the worker body starts and back to false in the completion handler, so it
        /// is still false between Begin and the moment the worker thread actually runs.
        /// </summary>
        public static bool IsWorking = false;
        /// <summary>
        /// Receives both percentages (0–100) and the completion codes 200 on success, 201 on cancel
        /// and 202 on error, so a subscriber has to tell them apart by value.
        /// </summary>
        public static Action<int>? ProgressChanged = null;

        /// <summary>
        /// Backgrond worker
        /// </summary>
        private static BackgroundWorker? worker = new BackgroundWorker();

        /// <summary>
        /// File paths
        /// </summary>

        private static string zipFilePath = "";
        private static string extractPath = "";
        /// <summary>
        /// Sum of the lengths of the input and every part; the merged temp file has this same
        /// length, so stream positions in either phase divide by it to give a fraction.
        /// </summary>
        private static long allFileSize = 0;

        /// <summary>
        /// Initializes static members of the <see cref="TargzHelper"/> class.
        /// </summary>
        static TargzHelper()
        {
            InitializeBackgroundWorker();
        }

        /// <summary>
        /// Using Backgroud Worker to unzip file
        /// </summary>
        /// <param name="zipFilePath"></param>
        /// <param name="extractPath"></param>
        public static void Begin(string zipFilePath, string extractPath)
        {
            TargzHelper.zipFilePath = zipFilePath;
            TargzHelper.extractPath = extractPath;
            if(worker != null)
                worker.RunWorkerAsync();
        }

        /// <summary>
        /// Stop Working
        /// </summary>
        public static void Stop()
        {
            // CancelAsync only sets CancellationPending; the merge and extract loops see it at
            // their next chunk or entry, so cancellation is not immediate.
            if (worker != null)
                worker.CancelAsync();
        }

        #region DoWork, ProgressChanged, workCompleted

        private static void InitializeBackgroundWorker()
        {
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
        }

        private static void worker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after worker_DoWork returns or throws; an exception thrown there arrives here
            // as e.Error and becomes code 202 instead of propagating to the caller of Begin.
            IsWorking = false;
            if (e.Cancelled)
            {
                ProgressChanged?.Invoke(201);
            }
            else if (e.Error != null)
            {
                ProgressChanged?.Invoke(202);
            }
            else
            {
                ProgressChanged?.Invoke(200);
            }
        }

        private static void worker_ProgressChanged(object? sender, ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
                ProgressChanged.Invoke(e.ProgressPercentage);
        }

        #endregion

        /// <summary>
        /// Returns the input file followed by its numbered parts, or null when the parts can't form
        /// an unbroken sequence. Example: input a.cmt with siblings a.001 and a.002 gives [a.cmt,
        /// a.001, a.002]; siblings a.001 and a.003 give null because the second sorted extension is
        /// not .002.
        /// </summary>
        private static List<FileInfo>? GetAllPartFile(string zipFilePath)
        {
            List<FileInfo>? allFile = null;
            // Only the last extension is stripped, so siblings must match everything before their
            // final dot; the input file itself is collected as a part too unless its extension is
            // .cmt.
            string firstFileName = Path.GetFileNameWithoutExtension(Path.GetFileName(zipFilePath));
            string? directory = Path.GetDirectoryName(zipFilePath);

            if (directory != null)
            {
                string[] files = Directory.GetFiles(directory);
                List<string> allPartFile = new List<string>();
                foreach (var item in files)
                {
                    string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(item);
                    if (!Path.GetExtension(item).ToLower().Equals(".cmt") && fileNameWithoutExtension.Equals(firstFileName))
                        allPartFile.Add(item);
                }

                //limitation of continuous file
                if (allPartFile.Count > 998)
                {
                    return null;
                }

                // Sorting puts the zero-padded extensions in numeric order, so the loop can demand
                // .001, .002 and so on at matching indexes; more than 998 parts was already
                // rejected above.
                allPartFile.Sort();
                for (int i = 0; i < allPartFile.Count; i++)
                {
                    string numberPart = Path.GetExtension(allPartFile[i]);
                    string cmpString = "." + (i + 1).ToString("000");
                    if (numberPart != cmpString)
                    {
                        return null;
                    }
                }

                List<string> allfileUnderPath = new List<string> { zipFilePath };
                allfileUnderPath.AddRange(allPartFile);

                allFile = new List<FileInfo>();
                foreach (var item in allfileUnderPath)
                {
                    allFile.Add(new FileInfo(item));
                }
            }

            return allFile;
        }

        private static void worker_DoWork(object? sender, DoWorkEventArgs e)
        {
            IsWorking = true;

            if (!TarArchive.IsTarFile(zipFilePath))
            {
                // A thrown exception ends the worker and reaches worker_RunWorkerCompleted as
                // e.Error, giving code 202.
                throw new Exception("is not Tar file.");
            }
            
            List<FileInfo>? fileList = GetAllPartFile(zipFilePath);
            if (fileList == null || fileList.Count == 0)
            {
                throw new Exception("is not Tar file.");
            }

            allFileSize = 0;
            foreach (FileInfo file in fileList)
            {
                allFileSize += file.Length;
            }

            //merge tar.001 tar.002 -> xxx.tmp
            string? directory = Path.GetDirectoryName(zipFilePath);
            if (directory != null)
            {
                string tempTargetPath = Path.Combine(directory, Guid.NewGuid().ToString() + ".tmp");
                MergeFile(fileList, tempTargetPath);
                // MergeFile stops copying once cancellation is pending but leaves the partial file
                // behind, so it is removed here.
                if (worker.CancellationPending)
                {
                    File.Delete(tempTargetPath);
                    e.Cancel = true;
                }
                else if (File.Exists(tempTargetPath))
                {
                    try
                    {
                        UnzipFile(tempTargetPath, extractPath);
                    }
                    finally
                    {
                        File.Delete(tempTargetPath);
                    }
                    e.Cancel = worker.CancellationPending;
                }
                else
                { 
                    // Reached when MergeFile hit an I/O error, since it swallows the exception and
                    // deletes its own output.
                    throw new Exception("merged file was not created.");
                }
            }
        }

        /// <summary>
        /// Walks the merged file with a raw stream and a TarReader over that same stream. Before
        /// each entry it peeks the first 100 bytes of the next 512-byte block, which is the name
        /// field of a tar header. A block whose name is all zero bytes is skipped whole; otherwise
        /// the stream is rewound and the reader parses the header. It uses the static worker and
        /// allFileSize, so it expects to run inside worker_DoWork.
        /// </summary>
        public static void UnzipFile(string zipFilePath, string unzipFilePath)
        {
            Stream? stream = null;
            TarReader? reader = null;
            FileStream? fs = null;

            try
            {
                stream = File.OpenRead(zipFilePath);
                reader = TarReader.Open(stream);
                while (stream.Position < stream.Length && !worker.CancellationPending)
                {
                    byte[] sizeNameBuffer = new byte[100];
                    stream.Read(sizeNameBuffer, 0, sizeNameBuffer.Length);
                    if (string.IsNullOrEmpty(Encoding.UTF8.GetString(sizeNameBuffer).TrimEnd('\0')))
                    {
                        // The 100 bytes already read plus these 412 move exactly one 512-byte
                        // block; the zero blocks that end the archive are consumed this way until
                        // the stream ends.
                        stream.Seek(412, SeekOrigin.Current);
                        //EoF=512*3=1536
                        continue;
                    }
                    //Seek to the header and start reading with the reader
                    stream.Seek(-100, SeekOrigin.Current);

                    if (!reader.MoveToNextEntry())
                    {
                        break;
                    }

                    if (!reader.Entry.IsDirectory)
                    {
                        string key = reader.Entry.Key;
                        string? fileName = Path.GetFileName(key);
                        string? filePath = Path.GetDirectoryName(key);

                        if (fileName != null && filePath != null) 
                        {
                            string dir = Path.Combine(unzipFilePath, filePath);
                            string temp = Path.Combine(dir, fileName);
                            // Entries whose key resolves outside the target folder, for example
                            // ../x.txt, are read through to Stream.Null rather than written, and
                            // the loop moves on.
                            if (!IsInsideFolder(unzipFilePath, temp))
                            {
                                using (EntryStream skippedStream = reader.OpenEntryStream())
                                {
                                    skippedStream.CopyTo(Stream.Null);
                                }
                                continue;
                            }
                            if (!Directory.Exists(dir))
                            {
                                Directory.CreateDirectory(dir);
                            }
                            using (EntryStream entryStream = reader.OpenEntryStream())
                            {
                                using (fs = new FileStream(temp, FileMode.Create))
                                {
                                    entryStream.CopyTo(fs);
                                    // Extraction covers 50–100 percent. Example: allFileSize 200
                                    // MB and the stream at 100 MB gives (0.5 + 100/200 × 0.5) ×
                                    // 100 = 75.
                                    worker.ReportProgress((int)((0.5 + (stream.Position / (double)allFileSize * 0.5)) * 100));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Dispose();
                }
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }

        }

        /// <summary>
        /// Makes both paths absolute, which resolves .. segments, and checks that path starts with
        /// baseFolder. A separator is appended to the root so that C:\out does not accept
        /// C:\output\x. The comparison ignores case, and an empty baseFolder means the current
        /// directory.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!Path.EndsInDirectorySeparator(root))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Appends the parts in list order. Missing parts are skipped silently, and any I/O error
        /// is swallowed and the partial file is deleted.
        /// </summary>
        public static void MergeFile(List<FileInfo> fileInfos, string destinationFile)
        {
            try
            {
                using (var writer = new FileStream(destinationFile, FileMode.Create, FileAccess.Write))
                {
                    foreach (FileInfo file in fileInfos)
                    {
                        if (File.Exists(file.FullName))
                        {
                            using (var reader = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
                            {
                                // Copies in 512 KB chunks and checks cancellation before each
                                // read; after cancellation the outer loop still opens the
                                // remaining parts but copies nothing from them.
                                byte[] buffer = new byte[512 * 1024];
                                int length;
                                while (!worker.CancellationPending && (length = reader.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    writer.Write(buffer, 0, length);
                                    // Merging covers 0–50 percent. Example: allFileSize 200 MB and
                                    // 100 MB written gives 100/200 × 0.5 × 100 = 25.
                                    worker.ReportProgress((int)((writer.Position / (double)allFileSize * 0.5) * 100));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                File.Delete(destinationFile);
            }
        }
    }
}
