/*
 * Binds the appearance settings of one dimension object (type, line colour, text colour, size and
 * whether the object name is used) to a page, and writes edits back to that object. UpdateShowData
 * loads the object by id and fills the properties while IsInit is set, so loading does not echo
 * back. After that, size and name edits reach NotifyUnityToTorus through OnPropertyChanged, while
 * type, colour and reset changes arrive as relay commands that call it directly.
 * NotifyUnityToTorus copies the whole current page state onto the cached object and hands it to
 * UpdateObjectMsg. Both colour lists share one layout, and index 0 is the slot where a colour
 * outside the palette is inserted.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Messager;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace LorviZa.ViewModels.Pages.Object.Dimension
{
    public partial class DimensionAppearancePageViewModel : Common.BasePageViewModel
    {
        /// <summary>
        /// Model
        /// </summary>
        private UpdateObjectMsg updateObjectMsg;
        /// <summary>
        /// Object the page edits. It is replaced on every UpdateShowData and is null when the last
        /// id lookup found nothing, which turns NotifyUnityToTorus and ShowData into no-ops.
        /// </summary>
        private DimensionObject Dimensionobject;

        /// <summary>
        /// When true, NotifyUnityToTorus returns before touching the object or sending anything.
        /// </summary>
        private bool isUnitySend;

        #region Property
        /// <summary>
        /// 属性：Dimension类型转换
        /// </summary>
        [ObservableProperty]
        private int _dimensionTypeIndex;

        [ObservableProperty]
        private int _flipArrowIndex;

        /// <summary>
        /// Holds a position in ColorkItems, not a colour. NotifyUnityToTorus reads the item at this
        /// position, so inserting at index 0 changes which item an unchanged index points to.
        /// </summary>
        [ObservableProperty]
        private int _selectedColorIndex;

        /// <summary>
        /// Position in TColorkItems, read the same way as SelectedColorIndex.
        /// </summary>
        [ObservableProperty]
        private int _selectedTextColorIndex;

        /// <summary>
        /// 属性：Dimension大小
        /// </summary>
        [ObservableProperty]
        private float _dimensionSize = 16;

        /// <summary>
        /// 属性：use tag name
        /// </summary>
        [ObservableProperty]
        private bool _isNameDispaly = true;

        /// <summary>
        /// False when the object's viewport is AR and true otherwise. It is set only in
        /// UpdateShowData.
        /// </summary>
        [ObservableProperty]
        private bool _isVisView;

        /// <summary>
        /// Line colour palette. Indices 0 to 6 hold seven swatches ending with white, and index 7
        /// holds an "Other" entry that shows text instead of a swatch and opens the colour dialog
        /// when chosen. Custom colours are inserted at index 0, which shifts every later entry up
        /// by one.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ColorkItem> _colorkItems = new()
        {
           new ColorkItem
            {
                // ColorConverter.ConvertFromString returns object, hence the cast to Color.
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE05B52"))
            },
            new ColorkItem
            {
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE1A752"))
            },
            new ColorkItem
            {
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE0D252"))
            },
            new ColorkItem
            {
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF1FAD77"))
            },
            new ColorkItem
            {
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5281E0"))
            },
            new ColorkItem
            {
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCB52E0"))
            },
            new ColorkItem
            {
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFFFF"))
            },
            new ColorkItem()
            {
                ItemColorVisibility  = Visibility.Collapsed,
                ItemTextVisibility = Visibility.Visible,
                ItemText = "Other"

            }
        };

        /// <summary>
        /// Text colour palette with the same layout as ColorkItems. It is a separate collection, so
        /// a custom line colour inserted at index 0 does not shift text colour positions.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ColorkItem> _tColorkItems = new()
        {
           new ColorkItem
            {
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE05B52"))
            },
            new ColorkItem
            {
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE1A752"))
            },
            new ColorkItem
            {
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE0D252"))
            },
            new ColorkItem
            {
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF1FAD77"))
            },
            new ColorkItem
            {
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5281E0"))
            },
            new ColorkItem
            {
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCB52E0"))
            },
            new ColorkItem
            {
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFFFF"))
            },
            new ColorkItem()
            {
                ItemColorVisibility  = Visibility.Collapsed,
                ItemTextVisibility = Visibility.Visible,
                ItemText = "Other"

            }
        };

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DimensionAppearancePageViewModel() : base()
        {
            // The object is looked up here and again by id in each UpdateShowData, so edits are
            // written to the object the page shows.
            this.Dimensionobject = (DimensionObject)MasterDataManager.Default.GetObject(this.ObjectId);
            // The message object is fetched once and reused for every push made by
            // NotifyUnityToTorus.
            this.updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
        }

        /// <summary>
        /// Pushes only size and name edits; the other settings are pushed by their commands.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // IsInit is true while UpdateShowData or ShowData assign properties, so values loaded
            // from the model or reset on it are not written straight back.
            if (!this.IsInit)
            {
                // Skips any name that matches a public property of BasePageViewModel, so changes
                // to base page state never cause a push.
                if (typeof(Common.BasePageViewModel).GetProperties().ToList().Find((p) => p.Name == e.PropertyName) != null) return;

                // Compared by string because these are the names of the properties generated for
                // _dimensionSize and _isNameDispaly.
                if (e.PropertyName.Equals("DimensionSize") || e.PropertyName.Equals("IsNameDispaly"))
                {
                    NotifyUnityToTorus(this.ObjectId);
                }
            }
        }
        protected override void OnActivated()
        {
            base.OnActivated();
            // Registered with a token, so only SettingExpandPageClose requests reach
            // CheckCanbeClose. OnDeactivated removes the handler with the same message type and
            // token.
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose, (o, m) =>
            {
                CheckCanbeClose(m);
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
        }

        /// <summary>
        /// 检查当前页面的编辑内容是否存在更新数据。（编辑模式UPDATE标记判断）
        /// </summary>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            // Requests for other objects get no reply from this page. For its own object the page
            // always allows closing, since every edit is pushed as soon as it is made.
            if (message.ObjectId != this.ObjectId) return;
            message.Reply(true);
        }

        public override void UpdateShowData(string message)
        {
            // IsInit suppresses the OnPropertyChanged push for the assignments below. It is
            // cleared at the end, also when obj is null.
            this.IsInit = true;
            base.UpdateShowData(message);
            // message is the object id. A missing object leaves every page property unchanged but
            // still clears Dimensionobject.
            DimensionObject obj = (DimensionObject)MasterDataManager.Default.GetObject(message);
            this.Dimensionobject = obj;
            if (obj != null)
            {
                // Only Linear and PICTURE map to an index; any other type keeps the previous
                // DimensionTypeIndex.
                if (obj.Appearance.Type == DimensionTypes.Linear)
                {
                    this.DimensionTypeIndex = 0;
                }
                else if (obj.Appearance.Type == DimensionTypes.PICTURE)
                {
                    this.DimensionTypeIndex = 1;
                }

                // ColorController may insert the stored colour at index 0 of the list passed in,
                // so the returned index is valid for that list after the insertion.
                this.SelectedColorIndex = ColorController(obj.Appearance.DimensionColor, this.ColorkItems);
                this.SelectedTextColorIndex = ColorController(obj.Appearance.TextColor, this.TColorkItems);

                this.DimensionSize = (float)obj.Appearance.Size;
                this.IsNameDispaly = obj.Appearance.UseObjectName;

                if (obj.ViewPortType == ViewPortType.AR)
                {
                    this.IsVisView = false;
                }
                else
                {
                    this.IsVisView = true;
                }
            }
            this.IsInit = false;
        }

        private void NotifyUnityToTorus(string objID)
        {
            if (isUnitySend == true) return;
            // The object is the one last loaded by id; if that lookup found nothing, no change on
            // this page reaches the model.
            if (Dimensionobject == null) return;
            DimensionObject obj = Dimensionobject;
            // Index 0 means Linear and 1 means PICTURE, the same mapping UpdateShowData uses. Any
            // other index leaves the type as it is.
            if (this.DimensionTypeIndex == 0)
            {
                obj.Appearance.Type = DimensionTypes.Linear;
            }
            else if (this.DimensionTypeIndex == 1)
            {//类型为图时
                obj.Appearance.Type = DimensionTypes.PICTURE;
                // On switching to PICTURE, a None direction is replaced by BOTH; any other
                // direction is kept.
                if (obj.DimensionDirType == DimensionDirType.None)           //方向为无时
                {
                    obj.DimensionDirType = DimensionDirType.BOTH;      //默认方向变为X
                }
            }
            // Size and name are written from the page on every push, whichever setting triggered
            // it.
            obj.Appearance.Size = this.DimensionSize;
            obj.Appearance.UseObjectName = this.IsNameDispaly;
            //线的颜色
            ColorkItem item = this.ColorkItems[this.SelectedColorIndex];
            // A null item or swatch is thrown and caught right here and only logged. The stored
            // line colour then stays as it was and the push still goes ahead.
            try
            {
                if (item != null && item.ItemColor != null)
                {
                    Color color = item.ItemColor.Color;
                    // WPF Color exposes bytes as A, R, G, B, and here they are passed to IIAColor
                    // in R, G, B, A order.
                    obj.Appearance.DimensionColor = new IIAColor(color.R, color.G, color.B, color.A);
                }
                else
                {
                    throw new System.InvalidOperationException("LightPropertyPageViewModel.cs NotifyUnityToTorus item is null");
                }
            }
            catch (System.InvalidOperationException ex)
            {
                LorviZa.Utilities.LogUtils.Error(ex);
            }

            //字体的颜色
            ColorkItem Titem = this.TColorkItems[this.SelectedTextColorIndex];
            // Same rule as the line colour: a missing text swatch is logged, and the stored text
            // colour is kept.
            try
            {
                if (Titem != null && Titem.ItemColor != null)
                {
                    Color color = Titem.ItemColor.Color;
                    obj.Appearance.TextColor = new IIAColor(color.R, color.G, color.B, color.A);
                }
                else
                {
                    throw new System.InvalidOperationException("LightPropertyPageViewModel.cs NotifyUnityToTorus Titem is null");
                }
            }
            catch (System.InvalidOperationException ex)
            {
                LorviZa.Utilities.LogUtils.Error(ex);
            }

            // WPF独自通知
            this.updateObjectMsg.UpdateDimensionWpf(this.Dimensionobject, v => { });
        }

        /// <summary>
        /// Dimensionの表示
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        private void ShowData(object obj)
        {
            // As in NotifyUnityToTorus, nothing is reset when the last lookup found no object.
            if (this.Dimensionobject == null) return;
            // IsInit blocks the OnPropertyChanged pushes while values are reset, so only the
            // single NotifyUnityToTorus call at the end sends an update.
            this.IsInit = true;
            DimensionObject? dimensionObject = this.Dimensionobject;
            // A null parameter becomes an empty string. That matches no case and leads only to the
            // final push.
            switch (obj == null ? string.Empty : obj.ToString())
            {
                case "Style":
                    // Style resets the type to Linear on both the page and the model.
                    this.DimensionTypeIndex = 0;
                    dimensionObject.Appearance.Type = DimensionTypes.Linear;
                    break;
                case "Color":
                    // White is looked up by colour so the result stays correct when a custom
                    // colour sits at index 0. Then white is at 7 rather than 6.
                    this.SelectedColorIndex = ColorkItems.ToList().FindIndex(person => person.ItemColor.Color == (Color)ColorConverter.ConvertFromString("#FFFFFFFF"));//总体是查找某个颜色
                    ColorkItem item = this.ColorkItems[this.SelectedColorIndex];
                    try
                    {
                        if (item != null && item.ItemColor != null)
                        {
                            Color color = item.ItemColor.Color;
                            dimensionObject.Appearance.DimensionColor = new IIAColor(color.R, color.G, color.B, color.A);
                        }
                        else
                        {
                            throw new System.InvalidOperationException("LightPropertyPageViewModel.cs ShowData item.ItemColor is null");
                        }
                    }
                    catch (System.InvalidOperationException ex)
                    {
                        LorviZa.Utilities.LogUtils.Error(ex);
                    }
                    break;
                // Text resets the text colour to white, and also resets size to 16 and the name
                // flag to false.
                case "Text":
                    this.SelectedTextColorIndex = TColorkItems.ToList().FindIndex(person => person.ItemColor.Color == (Color)ColorConverter.ConvertFromString("#FFFFFFFF"));
                    ColorkItem Titem = this.TColorkItems[this.SelectedTextColorIndex];
                    try
                    {
                        if (Titem != null && Titem.ItemColor != null)
                        {
                            Color color = Titem.ItemColor.Color;
                            dimensionObject.Appearance.TextColor = new IIAColor(color.R, color.G, color.B, color.A);
                        }
                        else
                        {
                            throw new System.InvalidOperationException("LightPropertyPageViewModel.cs ShowData Titem.ItemColor is null");
                        }
                    }
                    catch (System.InvalidOperationException ex)
                    {
                        LorviZa.Utilities.LogUtils.Error(ex);
                    }

                    // Sets the page property and the model in one step; the property's change
                    // notification is ignored because IsInit is still true.
                    dimensionObject.Appearance.Size = this.DimensionSize = 16; //重置大小
                    dimensionObject.Appearance.UseObjectName = this.IsNameDispaly = false; //重置
                    break;
            }
            this.IsInit = false;
            // Writes the reset values again together with the rest of the page state, then sends
            // the update.
            this.NotifyUnityToTorus(ObjectId);//直接更新至界面
        }

        /// <summary>
        /// Dimension类型切换
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        private void TypeChange(object obj)
        {
            // The command parameter is unused, so DimensionTypeIndex must already hold the new
            // selection when this runs.
            this.NotifyUnityToTorus(this.ObjectId);
        }

        /// <summary>
        /// Handles selection changes in the line colour list. Picking a palette swatch only pushes
        /// the current state, while picking Other opens the shared colour dialog.
        /// </summary>
        [RelayCommand]
        private void ColorkItemsChange(object obj)//颜色列表更改
        {
            //判断颜色中的图形为“请使用其他颜色”图形的时候，所有的click事件被注销
            var e = obj as System.Windows.Controls.SelectionChangedEventArgs;
            if (obj != null && e.AddedItems.Count > 0)
            {
                if (e.AddedItems[0] is ColorkItem dt)
                {
                    // Swatches keep the empty default ItemText, so only the Other entry passes
                    // this test.
                    if (dt.ItemText.Equals("Other"))
                    {
                        // The dialog is a single shared instance held by CommonGlobal.
                        if (LorviZa.Common.CommonGlobal.colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            var color = LorviZa.Common.CommonGlobal.colorDialog.Color;
                            // Index 0 still holding the default first swatch means no custom
                            // colour has been added, so a new one is inserted. Otherwise the
                            // earlier custom colour at 0 is replaced. For example, a first OK
                            // inserts and white moves from 6 to 7; a second OK replaces index 0
                            // and white stays at 7.
                            if (this.ColorkItems[0].ItemColor.Color.ToString().Equals("#FFE05B52"))
                            {
                                // The dialog's System.Drawing.Color is rebuilt as a WPF colour,
                                // component by component.
                                this.ColorkItems.Insert(0, new ColorkItem() { ItemColor = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B)) });
                            }
                            else
                            {
                                this.ColorkItems.RemoveAt(0);
                                this.ColorkItems.Insert(0, new ColorkItem() { ItemColor = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B)) });
                            }
                            // Selects the new custom entry, which moves the selection off Other.
                            this.SelectedColorIndex = 0;
                        }
                        else
                        {
                            //两种情况，一种是之前选择了其他颜色而进入的这个弹窗取消了，一种是第一次取消了之前没有选择其他颜色
                            if (e.RemovedItems.Count > 0)
                            {
                                // On cancel, the selection returns to the item chosen before
                                // Other. Nothing was inserted, so IndexOf still finds that item's
                                // position.
                                if (e.RemovedItems[0] is ColorkItem ditem)
                                {
                                    this.SelectedColorIndex = this.ColorkItems.IndexOf(ditem);
                                }
                                else
                                {
                                    // With no earlier swatch to return to, the selection falls
                                    // back to index 0.
                                    this.SelectedColorIndex = 0;
                                }
                            }
                            else
                            {
                                // No removed item means there was no earlier selection, so index 0
                                // is used.
                                this.SelectedColorIndex = 0;
                            }
                        }
                    }
                }
                else
                {
                    // Thrown for a selection that is not a ColorkItem; it is not caught in this
                    // method.
                    throw new System.InvalidOperationException("LightPropertyPageViewModel.cs ColorkItemsChange dt is null");
                }

                // Runs for every handled selection, including a cancelled dialog, so the model
                // receives the item now at SelectedColorIndex.
                this.NotifyUnityToTorus(this.ObjectId);
            }
        }

        /// <summary>
        /// Text colour counterpart of ColorkItemsChange. It works on TColorkItems and
        /// SelectedTextColorIndex with the same insert-or-replace rule at index 0.
        /// </summary>
        [RelayCommand]
        private void TColorkItemsChange(object obj)//颜色列表更改
        {
            //判断颜色中的图形为“请使用其他颜色”图形的时候，所有的click事件被注销
            var e = obj as System.Windows.Controls.SelectionChangedEventArgs;
            if (obj != null && e.AddedItems.Count > 0)
            {
                if ((e.AddedItems[0] as ColorkItem).ItemText.Equals("Other"))
                {
                    if (LorviZa.Common.CommonGlobal.colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        var color = LorviZa.Common.CommonGlobal.colorDialog.Color;
                        if (this.TColorkItems[0].ItemColor.Color.ToString().Equals("#FFE05B52"))
                        {
                            this.TColorkItems.Insert(0, new ColorkItem() { ItemColor = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B)) });
                        }
                        else
                        {
                            this.TColorkItems.RemoveAt(0);
                            this.TColorkItems.Insert(0, new ColorkItem() { ItemColor = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B)) });
                        }
                        this.SelectedTextColorIndex = 0;
                    }
                    else
                    {
                        //两种情况，一种是之前选择了其他颜色而进入的这个弹窗取消了，一种是第一次取消了之前没有选择其他颜色
                        if (e.RemovedItems.Count > 0)
                        {
                            if (e.RemovedItems[0] is ColorkItem ditem)
                            {
                                this.SelectedTextColorIndex = this.TColorkItems.IndexOf(ditem);
                            }
                            else
                            {
                                this.SelectedTextColorIndex = 0;
                            }
                        }
                        else
                        {
                            this.SelectedTextColorIndex = 0;
                        }
                    }
                }
                // Pushes the page state after every handled text colour selection.
                this.NotifyUnityToTorus(this.ObjectId);
            }
        }
        #region 颜色控制器
        /// <summary>
        /// 颜色控制器
        /// </summary>
        /// <param name="ac"></param>
        /// <param name="ColorItemList"></param>
        /// <returns></returns>
        private int ColorController(IIAColor ac, ObservableCollection<ColorkItem> ColorItemList)
        {
            // IIAColor components are cast to byte and packed in A, R, G, B order so they can be
            // compared with the palette brushes.
            Color cl = Color.FromArgb((byte)ac.a, (byte)ac.r, (byte)ac.g, (byte)ac.b);
            int index = 0;
            // Opaque white is only looked up, never inserted. FindIndex returns its palette
            // position: 6, or 7 once a custom colour sits at index 0.
            if (cl.A.Equals(255) && cl.B.Equals(255) && cl.G.Equals(255) && cl.R.Equals(255))
            {
                index = ColorItemList.ToList().FindIndex(person => person.ItemColor != null ? person.ItemColor.Color == cl : false);
                return index;
            }
            else
            {
                // Any other colour returns the first matching item's index. For example, alpha 255
                // with 31, 173, 119 matches #FF1FAD77 at index 3 before any insertion.
                if (ColorItemList.Any(person => person.ItemColor != null ? person.ItemColor.Color == cl : false))
                {
                    index = ColorItemList.ToList().FindIndex(person => person.ItemColor != null ? person.ItemColor.Color == cl : false);
                    return index;
                }
                else
                {
                    // An unmatched colour becomes a new swatch at index 0 and is selected. This
                    // inserts even when a custom item already occupies index 0.
                    index = 0;
                    ColorItemList.Insert(0, new ColorkItem() { ItemColor = new SolidColorBrush(cl) });
                    return index;
                }
            }
        }
        #endregion

        public partial class ColorkItem : ObservableObject
        {
            /// <summary>
            /// The default brush equals the first palette colour, so the Other entry carries it
            /// too. The dialog handlers compare index 0 with this value to tell whether a custom
            /// colour has been added.
            /// </summary>
            [ObservableProperty]
            private SolidColorBrush _itemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE05B52"));

            /// <summary>
            /// A swatch entry shows its brush and hides its text; the Other entry reverses both
            /// settings.
            /// </summary>
            [ObservableProperty]
            private Visibility? _itemColorVisibility = Visibility.Visible;

            [ObservableProperty]
            private Visibility? _itemTextVisibility = Visibility.Collapsed;

            /// <summary>
            /// Empty by default, so the "Other" checks compare against an empty string rather than
            /// null.
            /// </summary>
            [ObservableProperty]
            private string _ItemText = string.Empty;
        }
    }
}
