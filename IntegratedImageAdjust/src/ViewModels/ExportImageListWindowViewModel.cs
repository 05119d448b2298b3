/*
 * Backs a window that lists screenshots and camera captures from the project's two image folders.
 * The user can tick items one at a time or through a three-state select-all value per list, then
 * export the ticked files into a ZIP or delete them from disk. Both lists are filled in the
 * constructor. Each item's selection change feeds back into the matching select-all value, while
 * the select-all setters push their value down to every item. A single selectedUpdating flag keeps
 * those two directions from recursing into each other. Export and delete run when their messenger
 * tokens arrive, and selection changes broadcast a boolean saying whether anything is ticked.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using DialogResult = System.Windows.Forms.DialogResult;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace LorviZa.ViewModels
{
    public partial class ExportImageListWindowViewModel : BasePageViewModel
    {
        /// <summary>
        /// Reentrancy guard shared by both lists. While it is true, the select-all setters skip
        /// pushing to items and keep a null value, and the Update methods skip recomputing the
        /// header.
        /// </summary>
        private bool selectedUpdating = false;

        bool? _isAllSelected = false;

        /// <summary>
        /// Three-state header value. True or false is pushed to every image item, and null means
        /// some but not all are selected. A null written from outside an internal update, such as
        /// by a three-state checkbox, is turned into false, so it clears every item.
        /// </summary>
        public bool? IsAllSelected
        {
            get => _isAllSelected;
            set
            {
                _isAllSelected = value;

                if (!selectedUpdating && _isAllSelected == null)
                {
                    _isAllSelected = false;
                }

                // Raised after the null-to-false coercion so a bound view picks up the coerced
                // value rather than the null it wrote.
                OnPropertyChanged(nameof(IsAllSelected)); // Cần phát OnPropertyChanged sau khi cập nhật giá trị

                if (!selectedUpdating)
                {
                    // Each item.IsSelected change below fires that item's PropertyChanged handler,
                    // which calls UpdateIsAllSelected. With the flag set, that call only re-sends
                    // the status message and does not write IsAllSelected back.
                    selectedUpdating = true;

                    if (_isAllSelected == true)
                    {
                        foreach (var item in ImageItems)
                        {
                            item.IsSelected = true;
                        }
                    }
                    else if (_isAllSelected == false)
                    {
                        foreach (var item in ImageItems)
                        {
                            item.IsSelected = false;
                        }
                    }

                    // Sent once more after the loop so listeners get the final state, even when
                    // the list is empty and no item handler ran.
                    WeakReferenceMessenger.Default.Send((object)GetSelectImageStatus(), MessageToken.SelectScreenshot);

                    selectedUpdating = false;
                }
            }
        }

        [ObservableProperty] private ObservableCollection<ImageItem> _imageItems = new();

        bool? _isAllCameraCptSelected = false;

        /// <summary>
        /// Same pattern as IsAllSelected, applied to the camera capture items and their
        /// IsCptSelected flag.
        /// </summary>
        public bool? IsAllCameraCptSelected
        {
            get => _isAllCameraCptSelected;
            set
            {
                _isAllCameraCptSelected = value;

                if (!selectedUpdating && _isAllCameraCptSelected == null)
                {
                    _isAllCameraCptSelected = false;
                }

                OnPropertyChanged(nameof(IsAllCameraCptSelected)); // Cần phát OnPropertyChanged sau khi cập nhật giá trị

                if (!selectedUpdating)
                {
                    selectedUpdating = true;

                    if (_isAllCameraCptSelected == true)
                    {
                        foreach (var item in CameraCptItems)
                        {
                            item.IsCptSelected = true;
                        }
                    }
                    else if (_isAllCameraCptSelected == false)
                    {
                        foreach (var item in CameraCptItems)
                        {
                            item.IsCptSelected = false;
                        }
                    }

                    WeakReferenceMessenger.Default.Send((object)GetSelectImageStatus(), MessageToken.SelectScreenshot);

                    selectedUpdating = false;
                }
            }
        }

        [ObservableProperty] private ObservableCollection<CameraCptItem> _cameraCptItems = new();

        /// <summary>
        /// Per-item toggle commands that receive the clicked item as their parameter. They are
        /// built in the constructor after both lists are loaded.
        /// </summary>
        public ICommand ToggleSelectCommand { get; }
        public ICommand ToggleCameraCptSelectCommand { get; }

        [RelayCommand]
        public void Loaded()
        {

        }

        /// <summary>
        /// Removes the export and delete message handlers when the view unloads, the same as
        /// OnDeactivated, so an unloaded view no longer reacts to these tokens.
        /// </summary>
        [RelayCommand]
        public void UnLoaded()
        {
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.ExportScreenshot);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeleteScreenshot);
        }

        protected override void OnActivated()
        {
            base.OnActivated();        

            // Message payloads are ignored. Receiving either token is enough to run export or
            // delete on the current selection.
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.ExportScreenshot, (o, m) =>
            {
                ExportSelectedImagesAsync();
            });

            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.DeleteScreenshot, (o, m) =>
            {
                DeleteSelected();
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.ExportScreenshot);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeleteScreenshot);
        }

        /// <summary>
        /// Both lists are loaded from disk here, so constructing the view model reads both folders
        /// and decodes every image on the calling thread.
        /// </summary>
        public ExportImageListWindowViewModel()
        {
            LoadImages();
            LoadCaptureImages();
            ToggleSelectCommand = new RelayCommand<ImageItem>(ToggleSelectedItem);
            ToggleCameraCptSelectCommand = new RelayCommand<CameraCptItem>(ToggleCameraCptSelectItem);
        }

        /// <summary>
        /// Flipping IsSelected also triggers UpdateIsAllSelected through the handler attached in
        /// LoadImages, so the selection status is broadcast twice for one click.
        /// </summary>
        private void ToggleSelectedItem(ImageItem? item)
        {
            item!.IsSelected = !item.IsSelected;
            WeakReferenceMessenger.Default.Send((object)GetSelectImageStatus(), MessageToken.SelectScreenshot);
        }

        private void ToggleCameraCptSelectItem(CameraCptItem? item)
        {
            item!.IsCptSelected = !item.IsCptSelected;
            WeakReferenceMessenger.Default.Send((object)GetSelectImageStatus(), MessageToken.SelectScreenshot);
        }

        /// <summary>
        /// Recomputes the header from the items. With three images of which two are selected,
        /// allSelected and allUnselected are both false, so IsAllSelected becomes null. The flag is
        /// set first so the setter keeps that null and does not push a value back to the items.
        /// </summary>
        private void UpdateIsAllSelected()
        {
            if (!selectedUpdating)
            {
                selectedUpdating = true;

                // An empty list counts as not all selected. This path returns before the status
                // message at the end is sent.
                if (ImageItems.Count == 0)
                {
                    IsAllSelected = false;
                    selectedUpdating = false;
                    return;
                }

                var allSelected = ImageItems.All(x => x.IsSelected);
                var allUnselected = ImageItems.All(x => !x.IsSelected);

                IsAllSelected = allSelected ? true : (allUnselected ? false : null);

                selectedUpdating = false;
            }
            // Runs even when the guard was already set. This is how per-item changes during a bulk
            // select still broadcast the selection status.
            WeakReferenceMessenger.Default.Send((object)GetSelectImageStatus(), MessageToken.SelectScreenshot);
        }

        /// <summary>
        /// Camera capture counterpart of UpdateIsAllSelected, driven by IsCptSelected.
        /// </summary>
        private void UpdateIsCptAllSelected()
        {
            if (!selectedUpdating)
            {
                selectedUpdating = true;

                if (CameraCptItems.Count == 0)
                {
                    IsAllCameraCptSelected = false;
                    selectedUpdating = false;
                    return;
                }

                var allSelected = CameraCptItems.All(x => x.IsCptSelected);
                var allUnselected = CameraCptItems.All(x => !x.IsCptSelected);

                IsAllCameraCptSelected = allSelected ? true : (allUnselected ? false : null);

                selectedUpdating = false;
            }
            WeakReferenceMessenger.Default.Send((object)GetSelectImageStatus(), MessageToken.SelectScreenshot);
        }

        private void LoadImages()
        {
            // When the current count has reached Utilities.Maximum, a warning is shown and the
            // load is abandoned unless the dialog returns true.
            if (ImageItems.Count >= Utilities.Utilities.Maximum)
            {
                var dialog = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_MM_Title"), LanguageUtils.GetLanguageText("WM_CMS_MM_Content"), "", LanguageUtils.GetLanguageText("GL_Close")) { MessageIcon = MessageBoxWindow.IconType.Warning };
                if (!dialog.ShowDialog().GetValueOrDefault())
                {
                    return;
                }
            }
            try
            {
                List<string> savedImages = new List<string>();
                string picturePath = ProjectManager.GetInstance().GetScreenshotPath();
                string[] imageExtensions = new[] { ".jpg", ".jpeg", ".png", ".bmp" };
                if (System.IO.Directory.Exists(picturePath))
                {
                    // Keeps only files whose lower-cased extension is one of the four listed, so
                    // "A.PNG" is included. The list is ordered by file creation time, oldest
                    // first.
                    savedImages = System.IO.Directory.GetFiles(picturePath).Where(file => imageExtensions.Contains(System.IO.Path.GetExtension(file).ToLowerInvariant())).OrderBy(f => File.GetCreationTime(f)).ToList();
                }

                // Cleared only after the folder was read. If the folder does not exist, the list
                // ends up empty.
                ImageItems.Clear();
                foreach (var imagePath in savedImages)
                {
                    try
                    {
                        // ImageItem decodes the file in its constructor, so an unreadable image
                        // throws here. It is logged and skipped while the rest still load.
                        ImageItems.Add(new ImageItem(imagePath));
                    }
                    catch (Exception ex)
                    {
                        LogUtils.Error(ex);
                    }
                }             
            }
            catch (Exception ex)
            {
                LogUtils.Error(ex);
            }

            // Handlers are attached after the list is filled and after each item has set
            // IsSelected to false in its constructor, so loading raises no selection updates.
            // ImageItem derives from ObservableRecipient, which is an ObservableObject, so image
            // items pass this type check.
            foreach (var item in ImageItems)
            {
                if (item == null) continue;
                if (item is ObservableObject observableItem)
                {
                    // Only IsSelected changes feed the header recomputation. Other properties such
                    // as ImageSource are ignored.
                    observableItem.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == nameof(ImageItem.IsSelected))
                        {
                            UpdateIsAllSelected();
                        }
                    };
                }
            }

        }

        /// <summary>
        /// Same load sequence as LoadImages. It reads the camera capture folder into CameraCptItems
        /// and wires IsCptSelected changes to UpdateIsCptAllSelected.
        /// </summary>
        private void LoadCaptureImages()
        {
            if (CameraCptItems.Count >= Utilities.Utilities.Maximum)
            {
                var dialog = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_MM_Title"), LanguageUtils.GetLanguageText("WM_CMS_MM_Content"), "", LanguageUtils.GetLanguageText("GL_Close")) { MessageIcon = MessageBoxWindow.IconType.Warning };
                if (!dialog.ShowDialog().GetValueOrDefault())
                {
                    return;
                }
            }
            try
            {
                List<string> savedCameraCaptures = new List<string>();
                string picturePath = ProjectManager.GetInstance().GetCameraCapturePath();
                string[] imageExtensions = new[] { ".jpg", ".jpeg", ".png", ".bmp" };
                if (System.IO.Directory.Exists(picturePath))
                {
                    savedCameraCaptures = System.IO.Directory.GetFiles(picturePath).Where(file => imageExtensions.Contains(System.IO.Path.GetExtension(file).ToLowerInvariant())).OrderBy(f => File.GetCreationTime(f)).ToList();
                }

                CameraCptItems.Clear();
                foreach (var imagePath in savedCameraCaptures)
                {
                    try
                    {
                        CameraCptItems.Add(new CameraCptItem(imagePath));
                    }
                    catch (Exception ex)
                    {
                        LogUtils.Error(ex);
                    }
                }            
            }
            catch (Exception ex)
            {
                LogUtils.Error(ex);
            }

            foreach (var item in CameraCptItems)
            {
                if (item == null) continue;
                if (item is ObservableObject observableItem)
                {
                    observableItem.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == nameof(CameraCptItem.IsCptSelected))
                        {
                            UpdateIsCptAllSelected();  // Cập nhật trạng thái khi từng item thay đổi
                        }
                    };
                }

            }
        }

        /// <summary>
        /// Copies the selected files into a temporary staging tree, zips that tree to a user-chosen
        /// path, then deletes the staging tree. Nothing happens when no item in either list is
        /// selected or when the save dialog is cancelled.
        /// </summary>
        public void ExportSelectedImagesAsync()
        {
            var selectedImages = ImageItems.Where(x => x.IsSelected).ToList();
            var selectedCameras = CameraCptItems.Where(x => x.IsCptSelected).ToList();

            if (!selectedImages.Any() && !selectedCameras.Any()) return;

            // The suggested file name embeds the current local time formatted as yyyyMMddHHmmss,
            // and the dialog starts in the user's Documents folder.
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "ZIP ファイル (*.zip)|*.zip",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                FileName = $"Image_{DateTime.Now:yyyyMMddHHmmss}.zip",
            };

            if (saveFileDialog.ShowDialog() != DialogResult.OK) return;

            var outputPath = saveFileDialog.FileName;

            // The temporary root is named after the chosen archive name without extension plus a
            // unique suffix, so exporting "Image_x.zip" stages files under "%TEMP%\Image_x_<id>".
            // It is removed again in the finally block.
            var tempRoot = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(outputPath) + "_" + Guid.NewGuid().ToString("N"));
            // Screenshots and camera captures are staged in separate subfolders. Files with the
            // same name from the two sources therefore do not overwrite each other and appear
            // under Screenshot and CameraCapture in the archive.
            var tempScreenshotFolder = Path.Combine(tempRoot, "Screenshot");
            var tempCameraFolder = Path.Combine(tempRoot, "CameraCapture");

            try
            {
                // Clean and create temp folder
                if (Directory.Exists(tempRoot))
                {
                    Directory.Delete(tempRoot, true);
                }

                Directory.CreateDirectory(tempScreenshotFolder);
                Directory.CreateDirectory(tempCameraFolder);

                // Copy file vào thư mục tạm
                foreach (var image in selectedImages)
                {
                    // Selected files that no longer exist on disk are skipped without failing the
                    // export.
                    if (File.Exists(image.ImagePath))
                    {
                        var destPath = Path.Combine(tempScreenshotFolder, Path.GetFileName(image.ImagePath));
                        File.Copy(image.ImagePath, destPath, true);
                    }
                }

                foreach (var camera in selectedCameras)
                {
                    if (File.Exists(camera.CameraCptPath))
                    {
                        var destPath = Path.Combine(tempCameraFolder, Path.GetFileName(camera.CameraCptPath));
                        File.Copy(camera.CameraCptPath, destPath, true);
                    }
                }

                // Đảm bảo thư mục output tồn tại
                var outputDir = Path.GetDirectoryName(outputPath);
                // GetDirectoryName returns null when the chosen path is a root. That case is
                // reported as a write error without creating an archive.
                if (outputDir != null)
                {
                    if (!Directory.Exists(outputDir))
                    {
                        Directory.CreateDirectory(outputDir);
                    }

                    // Xóa file zip nếu đã tồn tại
                    if (File.Exists(outputPath))
                    {
                        // ZipFile.CreateFromDirectory throws when the destination file already
                        // exists, so an archive the user chose to replace must be removed first.
                        File.Delete(outputPath);
                    }

                    // Tạo file zip từ thư mục tạm
                    ProgressBarWindow.ShowDialog(null, () =>
                    {

                        try
                        {
                            // With includeBaseDirectory false, archive entries start at the
                            // subfolders, for example Screenshot/a.png, rather than at the
                            // temporary folder name. A failure here is shown to the user but not
                            // logged, unlike failures caught by the outer try.
                            System.IO.Compression.ZipFile.CreateFromDirectory(tempRoot, outputPath, System.IO.Compression.CompressionLevel.Fastest, false);
                        }
                        catch
                        {
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileWriteErrorCode);
                        }

                    }, content: "Saving file. Please wait a moment.\r\n");
                }
                else
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileWriteErrorCode);
                }
            }
            catch (Exception ex)
            {
                // Covers failures while staging or copying, such as a source file removed or
                // locked between the existence check and the copy.
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileWriteErrorCode);
                LogUtils.Error(ex);
            }
            finally
            {
                // Dọn dẹp lại thư mục tạm
                if (Directory.Exists(tempRoot))
                {
                    // Runs after success and failure alike, removing the staged copies.
                    Directory.Delete(tempRoot, true);
                }
            }

            saveFileDialog.Dispose();
        }

        /// <summary>
        /// Asks for confirmation, then deletes the selected files from disk and removes their items
        /// from both lists.
        /// </summary>
        private void DeleteSelected()
        {
            var selectedImages = ImageItems.Where(x => x.IsSelected).ToList();
            var selectedCameras = CameraCptItems.Where(x => x.IsCptSelected).ToList();

            if (!selectedImages.Any() && !selectedCameras.Any()) return;

            var dialog = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText("GL_Delete"), LanguageUtils
                        .GetLanguageText("SU_Delete_Msg_Image"), LanguageUtils.GetLanguageText("GL_Delete"),
                    LanguageUtils.GetLanguageText("GL_Cancel"));

            // Only an explicit false result cancels. A null dialog result lets the deletion go
            // ahead.
            if (dialog != null && !(bool)dialog) return;


            foreach (var item in selectedImages.ToList())
            {
                try
                {
                    // The item is removed from the list only after the file delete succeeds. If
                    // File.Delete throws, for example because the file is in use, the item stays
                    // listed and selected.
                    if (File.Exists(item.ImagePath))
                        File.Delete(item.ImagePath);
                    Thread.Sleep(50);
                    ImageItems.Remove(item);
                }
                catch (Exception ex)
                {
                    LogUtils.Error(ex);
                }
            }

            foreach (var item in selectedCameras.ToList())
            {
                try
                {
                    if (File.Exists(item.CameraCptPath))
                        File.Delete(item.CameraCptPath);
                    CameraCptItems.Remove(item);
                }
                catch (Exception ex)
                {
                    LogUtils.Error(ex);
                }
            }

            // One status broadcast after both loops reflects whatever selection remains, such as
            // items whose files could not be deleted.
            WeakReferenceMessenger.Default.Send((object)GetSelectImageStatus(), MessageToken.SelectScreenshot);
        }

        /// <summary>
        /// Returns true when at least one item in either list is selected. This is the payload of
        /// every SelectScreenshot message sent by this class.
        /// </summary>
        private bool GetSelectImageStatus()
        {
            var selectedImages = ImageItems.Where(x => x.IsSelected).ToList();
            var selectedCameras = CameraCptItems.Where(x => x.IsCptSelected).ToList();

            return (selectedImages.Any() || selectedCameras.Any());
        }
    }

    public partial class ImageItem : ObservableRecipient
    {
        /// <summary>
        /// The generated IsSelected property raises PropertyChanged, and the list view model
        /// listens for that to recompute its select-all value.
        /// </summary>
        [ObservableProperty]
        public bool _isSelected;

        private BitmapImage _imageSource;

        public ImageItem(string imagePath)
        {
            ImagePath = imagePath;
            // Set before any handler is attached, so this assignment does not reach the view
            // model.
            IsSelected = false;
            LoadImage();
        }

        public BitmapImage ImageSource
        {
            get => _imageSource;
            set
            {
                _imageSource = value;
                OnPropertyChanged(nameof(ImageSource));
            }
        }

        [ObservableProperty]
        private string _fileName = "";

        [ObservableProperty]
        public string _imagePath = "";

        /// <summary>
        /// A missing file leaves ImageSource null rather than throwing. A present but undecodable
        /// file makes EndInit throw, and that exception propagates out of the constructor.
        /// </summary>
        private void LoadImage()
        {
            if (!File.Exists(ImagePath))
            {
                ImageSource = null;
                return;
            }

            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(ImagePath);
            // OnLoad reads the whole image into memory during EndInit, so the file is not kept
            // open and DeleteSelected can delete it while the thumbnail is shown.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            // Freezing also makes the bitmap read-only and usable from threads other than the one
            // that created it.
            bitmap.Freeze(); // optional but improves rendering speed

            ImageSource = bitmap;
        }
    }
}
