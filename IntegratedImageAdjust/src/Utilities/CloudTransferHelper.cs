namespace LorviZa.Utilities
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Runtime.ExceptionServices;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using IIAService.Service;
    using Newtonsoft.Json;

    /// <summary>
    /// File upload and download
    /// </summary>
    public class CloudTransferHelper
    {
        private const int BufferSize = 81920; // 80KB
        private static CancellationTokenSource _globalCts = new CancellationTokenSource();

        public delegate void DownloadProgressCallback(int progress);

        public delegate void UploadProgressCallback(int progress);

        /// <summary>
        /// Compress the source folder into a zip file and upload it to S3 cloud storage.
        /// If the folder contains MPCDI, compress the folder into a zip file and upload it to S3 cloud storage.
        /// </summary>
        /// /// <param name="configInfo">Upload file configuration information.</param>
        /// /// <param name="cancellationToken">Cancellation token used to cancel the long-running operation.</param>
        /// <exception cref="CloudBusinessException">
        /// <exception cref="OperationCanceledException">Operation was cancelled.</exception>
        public void CompressAndUploadFile(UploadConfigModel configInfo, CancellationToken cancellationToken = default)
        {
            // 1.压缩源项目
            CompressFolderToZipAsync(configInfo.VssProjectPath, configInfo.VssTempZipPath, CompressionLevel.Optimal, true, cancellationToken);
            // FileSize adds up the sizes of both archives and is sent when asking for upload
            // links, so each archive is counted only once it exists on disk.
            if (File.Exists(configInfo.VssTempZipPath))
            {
                configInfo.FileSize += new FileInfo(configInfo.VssTempZipPath).Length;
            }

            // 2.转换MPCDI
            ConvertVssToMpcdi(configInfo);

            // 3.压缩MPCDI
            if (configInfo.HasMpcdi)
            {
                CompressFolderToZipAsync(configInfo.MpcdiTempSavePath, configInfo.MpcdiTempZipPath, CompressionLevel.Optimal, false, cancellationToken);
                if (File.Exists(configInfo.MpcdiTempZipPath))
                {
                    configInfo.FileSize += new FileInfo(configInfo.MpcdiTempZipPath).Length;
                }
            }

            // 4.上传S3
            UploadFile(configInfo, cancellationToken);
        }

        /// <summary>
        /// Download a file from S3 cloud storage and decompress it to a specified folder.
        /// </summary>
        /// <param name="projectId">The ID of the project.</param>
        /// <param name="projectName">The name of the project.</param>
        /// <returns>The folder the project was extracted into.</returns>
        /// <exception cref="InvalidOperationException">Thrown when an error occurs during the download or decompression process.</exception>
        public string DownloadAndDecompressFile(string projectId, string projectName, string targetFolderPath, DownloadProgressCallback progressCallback = null, CancellationToken cancellationToken = default)
        {
            // Get project default path
            string projectPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            if (!Directory.Exists(targetFolderPath))
            {
                Directory.CreateDirectory(targetFolderPath);
            }

            // User-specified download folder
            string savePath = targetFolderPath;

            // Temporary zip file to extract the file to the target folder
            string tempFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            string fileName = projectName + ".zip";
            try
            {
                // Extraction watches the shared class token rather than the caller's token, so
                // cancelling the caller's token stops only the download step.
                CancellationToken globalToken = _globalCts.Token;

                // 1.Download the file.
                DownloadFile(projectId, fileName, tempFile, progressCallback, cancellationToken);

                // 2.Decompress the file.
                return DecompressZipToFolderAsync(tempFile, savePath, projectName, true, null, globalToken);
            }
            catch (Exception ex)
            {
                // Cancellation is passed on unchanged so callers can tell it apart from real
                // failures, which are wrapped with the project name.
                if (ex is OperationCanceledException)
                {
                    throw;
                }

                var canceled = (ex as AggregateException)?.Flatten().InnerExceptions.OfType<OperationCanceledException>().FirstOrDefault();
                if (canceled != null)
                {
                    ExceptionDispatchInfo.Capture(canceled).Throw();
                }

                throw new InvalidOperationException($"Failed to download and decompress file '{projectName}'", ex);
            }
            finally
            {
                // Delete the temporary zip file.
                DeleteFile(tempFile);
            }
        }

        /// <summary>
        /// Convert MC project to MPCDI.
        /// </summary>
        /// <param name="configInfo">Upload file configuration information.</param>
        private void ConvertVssToMpcdi(UploadConfigModel configInfo)
        {
            using (var dataService = new DataService())
            {
                var result = dataService.VssProjectToMpcdi(configInfo.VssProjectPath, configInfo.MpcdiTempSavePath);
                // Any non-zero result from the conversion is treated as failure and stops the
                // upload before anything is sent.
                if (result != IntPtr.Zero)
                {
                    throw new CloudBusinessException("Failed to initialize MPCDI");
                }
            }

            bool mpcdiDirExists = Directory.Exists(configInfo.MpcdiTempSavePath);
            bool hasFiles = mpcdiDirExists && Directory.GetFiles(configInfo.MpcdiTempSavePath).Any();
            // The calibration export counts as present only when its folder holds at least one
            // file directly; files that sit only in subfolders leave HasMpcdi false.
            configInfo.HasMpcdi = mpcdiDirExists && hasFiles;
        }

        /// <summary>
        /// Requests a presigned download URL for the project with the user token, downloads the file from it and saves it to the specified local path.
        /// </summary>
        /// <param name="projectId">The ID of the project.</param>
        /// <param name="fileName">The name of the file to be downloaded.</param>
        /// <param name="localSavePath">The local path where the downloaded file will be saved.</param>
        /// <param name="progressCallback">Progress callback action.Used to handle download progress updates.</param>
        /// <param name="cancellationToken">Cancellation token to cancel the long-running operation.</param>
        /// <exception cref="CloudBusinessException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        private void DownloadFile(string projectId, string fileName, string localSavePath, DownloadProgressCallback progressCallback = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            int appType = 1;
            if (progressCallback != null)
            {
                // Initial progress is 0
                progressCallback(0);
            }

            try
            {
                CloudHelper downCloudHelper = new CloudHelper();
                var downLoadPresignedRequest = new { projectId, appType };
                string userToken = LoginHelper.UserTokenInfo;
                using (HttpResponseMessage urlResponse = downCloudHelper.SendHttpRequestAsync(HttpMethod.Post, AppConfiguration.GetDownloadPresignedUrl, downLoadPresignedRequest, userToken, cancellationToken, HttpCompletionOption.ResponseHeadersRead).Result)
                {
                    urlResponse.EnsureSuccessStatusCode();
                    var urlResult = JsonConvert.DeserializeObject<dynamic>(urlResponse.Content.ReadAsStringAsync().Result);
                    // Both the HTTP status and the code field in the body must succeed, and a
                    // download link must be present, before anything is fetched.
                    if (urlResult?.code != 200 || urlResult?.downloadUrl == null)
                    {
                        throw new InvalidOperationException($"Failed to download and decompress file '{fileName}'");
                    }

                    string downloadUrl = urlResult?.downloadUrl;

                    // Get the file stream
                    using (var httpClient = new HttpClient())
                    {
                        httpClient.Timeout = TimeSpan.FromMinutes(10);
                        using (var response = httpClient.GetAsync(downloadUrl, HttpCompletionOption.ResponseHeadersRead, cancellationToken).Result)
                        {
                            response.EnsureSuccessStatusCode();
                            // With no Content-Length the total is 0 and only the 0 and 100 reports
                            // are sent.
                            long totalBytes = response.Content.Headers.ContentLength ?? 0;

                            using (var contentStream = response.Content.ReadAsStreamAsync(cancellationToken).Result)
                            {
                                var fileInfo = new FileInfo(localSavePath);

                                // Create the directory
                                if (fileInfo.Directory != null && !fileInfo.Directory.Exists)
                                {
                                    fileInfo.Directory.Create();
                                }

                                // Increase the buffer size
                                var buffer = new byte[1048576]; // 1MB buffer
                                long bytesReadTotal = 0;

                                using (var writer = new FileStream(localSavePath, FileMode.Create, FileAccess.Write, FileShare.Read, buffer.Length))
                                {
                                    int bytesRead;
                                    while ((bytesRead = contentStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken).Result) > 0)
                                    {
                                        writer.WriteAsync(buffer, 0, bytesRead, cancellationToken).Wait();
                                        bytesReadTotal += bytesRead;

                                        // Send progress information.
                                        if (totalBytes > 0 && progressCallback != null)
                                        {
                                            // For example 30 MB read of a 120 MB total gives 25.
                                            // The value is capped at 100 in case more bytes arrive
                                            // than the header announced.
                                            int progress = (int)Math.Round((bytesReadTotal / (double)totalBytes) * 100);
                                            progressCallback(Math.Min(progress, 100));
                                        }
                                    }

                                    if (progressCallback != null)
                                    {
                                        // Ensure final progress is 100%.
                                        progressCallback(100);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Delete the file if an error occurs
                DeleteFile(localSavePath);
                throw;
            }
        }

        /// <summary>
        /// Decompress the zip file to the specified folder.
        /// </summary>
        /// <param name="sourceZipPath">Local Zip File path.</param>
        /// <param name="targetExtractRootDir">The top-level directory for decompression.</param>
        /// <param name="overwriteExisting">Whether to overwrite existing files.Default true.</param>
        /// /// <param name="progressCallback">Decompress progress callback.</param>
        /// <param name="cancellationToken">Cancellation token to cancel the long-running operation.</param>
        /// <returns>The numbered folder the archive was extracted into.</returns>
        /// <exception cref="OperationCanceledException">The operation was canceled.</exception>
        private static string DecompressZipToFolderAsync(string sourceZipPath, string targetExtractRootDir, string extractRootName, bool overwriteExisting = true, DownloadProgressCallback progressCallback = null, CancellationToken cancellationToken = default)
        {
            // Each download goes into a fresh numbered folder under the target root, so the
            // extracted project never mixes with an earlier copy.
            string targetFolderPath = CreateDownloadDirectory(targetExtractRootDir, extractRootName);
            if (!Directory.Exists(targetFolderPath))
            {
                Directory.CreateDirectory(targetFolderPath);
            }

            string extractRoot = Path.GetFullPath(targetFolderPath);
            string extractRootPrefix = extractRoot.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)
                ? extractRoot
                : extractRoot + Path.DirectorySeparatorChar;

            using (var zipStream = new FileStream(sourceZipPath, FileMode.Open, FileAccess.Read, FileShare.Read, BufferSize, FileOptions.SequentialScan | FileOptions.Asynchronous))
            {
                using (var archive = new ZipArchive(zipStream, ZipArchiveMode.Read))
                {
                    foreach (var entry in archive.Entries)
                    {
                        // Calculate the output path:Directory name + relative path
                        string relativePath = entry.FullName.Substring(entry.FullName.IndexOf('\\') + 1);
                        string fullPath = Path.GetFullPath(Path.Combine(targetFolderPath, relativePath));
                        // A resolved path must either sit under the extraction root or be the root
                        // itself; any other path, for example one reached through "..", stops the
                        // whole extraction with an exception, and files already written before
                        // that entry stay on disk.
                        if (!fullPath.StartsWith(extractRootPrefix, StringComparison.OrdinalIgnoreCase)
                            && !string.Equals(fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), extractRoot.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
                        {
                            throw new InvalidDataException($"Zip entry '{entry.FullName}' is outside the target folder.");
                        }

                        // Create a directory
                        if (entry.FullName.EndsWith('/'))
                        {
                            string dir = Path.GetDirectoryName(fullPath);
                            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                            {
                                Directory.CreateDirectory(dir);
                            }

                            continue;
                        }

                        // Skip existing files
                        if (File.Exists(fullPath) && !overwriteExisting)
                        {
                            continue;
                        }

                        // Extract the file
                        ExtractZipEntryToFileAsync(entry, fullPath, cancellationToken);
                    }
                }
            }

            return targetFolderPath;
        }

        /// <summary>
        /// Create a download directory.
        /// </summary>
        /// <param name="rootDirectory">The corresponding directory where the decompressed zip file is stored.</param>
        /// <param name="baseFolderName">The directory where the decompressed zip file is stored.</param>
        /// <returns>Directory.</returns>
        private static string CreateDownloadDirectory(string rootDirectory, string baseFolderName)
        {
            if (!Directory.Exists(rootDirectory))
            {
                Directory.CreateDirectory(rootDirectory);
            }

            // 1️⃣ 查找已有的目录（只匹配 01_VisualSoftwareSuite(num) 格式）
            string escapedName = Regex.Escape(baseFolderName);
            // Matches the base name alone or the base name followed by a number in brackets,
            // ignoring case. For "Demo" with folders "Demo" and "demo(3)" the numbers are 0 and 3,
            // so the next folder is "Demo(4)"; with no match the base name itself is used.
            string pattern = $"^{escapedName}(\\((\\d+)\\))?$";
            var regex = new Regex(pattern, RegexOptions.IgnoreCase);

            var maxInDir = Directory
                .GetDirectories(rootDirectory)
                .Select(dir => new DirectoryInfo(dir).Name)
                .Select(name => regex.Match(name))
                .Where(match => match.Success)
                .Select(match =>
                {
                    string numStr = match.Groups[2].Value;
                    // An empty second group means the folder carries the bare base name, which
                    // counts as number 0. A bracketed number too large for an int makes int.Parse
                    // throw.
                    return string.IsNullOrEmpty(numStr) ? 0 : int.Parse(numStr);
                })
                .ToList();

            // Always picks one above the highest number found rather than filling gaps, so with
            // "Demo" and "Demo(5)" present the new folder is "Demo(6)". Existing downloads are
            // never reused or overwritten.
            int next = maxInDir.Any() ? maxInDir.Max() + 1 : 0;
            string newProjectFolderName = next == 0 ? baseFolderName : $"{baseFolderName}({next})";
            string newProjectFolderPath = Path.Combine(rootDirectory, newProjectFolderName);

            // Create the directory.
            Directory.CreateDirectory(newProjectFolderPath);

            return newProjectFolderPath;
        }

        /// <summary>
        /// Compresses the source folder into a zip file and asynchronously writes it to the target path.
        /// </summary>
        /// <param name="sourceFolderPath">The source folder path.</param>
        /// <param name="targetZipPath">The target zip file path.</param>
        /// <param name="level">The compression level.</param>
        /// <param name="includeBaseFolder">Whether to include the source folder itself in the zip.</param>
        /// <param name="cancellationToken">Cancellation token to cancel the long-running operation.</param>
        /// <exception cref="OperationCanceledException">Operation was cancelled.</exception>
        private static void CompressFolderToZipAsync(string sourceFolderPath, string targetZipPath, CompressionLevel level = CompressionLevel.Optimal, bool includeBaseFolder = true, CancellationToken cancellationToken = default(CancellationToken))
        {
            string targetFolderPath = Path.GetDirectoryName(targetZipPath);
            if (!string.IsNullOrEmpty(targetFolderPath) && !Directory.Exists(targetFolderPath))
            {
                Directory.CreateDirectory(targetFolderPath);
            }

            if (File.Exists(targetZipPath))
            {
                // A stale archive is removed first because the stream below opens with CreateNew,
                // which fails if the file still exists.
                DeleteFile(targetZipPath);
            }

            cancellationToken.ThrowIfCancellationRequested();

            using (var zipStream = new FileStream(targetZipPath, FileMode.CreateNew, FileAccess.Write, FileShare.None, BufferSize, FileOptions.SequentialScan | FileOptions.Asynchronous))
            {
                using (var archive = new ZipArchive(zipStream, ZipArchiveMode.Create, false))
                {
                    var sourceFolder = new DirectoryInfo(sourceFolderPath);

                    // Create all subdirectory entries first
                    var allDirs = Directory.GetDirectories(sourceFolderPath, "*", SearchOption.AllDirectories);
                    foreach (var dirPath in allDirs)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        string relativePath = GetRelativePath(dirPath, sourceFolder.FullName, includeBaseFolder);
                        if (!string.IsNullOrEmpty(relativePath))
                        {
                            archive.CreateEntry(relativePath + "/");
                        }
                    }

                    // Traverse all files (with index)
                    var files = sourceFolder.EnumerateFiles("*.*", SearchOption.AllDirectories);
                    foreach (var file in files)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        // Files inside the folder: Zip_PrefixPath/project.vss
                        string zipEntryPath = GetZipEntryRelativePath(file, sourceFolder, includeBaseFolder);

                        var zipEntry = archive.CreateEntry(zipEntryPath, level);

                        // Write the file asynchronously
                        WriteFileToZipEntryAsync(file, zipEntry, cancellationToken).Wait();
                    }

                    // A cancel after the last file still throws before the archive is disposed, so
                    // the caller does not treat the archive as finished.
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }
        }

        /// <summary>  
        /// Gets the relative path of the subdirectory.    
        /// </summary>
        private static string GetRelativePath(string fullPath, string basePath, bool includeBaseFolder)
        {
            // With the base folder included, paths are taken relative to the parent of the source
            // folder, so the source folder's own name becomes the first path segment, matching the
            // file entries from GetZipEntryRelativePath.
            string baseFolder = includeBaseFolder ? Path.GetDirectoryName(basePath) : basePath;
            if (baseFolder == null)
            {
                return string.Empty;
            }

            if (fullPath.StartsWith(baseFolder))
            {
                // The prefix test is a plain string comparison, so the base must be spelled the
                // same way as the paths from Directory.GetDirectories for a non-empty result.
                return fullPath.Substring(baseFolder.Length).TrimStart('\\', '/');
            }

            return string.Empty;
        }

        private void UploadFile(UploadConfigModel configInfo, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Both upload links are requested in a single call before any upload starts; the
            // calibration link is used only when HasMpcdi is true.
            var postPresignedInfo = GetUploadPresignedUrl(configInfo.VssFileName, configInfo.MpcdiFileName, configInfo.VssProjectName, configInfo.FileSize).Result;

            // 1.Upload VSS
            UploadToCloud(configInfo.VssTempZipPath, postPresignedInfo.vss, cancellationToken).Wait();

            // 2.Upload which has MPCDI
            if (configInfo.HasMpcdi)
            {
                UploadToCloud(configInfo.MpcdiTempZipPath, postPresignedInfo.mpcdi, cancellationToken).Wait();
            }
        }

        private async Task UploadToCloud(string tempZipPath, PostPresignedData s3Info, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var fileStream = new FileStream(tempZipPath, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize: BufferSize, useAsync: true))
            {
                using (var formData = new MultipartFormDataContent())
                {
                    // The presigned form fields are added before the file part, since storage
                    // services that take form posts expect the file to be the last field.
                    foreach (var field in s3Info.formFields)
                    {
                        formData.Add(new StringContent(field.Value), field.Key);
                    }

                    var fileContent = new StreamContent(fileStream);
                    fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse("application/zip");
                    formData.Add(fileContent, "file", Path.GetFileName(tempZipPath));

                    using (var httpClient = new HttpClient())
                    {
                        httpClient.Timeout = TimeSpan.FromMinutes(30);
                        (await httpClient.PostAsync(s3Info.uploadUrl, formData, cancellationToken)).EnsureSuccessStatusCode();
                    }
                }
            }
        }

        private async Task<(PostPresignedData vss, PostPresignedData mpcdi)> GetUploadPresignedUrl(string vssFileName, string mpcdiFileName, string projectName, long uploadFileSize)
        {
            CloudHelper upCloudHelper = new CloudHelper();
            var uploadPresignedRequest = new UploadPresignedRequest()
            {
                vssFileName = vssFileName,
                mpcdiFileName = mpcdiFileName,
                projectName = projectName,
                uploadFileSize = uploadFileSize,
            };

            string userToken = LoginHelper.UserTokenInfo;

            var urlResponse = await upCloudHelper.SendHttpRequestAsync(HttpMethod.Post, AppConfiguration.GetUploadPresignedUrl, uploadPresignedRequest, userToken, default, HttpCompletionOption.ResponseContentRead);
            if (urlResponse.IsSuccessStatusCode)
            {
                var apiResult = JsonConvert.DeserializeObject<PostPresignedApiResponse>(await urlResponse.Content.ReadAsStringAsync());
                if (apiResult?.code == 200)
                {
                    return (apiResult.vss, apiResult.mpcdi);
                }
                else
                {
                    throw new CloudBusinessException("Upload Failed.");
                }
            }
            else
            {
                throw new CloudBusinessException("Upload Failed.");
            }
        }

        /// <summary>
        /// Extracts the compressed file to the specified location, which can be a specified file path or folder.
        /// </summary>
        /// <param name="entry">The ZipArchiveEntry to extract.</param>
        /// <param name="targetFilePath">The file path to extract the compressed file to.</param>
        /// <param name="cancellationToken">Cancellation token to cancel the long-running operation.</param>
        /// <exception cref="OperationCanceledException">Operation was cancelled.</exception>
        private static void ExtractZipEntryToFileAsync(ZipArchiveEntry entry, string targetFilePath, CancellationToken cancellationToken)
        {
            using (var outputStream = entry.Open())
            using (var fileOutputStream = new FileStream(targetFilePath, FileMode.Create, FileAccess.Write, FileShare.None, BufferSize, FileOptions.SequentialScan))
            {
                outputStream.CopyToAsync(fileOutputStream, BufferSize, cancellationToken).Wait();
            }
        }

        /// <summary>
        /// Generates the relative path within a ZIP archive for a given file.
        /// </summary>
        /// <param name="file">The file for which to generate the relative path within the ZIP archive.</param>
        /// <param name="sourceFolder">The source folder containing the file.</param>
        /// <param name="includeBaseFolder">Indicates whether to include the base folder in the ZIP archive entry.</param>
        /// <returns>The relative path within the ZIP archive for the file.</returns>
        private static string GetZipEntryRelativePath(FileInfo file, DirectoryInfo sourceFolder, bool includeBaseFolder)
        {
            // relative path to the source folder
            string relativePath = file.FullName.Substring(sourceFolder.FullName.Length + 1);

            // relative path to the zip file
            if (!includeBaseFolder)
            {
                return relativePath;
            }

            // include base folder in the zip file
            return Path.Combine(sourceFolder.Name, relativePath);
        }

        /// <summary>
        /// Asynchronously writes a file to a ZIP archive entry.
        /// </summary>
        /// <param name="file">The file to be written to the ZIP archive entry.</param>
        /// <param name="zipEntry">The ZIP archive entry to which the file will be written.</param>
        /// <param name="token">The cancellation token to monitor for cancellation requests.</param>
        private static async Task WriteFileToZipEntryAsync(FileInfo file, ZipArchiveEntry zipEntry, CancellationToken token)
        {
            using (var fileStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.Read, BufferSize, FileOptions.SequentialScan | FileOptions.Asynchronous))
            using (var entryStream = zipEntry.Open())
            {
                await fileStream.CopyToAsync(entryStream, BufferSize, token);
            }
        }

        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        /// <param name="FileName">The path of the file to be deleted.</param>
        public static void DeleteFile(string FileName)
        {
            if (File.Exists(FileName))
            {
                // Up to five attempts spaced 200 ms apart, for a file still held open briefly by
                // another handle; if every attempt fails the method returns quietly and the file
                // stays.
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        File.Delete(FileName);
                        break;
                    }
                    catch (IOException)
                    {
                        Thread.Sleep(200);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the specified folder.
        /// </summary>
        /// <param name="path">The path of the folder to be deleted.</param>
        public static void DeleteFolder(string path)
        {
            // Check if folder exists
            if (Directory.Exists(path))
            {
                // Same five-try retry as DeleteFile; only IOException is retried, and other errors
                // such as access denied are thrown at once.
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        // Delete old folder with all subdirectories and files
                        Directory.Delete(path, recursive: true);
                        break;
                    }
                    catch (IOException)
                    {
                        Thread.Sleep(200);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the source project file.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="projectName">Project name.</param>
        public void DeleteAllSourceFile(string projectId, string projectName)
        {
            // Delete file
            try
            {
                CloudHelper deleteCloudHelper = new CloudHelper();
                var downLoadRequest = new DeleteCloudRequest { projectId = projectId };
                string userToken = LoginHelper.UserTokenInfo;
                deleteCloudHelper.SendHttpRequestAsync(HttpMethod.Delete, AppConfiguration.DeleteProjectAllSourceUrl, downLoadRequest, userToken, default, HttpCompletionOption.ResponseContentRead).Wait();
            }
            catch (Exception ex)
            {
                // Any failure from the delete request is wrapped with the project name so the
                // caller sees a single exception type.
                throw new InvalidOperationException($"Failed to delete file '{projectName}'", ex);
            }
        }
    }
}
