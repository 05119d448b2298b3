/*
 * Keeps a grid outline color for the selected content area as an index into the WColorkItems
 * dropdown list. When that index or another property changes, outside initial loading, it sends
 * the color to the Unity side through ContentAreaMsg and writes it into the object held by
 * MasterDataManager. Picking "Other" opens a color dialog and keeps the custom color in slot 0 of
 * the list. UpdateShowData loads the stored color with IsInit raised so the load is not echoed
 * back. InitColorData drops the custom slot and selects white.
 */
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Windows;
using Color = System.Drawing.Color;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.ViewModels
{
    public partial class ContentAreaProjectorPropertiesPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Both NotifyUnityToProperties and SaveChangeInfoExpand reassign this field, so it holds
        /// whichever object was set last.
        /// </summary>
        private ContentsOutlineSimObject contentsOutlineSimObject;
        [ObservableProperty]
        private int _gridColorIdx;
        [ObservableProperty]
        private ObservableCollection<ColorkItem> _wColorkItems = ColorkItem.WColorkItems;
        /// <summary>
        /// Forwards each real change of a property declared in this class to the Unity side and
        /// then to master data.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // IsInit is true only while UpdateShowData loads data, which keeps loaded values from
            // being sent back.
            if (IsInit)
            {
                return;
            }

            // Reflection lists the public properties of BasePageViewModel on every call, so
            // changes to any of them are ignored.
            List<System.Reflection.PropertyInfo> list = typeof(BasePageViewModel).GetProperties().ToList();
            if (list.Find(p => p.Name == e.PropertyName) != null)
            {
                return;
            }
            // A null name, the notice that all properties changed, is ignored.
            if (e.PropertyName == null)
            {
                return;
            }
                
            // WColorkItemsChange sends and saves on its own after it sets this index.
            if (e.PropertyName.Equals("GridColorIdx"))
                return;
            NotifyUnityToProperties(this.ObjectId);
            SaveChangeInfoExpand(this.ObjectId);

        }
        /// <summary>
        /// When this is true, NotifyUnityToProperties returns without sending anything.
        /// </summary>
        private bool isUnitySend = false;

        /// <summary>
        /// Color change command
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        private void WColorkItemsChange(object obj)
        {
            // The argument is expected to be the SelectionChangedEventArgs of the dropdown. Only
            // the first newly selected item is used.
            SelectionChangedEventArgs item = obj as SelectionChangedEventArgs;
            if (obj != null&&item.AddedItems.Count>0)
            {
                ColorkItem colorkItem = item.AddedItems[0] as ColorkItem;
                try
                {
                    // Items other than "Other" skip the dialog and go straight to the send and
                    // save at the end. An item with no text throws, which shows the error dialog.
                    if (colorkItem != null && colorkItem.ItemText != null)
                    {
                        //Select Other
                        if (colorkItem.ItemText.Equals("Other"))
                        {
                            //show colorDialog
                            if (CommonGlobal.colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                //get the color
                                Color color = CommonGlobal.colorDialog.Color;
                                if (WColorkItems != null && WColorkItems.Count > 0 && WColorkItems[0].ItemColor != null)
                                {
                                    // The code treats this value in slot 0 as meaning that no
                                    // custom color is present yet, so it inserts in front.
                                    // Otherwise slot 0 holds an earlier custom color and is
                                    // replaced. For example, [E05B52, B, ...] becomes [custom,
                                    // E05B52, B, ...], and a second custom pick only swaps slot 0.
                                    if (WColorkItems[0].ItemColor!.Color.ToString().Equals("#FFE05B52"))
                                    {
                                        //insert color
                                        WColorkItems.Insert(0, new ColorkItem()
                                        {
                                            ItemColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B))
                                        });
                                    }
                                    else
                                    {
                                        WColorkItems.RemoveAt(0);
                                        //insert color
                                        WColorkItems.Insert(0, new ColorkItem()
                                        {
                                            ItemColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B))
                                        });
                                    }
                                }
                                else
                                {
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("WColorkItems is null"));
                                }
                                // The new custom color in slot 0 becomes the selection.
                                GridColorIdx = 0;
                            }
                            else if (item.RemovedItems.Count > 0)
                            {
                                // When the dialog is cancelled, the selection returns to the
                                // previously selected item. IndexOf gives -1 if that item is gone,
                                // and NotifyUnityToProperties then sends nothing.
                                ColorkItem oldColorkItem = item.RemovedItems[0] as ColorkItem;
                                if (oldColorkItem != null)
                                {
                                    GridColorIdx = WColorkItems.IndexOf(oldColorkItem);
                                }
                            }
                            else
                            {
                                // When the dialog is cancelled and nothing was selected before,
                                // the selection falls back to index 0.
                                GridColorIdx = 0;
                            }
                        }

                    }
                    else
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("dt is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    // The error dialog runs on the UI thread. A false result (End) shuts the
                    // application down, while true or null carries on. The error is then logged
                    // and the method returns without sending or saving.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        var result =
                            UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null!,
                                ErrorCode.C_UnexpectedFatalerrorErrorCode,
                                LanguageUtils.GetLanguageText("GL_Continue")
                                , LanguageUtils.GetLanguageText("GL_End"));
                        if (result != null)
                        {
                            if (result == false)
                            {
                                System.Windows.Application.Current.Shutdown();
                            }
                        }
                        return;
                    });
                    LogUtils.Error(ex);
                    return;
                }

                NotifyUnityToProperties(this.ObjectId);
                SaveChangeInfoExpand(this.ObjectId);
            }
        }

        /// <summary>
        /// Builds a fresh ContentsOutlineSimObject with only its color set and passes it to
        /// UpdateColorWpf with an empty callback. WPF's A,R,G,B order is reordered to R,G,B,A for
        /// IIAColor.
        /// </summary>
        private void NotifyUnityToProperties(string objID)
        {
            if (isUnitySend)
            {
                return;
            }

            var contentAreaMsg = CommunicationMsgManager.Default.GetMessage<ContentAreaMsg>();
            //Send properties to unity
            contentsOutlineSimObject = new ContentsOutlineSimObject();
            // A negative index means no selection, so nothing is sent.
            if (GridColorIdx >= 0)
            {
                try
                {
                    if (WColorkItems != null && WColorkItems.Count > 0 && WColorkItems[GridColorIdx].ItemColor != null)
                    {
                        System.Windows.Media.Color color = WColorkItems[GridColorIdx].ItemColor!.Color;
                        contentsOutlineSimObject.Color = new IIAColor(color.R, color.G, color.B, color.A);
                        contentAreaMsg.UpdateColorWpf(objID, contentsOutlineSimObject, v => { });
                    }
                    else
                    {
                        throw new InvalidOperationException("ContentAreaProjectorPropertiesPageViewModel.cs NotifyUnityToProperties WColorkItems is null");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// Save the contents data to the buffer centrally
        /// </summary>
        /// <param name="objID"></param>
        private void SaveChangeInfoExpand(string objID)
        {
            // Writes the color straight into the object held by MasterDataManager rather than into
            // a copy built here. It returns quietly when no object exists for the id.
            contentsOutlineSimObject = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(objID);
            if (contentsOutlineSimObject == null)
                return;
            try
            {
                if (WColorkItems != null && WColorkItems.Count > 0 && WColorkItems[GridColorIdx].ItemColor != null)
                {
                    System.Windows.Media.Color color = WColorkItems[GridColorIdx].ItemColor!.Color;
                    contentsOutlineSimObject.Color = new IIAColor(color.R, color.G, color.B, color.A);
                }
                else
                {
                    throw new InvalidOperationException("ContentAreaProjectorPropertiesPageViewModel.cs SaveChangeInfoExpand WColorkItems is null");
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }
        /// <summary>
        /// Update the data of the right page and update the selected serial number
        /// </summary>
        /// <param name="message"></param>
        public override void UpdateShowData(string message)
        {
            // IsInit stays raised while the stored color sets GridColorIdx, so OnPropertyChanged
            // neither sends nor saves during the load.
            IsInit = true;
            base.UpdateShowData(message);
            ContentsOutlineSimObject objdata = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(message);

            if (objdata != null)
                GridColorIdx = Utilities.Utilities.ColorController(objdata.Color, WColorkItems);

            IsInit = false;
        }

        /// <summary>
        /// Delete the unsupported color in the Dropdownlist, and select the white color
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void InitColorData(object obj)
        {
            // Called to reset the dropdown. Setting GridColorIdx here triggers no send, because
            // OnPropertyChanged filters that name.
            try
            {
                if (WColorkItems != null && WColorkItems.Count > 0 && WColorkItems[0].ItemColor != null)
                {
                    // Any slot 0 that does not hold this value is taken to be a custom color from
                    // "Other" and is removed.
                    if (!WColorkItems[0].ItemColor!.Color.ToString().Equals("#FFE05B52"))
                    {
                        WColorkItems.RemoveAt(0);
                    }
                    // The first entry whose color string is opaque white is selected. If there is
                    // none, GridColorIdx keeps its old value.
                    ColorkItem? initcolor = WColorkItems.FirstOrDefault(item => item.ItemColor!.Color.ToString().Equals("#FFFFFFFF"));
                    if (initcolor != null)
                    {
                        GridColorIdx = WColorkItems.IndexOf(initcolor);
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
            
        }
    }
}
