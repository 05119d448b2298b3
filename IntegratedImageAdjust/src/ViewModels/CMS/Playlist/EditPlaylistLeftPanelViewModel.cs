/*
 * Keeps the left-panel media list for playlist editing in step with the files on disk and with the
 * shared CMS content store. Files come in through the file dialog or an import message. The
 * timeline service probes each file, CmsDataManager registers it as image or video content, and it
 * is shown in MediaItems, with FilteredMediaItems as the searched view. Replacing, renaming and
 * deleting an item rewrite the playlist items that point at it and send refresh messages to other
 * views. FileSystemWatchers, one per folder and extension, set IsLosed on items and their playlist
 * entries when files vanish, are renamed or reappear, and messenger handlers registered on
 * activation drive import, watcher teardown and bulk replacement.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using IIAService.Service;
using global::IIAService.ServiceModel;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.CMS.PlayList;
using LorviZa.Views.Windows;
using ErrorCode = LorviZa.Utilities.ErrorCode;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels.CMS.Playlist;

internal partial class EditPlaylistLeftPanelViewModel : ObservableRecipient
{
    /// <summary>
    /// Full list of media items. Lookups by ContentId, path and file name all search this
    /// collection, not the filtered view.
    /// </summary>
    [ObservableProperty]
    private ICollection<MediaItemModel> _mediaItems = new ObservableCollection<MediaItemModel>();

    /// <summary>
    /// Either the same instance as MediaItems (empty search) or an array snapshot of the matches,
    /// so items added to MediaItems only appear here after UpdateSearchResults runs again.
    /// </summary>
    [ObservableProperty]
    private ICollection<MediaItemModel> _filteredMediaItems = new ObservableCollection<MediaItemModel>();

    /// <summary>
    /// Watchers shared by every item, at most one per directory and "*" plus extension pair;
    /// RemoveAllFileSystemWatcher disposes and clears them.
    /// </summary>
    private List<FileSystemWatcher> systemWatchers = new List<FileSystemWatcher>();

    /// <summary>
    /// Playlist view models received through the GetPlaylistCollection message; null until that
    /// message arrives, which CheckPlaylistContent checks before using it.
    /// </summary>
    private ObservableCollection<PlayListContentModel> playListContentModels;

    private string _autoSuggestBoxText = string.Empty;
    /// <summary>
    /// Setting IsActive triggers OnActivated, so the message handlers are registered before the
    /// first import. ImportMediaFile("") keeps existing items, pulls in any pending models and sets
    /// up watchers, and the filtered view then starts out as the full collection.
    /// </summary>
    public EditPlaylistLeftPanelViewModel()
    {
        IsActive = true;


        ImportMediaFile("");

        FilteredMediaItems = MediaItems;
    }



    /// <summary>
    /// Each assignment stores the text and then re-filters, so typing re-runs the search on every
    /// change.
    /// </summary>
    public string AutoSuggestBoxText
    {
        get { return _autoSuggestBoxText; }
        set
        {
            SetProperty(ref _autoSuggestBoxText, value);
            UpdateSearchResults(AutoSuggestBoxText);
        }
    }

    /// <summary>
    /// Filters on the thread pool and discards the task. The match is a case-insensitive substring
    /// test on FileName, e.g. " Clip " becomes "clip" and matches "MyClip.mp4". A whitespace-only
    /// text is not empty, trims to "" and matches every item, so the view becomes an array copy
    /// rather than the list itself.
    /// </summary>
    private void UpdateSearchResults(string searchedText)
    {
        _ = Task.Run(() =>
         {
             // When the search box is empty, display the root nodes.
             if (string.IsNullOrEmpty(searchedText))
             {
                 FilteredMediaItems = MediaItems;
                 return true;
             }

             // Trim the search text and convert to lower case.
             string formattedText = searchedText.ToLower().Trim();

             // Set the Children property to only have those items which match the searched text.
             FilteredMediaItems = MediaItems.Where(item => item.FileName.ToLower().Contains(formattedText)).ToArray();

             return true;
         });

    }

    /// <summary>
    /// Add command. The limit check before the dialog only stops when the warning dialog returns
    /// false; any other result goes on to the picker, and GenerateMediaControl checks the limit
    /// again for each file. The picker is disposed in finally on every path.
    /// </summary>
    [RelayCommand]
    private void AddMedia()
    {
        System.Windows.Forms.OpenFileDialog openFileDialog = null;
        try
        {
            if (MediaItems.Count >= Utilities.Utilities.Maximum)
            {
                if (!new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_MM_Title"), LanguageUtils.GetLanguageText("WM_CMS_MM_Content"), "", LanguageUtils.GetLanguageText("GL_Close"))
                {
                    MessageIcon = MessageBoxWindow.IconType.Warning
                }.ShowDialog().GetValueOrDefault())
                {
                    return;
                }
            }
            // Only the pattern after the '|' filters files; the text before it is the label shown
            // in the dialog.
            openFileDialog = new System.Windows.Forms.OpenFileDialog()
            {
                Multiselect = true,
                Filter = "Media files(*.png;*.jpeg;*.jpg;*.bmp,*.mp4,*.mov)|*.png;*.jpeg;*.jpg;*.bmp;*.mp4;*.mov"
            };

            if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            if (openFileDialog.FileNames.Length == 0)
            {
                return;
            }
            GenerateMediaControl(openFileDialog.FileNames);

        }
        finally
        {
            if (openFileDialog != null)
            {
                openFileDialog.Dispose();
                openFileDialog = null;
            }
        }
    }

    /// <summary>
    /// Runs each picked path through a fixed order of steps: limit, duplicate name, name validity,
    /// probe and error check, watcher, thumbnail, content registration, and finally insertion and
    /// re-filtering. For each warning, a false dialog result skips the file (or, for the limit,
    /// ends the whole batch), while a true result lets the file through anyway. A null or empty
    /// array does nothing.
    /// </summary>
    public void GenerateMediaControl(string[] files)
    {
        if (files == null || files.Length == 0)
        {
            return;
        }

        foreach (var file in files)
        {
            // Checked inside the loop because earlier files in the same batch raise the count.
            // Once Maximum is reached, the remaining files are dropped as soon as the dialog
            // returns false.
            if (MediaItems.Count >= Utilities.Utilities.Maximum)
            {
                if (!new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_MM_Title"), LanguageUtils.GetLanguageText("WM_CMS_MM_Content"), "", LanguageUtils.GetLanguageText("GL_Close"))
                {
                    MessageIcon = MessageBoxWindow.IconType.Warning
                }.ShowDialog().GetValueOrDefault())
                {
                    return;
                }
            }
            // Duplicates are judged by file name alone, so C:\a\x.png counts as a duplicate of an
            // existing D:\b\x.png.
            if (CheckSameName(file))
            {
                if (!MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_MediaDuplicateErrorCode).GetValueOrDefault())
                {
                    continue;
                }
            }

            // Only the file name is validated; the directory part of the path is not checked.
            if (!MediaFileHelper.ValidateInputStr(Path.GetFileName(file)))
            {
                if (!new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_ICL_Title"), LanguageUtils.GetLanguageText("WM_CMS_ICL_Content"), "", LanguageUtils.GetLanguageText("GL_Close"))
                {
                    MessageIcon = MessageBoxWindow.IconType.Warning
                }.ShowDialog().GetValueOrDefault())
                {
                    continue;
                }
                
            }

            // This probe object is kept later in CmsDataManager under the ContentId and disposed
            // when the item is deleted or replaced.
            IIATimelineMediaContent iIAMediaContent = TimelineService.Instance.CreateMediaContent(file);
            // default(ErrorCode) means the probe found no problem; any other value is shown to the
            // user.
            ErrorCode error = MediaFileHelper.GetMediaError(iIAMediaContent, file);
            if (error != default(ErrorCode))
            {
                if (!MessageBoxWindow.ShowErrorDialog(null, error).GetValueOrDefault())
                {
                    continue;
                }
            }


            // Added before the model exists. AddFileSystemWatcher ignores paths that do not exist
            // and reuses a watcher already covering this folder and extension.
            AddFileSystemWatcher(systemWatchers, file);

            // Both images and videos start from a 108x64 thumbnail read from the file itself; the
            // video branch below overwrites it.
            MediaContent content = new MediaContent()
            {
                Thnumbnail = MediaFileHelper.GetThumbnail(file, 108, 64).Item3
            };
            var model = new MediaItemModel(content, iIAMediaContent);
            // A file the probe reports as absent is still added, but flagged as lost.
            model.IsLosed = !iIAMediaContent.IsExist();


            // The factory-created content supplies ContentsId. The model adopts it, and that id
            // then keys the thumbnail, the timeline content and every playlist item's MediaId.
            if (model.ContentType == ContentsTypes.Image)
            {

                var imageContent = new ImageContents { ContentsType = model.ContentType };
                var newImageContent = (ImageContents)IIAController.Controller.CmsFactory.Defalut.CreateContent(imageContent);
                newImageContent.ContentsName = model.FileName;
                newImageContent.ContentsPath = model.ContentPath;
                newImageContent.ImageInfo.ResolutionInfo.Width = model.Width;
                newImageContent.ImageInfo.ResolutionInfo.Height = model.Height;
                newImageContent.FileSize = model.FileSize;

                model.ContentId = newImageContent.ContentsId;
            }
            else if (model.ContentType == ContentsTypes.Video)
            {
                var videoContent = new VideoContents { ContentsType = model.ContentType };
                var newVideoContent = (VideoContents)IIAController.Controller.CmsFactory.Defalut.CreateContent(videoContent);
                newVideoContent.ContentsName = model.FileName;
                newVideoContent.ContentsPath = model.ContentPath;
                // Truncated to whole seconds, e.g. 12.9 s is stored as 12.
                newVideoContent.Duration = (long)model.DurationTimeSpan.TotalSeconds;




                //Clear origin data
                newVideoContent.VideoStreamList.Clear();
                newVideoContent.VideoStreamList.Add(new VideoStreamInformation()
                {
                    ResolutionInfo = new Resolution { Width = model.Width, Height = model.Height },
                    FrameRateInfo = new Model.FrameRate()
                    {
                        Frame = iIAMediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame,
                        Scale = iIAMediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale
                    },
                    AspectInfo = new Aspect()
                    {
                        X = iIAMediaContent.MediaVideoInfo.videoFormat.AspectRatio.X,
                        Y = iIAMediaContent.MediaVideoInfo.videoFormat.AspectRatio.Y
                    },
                    CodecType = (CodecTypes)iIAMediaContent.MediaVideoInfo.dwCodecType,
                    FrameStructureType = MediaFileHelper.ConvertToFrameStructureTypes(iIAMediaContent.MediaVideoInfo.videoFormat.FrameStruct)
                });
                // Likewise keeps exactly one audio stream, built from the probed audio format.
                newVideoContent.AudioStreamList.Clear();
                newVideoContent.AudioStreamList.Add(new AudioStreamInformation()
                {
                    Bitrate = (int)iIAMediaContent.MediaAudioInfo.audioFormat.dwBitsPerSample,
                    Channel = (int)iIAMediaContent.MediaAudioInfo.audioFormat.dwChannelCount,
                    CodecType = (CodecTypes)iIAMediaContent.MediaAudioInfo.dwCodecType,
                    SamplingFrequency = (int)(iIAMediaContent.MediaAudioInfo.audioFormat.dwSamplingRate)
                });


                model.ContentId = newVideoContent.ContentsId;
                newVideoContent.FileSize = model.FileSize;

                // The thumbnail file is named after the ContentId, so replacing the media later
                // writes to the same path.
                string newthnail = System.IO.Path.Combine(ProjectManager.GetInstance().GetThumbnailPath(), model.ContentId + ".png");

                // Requested frame size of 192x108. It is passed by ref, so the service may change
                // it.
                VideoResolution wp = new VideoResolution();
                wp.Width = 192;
                wp.Height = 108;
                bool codeSettingIsChecked = GlobalSettingModeService.Instance.GlobalSettingModes.PlayListSettingDatas.CodeSettingIsChecked;
                // On success the saved PNG is reloaded and scaled to 108x64; on failure a black
                // 108x64 image stands in, so a video always gets a thumbnail.
                if (TimelineService.Instance.CreateMediaContentThumbnail(iIAMediaContent.CIntPtr, 5000, ref wp, newthnail, codeSettingIsChecked))
                {
                    content.Thnumbnail = MediaFileHelper.GetThumbnail(newthnail, 108, 64).Item3;
                }
                else
                {
                    content.Thnumbnail = MediaFileHelper.CreateBlackImg(108, 64);
                }
            }
            // Both store entries are keyed by the ContentId chosen above and are written before
            // the item becomes visible in the list.
            CmsDataManager.Default.AddContentThumbnail(model.ContentId, model.DescImage);
            CmsDataManager.Default.AddIIATimelineMediaContent(model.ContentId, iIAMediaContent);
            MediaItems.Add(model);

            // Needed because FilteredMediaItems may be an array snapshot that would not otherwise
            // show the new item.
            UpdateSearchResults(AutoSuggestBoxText);
        }

        return;

    }



    /// <summary>
    /// Swaps the file behind an existing ContentId so that playlist items keep their reference to
    /// it. It probes the new file, swaps the stored timeline content, updates or retypes the stored
    /// content, rewrites the matching playlist items and refreshes views. When updatetimeline is
    /// false, as in the batch path of AutoReplaceMedia, the timeline refresh message is skipped.
    /// </summary>
    public void ReplaceGenerateMediaControl(string newFile, string contentId, string oldFile, bool updatetimeline = true)
    {
        if (newFile == null)
        {
            return;
        }

        var fileName = Path.GetFileName(newFile);
        var oldFileName = Path.GetFileName(oldFile);

        bool sameFileName = false;

        // When the new file keeps the old file's name, for example the same file picked from
        // another folder, the duplicate check is skipped because the item being replaced would
        // match itself.
        if (fileName == oldFileName)
        {
            sameFileName = true;
        }

        // Unlike the add path, a duplicate name always aborts, whatever the dialog returns.
        if (!sameFileName && CheckSameName(newFile))
        {
            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_MediaDuplicateErrorCode);
            return;
        }

        IIATimelineMediaContent iIAMediaContent = TimelineService.Instance.CreateMediaContent(newFile);
        ErrorCode error = MediaFileHelper.GetMediaError(iIAMediaContent, newFile);
        // A true dialog result lets a file with a probe error replace the old one anyway.
        if (error != default(ErrorCode))
        {
            if (!MessageBoxWindow.ShowErrorDialog(null, error).GetValueOrDefault())
            {
                return;
            }
        }

        // isDeleted defaults to false here, so the old file's watcher stays in place; it may still
        // cover other items in the same folder with the same extension.
        RemoveFileSystemWatcher(systemWatchers, oldFile);
        AddFileSystemWatcher(systemWatchers, newFile);

        MediaContent content = new MediaContent()
        {
            Thnumbnail = MediaFileHelper.GetThumbnail(newFile, 108, 64).Item3
        };
        // The old timeline content is read before its entry is overwritten and disposed only after
        // the new one is stored, so the store never holds a disposed object.
        IIATimelineMediaContent iithb = CmsDataManager.Default.GetIIATimelineMediaContent(contentId);
        CmsDataManager.Default.AddIIATimelineMediaContent(contentId, iIAMediaContent);

        if (iithb != null)
        {
            iithb.Dispose();
        }

        MediaItemModel model = MediaItems.FirstOrDefault(it => it.ContentId == contentId);
        model.mediaContent = content;
        model.IIAMediaContent = iIAMediaContent;

        // Records whether the item was lost before the swap, so that playlist views can be
        // refreshed at the end once it is found again.
        var losedstatus = false;

        if (model.IsLosed)
        {
            losedstatus = true;
        }


        model.IsLosed = !iIAMediaContent.IsExist();


        // Shows which list currently stores this id. When the replacement file has a different
        // type, e.g. an image replacing a video, the content is rebuilt under the new type instead
        // of being updated in place.
        List<ImageContents> img = CmsDataManager.Default.ImageList.FindAll(im => im.ContentsId == contentId).ToList();
        List<VideoContents> vid = CmsDataManager.Default.VideoList.FindAll(vi => vi.ContentsId == contentId).ToList();

        bool isimg = false;
        bool isvid = false;


        if (img.Count > 0)
        {
            isimg = true;
        }
        if (vid.Count > 0)
        {
            isvid = true;
        }


        // Video thumbnails are regenerated into the ContentId-named PNG, overwriting the one made
        // for the old file; if that fails, a black placeholder is used.
        if (model.ContentType == ContentsTypes.Video)
        {
            VideoResolution wp = new VideoResolution();
            wp.Width = 192;
            wp.Height = 108;

            string newthnail = System.IO.Path.Combine(ProjectManager.GetInstance().GetThumbnailPath(), model.ContentId + ".png");
            bool codeSettingIsChecked = GlobalSettingModeService.Instance.GlobalSettingModes.PlayListSettingDatas.CodeSettingIsChecked;
            if (TimelineService.Instance.CreateMediaContentThumbnail(iIAMediaContent.CIntPtr, 5000, ref wp, newthnail, codeSettingIsChecked))
            {
                model.mediaContent = new MediaContent()
                {
                    Thnumbnail = MediaFileHelper.GetThumbnail(newthnail, 108, 64).Item3
                };
            }
            else
            {
                model.mediaContent = new MediaContent()
                {
                    Thnumbnail = MediaFileHelper.CreateBlackImg(108, 64)
                };
            }
        }

        if (model.ContentType == ContentsTypes.Image)
        {
            // Same type as before: the stored image entry is updated in place.
            if (isimg)
            {
                CmsDataManager.Default.ImageList.ForEach(it =>
                {
                    if (it.ContentsId == contentId)
                    {
                        it.FileSize = model.FileSize;
                        it.ContentsName = model.FileName;
                        it.ContentsPath = model.ContentPath;
                        it.ImageInfo.ResolutionInfo.Width = model.Width;
                        it.ImageInfo.ResolutionInfo.Height = model.Height;
                    }
                });
            }


            // Previously a video: a fresh image content is built, the factory's new id is passed
            // to DeleteContents and then replaced by model.ContentId, so UpdateContents stores the
            // image under the id that playlist items already use.
            if (isvid)
            {
                var imageContent = new ImageContents { ContentsType = model.ContentType };
                var newImageContent = (ImageContents)IIAController.Controller.CmsFactory.Defalut.CreateContent(imageContent);
                CmsDataManager.Default.DeleteContents(newImageContent.ContentsId);


                newImageContent.ContentsName = model.FileName;
                newImageContent.ContentsPath = model.ContentPath;
                newImageContent.ImageInfo.ResolutionInfo.Width = model.Width;
                newImageContent.ImageInfo.ResolutionInfo.Height = model.Height;
                newImageContent.FileSize = model.FileSize;
                newImageContent.ContentsId = model.ContentId;
                CmsDataManager.Default.UpdateContents(newImageContent.ContentsId, newImageContent);
            }



        }
        else if (model.ContentType == ContentsTypes.Video)
        {
            // Same type as before: the stored video entry's fields and stream lists are rewritten
            // in place.
            if (isvid)
            {
                CmsDataManager.Default.VideoList.ForEach(videoContent =>
                {
                    if (videoContent.ContentsId == contentId)
                    {
                        videoContent.FileSize = model.FileSize;
                        videoContent.ContentsName = model.FileName;
                        videoContent.ContentsPath = model.ContentPath;
                        videoContent.Duration = (long)model.DurationTimeSpan.TotalSeconds;

                        //Clear origin data
                        videoContent.VideoStreamList.Clear();
                        videoContent.VideoStreamList.Add(new VideoStreamInformation()
                        {
                            ResolutionInfo = new Resolution { Width = model.Width, Height = model.Height },
                            FrameRateInfo = new Model.FrameRate()
                            {
                                Frame = iIAMediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame,
                                Scale = iIAMediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale
                            },
                            AspectInfo = new Aspect()
                            {
                                X = iIAMediaContent.MediaVideoInfo.videoFormat.AspectRatio.X,
                                Y = iIAMediaContent.MediaVideoInfo.videoFormat.AspectRatio.Y
                            },
                            CodecType = (CodecTypes)iIAMediaContent.MediaVideoInfo.dwCodecType,
                            FrameStructureType = MediaFileHelper.ConvertToFrameStructureTypes(iIAMediaContent.MediaVideoInfo.videoFormat.FrameStruct)
                        });
                        videoContent.AudioStreamList.Clear();
                        videoContent.AudioStreamList.Add(new AudioStreamInformation()
                        {
                            Bitrate = (int)iIAMediaContent.MediaAudioInfo.audioFormat.dwBitsPerSample,
                            Channel = (int)iIAMediaContent.MediaAudioInfo.audioFormat.dwChannelCount,
                            CodecType = (CodecTypes)iIAMediaContent.MediaAudioInfo.dwCodecType,
                            SamplingFrequency = (int)(iIAMediaContent.MediaAudioInfo.audioFormat.dwSamplingRate)
                        });
                    }
                });
            }
            // Previously an image: the same rebuild under the existing id as in the image case,
            // this time producing video content.
            if (isimg)
            {
                var videoContent = new VideoContents { ContentsType = model.ContentType };
                var newVideoContent = (VideoContents)IIAController.Controller.CmsFactory.Defalut.CreateContent(videoContent);
                CmsDataManager.Default.DeleteContents(newVideoContent.ContentsId);
                newVideoContent.ContentsName = model.FileName;
                newVideoContent.ContentsPath = model.ContentPath;
                newVideoContent.FileSize = model.FileSize;
                newVideoContent.Duration = (long)model.DurationTimeSpan.TotalSeconds;

                //Clear origin data
                newVideoContent.VideoStreamList.Clear();
                newVideoContent.VideoStreamList.Add(new VideoStreamInformation()
                {
                    ResolutionInfo = new Resolution { Width = model.Width, Height = model.Height },
                    FrameRateInfo = new Model.FrameRate()
                    {
                        Frame = iIAMediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame,
                        Scale = iIAMediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale
                    },
                    AspectInfo = new Aspect()
                    {
                        X = iIAMediaContent.MediaVideoInfo.videoFormat.AspectRatio.X,
                        Y = iIAMediaContent.MediaVideoInfo.videoFormat.AspectRatio.Y
                    },
                    CodecType = (CodecTypes)iIAMediaContent.MediaVideoInfo.dwCodecType,
                    FrameStructureType = MediaFileHelper.ConvertToFrameStructureTypes(iIAMediaContent.MediaVideoInfo.videoFormat.FrameStruct)
                });
                newVideoContent.AudioStreamList.Clear();
                newVideoContent.AudioStreamList.Add(new AudioStreamInformation()
                {
                    Bitrate = (int)iIAMediaContent.MediaAudioInfo.audioFormat.dwBitsPerSample,
                    Channel = (int)iIAMediaContent.MediaAudioInfo.audioFormat.dwChannelCount,
                    CodecType = (CodecTypes)iIAMediaContent.MediaAudioInfo.dwCodecType,
                    SamplingFrequency = (int)(iIAMediaContent.MediaAudioInfo.audioFormat.dwSamplingRate)
                });
                newVideoContent.ContentsId = model.ContentId;
                CmsDataManager.Default.UpdateContents(newVideoContent.ContentsId, newVideoContent);

            }
        }

        // Re-registers the thumbnail under the unchanged id so that views reading it pick up the
        // new image.
        CmsDataManager.Default.AddContentThumbnail(model.ContentId, model.DescImage);

        // Every playlist item that uses this media gets the new name, path, duration, type, size
        // and lost flag. Thumbnail and timeline content are also registered under the playlist
        // item's own ContentsId. In each playlist view, the child with the same MediaId and
        // PlayBackStaTime receives the updated item; the start time tells apart several uses of
        // one media item.
        CmsDataManager.Default.PlayListList.ForEach(list =>
        {
            list.PlayItemList.ForEach(it =>
            {
                if (it.MediaId == contentId)
                {
                    it.ContentsName = model.FileName;
                    it.SourcePath = model.ContentPath;
                    it.Duration = (long)model.DurationTimeSpan.TotalSeconds;
                    it.MediaId = model.ContentId;
                    it.ContentsType = model.ContentType;
                    it.PlaylistId = it.PlaylistId;

                    CmsDataManager.Default.AddContentThumbnail(it.ContentsId, model.DescImage);
                    it.DefaultDuration = model.DurationTimeSpan.TotalSeconds;
                    CmsDataManager.Default.AddIIATimelineMediaContent(it.ContentsId, model.IIAMediaContent);
                    it.FileSize = model.FileSize;
                    it.IsLosed = model.IsLosed;

                    foreach (var item in playListContentModels)
                    {
                        item.Refresh();
                        foreach (var playitem in item.ChildrenContent)
                        {
                            if (playitem.ViewModel.MediaId == contentId && playitem.ViewModel.PlayBackStaTime == it.PlayBackStaTime)
                            {
                                playitem.ViewModel = it;
                                break;
                            }
                        }
                    }
                }
            });
        });

        // Only playlists not themselves flagged lost are refreshed, and only if a view model with
        // the same ContentsId exists.
        if (losedstatus)
        {
            CmsDataManager.Default.PlayListList.ForEach(list =>
            {
                if (!list.IsLosed)
                {
                    var item = playListContentModels.FirstOrDefault(item => item.ContentsId == list.ContentsId);
                    if (item != null)
                    {
                        item.Refresh();
                    }
                }
            });
        }
        WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.RefreshReplaceLosedMedia);

        if (updatetimeline)
        {
            WeakReferenceMessenger.Default.Send<string, string>("RefreshTimeline", MessageToken.RefreshTimelineChildren);
        }
        UpdateSearchResults(AutoSuggestBoxText);

    }

    /// <summary>
    /// Deletes only after confirmation and only if no playlist item uses the media; otherwise it
    /// shows a warning and changes nothing. The cleanup removes the store content, thumbnail entry,
    /// timeline content and thumbnail file, disposes the probe object, and then removes the item
    /// and re-filters.
    /// </summary>
    [RelayCommand]
    private void DeleteMedia(object obj)
    {
        if (obj == null)
        {
            return;
        }
        if (new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_RM_Title"), LanguageUtils.GetLanguageText("WM_CMS_RM_Content"), LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel"))
        {
            MessageIcon = MessageBoxWindow.IconType.Warning
        }.ShowDialog().GetValueOrDefault())
        {
            MediaItemModel item = (MediaItemModel)obj;

            var playItem = CmsDataManager.Default.PlayListList.SelectMany(pl => pl.PlayItemList).FirstOrDefault(it => it.MediaId == item.ContentId);
            if (playItem == null)
            {
                CmsDataManager.Default.DeleteContents(item.ContentId);
                CmsDataManager.Default.DeleteContentThumbnail(item.ContentId);
                CmsDataManager.Default.DeleteIIATimelineMediaContent(item.ContentId);
                MediaFileHelper.DeleteThumbnailFromDisk(item.ContentId);
                item.IIAMediaContent?.Dispose();
                MediaItems.Remove(item);

                UpdateSearchResults(AutoSuggestBoxText);
                // The watcher is removed only when no remaining item shares the folder and
                // extension, e.g. deleting C:\m\a.mp4 keeps the "*.mp4" watcher on C:\m while
                // C:\m\b.mp4 remains.
                MediaItemModel model = MediaItems.FirstOrDefault(m => Path.GetDirectoryName(m.ContentPath) == Path.GetDirectoryName(item.ContentPath) && Path.GetExtension(m.ContentPath) == Path.GetExtension(item.ContentPath));
                RemoveFileSystemWatcher(systemWatchers, item.ContentPath, model == null);

            }
            else
            {
                new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_UDM_Title"), LanguageUtils.GetLanguageText("WM_CMS_UDM_Content"), "", LanguageUtils.GetLanguageText("GL_Close"))
                {
                    MessageIcon = MessageBoxWindow.IconType.Warning
                }.ShowDialog().GetValueOrDefault();
            }
        }
    }

    /// <summary>
    /// Opens the rename dialog with the name split into base name and extension, e.g. "intro.mp4"
    /// becomes "intro" and ".mp4", along with the item and its ContentId.
    /// </summary>
    [RelayCommand]
    private void RenameMedia(object obj)
    {
        if (obj == null)
        {
            return;
        }



        MediaItemModel model = (MediaItemModel)obj;


        PopWindowHelper.ShowDialogWindow(new EditPlaylistRenameMedia(new EditPlaylistRenameMediaViewModel()
        {
            InitialName = Path.GetFileNameWithoutExtension(model.MediaName),
            BackName = Path.GetFileNameWithoutExtension(model.MediaName),
            Id = model.ContentId,
            FileExtension = Path.GetExtension(model.MediaName),
            MediaItem = model
        }));

    }


    /// <summary>
    /// Single-file replace. There is no count limit check because no item is added. Name validation
    /// runs here, before ReplaceGenerateMediaControl does its duplicate check. Any exception is
    /// swallowed, and the picker is disposed in finally.
    /// </summary>
    [RelayCommand]
    private void ReplaceMedia(object obj)
    {
        if (obj == null)
        {
            return;
        }


        MediaItemModel model = (MediaItemModel)obj;

        System.Windows.Forms.OpenFileDialog openFileDialog = null;
        try
        {
            openFileDialog = new System.Windows.Forms.OpenFileDialog()
            {
                Multiselect = false,
                Filter = "Media files(*.png;*.jpeg;*.jpg;*.bmp,*.mp4,*.mov)|*.png;*.jpeg;*.jpg;*.bmp;*.mp4;*.mov"
            };

            if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            if (openFileDialog.FileNames.Length == 0)
            {
                return;
            }
            // With Multiselect off, FileName is the single picked path.
            string file = openFileDialog.FileName;

            if (!MediaFileHelper.ValidateInputStr(Path.GetFileName(file)))
            {
                if (!new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_ICL_Title"), LanguageUtils.GetLanguageText("WM_CMS_ICL_Content"), "", LanguageUtils.GetLanguageText("GL_Close"))
                {
                    MessageIcon = MessageBoxWindow.IconType.Warning
                }.ShowDialog().GetValueOrDefault())
                {
                    return;
                }
                
            }

            ReplaceGenerateMediaControl(file, model.ContentId, model.ContentPath);
            return;
        }
        catch
        {
            return;
        }
        finally
        {
            if (openFileDialog != null)
            {
                openFileDialog.Dispose();
                openFileDialog = null;
            }
        }

    }

    /// <summary>
    /// Registers string-token handlers on the shared messenger. The constructor's IsActive
    /// assignment triggers this, so handlers are live from construction.
    /// </summary>
    protected override void OnActivated()
    {
        base.OnActivated();

        WeakReferenceMessenger.Default.Register<PlaylistDataMessage, string>(this, MessageToken.UpdateMediaContentName, (o, m) =>
        {
            UpdateMediaContentName(m);
        });

        WeakReferenceMessenger.Default.Register<ObservableCollection<PlayListContentModel>, string>(this, MessageToken.GetPlaylistCollection, (o, m) =>
        {
            GetPlaylistCollection(m);
        });

        WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ImportMediaFile, (o, m) =>
        {
            ImportMediaFile(m);
        });

        WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RemoveMediaFile, (o, m) =>
        {
            RemoveMediaFile(m);
        });

        WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ImportSaveConfigStart, (o, m) =>
        {
            ImportSaveConfigStart();
        });

        WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ImportSaveConfigEnd, (o, m) =>
        {
            ImportSaveConfigEnd();
        });

        WeakReferenceMessenger.Default.Register<List<string[]>, string>(this, MessageToken.AutoReplaceMedia, (o, m) =>
        {
            AutoReplaceMedia(m);
        });

    }

    /// <summary>
    /// After an import, every item's lost flag is recomputed from File.Exists and pushed to the
    /// playlists. Each CheckPlaylistContent call sends the full set of refresh messages, so three
    /// items cause three rounds.
    /// </summary>
    private void ImportSaveConfigEnd()
    {
        foreach (var item in MediaItems)
        {
            if (!File.Exists(item.ContentPath))
            {
                item.IsLosed = true;
            }
            else
            {
                item.IsLosed = false;
            }
            CheckPlaylistContent(item.ContentId, item.IsLosed);
        }
    }

    /// <summary>
    /// Disposing every watcher at the start of an import stops file events from changing lost flags
    /// while the import runs.
    /// </summary>
    private void ImportSaveConfigStart()
    {
        RemoveAllFileSystemWatcher();
    }

    /// <summary>
    /// Turns events off before disposing each watcher, then empties the list so that
    /// AddFileSystemWatcher will create fresh watchers later.
    /// </summary>
    private void RemoveAllFileSystemWatcher()
    {
        foreach (var watcher in systemWatchers)
        {
            if (watcher != null)
            {
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
            }
        }
        systemWatchers.Clear();
    }
    /// <summary>
    /// The message payload is ignored; any RemoveMediaFile message tears down every watcher.
    /// </summary>
    private void RemoveMediaFile(string m)
    {
        RemoveAllFileSystemWatcher();
    }

    /// <summary>
    /// A payload of "1" replaces the list; any other value appends to it. Pending models in
    /// MediaFileHelper.MediaItemModels are moved in and that list is cleared, so a second call does
    /// not add them twice. Watchers are then ensured for every item, with existing folder and
    /// extension pairs reused.
    /// </summary>
    private void ImportMediaFile(string m)
    {
        if (m == "1")
        {
            MediaItems.Clear();
        }
        if (MediaFileHelper.MediaItemModels.Count > 0)
        {
            foreach (var model in MediaFileHelper.MediaItemModels)
            {
                MediaItems.Add(model);
                UpdateSearchResults(AutoSuggestBoxText);
            }
            MediaFileHelper.MediaItemModels.Clear();
        }
        foreach (var item in MediaItems)
        {
            AddFileSystemWatcher(systemWatchers, item.ContentPath);
        }
    }

    private void GetPlaylistCollection(ObservableCollection<PlayListContentModel> m)
    {
        // Keeps the reference, not a copy, so later changes to that collection are seen here.
        playListContentModels = m;
    }

    /// <summary>
    /// Applies a rename from the dialog message to the item found by Id, then copies the item's
    /// current name, path, duration, type, size and lost flag onto every playlist item that uses it
    /// and resyncs the playlist views, as in ReplaceGenerateMediaControl.
    /// </summary>
    private void UpdateMediaContentName(PlaylistDataMessage m)
    {
        if (m == null)
        {
            return;
        }
        MediaItemModel media = MediaItems.FirstOrDefault(it => it.ContentId == m.Id);
        media.MediaName = m?.NewName;

        CmsDataManager.Default.PlayListList.ForEach(list =>
        {
            list.PlayItemList.ForEach(it =>
            {
                if (it.MediaId == media.ContentId)
                {
                    it.ContentsName = media.FileName;
                    it.SourcePath = media.ContentPath;
                    it.Duration = (long)media.DurationTimeSpan.TotalSeconds;
                    it.MediaId = media.ContentId;
                    it.ContentsType = media.ContentType;
                    it.PlaylistId = it.PlaylistId;
                    // The cast drops the fraction, e.g. 12.9 s becomes 12, unlike the replace
                    // path, which keeps the fraction.
                    it.DefaultDuration = ((long)media.DurationTimeSpan.TotalSeconds);
                    it.FileSize = media.FileSize;

                    it.IsLosed = media.IsLosed;

                    foreach (var item in playListContentModels)
                    {
                        item.Refresh();
                        foreach (var playitem in item.ChildrenContent)
                        {
                            if (playitem.ViewModel.MediaId == media.ContentId && playitem.ViewModel.PlayBackStaTime == it.PlayBackStaTime)
                            {
                                playitem.ViewModel = it;
                                break;
                            }
                        }
                    }
                }
            });
        });
    }


    protected override void OnDeactivated()
    {
        base.OnDeactivated();

        WeakReferenceMessenger.Default.Unregister<PlaylistDataMessage, string>(this, MessageToken.UpdateMediaContentName);
        WeakReferenceMessenger.Default.Unregister<ObservableCollection<PlayListContentModel>, string>(this, MessageToken.GetPlaylistCollection);
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ImportMediaFile);
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RemoveMediaFile);
        WeakReferenceMessenger.Default.Unregister<List<string[]>, string>(this, MessageToken.AutoReplaceMedia);

    }

    /// <summary>
    /// Compares bare file names with ==, which is ordinal and case-sensitive, so "A.png" and
    /// "a.png" are not duplicates. A null or empty input returns false.
    /// </summary>
    private bool CheckSameName(string? name)
    {
        bool ret = false;
        if (string.IsNullOrEmpty(name))
        {
            return ret;
        }
        var inputName = Path.GetFileName(name);
        if (MediaItems.FirstOrDefault(it => Path.GetFileName(it.FileName) == inputName) != null)
        {
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// Sets the lost flag on every playlist item that uses this media, swaps the updated item into
    /// matching playlist view children, then broadcasts the refresh messages.
    /// </summary>
    private void CheckPlaylistContent(string mediaId, bool isLosed)
    {
        CmsDataManager.Default.PlayListList.ForEach(list =>
        {
            list.PlayItemList.ForEach(it =>
            {
                if (it.MediaId == mediaId)
                {
                    it.IsLosed = isLosed;

                    if (playListContentModels != null)
                    {
                        foreach (var item in playListContentModels)
                        {
                            item.Refresh();
                            foreach (var playitem in item.ChildrenContent)
                            {
                                if (playitem.ViewModel.MediaId == mediaId && playitem.ViewModel.PlayBackStaTime == it.PlayBackStaTime)
                                {
                                    playitem.ViewModel = it;
                                    break;
                                }
                            }
                        }
                    }
                }
            });
        });
        SendRereshMessage();
    }

    /// <summary>
    /// Sends the refresh messages synchronously on the UI dispatcher, so receivers run on the UI
    /// thread even when the call starts from a watcher callback.
    /// </summary>
    private void SendRereshMessage()
    {
        Application.Current.Dispatcher.Invoke(() =>
        {

            WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.RefreshReplaceLosedMedia);
            WeakReferenceMessenger.Default.Send<string, string>("ShowPropertyPage", MessageToken.HidePropertyPage);
            WeakReferenceMessenger.Default.Send<string, string>("1", MessageToken.RefreshPlayList);
            WeakReferenceMessenger.Default.Send<string, string>("1", MessageToken.RefreshScheduleFmp);


            WeakReferenceMessenger.Default.Send<string, string>("1", MessageToken.RefreshTimetable);
            WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.UpdateTimeTableInfoInCalendar);
            WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.UpdateCalendarProperty);


            WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.RefreshAllTimetable);
        });
    }

    /// <summary>
    /// Each array holds [0] the old path, [1] the new path and [2] the ContentId, e.g. {old, new,
    /// id} becomes ReplaceGenerateMediaControl(new, id, old, false), so timeline refreshes are
    /// suppressed for the batch.
    /// </summary>
    private void AutoReplaceMedia(List<string[]> mediaMsg)
    {
        foreach (var file in mediaMsg)
        {
            ReplaceGenerateMediaControl(file[1], file[2], file[0], false);
        }
    }

    /// <summary>
    /// Does nothing for missing files. For C:\m\a.mp4 it looks for a watcher with Path C:\m and
    /// Filter "*.mp4", and creates one only if none exists.
    /// </summary>
    private void AddFileSystemWatcher(List<FileSystemWatcher> systemWatchers, string fullPathFile)
    {
        if (!File.Exists(fullPathFile))
        {
            return;
        }

        var watcher = systemWatchers.FirstOrDefault(x => x.Path == Path.GetDirectoryName(fullPathFile) && x.Filter == "*" + Path.GetExtension(fullPathFile));
        if (watcher == null)
        {
            systemWatchers.Add(GenerateFileSystemWatcher(fullPathFile));
        }
    }


    /// <summary>
    /// Builds a watcher for the file's folder and extension, including subfolders. Events for other
    /// files in scope still arrive, but the handlers act only on paths equal to an item's
    /// ContentPath.
    /// </summary>
    private FileSystemWatcher GenerateFileSystemWatcher(string fullPathFile)
    {
        FileSystemWatcher watcher = new FileSystemWatcher()
        {
            Path = Path.GetDirectoryName(fullPathFile),
            IncludeSubdirectories = true,
            Filter = "*" + Path.GetExtension(fullPathFile),
            NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Attributes | NotifyFilters.Size |
                           NotifyFilters.LastWrite | NotifyFilters.LastAccess | NotifyFilters.CreationTime,
            EnableRaisingEvents = true
        };

        //添加文件更改、创建、删除、重命名事件
        watcher.Renamed += Watcher_Renamed;
        // Deleted, Changed and Created share one handler, which decides from ChangeType.
        watcher.Deleted += Watcher_FileChanged;
        watcher.Changed += Watcher_FileChanged;
        watcher.Created += Watcher_FileChanged;
        return watcher;
    }

    /// <summary>
    /// Runs on a watcher thread. Renaming a tracked file away from its path, e.g. a.mp4 to b.mp4,
    /// marks the item at a.mp4 as lost; renaming b.mp4 back to a.mp4 matches the new path and
    /// clears the flag. Playlist updates are marshalled to the UI thread.
    /// </summary>
    private void Watcher_Renamed(object sender, RenamedEventArgs e)
    {
        if (e.ChangeType == WatcherChangeTypes.Renamed)
        {
            Dispatcher dis = System.Windows.Application.Current.Dispatcher;

            MediaItemModel media = MediaItems.FirstOrDefault(m => m.ContentPath == e.OldFullPath);
            if (media != null)
            {
                media.IsLosed = true;

                dis.Invoke(() =>
                {
                    CheckPlaylistContent(media.ContentId, media.IsLosed);
                });
            }
            else
            {
                media = MediaItems.FirstOrDefault(m => m.ContentPath == e.FullPath);
                if (media != null)
                {
                    media.IsLosed = false;
                    dis.Invoke(() =>
                    {
                        CheckPlaylistContent(media.ContentId, media.IsLosed);
                    });
                }
            }
        }
    }

    /// <summary>
    /// Created or Changed at an item's exact path clears its lost flag, and Deleted sets it. Other
    /// change types leave the flag as it is but still resync the playlists on the UI thread.
    /// </summary>
    private void Watcher_FileChanged(object sender, FileSystemEventArgs e)
    {
        MediaItemModel media = MediaItems.FirstOrDefault(m => m.ContentPath == e.FullPath);
        if (media != null)
        {
            Dispatcher dis = System.Windows.Application.Current.Dispatcher;
            if (e.ChangeType == WatcherChangeTypes.Changed || e.ChangeType == WatcherChangeTypes.Created)
            {
                media.IsLosed = false;
            }
            else if (e.ChangeType == WatcherChangeTypes.Deleted)
            {
                media.IsLosed = true;
            }

            dis.Invoke(() =>
            {
                CheckPlaylistContent(media.ContentId, media.IsLosed);
            });
        }
    }


    /// <summary>
    /// Convenience overload that always removes the watcher matching the file's folder and
    /// extension.
    /// </summary>
    private void RemoveFileSystemWatcher(string fullPathFile)
    {
        RemoveFileSystemWatcher(systemWatchers, fullPathFile, true);
    }

    /// <summary>
    /// Nothing happens unless isDeleted is true. Because one watcher serves every item with the
    /// same folder and extension, callers pass true only when the watcher is no longer needed.
    /// </summary>
    private void RemoveFileSystemWatcher(List<FileSystemWatcher> systemWatchers, string fullPathFile, bool isDeleted = false)
    {
        if (isDeleted)
        {
            var watcher = systemWatchers.FirstOrDefault(x => x.Path == Path.GetDirectoryName(fullPathFile) && x.Filter == "*" + Path.GetExtension(fullPathFile));
            if (watcher != null)
            {
                systemWatchers.Remove(watcher);
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
                watcher = null;
            }
        }
    }
}
