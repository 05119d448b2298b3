/*
 * Keeps a projector's appearance settings in the 3D simulation in step with this page: the
 * constructor reads the stored appearance of the device found by ObjectId, and every later
 * property change is copied into that object and sent to the simulation. Colour choices go through
 * a palette of fixed colours whose last entry, "Other", opens a colour dialog and puts the picked
 * colour at the front of the palette. GetColorIndex and ColorController turn a stored colour into
 * a palette index, and GetColor turns an index back into a colour with full alpha. Both the
 * palette and _projectorObj are shared by these paths, and the palette can grow at index 0.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Common;
using LorviZa.CommunicationMsg;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using LorviZa.Model;
using System.Windows.Media;
using IIAController.Controller;

namespace LorviZa.ViewModels.Pages.Object.Device;

public partial class Projector3DSimSettingAppearancePageViewModel : BasePageViewModel
{
    /// <summary>
    /// プロジェクタコントローラー情報
    /// </summary>
    private ProjectorObject? _projectorObj;

    /// <summary>
    /// 投射領域
    /// </summary>
    [ObservableProperty]
    private bool _projectionArea = true;

    /// <summary>
    /// 色
    /// </summary>
    [ObservableProperty]
    private int _colorSelectIndex;

    /// <summary>
    /// 表示対象
    /// </summary>
    [ObservableProperty]
    private bool _line;

    /// <summary>
    /// メッシュ
    /// </summary>
    [ObservableProperty]
    private int _meshSelectIndex = 1;

    /// <summary>
    /// 三角形
    /// </summary>
    [ObservableProperty]
    private bool _triangle = true;

    /// <summary>
    /// レンズシフト領域
    /// </summary>
    [ObservableProperty]
    private bool _lensShiftArea;

    /// <summary>
    /// 表示タイプ
    /// </summary>
    [ObservableProperty]
    private int _viewTypeSelectIndex;

    /// <summary>
    /// 明るさ
    /// </summary>
    [ObservableProperty]
    private decimal _illuminance = 1;

    /// <summary>
    /// プロジェクタ色リスト
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<ColorkItem> _projectorColorkItems =
        new ObservableCollection<ColorkItem>()
        {
            new ColorkItem(){
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE05B52")) },    //Red
            new ColorkItem(){
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE1A752")) },    //Orange
            new ColorkItem(){
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE0D252")) },    //Yellow
            new ColorkItem(){
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF1FAD77")) },    //Green
            new ColorkItem(){
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5281E0")) },    //Blue
            new ColorkItem(){
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCB52E0")) },    //Purple
            new ColorkItem(){
                ItemColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFFFF")) },    //White
            new ColorkItem(){
                ItemColorVisibility = Visibility.Collapsed,
                ItemTextVisibility = Visibility.Visible,
                ItemText = "Other" }                                                                        //OtherColor
        };

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public Projector3DSimSettingAppearancePageViewModel()
    {
        // シミュレーション画面をアクティブに
        IsActive = true;

        // The device is looked up by ObjectId; when it is missing or not a ProjectorObject,
        // _projectorObj stays null and OnPropertyChanged returns early, so the page sends nothing.
        var collectionEntity = MasterDataManager.Default.GetObject(ObjectId);
        if (collectionEntity is ProjectorObject)
        {
            _projectorObj = collectionEntity as ProjectorObject;
            if (_projectorObj != null)
            {
                // シミュレーションから受診したメッセージの反映
                ProjectionArea = _projectorObj.AppearanceObject.dispProjectionArea;
                Illuminance = (decimal)_projectorObj.AppearanceObject.illuminance;
                Line = _projectorObj.AppearanceObject.dispLine;
                MeshSelectIndex = _projectorObj.AppearanceObject.mesh;
                Triangle = _projectorObj.AppearanceObject.dispTriangle;
                LensShiftArea = _projectorObj.AppearanceObject.dispLensShiftArea;
                ViewTypeSelectIndex = _projectorObj.AppearanceObject.viewType;
                // This runs last because GetColorIndex may insert an unknown colour at the front
                // of the palette, and the index it returns refers to that new entry.
                ColorSelectIndex = GetColorIndex(_projectorObj.AppearanceObject.color);
            }
        }
    }

    #region CloseWindow

    /// <summary>
    /// ウインドウクローズの通知初期化
    /// </summary>
    public event EventHandler? CloseRequest;

    /// <summary>
    /// ウインドウクローズの呼び出し
    /// </summary>
    protected virtual void OnCloseRequest() => CloseRequest?.Invoke(this, EventArgs.Empty);

    #endregion

    /// <summary>
    /// 各変数に値が変更した場合の動作
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        // 基底クラスのPropertyChangedを通知する
        base.OnPropertyChanged(e);

        // 変わっている項目だけおくる
        if (_projectorObj == null)
            return;
        switch (e.PropertyName)
        {
            // The cases below dereference _projectorObj, which is checked for null above, so a
            // page whose device was not found returns before reaching them.
            case "ProjectionArea":
                _projectorObj.AppearanceObject.dispProjectionArea = ProjectionArea;
                break;
            case "ColorSelectIndex":
                // Valid indices run from 0 to Count - 2, which leaves out the trailing "Other"
                // entry because it has no brush; with the eight initial items that is 0 to 6. An
                // out-of-range index returns before the message is sent.
                if (ColorSelectIndex >= 0 && ColorSelectIndex < ProjectorColorkItems.Count - 1)
                    _projectorObj.AppearanceObject.color = GetColor(ColorSelectIndex);
                else
                    return;
                break;
            case "Line":
                _projectorObj.AppearanceObject.dispLine = Line;
                break;
            case "MeshSelectIndex":
                _projectorObj.AppearanceObject.mesh = MeshSelectIndex;
                break;
            case "Triangle":
                _projectorObj.AppearanceObject.dispTriangle = Triangle;
                break;
            case "LensShiftArea":
                _projectorObj.AppearanceObject.dispLensShiftArea = LensShiftArea;
                break;
            case "ViewTypeSelectIndex":
                _projectorObj.AppearanceObject.viewType = ViewTypeSelectIndex;
                break;
            case "Illuminance":
                _projectorObj.AppearanceObject.illuminance = (double)Illuminance;
                break;
        }

        // Any property name that reaches this point sends the whole AppearanceObject, including
        // names that have no case in the switch.
        if (_projectorObj != null)
        {
            // プロジェクター情報更新メッセージマネージャー取得
            var manager = CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>();

            // プロジェクター情報更新メッセージ(Appearance)送信
            manager.WpfCallUnityCommonSend(UpdateProjectorMsgType.UpdateProjectorMsgType_Appearance, ObjectId, _projectorObj);
        }
    }

    [RelayCommand]
    private void ProjectorColorkItemsChange(object obj)
    {
        var sel = (SelectionChangedEventArgs)obj;
        // The handler does nothing unless the selection event added an item.
        if (obj != null && sel.AddedItems.Count > 0)
        {
            var dt = sel.AddedItems[0] as ColorkItem;
            try
            {
                // An item that is not a ColorkItem, or one whose ItemText is null, is logged and
                // ignored, so only entries that carry text go on to the "Other" check.
                DebugInfo.GetLocation();
                if (dt == null)
                {
                    throw new InvalidOperationException(
                        DebugInfo.FormatMessage("dt is null"));
                }
                if (dt.ItemText == null)
                {
                    throw new InvalidOperationException(
                        DebugInfo.FormatMessage("dt.ItemText is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            if (dt.ItemText.Equals("Other"))
            {
                // The colour dialog is shared through CommonGlobal, and only an OK result adds a
                // custom colour.
                var result = CommonGlobal.colorDialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    var colorInfo = CommonGlobal.colorDialog.Color;

                    if (ProjectorColorkItems.Count() > 0)
                    {
                        var brush = ProjectorColorkItems[0].ItemColor;

                        // While the front entry is still the initial first colour, no custom
                        // colour has been placed yet, so the new one is inserted and the palette
                        // grows from 8 to 9 items. Otherwise the front entry is an earlier custom
                        // colour and is replaced, so the count stays at 9.
                        if (brush != null && brush.Color.ToString().Equals("#FFE05B52"))
                        {
                            ProjectorColorkItems.Insert(0, new ColorkItem()
                            {
                                ItemColor = new SolidColorBrush(
                                    System.Windows.Media.Color.FromArgb(
                                       colorInfo.A, colorInfo.R, colorInfo.G, colorInfo.B))
                            });
                        }
                        else
                        {
                            ProjectorColorkItems.RemoveAt(0);
                            ProjectorColorkItems.Insert(0, new ColorkItem()
                            {
                                ItemColor = new SolidColorBrush(
                                    System.Windows.Media.Color.FromArgb(colorInfo.A, colorInfo.R, colorInfo.G, colorInfo.B))
                            });
                        }
                        // Selecting index 0 points the selection at the custom entry, and the
                        // change notification from that assignment sends its colour to the
                        // simulation.
                        ColorSelectIndex = 0;
                        return;
                    }
                }
                //colorDialogボタン選択後、Cancelボタン選択時の
                //ComboBoxLastSpace選択状態から前の状態に戻すための処理
                else
                {
                    // When the dialog is cancelled, the selection returns to the item that was
                    // just deselected, or to index 0 if there was none, so "Other" does not stay
                    // selected.
                    if (sel.RemovedItems.Count > 0)
                    {
                        var info = sel.RemovedItems[0] as ColorkItem;
                        ColorSelectIndex = info != null ? ProjectorColorkItems.IndexOf(info) : 0;
                        return;
                    }
                    ColorSelectIndex = 0;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Illumiennceをリセットする
    /// </summary>
    [RelayCommand]
    public void InitBrightnessData()
    {
        // 前回から変更がない場合、UpdateブライトネスLightByteが動かないため強制的に動かす
        IsInit = true;
        // Generated setters skip equal values, so when Illuminance is already 100 it is first
        // moved to -1 and the following assignment to 100 is then a real change that raises a
        // notification.
        if (Illuminance == 100)
        {
            Illuminance = -1;
        }
        IsInit = false;
        Illuminance = 100;
    }

    /// <summary>
    /// These values match the field initializers, and the colour returns to the device's colorOri.
    /// Illuminance is not touched here. Each changed value is sent through OnPropertyChanged.
    /// </summary>
    public void Appearance_Reset()
    {
        ProjectionArea = true;
        Line = false;
        MeshSelectIndex = 1;
        Triangle = true;
        LensShiftArea = false;
        ViewTypeSelectIndex = 0;
        if (_projectorObj != null)
            ColorSelectIndex = GetColorIndex(_projectorObj.AppearanceObject.colorOri);
    }

    #region Function

    /// <summary>
    /// インデックスから色を返す
    /// </summary>
    /// <param name="index">色のインデックス</param>
    /// <returns>IIAColor</returns>
    private IIAColor GetColor(int index)
    {
        IIAColor result = new IIAColor();

        // An index past the end gives a default IIAColor. Any colour that is returned has alpha
        // forced to 255, whatever alpha the brush holds.
        if (ProjectorColorkItems.Count > index)
        {
            result = new IIAColor(
                ProjectorColorkItems[index].ItemColor.Color.R,
                ProjectorColorkItems[index].ItemColor.Color.G,
                ProjectorColorkItems[index].ItemColor.Color.B,
                255);
        }

        return result;
    }

    private int GetColorIndex(IIAColor color)
    {
        //色に対応するインデックスを取る(取れなかったら -1)
        int result = 0;
        // An empty palette returns 0 without searching.
        if (ProjectorColorkItems.Count > 0)
        {
            result = ColorController(color, ProjectorColorkItems);
        }

        return result;
    }
    private int ColorController(IIAColor ac, ObservableCollection<ColorkItem> ColorItemList)
    {
        // Each IIAColor channel is cast to a byte, so the match below compares exact ARGB values.
        var c = System.Windows.Media.Color.FromArgb((byte)ac.a, (byte)ac.r, (byte)ac.g, (byte)ac.b);
        int result = 0;
        // Opaque white is never inserted into the palette; if no entry matches it, FindIndex
        // returns -1.
        if (c.A == 255
            && c.B == 255
            && c.G == 255
            && c.R == 255)
        {
            result = ColorItemList.ToList().FindIndex(person => (person.ItemColor == null) ? false : person.ItemColor.Color == c);
            return result;
        }
        else if (ColorItemList.Any(person => (person.ItemColor == null) ? false : person.ItemColor.Color == c))
        {
            // The first entry with an equal brush colour wins, and entries without a brush, such
            // as "Other", are skipped.
            result = ColorItemList.ToList().FindIndex(person => (person.ItemColor == null) ? false : person.ItemColor.Color == c);
            return result;
        }
        else
        {
            //特色の色を自動で登録
            ColorItemList.Insert(0, new ColorkItem()
            {
                ItemColor = new SolidColorBrush(c)
            });
            // The unknown colour was inserted at index 0, so returning 0 selects it; every later
            // index moves up by one.
            return result;
        }
    }
    #endregion
}
