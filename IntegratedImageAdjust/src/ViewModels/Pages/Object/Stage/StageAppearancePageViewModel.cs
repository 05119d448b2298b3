/*
 * Keeps a stage object's appearance settings in bindable properties and writes them back to the
 * stage. These cover origin and grid display, lock and user coordinate, wall and brightness
 * colors, intensity, zenith angle and the two ranging points. UpdateShowData loads the properties
 * from the stage with IsInit raised, so nothing is sent while loading. After that,
 * OnPropertyChanged sends the whole state through NotifyUnityToTorus on any property change made
 * while IsInit is false, except base-class properties, the two color indices and
 * IntensityIsEnabled. Color selections go through the two change commands, which may open a color
 * dialog and then send explicitly. Messages received while the page is active update the user
 * coordinate and ranging points, and isUnitySend and IsInit stop those incoming values from being
 * sent straight back.
 */
using System;
using System.ComponentModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using LorviZa.Model;
using System.Reflection;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Common;

namespace LorviZa.ViewModels.Pages.Object.Stage;

public partial class StageAppearancePageViewModel : BasePageViewModel
{
    #region Message
    /// <summary>
    /// Message object obtained once in the constructor; NotifyUnityToTorus sends the updated stage
    /// through it.
    /// </summary>
    UpdateObjectMsg updateObjectMsg;
    #endregion
    #region ショーする変数
    /// <summary>
    /// Stage resolved once in the constructor from ObjectId as it is at that moment. UpdateShowData
    /// does its own lookup and never reassigns this, so NotifyUnityToTorus, ShowData and
    /// UpdateStage_Ranging all write to this instance.
    /// </summary>
    private StageObject Sobject;
    #region object変数
    [ObservableProperty]
    private bool _showOrigin;

    [ObservableProperty]
    private bool _showGrid;
    [ObservableProperty]
    private bool _brightenStage = true;
    [ObservableProperty]
    private int _selectedWallColorIndex;

    [ObservableProperty]
    private int _selectedColorIndex;

    /// <summary>
    /// NotifyUnityToTorus sends this with a cap of 1, so a value of 1.5 reaches the stage as 1
    /// while the property itself keeps 1.5.
    /// </summary>
    [ObservableProperty]
    private float _intensity = 1f;

    [ObservableProperty]
    private float _zenithX = 90f;

    [ObservableProperty]
    private float _zenithY;

    [ObservableProperty]
    private bool _intensityIsEnabled = true;
    #endregion
    #region Lock変数
    [ObservableProperty]
    private bool _lock;
    [ObservableProperty]
    private double _position_X;
    /// <summary>
    /// Ranges for the position inputs. They are replaced from the stage size each time
    /// NotifyUnityToTorus or UpdateStageUserCoordinate runs, so ±2000 holds only until then.
    /// </summary>
    [ObservableProperty]
    private double _position_X_Min = -2000;
    [ObservableProperty]
    private double _position_X_Max = 2000;
    [ObservableProperty]
    private double _position_Y;
    [ObservableProperty]
    private double _position_Y_Min = -2000;
    [ObservableProperty]
    private double _position_Y_Max = 2000;
    [ObservableProperty]
    private double _position_Z;
    [ObservableProperty]
    private double _position_Z_Min = -2000;
    [ObservableProperty]
    private double _position_Z_Max = 2000;
    #endregion
    #region Ranging変数
    [ObservableProperty]
    private bool _showStartPoint = true;

    [ObservableProperty]
    private bool _showEndPoint = true;

    [ObservableProperty]
    private float _startPoint_X = 1;
    [ObservableProperty]
    private float _startPoint_Y;
    [ObservableProperty]
    private float _startPoint_Z = 1;

    [ObservableProperty]
    private float _endPoint_X = -1;
    [ObservableProperty]
    private float _endPoint_Y;
    [ObservableProperty]
    private float _endPoint_Z = -1;

    /// <summary>
    /// The starting distance equals CalculationDistance of the default points (1,0,1) and
    /// (-1,0,-1): sqrt(4 + 0 + 4) ≈ 2.828.
    /// </summary>
    [ObservableProperty]
    private float _distance = 2.828f;
    [ObservableProperty]
    private float _distance_X = 2;
    [ObservableProperty]
    private float _distance_Y;
    [ObservableProperty]
    private float _distance_Z = 2;
    #endregion

    /// <summary>
    /// True only while UpdateStageUserCoordinate applies an incoming coordinate. NotifyUnityToTorus
    /// returns at once while it is set, so the Position changes raised meanwhile are not sent back.
    /// </summary>
    private bool isUnitySend = false;
    #region DataBinding
    /// <summary>
    /// Wall color choices: seven fixed swatches followed by an "Other" text entry that opens the
    /// color dialog. A custom color is inserted at index 0 and shifts the fixed entries, so indices
    /// into this list are positions, not fixed colors.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<ColorkItem> _wColorkItems = new ObservableCollection<ColorkItem>()
    {
        new ColorkItem(){ItemColor=new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE05B52"))},
        new ColorkItem(){ItemColor=new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE1A752"))},
        new ColorkItem(){ItemColor=new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE0D252"))},
        new ColorkItem(){ItemColor=new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF1FAD77"))},
        new ColorkItem(){ItemColor=new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5281E0"))},
        new ColorkItem(){ItemColor=new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCB52E0"))},
        new ColorkItem(){ItemColor=new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFFFF"))},
        new ColorkItem(){ItemColorVisibility=Visibility.Collapsed,ItemTextVisibility=Visibility.Visible,ItemText="Other"}
    };
    /// <summary>
    /// Same layout for the brightness color, kept as a separate collection so the two selections
    /// can each hold their own custom entry.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<ColorkItem> _bColorkItems = new ObservableCollection<ColorkItem>()
    {
        new ColorkItem(){ItemColor=new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE05B52"))},
        new ColorkItem(){ItemColor=new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE1A752"))},
        new ColorkItem(){ItemColor=new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE0D252"))},
        new ColorkItem(){ItemColor=new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF1FAD77"))},
        new ColorkItem(){ItemColor=new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5281E0"))},
        new ColorkItem(){ItemColor=new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCB52E0"))},
        new ColorkItem(){ItemColor=new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFFFF"))},
        new ColorkItem(){ItemColorVisibility=Visibility.Collapsed,ItemTextVisibility=Visibility.Visible,ItemText="Other"}
    };
    #endregion
    #endregion
    #region コンストラクタ
    /// <summary>
    /// ObjectId is read here, so Sobject is whichever stage matches the id when the view model is
    /// created. A null result makes NotifyUnityToTorus and ShowData return without doing anything.
    /// </summary>
    public StageAppearancePageViewModel()
    {
        Sobject = (StageObject)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
        updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
    }
    #endregion
    #region コマンド
    /// <summary>
    /// Handles a selection change in the wall color list. Choosing "Other" opens the shared color
    /// dialog: on OK the picked color becomes index 0 and is selected, and on cancel the selection
    /// returns to the deselected item. OnPropertyChanged ignores SelectedWallColorIndex, so the
    /// final NotifyUnityToTorus call is what sends the change.
    /// </summary>
    [RelayCommand]
    private void WColorkItemsChange(object obj)
    {
        if (obj != null)
        {
            SelectionChangedEventArgs e = (SelectionChangedEventArgs)obj;
            if (e.AddedItems.Count > 0)
            {
                if ((e.AddedItems[0] as ColorkItem).ItemText.Equals("Other"))
                {
                    DialogResult result = CommonGlobal.colorDialog.ShowDialog();
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        System.Drawing.Color color = CommonGlobal.colorDialog.Color;
                        // If the first entry is still the first fixed swatch, no custom color sits
                        // at index 0 yet, so one is inserted (8 items become 9). Otherwise the
                        // earlier custom entry at index 0, whether from this dialog or from
                        // ColorController, is replaced, so there is one custom slot.
                        if (WColorkItems[0].ItemColor.Color.ToString().Equals("#FFE05B52"))
                        {
                            WColorkItems.Insert(0, new ColorkItem() { ItemColor = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B)) });
                        }
                        else {
                            WColorkItems.RemoveAt(0);
                            WColorkItems.Insert(0, new ColorkItem() { ItemColor = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B)) });
                        }
                        SelectedWallColorIndex = 0;
                    }
                    else if (e.RemovedItems.Count > 0)
                    {
                        // Restores the previously selected entry so that "Other" does not stay
                        // selected after a cancelled dialog.
                        ColorkItem removedItem = e.RemovedItems[0] as ColorkItem;
                        SelectedWallColorIndex = removedItem != null ? WColorkItems.IndexOf(removedItem) : 0;
                    }
                    else
                        SelectedWallColorIndex = 0;
                }
                NotifyUnityToTorus(this.ObjectId);
            }
        }
    }
    /// <summary>
    /// Same flow for the brightness list, driving SelectedColorIndex instead of the wall index.
    /// </summary>
    [RelayCommand]
    private void BColorkItemsChange(object obj)
    {
        if (obj != null)
        {
            SelectionChangedEventArgs e = (SelectionChangedEventArgs)obj;
            if (e.AddedItems.Count > 0)
            {
                if ((e.AddedItems[0] as ColorkItem).ItemText.Equals("Other"))
                {
                    DialogResult result = CommonGlobal.colorDialog.ShowDialog();
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        System.Drawing.Color color = CommonGlobal.colorDialog.Color;
                        // Same one-custom-slot rule as the wall list: insert while index 0 is
                        // still the first fixed swatch, otherwise replace.
                        if (BColorkItems[0].ItemColor.Color.ToString().Equals("#FFE05B52"))
                        {
                            BColorkItems.Insert(0, new ColorkItem() { ItemColor = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B)) });
                        }
                        else {
                            BColorkItems.RemoveAt(0);
                            BColorkItems.Insert(0, new ColorkItem() { ItemColor = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B)) });
                        }
                        SelectedColorIndex = 0;
                    }
                    else if (e.RemovedItems.Count > 0)
                    {
                        ColorkItem removedItem = e.RemovedItems[0] as ColorkItem;
                        SelectedColorIndex = removedItem != null ? BColorkItems.IndexOf(removedItem) : 0;
                    }
                    else
                        SelectedColorIndex = 0;
                }
                NotifyUnityToTorus(this.ObjectId);
            }
        }
    }
    /// <summary>
    /// Resets one section named by the command parameter: "Origin", "Sun" or "Ranging". Any other
    /// value, including null (mapped to empty), changes nothing but still sends the current state.
    /// IsInit is held during the reset so the property changes send nothing, and one
    /// NotifyUnityToTorus call at the end sends it all.
    /// </summary>
    [RelayCommand]
    private void ShowData(object obj){
        // As in NotifyUnityToTorus, nothing is reset when the constructor's lookup found no stage.
        if (Sobject == null)
        {
            return;
        }
        IsInit = true;
        StageObject tmpStage = Sobject;
        switch (obj == null ? string.Empty : obj.ToString())
        {
            case "Origin":
                ShowOrigin = tmpStage.Appearance.Stage.ShowOrigin = false;
                Lock = tmpStage.StageLock = false;
                // A generated setter given its current value raises no change event. A 0 is
                // therefore first moved to -1, so the following assignment of 0 always raises a
                // notification for the bound controls.
                if (Position_X == 0)
                    Position_X = -1;
                if (Position_Y == 0)
                    Position_Y = -1;
                if (Position_Z == 0)
                    Position_Z = -1;
                Position_X = 0;
                Position_Y = 0;
                Position_Z = 0;
                IIAVector3 iIAVector3 = new IIAVector3(0, 0, 0);
                // NotifyUnityToTorus later writes the same zero coordinate again from the Position
                // properties.
                tmpStage.UserCoordinate = iIAVector3;
                break;
            case "Sun":
                // Same forced-notification step as in "Origin", using the reset values 90 and 0.
                if (ZenithX == 90)
                    ZenithX = -1;
                if (ZenithY == 0)
                    ZenithY = -1;
                ZenithX = 90;
                ZenithY = 0;
                tmpStage.Appearance.ZenithAngle = new IIAVector2(90,0);
                break;
            case "Ranging":
                ShowStartPoint = tmpStage.Appearance.Ranging.ShowStartPoint = false;
                ShowEndPoint =tmpStage.Appearance.Ranging.ShowEndPoint=false;
                StartPoint_X = 1;
                StartPoint_Y = 0;
                StartPoint_Z = 1;
                EndPoint_X = -1;
                EndPoint_Y = 0;
                EndPoint_Z = -1;
                tmpStage.Appearance.Ranging.StartPoint = new IIAVector3(1,0,1);
                tmpStage.Appearance.Ranging.EndPoint = new IIAVector3(-1, 0, -1);
                // With the reset points, sqrt((1-(-1))² + 0 + (1-(-1))²) = sqrt(8) ≈ 2.828. The
                // axis distances are end minus start, giving -2, 0 and -2.
                Distance = CalculationDistance(tmpStage.Appearance.Ranging.StartPoint, tmpStage.Appearance.Ranging.EndPoint);
                Distance_X = tmpStage.Appearance.Ranging.EndPoint.X - tmpStage.Appearance.Ranging.StartPoint.X;
                Distance_Y = tmpStage.Appearance.Ranging.EndPoint.Y- tmpStage.Appearance.Ranging.StartPoint.Y;
                Distance_Z = tmpStage.Appearance.Ranging.EndPoint.Z- tmpStage.Appearance.Ranging.StartPoint.Z;
                break;
            default:
                break;
        }
        IsInit = false;
        NotifyUnityToTorus(this.ObjectId);
    }
    #endregion

    #region Override Methods
    /// <summary>
    /// Calls the base first so bindings see the change. Outside IsInit, it then sends the full
    /// state for any property not declared on BasePageViewModel, which is found by reflection on
    /// each call. The two color indices are excluded because the commands send them, and
    /// IntensityIsEnabled only reflects the edit mode.
    /// </summary>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (!IsInit)
        {
            if (typeof(BasePageViewModel).GetProperties().ToList().Find(p => p.Name == e.PropertyName) != null)
            {
                return;
            }
            else
            {
                if (e.PropertyName.Equals("SelectedWallColorIndex") || e.PropertyName.Equals("SelectedColorIndex") || e.PropertyName.Equals("IntensityIsEnabled"))
                {
                    return;
                }
            }
            NotifyUnityToTorus(this.ObjectId);
        }
    }
    /// <summary>
    /// Registers handlers for close requests, edit-mode changes, user coordinate updates and
    /// ranging updates, each keyed by its token. WeakReferenceMessenger holds the page weakly.
    /// </summary>
    protected override void OnActivated()
    {
        base.OnActivated();
        WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose, (o, m) =>
        {
            CheckCanbeClose(m);
        });

        WeakReferenceMessenger.Default.Register<ViewSettingObject, string>(this, MessageToken.EditModeSelectedUpdateSim, (o, m) =>
        {
            EditModeSelected(m);
        });

        WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.StageUpdateUserCoordinate, (o, m) =>
        {
            UpdateStageUserCoordinate(m);
        });
        WeakReferenceMessenger.Default.Register<object[], string>(this, MessageToken.UpdateStage_Ranging, (o, m) =>
        {
            UpdateStage_Ranging(m);
        });
    }

    protected override void OnDeactivated()
    {
        base.OnDeactivated();
        WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
        WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.StageUpdateUserCoordinate);
        WeakReferenceMessenger.Default.Unregister<object[], string>(this, MessageToken.UpdateStage_Ranging);
    }

    /// <summary>
    /// 終じていいか確認する
    /// </summary>
    /// <param name="message"></param>
    protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
    {
        // Requests for another object get no reply, so only the page owning that id answers; this
        // page always agrees to close.
        if (message.ObjectId != this.ObjectId)
            return;
        message.Reply(true);
    }
    /// <summary>
    /// 切り替えるとき、データを更新する
    /// </summary>
    /// <param name="message"></param>
    public override void UpdateShowData(string message)
    {
        // IsInit is raised before any property is set so that loading values sends nothing. It
        // stays raised to the end, including when the lookup returns null.
        IsInit = true;
        base.UpdateShowData(message);

        StageObject obj = (StageObject)IIAController.Controller.MasterDataManager.Default.GetObject(message);
        if (obj != null)
        {
            // ステージ外観表示
            ShowOrigin = obj.Appearance.Stage.ShowOrigin;
            ShowGrid = obj.Appearance.Stage.ShowGrid;
            // Color
            Lock = obj.StageLock;
            Position_X = obj.UserCoordinate.X;
            Position_Y = obj.UserCoordinate.Y;
            Position_Z = obj.UserCoordinate.Z;
            // ColorController may insert the stored color into the list, so the returned index
            // already accounts for that insert.
            SelectedWallColorIndex = ColorController(obj.Appearance.Stage.WallColor, WColorkItems);
            // Brightness
            BrightenStage = obj.Appearance.Brightness.BrightenStage;
            SelectedColorIndex = ColorController(obj.Appearance.Brightness.BrightnessColor, this.BColorkItems);
            Intensity = obj.Appearance.Brightness.Intensity;
            // Zenith Angle
            ZenithX = obj.Appearance.ZenithAngle.X;
            ZenithY = obj.Appearance.ZenithAngle.Y;
            // Edit modes other than these two leave IntensityIsEnabled as it was.
            if (CommonGlobal.VSEditMode == EditModeType.EditObject)
                IntensityIsEnabled = true;
            else if (CommonGlobal.VSEditMode == EditModeType.Camera)
                IntensityIsEnabled = false;
            //Ranging
            ShowStartPoint = obj.Appearance.Ranging.ShowStartPoint;
            ShowEndPoint = obj.Appearance.Ranging.ShowEndPoint;
            StartPoint_X = obj.Appearance.Ranging.StartPoint.X;
            StartPoint_Y = obj.Appearance.Ranging.StartPoint.Y;
            StartPoint_Z = obj.Appearance.Ranging.StartPoint.Z;
            EndPoint_X = obj.Appearance.Ranging.EndPoint.X;
            EndPoint_Y = obj.Appearance.Ranging.EndPoint.Y;
            EndPoint_Z = obj.Appearance.Ranging.EndPoint.Z;
            //Distance
            Distance = CalculationDistance(obj.Appearance.Ranging.StartPoint, obj.Appearance.Ranging.EndPoint);
            Distance_X = obj.Appearance.Ranging.EndPoint.X - obj.Appearance.Ranging.StartPoint.X;
            Distance_Y = obj.Appearance.Ranging.EndPoint.Y - obj.Appearance.Ranging.StartPoint.Y;
            Distance_Z = obj.Appearance.Ranging.EndPoint.Z - obj.Appearance.Ranging.StartPoint.Z;
        }
        IsInit = false;
    }
    #endregion
    #region MyRegion
    /// <summary>
    /// Copies every view-model setting into Sobject and sends it with UpdateStageWpf, passing an
    /// empty callback. It does nothing while isUnitySend is set or when no stage was found.
    /// </summary>
    private void NotifyUnityToTorus(string objID)
    {
        if (isUnitySend)
        {
            return;
        }

        if (Sobject == null)
        {
            return;
        }
        StageObject tmpStage = Sobject;
        // Bounds are refreshed from the stage size with IsInit raised so that these changes do not
        // re-enter this method. For example, size X 400 gives -200..200, and Y runs from 0 to size
        // Y, or 0..500 for a sphere. IsInit ends false whatever it was on entry.
        IsInit = true;
        Position_X_Min = -tmpStage.Property.Size.X / 2;
        Position_X_Max = tmpStage.Property.Size.X / 2;
        Position_Y_Min = 0;
        if (tmpStage.Property.Type == StageTypes.Sphere)
        {
            Position_Y_Max = 500;
        }
        else {
            Position_Y_Max = tmpStage.Property.Size.Y;
        }
        Position_Z_Min = -tmpStage.Property.Size.Z / 2;
        Position_Z_Max = tmpStage.Property.Size.Z / 2;
        IsInit= false;
        tmpStage.Appearance.Stage.ShowOrigin = this.ShowOrigin;
        tmpStage.Appearance.Stage.ShowGrid = this.ShowGrid;
        tmpStage.StageLock = this.Lock;
        IIAVector3 iIAVector3 = new IIAVector3((float)this.Position_X, (float)this.Position_Y, (float)this.Position_Z);
        tmpStage.UserCoordinate = iIAVector3;
        // The "Other" entry keeps ColorkItem's default white brush and passes this check, so if it
        // is the selected index the wall color sent is white.
        ColorkItem wItem = this.WColorkItems[SelectedWallColorIndex];
        if (wItem != null && wItem.ItemColor != null)
        {
            Color wColor = wItem.ItemColor.Color;
            tmpStage.Appearance.Stage.WallColor = new IIAColor(wColor.R, wColor.G, wColor.B, wColor.A);
        }
        tmpStage.Appearance.Brightness.BrightenStage = this.BrightenStage;

        ColorkItem bItem = this.BColorkItems[SelectedColorIndex];
        if (bItem != null && bItem.ItemColor != null)
        {
            Color bColor = bItem.ItemColor.Color;
            tmpStage.Appearance.Brightness.BrightnessColor = new IIAColor(bColor.R, bColor.G, bColor.B, bColor.A);
        }
        // Values above 1 are sent as 1; lower values pass through unchanged.
        tmpStage.Appearance.Brightness.Intensity = this.Intensity > 1 ? 1 : this.Intensity;
        tmpStage.Appearance.ZenithAngle = new IIAVector2(this.ZenithX, this.ZenithY);
        tmpStage.Appearance.Ranging.ShowStartPoint = this.ShowStartPoint;
        tmpStage.Appearance.Ranging.ShowEndPoint = this.ShowEndPoint;
        tmpStage.Appearance.Ranging.StartPoint = new IIAVector3(this.StartPoint_X, this.StartPoint_Y, this.StartPoint_Z);
        tmpStage.Appearance.Ranging.EndPoint = new IIAVector3(this.EndPoint_X, this.EndPoint_Y, this.EndPoint_Z);
        updateObjectMsg.UpdateStageWpf(tmpStage, (v) => { });
    }
    /// <summary>
    /// Writes the display, color, brightness and zenith settings into the stage found by objID.
    /// Unlike NotifyUnityToTorus, it leaves lock, position and ranging alone, does not cap
    /// Intensity and sends nothing.
    /// </summary>
    private void SaveChangeInfoExpand(string objID)
    {
        StageObject baseObj = (StageObject)IIAController.Controller.MasterDataManager.Default.GetObject(objID);
        if (baseObj == null)
        {
            return;
        }
        baseObj.Appearance.Stage.ShowOrigin = this.ShowOrigin;
        baseObj.Appearance.Stage.ShowGrid = this.ShowGrid;
        ColorkItem wItem = this.WColorkItems[SelectedWallColorIndex];
        if (wItem != null && wItem.ItemColor != null)
        {
            Color wColor = wItem.ItemColor.Color;
            baseObj.Appearance.Stage.WallColor = new IIAColor(wColor.R, wColor.G, wColor.B, wColor.A);
        }
        baseObj.Appearance.Brightness.BrightenStage = this.BrightenStage;

        ColorkItem bItem = this.BColorkItems[SelectedColorIndex];
        if (bItem != null && bItem.ItemColor != null)
        {
            Color bColor = bItem.ItemColor.Color;
            baseObj.Appearance.Brightness.BrightnessColor = new IIAColor(bColor.R, bColor.G, bColor.B, bColor.A);
        }
        baseObj.Appearance.Brightness.Intensity = this.Intensity;
        baseObj.Appearance.ZenithAngle = new IIAVector2(this.ZenithX, this.ZenithY);
    }
    /// <summary>
    /// Returns the index of the stored color in the list, adding it at index 0 when no swatch
    /// matches. For example, #FF5281E0 gives 4 in the default list, while an unlisted color is
    /// inserted, returns 0 and shifts every other entry down by one.
    /// </summary>
    private int ColorController(IIAColor ac, ObservableCollection<ColorkItem> ColorItemList)
    {
        // The IIAColor fields are cast to byte and passed in alpha, red, green, blue order.
        Color color = Color.FromArgb((byte)ac.a, (byte)ac.r, (byte)ac.g, (byte)ac.b);
        int index = 0;
        // Opaque white is only searched for, never inserted; FindIndex gives -1 if no entry has
        // it. In the default list it is found at index 6, or index 7 after one insertion.
        if (color.A == 255 && color.B == 255 && color.G == 255 && color.R == 255)
        {
            index = ColorItemList.ToList().FindIndex(person => person.ItemColor != null && person.ItemColor.Color == color);
            return index;
        }
        else if (ColorItemList.Any(person => person.ItemColor != null && person.ItemColor.Color == color))
        {
            index = ColorItemList.ToList().FindIndex(person => person.ItemColor != null && person.ItemColor.Color == color);
            return index;
        }
        else {
            ColorItemList.Insert(0, new ColorkItem() { ItemColor = new SolidColorBrush(color) });
            index = 0;
            return index;
        }
    }

    /// <summary>
    /// The message payload is not read. The enable state follows CommonGlobal.VSEditMode: enabled
    /// in object edit, disabled in camera mode, unchanged otherwise.
    /// </summary>
    private void EditModeSelected(object obj)
    {
        if (CommonGlobal.VSEditMode == EditModeType.EditObject)
            IntensityIsEnabled = true;
        else if (CommonGlobal.VSEditMode == EditModeType.Camera)
            IntensityIsEnabled = false;
    }
    /// <summary>
    /// Applies a coordinate pushed from outside. The payload is a two-element array holding an id
    /// array and a vector array; only the first id is compared with ObjectId and only the first
    /// vector is used. Bounds and Position properties are refreshed while isUnitySend is set, so
    /// the resulting OnPropertyChanged calls send nothing.
    /// </summary>
    private void UpdateStageUserCoordinate(object obj)
    {
        StageObject bObj = (StageObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
        if (bObj == null)
            return;
        
            isUnitySend = true;
            object[] vs = (object[])obj;
            if (vs.Length == 2)
            {
                string[] ids = (string[])vs[0];
                if (ids.Length != 0 && ids[0] == ObjectId)
                {
                    IIAVector3[] v3s = (IIAVector3[])vs[1];
                    if (v3s.Length != 0)
                    {
                        var v3 = v3s[0];
                        bObj.UserCoordinate = v3;
                        {
                            if (bObj != null)
                            {
                                Position_X_Min = -bObj.Property.Size.X / 2;
                                Position_X_Max = bObj.Property.Size.X / 2;
                                Position_Y_Min = 0;
                                if (bObj.Property.Type == StageTypes.Sphere)
                                {
                                    Position_Y_Max = 500;
                                }
                                else
                                {
                                    Position_Y_Max = bObj.Property.Size.Y;
                                }
                                Position_Z_Min = -bObj.Property.Size.Z / 2;
                                Position_Z_Max = bObj.Property.Size.Z / 2;
                            }
                        }
                        if (bObj != null)
                        {
                            Position_X = bObj.UserCoordinate.X;
                            Position_Y = bObj.UserCoordinate.Y;
                            Position_Z = bObj.UserCoordinate.Z;
                        }
                    }
                }
            }
        // Cleared on every path that reaches here, including a wrong payload length or a
        // mismatched id.
        isUnitySend = false;
    }
    /// <summary>
    /// The payload holds the start point, end point and distance as a float, in that order. The
    /// distance is taken as given rather than recomputed, and the axis distances are end minus
    /// start. IsInit is held so the new values are not sent back, and the points are written
    /// straight into Sobject.
    /// </summary>
    private void UpdateStage_Ranging(object[] objArray){
        IsInit = true;
        IIAVector3 startPoint = (IIAVector3)objArray[0];
        StartPoint_X = startPoint.X;
        StartPoint_Y = startPoint.Y;
        StartPoint_Z = startPoint.Z;
        IIAVector3 endPoint = (IIAVector3)objArray[1];
        EndPoint_X = endPoint.X;
        EndPoint_Y = endPoint.Y;
        EndPoint_Z = endPoint.Z;
        Sobject.Appearance.Ranging.StartPoint = startPoint;
        Sobject.Appearance.Ranging.EndPoint = endPoint;
        Distance = (float)objArray[2];
        Distance_X = endPoint.X - startPoint.X;
        Distance_Y = endPoint.Y - startPoint.Y;
        Distance_Z = endPoint.Z - startPoint.Z;
        IsInit = false;
    }
    /// <summary>
    /// Euclidean distance converted from double to float; for example, (1,0,1) to (-1,0,-1) gives
    /// sqrt(8) ≈ 2.828.
    /// </summary>
    private float CalculationDistance(IIAVector3 startPoint,IIAVector3 endPoint){
        return Convert.ToSingle(Math.Sqrt(Math.Pow(startPoint.X - endPoint.X, 2) + Math.Pow(startPoint.Y - endPoint.Y, 2) + Math.Pow(startPoint.Z - endPoint.Z, 2)));
    }
    #endregion
    #region SubClass
    public partial class ColorkItem : ObservableObject
    {
        /// <summary>
        /// Each list entry is either a swatch shown through ItemColor or a text entry such as
        /// "Other" with the two visibilities swapped. ItemColor defaults to white, so text entries
        /// still carry a brush.
        /// </summary>
        [ObservableProperty]
        private SolidColorBrush _itemColor=new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFFFF"));
        [ObservableProperty]
        private Visibility? _itemColorVisibility = Visibility.Visible;
        [ObservableProperty]
        private Visibility? _itemTextVisibility = Visibility.Collapsed;
        /// <summary>
        /// Defaults to empty so the "Other" comparison in the change commands has a string to test
        /// on swatch entries.
        /// </summary>
        [ObservableProperty]
        private string _ItemText = string.Empty;
    }
    #endregion
}
