/*
 * Holds one output's colour-matching values and turns them into a 24-byte table for a controller.
 * There are two sets: a 3-colour set of nine channel values plus White, and a 7-colour set of
 * twenty-one values. UpdateShowData binds an output and restores its saved values. OnLoad reads
 * the mode and both tables from downloaded PNG images, and CheckColorType writes the mode back.
 * Each accepted edit goes through OnPropertyChanged to OnSendData_Loaded, which builds the table
 * and queues one copy. The loop started by OnLoadTask polls every 10 ms and calls OnSendData to
 * upload it, until IsStop is true.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Common;
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using IIAController.Controller;

namespace LorviZa.ViewModels
{
    public partial class ColorsAdjustViewModel : BasePageViewModel
    {
        /// <summary>
        /// Upper bound for every range check in OnPropertyChanged. An edit above it is ignored and
        /// nothing is queued; with the default 255, a value of 300 is ignored.
        /// </summary>
        [ObservableProperty]
        private int _maximum = 255;

        [ObservableProperty]
        private int _minimum = 0;
        /// <summary>
        /// While true, OnPropertyChanged returns right after the base notification. Edits still
        /// reach bindings but are neither mirrored nor queued.
        /// </summary>
        private bool _isLink = false;

        [ObservableProperty]
        private int _minimumW = 32;

        /// <summary>
        /// Selects the table layout. CheckColorType names 0 as OFF, 1 as 3COLORS and 2 as 7COLORS.
        /// OnSendData_Loaded and OnSendData act only on 1 or 2. Editing a field of one set switches
        /// ColorType to that set's value.
        /// </summary>
        [ObservableProperty]
        private int _colorType;

        /// <summary>
        /// The 3-colour set has three values per primary in B, G, R order, stored at bytes 3 to 8
        /// and 12 to 14. The defaults give pure red, green and blue.
        /// </summary>
        [ObservableProperty]
        private int _redR = 255;

        [ObservableProperty]
        private int _redG;

        [ObservableProperty]
        private int _redB;

        [ObservableProperty]
        private int _greenR;

        [ObservableProperty]
        private int _greenG = 255;

        [ObservableProperty]
        private int _greenB;

        [ObservableProperty]
        private int _blueR;

        [ObservableProperty]
        private int _blueG;

        [ObservableProperty]
        private int _blueB = 255;

        /// <summary>
        /// The 7-colour set is stored at bytes 3 to 23 as B, G, R triples for red, green, yellow,
        /// blue, magenta and cyan. Each triple defaults to 255 where that colour contains the
        /// primary and 0 elsewhere, so yellow starts as 0, 255, 255.
        /// </summary>
        [ObservableProperty]
        private int _redR7 = 255;

        [ObservableProperty]
        private int _redG7;

        [ObservableProperty]
        private int _redB7;

        [ObservableProperty]
        private int _greenR7;

        [ObservableProperty]
        private int _greenG7 = 255;

        [ObservableProperty]
        private int _greenB7;

        [ObservableProperty]
        private int _blueR7;

        [ObservableProperty]
        private int _blueG7;

        [ObservableProperty]
        private int _blueB7 = 255;

        [ObservableProperty]
        private int _cyanR;

        [ObservableProperty]
        private int _cyanG = 255;

        [ObservableProperty]
        private int _cyanB = 255;

        [ObservableProperty]
        private int _magentaR = 255;

        [ObservableProperty]
        private int _magentaG;

        [ObservableProperty]
        private int _magentaB = 255;

        [ObservableProperty]
        private int _yellowR = 255;

        [ObservableProperty]
        private int _yellowG = 255;

        [ObservableProperty]
        private int _yellowB;

        /// <summary>
        /// Scale applied to every 3-colour value through CheckInfoData. A smaller White darkens all
        /// nine values: White 128 with RedR 200 gives 25600 / 255 = 100.
        /// </summary>
        [ObservableProperty]
        private int _white = 255;

        /// <summary>
        /// WhiteR, WhiteG and WhiteB belong to the 7-colour set. They go to bytes 23, 22 and 21
        /// unscaled and have no link to White.
        /// </summary>
        [ObservableProperty]
        private int _whiteR = 255;

        [ObservableProperty]
        private int _whiteG = 255;

        [ObservableProperty]
        private int _whiteB = 255;

        /// <summary>
        /// Nothing is set up here. UpdateShowData must run before OnLoad, CheckColorType or any
        /// upload, because those use the controller and output object it sets.
        /// </summary>
        public ColorsAdjustViewModel()
        {
        }

        /// <summary>
        /// Set by UpdateShowData for the given object id. OnLoad, CheckColorType and OnSendData
        /// call it directly.
        /// </summary>
        private FmpController? _controller;
        /// <summary>
        /// Output index passed with every controller call. It is 0 until UpdateShowData sets it.
        /// </summary>
        private int _outputIndex = 0;
        /// <summary>
        /// Output looked up in UpdateShowData. Its saved history feeds the properties, and
        /// GetFmpSpace uses it to place both PNG files.
        /// </summary>
        FmpOutput fmpOutputObject;
        /// <summary>
        /// Shared by the thread that edits values and the polling thread, and guarded by a lock on
        /// itself. OnSendData_Loaded clears it before each Enqueue, so it holds at most one
        /// snapshot.
        /// </summary>
        private Queue qColorData = new Queue();

        /// <summary>
        /// This is the 24-byte colour buffer. OnSendData_Loaded fills it and queues a copy, which is
        /// what gets uploaded.
        /// </summary>
        private byte[] data = new byte[24];
        private bool _isSending = false;

        /// <summary>
        /// One Last* mirror per editable value, with the same defaults. OnPropertyChanged compares
        /// against them, so setting RedR to 255 again queues nothing.
        /// </summary>
        [ObservableProperty]
        private int _lastredR = 255;

        [ObservableProperty]
        private int _lastredG;

        [ObservableProperty]
        private int _lastredB;

        [ObservableProperty]
        private int _lastgreenR;

        [ObservableProperty]
        private int _lastgreenG = 255;

        [ObservableProperty]
        private int _lastgreenB;

        [ObservableProperty]
        private int _lastblueR;

        [ObservableProperty]
        private int _lastblueG;

        [ObservableProperty]
        private int _lastblueB = 255;

        [ObservableProperty]
        private int _lastredR7 = 255;

        [ObservableProperty]
        private int _lastredG7;

        [ObservableProperty]
        private int _lastredB7;

        [ObservableProperty]
        private int _lastgreenR7;

        [ObservableProperty]
        private int _lastgreenG7 = 255;

        [ObservableProperty]
        private int _lastgreenB7;

        [ObservableProperty]
        private int _lastblueR7;

        [ObservableProperty]
        private int _lastblueG7;

        [ObservableProperty]
        private int _lastblueB7 = 255;

        [ObservableProperty]
        private int _lastcyanR;

        [ObservableProperty]
        private int _lastcyanG = 255;

        [ObservableProperty]
        private int _lastcyanB = 255;

        [ObservableProperty]
        private int _lastmagentaR = 255;

        [ObservableProperty]
        private int _lastmagentaG;

        [ObservableProperty]
        private int _lastmagentaB = 255;

        [ObservableProperty]
        private int _lastyellowR = 255;

        [ObservableProperty]
        private int _lastyellowG = 255;

        [ObservableProperty]
        private int _lastyellowB;

        [ObservableProperty]
        private int _lastwhite = 255;

        [ObservableProperty]
        private int _lastwhiteR = 255;

        [ObservableProperty]
        private int _lastwhiteG = 255;

        [ObservableProperty]
        private int _lastwhiteB = 255;

        /// <summary>
        /// Ends the loop in OnTaskCheckData at its next check, within about 10 ms. A snapshot still
        /// queued at that moment is not sent.
        /// </summary>
        [ObservableProperty]
        private bool _isStop=false;

        /// <summary>
        /// Holds the ColorMatchingInfo that every path writes to; its Isload flag gates all edits.
        /// UpdateShowData may replace it with the first saved history entry.
        /// </summary>
        [ObservableProperty]
        private ColorMatchingAdjustData _colorAdjustData = new ColorMatchingAdjustData();

        /// <summary>
        /// True only while UpdateShowData copies saved values into the properties. This keeps the
        /// bulk restore from touching the Last* mirrors or queuing an upload.
        /// </summary>
        bool _outputChanged = false;

        /// <summary>
        /// 调用属性的改变处理
        /// </summary>
        /// <param name="e">PropertyChangedEventArgs</param>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Raised first, so bindings see every change even when a guard below drops it.
            base.OnPropertyChanged(e);
            if (_outputChanged)
            {
                return;
            }
            if(_isLink)
                return;
            // ColorType and the Last* mirrors set inside the cases come back through this switch
            // but match no case, so those assignments stop here.
            switch (e.PropertyName)
            {
                // Every case has the same shape: do nothing until ColorMatchingInfo.Isload is
                // true, drop values outside 0..Maximum, drop a value equal to its mirror, then
                // record it, pick the layout and queue a table. For example, RedR going from 255
                // to 200 sets LastredR to 200 and ColorType to 1. With White at 255, OnConfirmPre
                // then queues a table with bytes 5, 11, 17 and 23 equal to 200.
                case nameof(RedR):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (RedR < 0 || RedR > Maximum)
                    {
                        return;
                    }
                    // The mirror is updated only after the range check. A rejected value such as
                    // -1 leaves the mirror at the last accepted value, so entering that old value
                    // again counts as unchanged.
                    if(LastredR == RedR)
                    {
                        return;
                    }
                    LastredR = RedR;
                    // Any 3-colour channel edit switches the layout to 1, even while 7-colour is
                    // active. The next upload then uses the 3-colour file and byte expansion.
                    ColorType = 1;
                    OnConfirmPre();
                    break;
                case nameof(RedG):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (RedG < 0 || RedG > Maximum)
                    {
                        return;
                    }
                    if (LastredG == RedG)
                    {
                        return;
                    }
                    LastredG = RedG;
                    ColorType = 1;
                    OnConfirmPre();
                    break;
                case nameof(RedB):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (RedB < 0 || RedB > Maximum)
                    {
                        return;
                    }
                    if (LastredB == RedB)
                    {
                        return;
                    }
                    LastredB = RedB;
                    ColorType = 1;
                    OnConfirmPre();
                    break;
                case nameof(GreenR):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (GreenR < 0 || GreenR > Maximum)
                    {
                        return;
                    }
                    if (LastgreenR == GreenR)
                    {
                        return;
                    }
                    LastgreenR = GreenR;
                    ColorType = 1;
                    OnConfirmPre();
                    break;
                case nameof(GreenG):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (GreenG < 0 || GreenG > Maximum)
                    {
                        return;
                    }
                    if (LastgreenG == GreenG)
                    {
                        return;
                    }
                    LastgreenG = GreenG;
                    ColorType = 1;
                    OnConfirmPre();
                    break;
                case nameof(GreenB):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (GreenB < 0 || GreenB > Maximum)
                    {
                        return;
                    }
                    if (LastgreenB == GreenB)
                    {
                        return;
                    }
                    LastgreenB = GreenB;
                    ColorType = 1;
                    OnConfirmPre();
                    break;
                case nameof(BlueR):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (BlueR < 0 || BlueR > Maximum)
                    {
                        return;
                    }
                    if (LastblueR == BlueR)
                    {
                        return;
                    }
                    LastblueR = BlueR;
                    ColorType = 1;
                    OnConfirmPre();
                    break;
                case nameof(BlueG):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (BlueG < 0 || BlueG > Maximum)
                    {
                        return;
                    }
                    if (LastblueG == BlueG)
                    {
                        return;
                    }
                    LastblueG = BlueG;
                    ColorType = 1;
                    OnConfirmPre();
                    break;
                case nameof(BlueB):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (BlueB < 0 || BlueB > Maximum)
                    {
                        return;
                    }
                    if (LastblueB == BlueB)
                    {
                        return;
                    }
                    LastblueB = BlueB;
                    ColorType = 1;
                    OnConfirmPre();
                    break;
                // The 7-colour set runs the same checks but selects layout 2.
                case nameof(RedR7):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (RedR7 < 0 || RedR7 > Maximum)
                    {
                        return;
                    }
                    if (LastredR7 == RedR7)
                    {
                        return;
                    }
                    LastredR7 = RedR7;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                case nameof(RedG7):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (RedG7 < 0 || RedG7 > Maximum)
                    {
                        return;
                    }
                    if (LastredG7 == RedG7)
                    {
                        return;
                    }
                    LastredG7 = RedG7;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                case nameof(RedB7):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (RedB7 < 0 || RedB7 > Maximum)
                    {
                        return;
                    }
                    if (LastredB7 == RedB7)
                    {
                        return;
                    }
                    LastredB7 = RedB7;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                case nameof(GreenR7):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (GreenR7 < 0 || GreenR7 > Maximum)
                    {
                        return;
                    }
                    if (LastgreenR7 == GreenR7)
                    {
                        return;
                    }
                    LastgreenR7 = GreenR7;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                case nameof(GreenG7):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (GreenG7 < 0 || GreenG7 > Maximum)
                    {
                        return;
                    }
                    if (LastgreenG7 == GreenG7)
                    {
                        return;
                    }
                    LastgreenG7 = GreenG7;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                case nameof(GreenB7):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (GreenB7 < 0 || GreenB7 > Maximum)
                    {
                        return;
                    }
                    if (LastgreenB7 == GreenB7)
                    {
                        return;
                    }
                    LastgreenB7 = GreenB7;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                case nameof(BlueR7):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (BlueR7 < 0 || BlueR7 > Maximum)
                    {
                        return;
                    }
                    if (LastblueR7 == BlueR7)
                    {
                        return;
                    }
                    LastblueR7 = BlueR7;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                case nameof(BlueG7):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (BlueG7 < 0 || BlueG7 > Maximum)
                    {
                        return;
                    }
                    if (LastblueG7 == BlueG7)
                    {
                        return;
                    }
                    LastblueG7 = BlueG7;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                case nameof(BlueB7):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (BlueB7 < 0 || BlueB7 > Maximum)
                    {
                        return;
                    }
                    if (LastblueB7 == BlueB7)
                    {
                        return;
                    }
                    LastblueB7 = BlueB7;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                // Cyan, magenta and yellow exist only in the 7-colour set, so their edits also
                // select layout 2.
                case nameof(CyanR):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (CyanR < 0 || CyanR > Maximum)
                    {
                        return;
                    }
                    if (LastcyanR == CyanR)
                    {
                        return;
                    }
                    LastcyanR = CyanR;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                case nameof(CyanG):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (CyanG < 0 || CyanG > Maximum)
                    {
                        return;
                    }
                    if (LastcyanG == CyanG)
                    {
                        return;
                    }
                    LastcyanG = CyanG;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                case nameof(CyanB):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (CyanB < 0 || CyanB > Maximum)
                    {
                        return;
                    }
                    if (LastcyanB == CyanB)
                    {
                        return;
                    }
                    LastcyanB = CyanB;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                case nameof(MagentaR):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (MagentaR < 0 || MagentaR > Maximum)
                    {
                        return;
                    }
                    if (LastmagentaR == MagentaR)
                    {
                        return;
                    }
                    LastmagentaR = MagentaR;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                case nameof(MagentaG):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (MagentaG < 0 || MagentaG > Maximum)
                    {
                        return;
                    }
                    if (LastmagentaG == MagentaG)
                    {
                        return;
                    }
                    LastmagentaG = MagentaG;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                case nameof(MagentaB):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (MagentaB < 0 || MagentaB > Maximum)
                    {
                        return;
                    }
                    if (LastmagentaB == MagentaB)
                    {
                        return;
                    }
                    LastmagentaB = MagentaB;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                case nameof(YellowR):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (YellowR < 0 || YellowR > Maximum)
                    {
                        return;
                    }
                    if (LastyellowR == YellowR)
                    {
                        return;
                    }
                    LastyellowR = YellowR;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                case nameof(YellowG):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (YellowG < 0 || YellowG > Maximum)
                    {
                        return;
                    }
                    if (LastyellowG == YellowG)
                    {
                        return;
                    }
                    LastyellowG = YellowG;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                case nameof(YellowB):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (YellowB < 0 || YellowB > Maximum)
                    {
                        return;
                    }
                    if (LastyellowB == YellowB)
                    {
                        return;
                    }
                    LastyellowB = YellowB;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                // White scales the 3-colour set, so unlike WhiteR, WhiteG and WhiteB it selects
                // layout 1.
                case nameof(White):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (White < 0 || White > Maximum)
                    {
                        return;
                    }
                    if (Lastwhite == White)
                    {
                        return;
                    }
                    Lastwhite = White;
                    ColorType = 1;
                    OnConfirmPre();
                    break;
                case nameof(WhiteR):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (WhiteR < 0 || WhiteR > Maximum)
                    {
                        return;
                    }
                    if (LastwhiteR == WhiteR)
                    {
                        return;
                    }
                    LastwhiteR = WhiteR;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                case nameof(WhiteG):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (WhiteG < 0 || WhiteG > Maximum)
                    {
                        return;
                    }
                    if (LastwhiteG == WhiteG)
                    {
                        return;
                    }
                    LastwhiteG = WhiteG;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
                case nameof(WhiteB):
                    if (!ColorAdjustData.ColorMatchingInfo.Isload)
                        return;
                    if (WhiteB < 0 || WhiteB > Maximum)
                    {
                        return;
                    }
                    if (LastwhiteB == WhiteB)
                    {
                        return;
                    }
                    LastwhiteB = WhiteB;
                    ColorType = 2;
                    OnConfirmPre();
                    break;
            }
        }
        /// <summary>
        /// Starts the polling loop on a thread pool thread and awaits it. Being async void, it
        /// returns to its caller at the first await. If the loop ends with an exception, the
        /// exception surfaces here after the await instead of reaching the caller.
        /// </summary>
        public async void OnLoadTask()
        {
            await TaskCheckAsync();
        }
        /// <summary>
        /// Only builds and queues the table. The upload happens later on the polling thread, or at
        /// once in OnResetData.
        /// </summary>
        public void OnConfirmPre()
        {
            OnSendData_Loaded();
        }

        /// <summary>
        /// Answers every close request with true, so this page never holds a close back.
        /// </summary>
        protected void CheckCanbeClose(RequestMessage<bool> message)
        {
            message.Reply(true);
        }
        /// <summary>
        /// Binds to the output with id strObjId, then handles three cases. If the first adjust-info
        /// entry has saved data, that data is copied into the properties. If its history is empty,
        /// the current ColorAdjustData is appended. If there is no entry, a new
        /// FmpAdjustInformation holding it is added. An id that resolves to no FmpOutput still sets
        /// the controller and index but changes nothing else.
        /// </summary>
        public override void UpdateShowData(string strObjId)
        {
            _controller = GetFmpControllerByOutput(strObjId);
            _outputIndex = GetFmpOutputIndex(strObjId);
            fmpOutputObject = IIAController.Controller.MasterDataManager.Default.GetObject(strObjId) as FmpOutput;
            if (fmpOutputObject == null)
            {
                return;
            }
            if (fmpOutputObject.FmpAdjustInfoList.Count != 0)
            {
                if (fmpOutputObject.FmpAdjustInfoList[0].CmHistory.AdjustDataList.Count != 0)
                {
                    // From here until the reset below, OnPropertyChanged returns early for every
                    // property.
                    _outputChanged = true;
                    // The explicit cast throws InvalidCastException if the first saved entry is of
                    // another adjust data type.
                    ColorAdjustData = (ColorMatchingAdjustData)fmpOutputObject.FmpAdjustInfoList[0].CmHistory.AdjustDataList[0];
                    // Values go through the property setters, so bindings update, but the Last*
                    // mirrors keep their previous values.
                    RedB = ColorAdjustData.ColorMatchingInfo.RedB;
                    RedG = ColorAdjustData.ColorMatchingInfo.RedG;
                    RedR = ColorAdjustData.ColorMatchingInfo.RedR;
                    GreenB = ColorAdjustData.ColorMatchingInfo.GreenB;
                    GreenG = ColorAdjustData.ColorMatchingInfo.GreenG;
                    GreenR = ColorAdjustData.ColorMatchingInfo.GreenR;
                    BlueB = ColorAdjustData.ColorMatchingInfo.BlueB;
                    BlueG = ColorAdjustData.ColorMatchingInfo.BlueG;
                    BlueR = ColorAdjustData.ColorMatchingInfo.BlueR;
                    White = ColorAdjustData.ColorMatchingInfo.White;
                    RedB7 = ColorAdjustData.ColorMatchingInfo.RedB7;
                    RedG7 = ColorAdjustData.ColorMatchingInfo.RedG7;
                    RedR7 = ColorAdjustData.ColorMatchingInfo.RedR7;
                    GreenB7 = ColorAdjustData.ColorMatchingInfo.GreenB7;
                    GreenG7 = ColorAdjustData.ColorMatchingInfo.GreenG7;
                    GreenR7 = ColorAdjustData.ColorMatchingInfo.GreenR7;
                    YellowB = ColorAdjustData.ColorMatchingInfo.YellowB;
                    YellowG = ColorAdjustData.ColorMatchingInfo.YellowG;
                    YellowR = ColorAdjustData.ColorMatchingInfo.YellowR;
                    BlueB7 = ColorAdjustData.ColorMatchingInfo.BlueB7;
                    BlueG7 = ColorAdjustData.ColorMatchingInfo.BlueG7;
                    BlueR7 = ColorAdjustData.ColorMatchingInfo.BlueR7;
                    MagentaB = ColorAdjustData.ColorMatchingInfo.MagentaB;
                    MagentaG = ColorAdjustData.ColorMatchingInfo.MagentaG;
                    MagentaR = ColorAdjustData.ColorMatchingInfo.MagentaR;
                    CyanB = ColorAdjustData.ColorMatchingInfo.CyanB;
                    CyanG = ColorAdjustData.ColorMatchingInfo.CyanG;
                    CyanR = ColorAdjustData.ColorMatchingInfo.CyanR;
                    WhiteB = ColorAdjustData.ColorMatchingInfo.WhiteB;
                    WhiteG = ColorAdjustData.ColorMatchingInfo.WhiteG;
                    WhiteR = ColorAdjustData.ColorMatchingInfo.WhiteR;
                    // ColorType is set last, still inside the guard, so restoring the mode queues
                    // nothing.
                    ColorType = ColorAdjustData.ColorMatchingInfo.ColorMatchingMode;
                    _outputChanged = false;
                }
                else
                {
                    // The history exists but is empty. The current ColorAdjustData, holding
                    // defaults or earlier edits, is tagged as colour-matching data and becomes the
                    // entry a later call restores.
                    var data = ColorAdjustData;
                    data.AdjustDataType = AdjustDataTypes.ColorMatchingData;
                    fmpOutputObject.FmpAdjustInfoList[0].CmHistory.CurrentAdjustDataType = AdjustDataTypes.ColorMatchingData;
                    fmpOutputObject.FmpAdjustInfoList[0].CmHistory.AdjustDataList.Add(data);
                }
            }
            else
            {
                // There is no adjust information yet. A new FmpAdjustInformation is built around
                // the current data, giving later calls the same shape as the branch above.
                var data = ColorAdjustData;
                data.AdjustDataType = AdjustDataTypes.ColorMatchingData;
                FmpAdjustInformation input = new FmpAdjustInformation();
                input.CmHistory.CurrentAdjustDataType = AdjustDataTypes.ColorMatchingData;
                input.CmHistory.AdjustDataList.Add(data);
                fmpOutputObject.FmpAdjustInfoList.Add(input);
            }
        }

        /// <summary>
        /// Reads device state in three steps: the mode through GetCustomCommand, then two downloads
        /// of the colour-matching content. Each download is saved as a PNG in the output's
        /// workspace and parsed by ColorMatching_GetPngData into a local 24-byte buffer that hides
        /// the field of the same name. The first download fills the 3-colour set and the second the
        /// 7-colour set. Any exception stops the read at that point and is caught without further
        /// action. The result is true either way.
        /// </summary>
        public bool OnLoad()
        {
            bool bRet = true;
            try
            {
                IIAPjCmdValueSet? valueSetColorMatchValue = _controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS,"COLOR MATCHING","COLOR MATCHING", this._outputIndex);
                // If the command read returns null, ColorType keeps its current value, and that
                // value is still stored as the mode below.
                if (valueSetColorMatchValue != null)
                    ColorType = valueSetColorMatchValue.Value.valueIdx;
                ColorAdjustData.ColorMatchingInfo.ColorMatchingMode = ColorType;
                IIAFmpCgiContent contentManual = new IIAFmpCgiContent();
                byte[] data;
                data = new byte[24];
                uint data_size = 88;
                uint output_data_size = 0;
                contentManual = _controller.DownloadData(_outputIndex, (int)FmpCgiDataTypes.ColorMatching);
                // Only the first entry of the downloaded list is decoded. Null content or an empty
                // list skips the 3-colour read entirely.
                if (contentManual != null && contentManual.FmpCgiDataList.Count() > 0)
                {
                    string fileName = "";
                    using (MemoryStream ms = new MemoryStream(contentManual.FmpCgiDataList[0].Data))
                    {
                        using (Bitmap mapAdvance = new Bitmap(ms))
                        {
                            // The image is re-encoded as PNG under a fixed name, so each load
                            // overwrites the previous file. ColorMatching_GetPngData reads from
                            // that path.
                            fileName = Controller.ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + "manual_ColorMatching_3Color.png";
                            mapAdvance.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
                        }
                    }
                    _controller.ColorMatching_GetPngData(fileName, data, data_size, ref output_data_size);
                    // Only bytes 3 to 8 and 12 to 14 carry the editable 3-colour values. The other
                    // positions are copies or averages of these, rebuilt below. The raw bytes land
                    // unchanged in the properties.
                    RedB = data[3];
                    // Each assignment here passes through OnPropertyChanged. If Isload is already
                    // true and a value differs from its mirror, it also queues a table using
                    // whatever ColorType holds at that moment.
                    RedG = data[4];
                    RedR = data[5];
                    GreenB = data[6];
                    GreenG = data[7];
                    GreenR = data[8];
                    BlueB = data[12];
                    BlueG = data[13];
                    BlueR = data[14];
                    // From here on, White is 255. Each later CheckInfoData(x * White) then returns
                    // x for every x from 0 to 255. For example, 128 * 255 = 32640 and 32640 / 255
                    // = 128.
                    White = 255;

                    // These copies make the stored info match the values just read, before any
                    // adjustment by the layout 1 branch.
                    ColorAdjustData.ColorMatchingInfo.RedB = RedB;
                    ColorAdjustData.ColorMatchingInfo.RedG = RedG;
                    ColorAdjustData.ColorMatchingInfo.RedR = RedR;
                    ColorAdjustData.ColorMatchingInfo.GreenB = GreenB;
                    ColorAdjustData.ColorMatchingInfo.GreenG = GreenG;
                    ColorAdjustData.ColorMatchingInfo.GreenR = GreenR;
                    ColorAdjustData.ColorMatchingInfo.BlueB = BlueB;
                    ColorAdjustData.ColorMatchingInfo.BlueG = BlueG;
                    ColorAdjustData.ColorMatchingInfo.BlueR = BlueR;
                    ColorAdjustData.ColorMatchingInfo.White = White;

                    // In layout 1 the local buffer is rebuilt from the properties the same way
                    // OnSendData_Loaded builds the field, with bytes 0 to 2 cleared. First, a 255
                    // at byte 11, 10 or 15 forces RedR, GreenG or BlueB to 255. If byte 11 read
                    // 255 while byte 5 read 200, RedR ends at 255 and bytes 5, 11, 17 and 23 all
                    // become 255. ColorMatchingInfo.RedR still holds 200.
                    if (ColorType == 1)
                    {
                        data[0] = 0;
                        data[1] = 0;
                        data[2] = 0;
                        if (data[11] == 255)
                        {
                            RedR = 255;
                        }
                        if (data[10] == 255)
                        {
                            GreenG = 255;
                        }
                        if (data[15] == 255)
                        {
                            BlueB = 255;
                        }
                        data[3] = (byte)CheckInfoData(RedB * White);
                        data[4] = (byte)CheckInfoData(RedG * White);
                        data[5] = (byte)CheckInfoData(RedR * White);
                        data[6] = (byte)CheckInfoData(GreenB * White);
                        data[7] = (byte)CheckInfoData(GreenG * White);
                        data[8] = (byte)CheckInfoData(GreenR * White);
                        data[9] = (byte)CheckInfoData((RedB + GreenB) / 2 * White);
                        data[10] = (byte)CheckInfoData(GreenG * White);
                        data[11] = (byte)CheckInfoData(RedR * White);
                        data[12] = (byte)CheckInfoData(BlueB * White);
                        data[13] = (byte)CheckInfoData(BlueG * White);
                        data[14] = (byte)CheckInfoData(BlueR * White);
                        data[15] = (byte)CheckInfoData(BlueB * White);
                        data[16] = (byte)CheckInfoData((RedG + BlueG) / 2 * White);
                        data[17] = (byte)CheckInfoData(RedR * White);
                        data[18] = (byte)CheckInfoData(BlueB * White);
                        data[19] = (byte)CheckInfoData(GreenG * White);
                        data[20] = (byte)CheckInfoData((GreenR + BlueR) / 2 * White);
                        data[21] = (byte)CheckInfoData(BlueB * White);
                        data[22] = (byte)CheckInfoData(GreenG * White);
                        data[23] = (byte)CheckInfoData(RedR * White);
                    }
                }
                // The second download asks for the same data type again. Its image is stored under
                // the 7-colour file name and parsed into the same local buffer.
                contentManual = _controller.DownloadData(_outputIndex, (int)FmpCgiDataTypes.ColorMatching);
                if (contentManual != null && contentManual.FmpCgiDataList.Count() > 0)
                {
                    string fileName;
                    using (MemoryStream ms = new MemoryStream(contentManual.FmpCgiDataList[0].Data))
                    {
                        using (Bitmap mapAdvance = new Bitmap(ms))
                        {
                            fileName = Controller.ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + "manual_ColorMatching_7Color.png";
                            mapAdvance.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
                        }
                    }
                    _controller.ColorMatching_GetPngData(fileName, data, data_size, ref output_data_size);
                    // Here every byte from 3 to 23 maps to a property, as seven B, G, R triples.
                    // Bytes 0 to 2 are not read.
                    RedB7 = data[3];
                    RedG7 = data[4];
                    RedR7 = data[5];
                    GreenB7 = data[6];
                    GreenG7 = data[7];
                    GreenR7 = data[8];
                    YellowB = data[9];
                    YellowG = data[10];
                    YellowR = data[11];
                    BlueB7 = data[12];
                    BlueG7 = data[13];
                    BlueR7 = data[14];
                    MagentaB = data[15];
                    MagentaG = data[16];
                    MagentaR = data[17];
                    CyanB = data[18];
                    CyanG = data[19];
                    CyanR = data[20];
                    WhiteB = data[21];
                    WhiteG = data[22];
                    WhiteR = data[23];
                    // In layout 2 the buffer gets back the values just read, after they pass
                    // through the property setters and the (byte) casts.
                    if (ColorType == 2)
                    {
                        data[3] = (byte)RedB7;
                        data[4] = (byte)RedG7;
                        data[5] = (byte)RedR7;
                        data[6] = (byte)GreenB7;
                        data[7] = (byte)GreenG7;
                        data[8] = (byte)GreenR7;
                        data[9] = (byte)YellowB;
                        data[10] = (byte)YellowG;
                        data[11] = (byte)YellowR;
                        data[12] = (byte)BlueB7;
                        data[13] = (byte)BlueG7;
                        data[14] = (byte)BlueR7;
                        data[15] = (byte)MagentaB;
                        data[16] = (byte)MagentaG;
                        data[17] = (byte)MagentaR;
                        data[18] = (byte)CyanB;
                        data[19] = (byte)CyanG;
                        data[20] = (byte)CyanR;
                        data[21] = (byte)WhiteB;
                        data[22] = (byte)WhiteG;
                        data[23] = (byte)WhiteR;
                    }
                    // Stored after the mode check, so the 7-colour info is refreshed whichever
                    // layout is active.
                    ColorAdjustData.ColorMatchingInfo.RedB7 = RedB7;
                    ColorAdjustData.ColorMatchingInfo.RedG7 = RedG7;
                    ColorAdjustData.ColorMatchingInfo.RedR7 = RedR7;
                    ColorAdjustData.ColorMatchingInfo.GreenB7 = GreenB7;
                    ColorAdjustData.ColorMatchingInfo.GreenG7 = GreenG7;
                    ColorAdjustData.ColorMatchingInfo.GreenR7 = GreenR7;
                    ColorAdjustData.ColorMatchingInfo.YellowB = YellowB;
                    ColorAdjustData.ColorMatchingInfo.YellowG = YellowG;
                    ColorAdjustData.ColorMatchingInfo.YellowR = YellowR;
                    ColorAdjustData.ColorMatchingInfo.BlueB7 = BlueB7;
                    ColorAdjustData.ColorMatchingInfo.BlueG7 = BlueG7;
                    ColorAdjustData.ColorMatchingInfo.BlueR7 = BlueR7;
                    ColorAdjustData.ColorMatchingInfo.MagentaB = MagentaB;
                    ColorAdjustData.ColorMatchingInfo.MagentaG = MagentaG;
                    ColorAdjustData.ColorMatchingInfo.MagentaR = MagentaR;
                    ColorAdjustData.ColorMatchingInfo.CyanB = CyanB;
                    ColorAdjustData.ColorMatchingInfo.CyanG = CyanG;
                    ColorAdjustData.ColorMatchingInfo.CyanR = CyanR;
                    ColorAdjustData.ColorMatchingInfo.WhiteB = WhiteB;
                    ColorAdjustData.ColorMatchingInfo.WhiteG = WhiteG;
                    ColorAdjustData.ColorMatchingInfo.WhiteR = WhiteR; 
                }
            }
            catch (Exception ex)
            {
            }
            return bRet;
        }
        /// <summary>
        /// This maps a product of value × White back to a 0–255 value by dividing it by 255, so
        /// 65025 becomes 255, 25500 becomes 100, and White = 32 with RedR = 100 gives 3200 / 255 =
        /// 12. Products below 255 become 0.
        /// </summary>
        private int CheckInfoData(int data)
        {
            return data / 255;
        }
        /// <summary>
        /// Reads the whole file into memory, with the length from FileInfo cast to int.
        /// FileMode.Open throws FileNotFoundException if the file is absent.
        /// </summary>
        private byte[] GetBytesByImagePath(string strFile)
        {
            byte[] buff = null;
            using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader br = new BinaryReader(fs))
                {
                    long numBytes = new FileInfo(strFile).Length;
                    buff = br.ReadBytes((int)numBytes);
                }
            }
            return buff;
        }

        /// <summary>
        /// Stores ColorType in ColorMatchingInfo and sends it to the device as an index plus a
        /// name: 0 as OFF, 1 as 3COLORS, 2 as 7COLORS. Any other value is stored but sends no
        /// command. The result is always true.
        /// </summary>
        public bool CheckColorType()
        {
            bool bRet = true;
            // Only valueIdx and valueName are filled before the command is sent.
            IIAPjCmdValueSet internalStruct = new IIAPjCmdValueSet();
            internalStruct.valueIdx = ColorType;
            ColorAdjustData.ColorMatchingInfo.ColorMatchingMode = ColorType;
            if (ColorType == 0)
            {
                internalStruct.valueName = "OFF";
                _controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", this._outputIndex, internalStruct);
            }
            else if (ColorType == 1)
            {
                internalStruct.valueName = "3COLORS";
                _controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", this._outputIndex, internalStruct);
            }
            else if (ColorType == 2)
            {
                internalStruct.valueName = "7COLORS";
                _controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", this._outputIndex, internalStruct);
            }
            // valueIdx was copied from ColorType above, so this assigns the same value. The
            // generated setter compares values and raises no change notification when they are
            // equal.
            ColorType = internalStruct.valueIdx;

            return bRet;
        }

        /// <summary>
        /// Uploads the newest queued table. The bytes go to ColorMatching_SetPngData with the
        /// active layout's file name, the resulting file is read back, and its bytes are uploaded
        /// as one colour-matching entry. Both the polling loop and OnResetData call this. The empty
        /// check and the take happen under one lock, so only one caller gets a given snapshot and
        /// the other returns early.
        /// </summary>
        private void OnSendData()
        {
            string fileName = "";
            // The table is always 24 bytes, matching the data field and its clones.
            uint data_size = 24;
            byte[] colorData;
            // Only the first element is used and the queue is then emptied, so intermediate edits
            // are never sent. The queue holds one copy of the data field, taken at the latest edit.
            lock (qColorData)
            {
                if (qColorData.Count == 0)
                {
                    return;
                }
                // Peek followed by Clear under the same lock takes the single queued element.
                colorData = (byte[])qColorData.Peek();
                qColorData.Clear();
            }
            IIAFmpCgiData cgiData = new IIAFmpCgiData();
            // If ColorType is neither 1 nor 2, there is no table to upload and nothing is sent.
            if (ColorType == 1)
            {
                // The layout is read now, not when the snapshot was queued. If ColorType changed
                // in between, the file name follows the current value.
                fileName = Controller.ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + "manual_ColorMatching_3Color.png";
                cgiData.DataType = FmpCgiDataTypes.ColorMatching;
            }
            else if (ColorType == 2)
            {
                fileName = Controller.ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + "manual_ColorMatching_7Color.png";
                cgiData.DataType = FmpCgiDataTypes.ColorMatching;
            }
            else
            {
                return;
            }
            // The old file is removed before ColorMatching_SetPngData, so the bytes read back
            // cannot be left over from an earlier upload. If no file is produced,
            // GetBytesByImagePath throws and nothing is uploaded.
            if(File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            _controller.ColorMatching_SetPngData(fileName, colorData, data_size);
            byte[] imageData = GetBytesByImagePath(fileName);
            cgiData.Data = imageData;
            IIAFmpCgiContent content = new IIAFmpCgiContent();
            content.FmpCgiDataList.Add(cgiData);
            // Exceptions in this method are not caught here. When it is called from the polling
            // loop, an exception ends OnTaskCheckData and its task.
            _controller.UploadData(_outputIndex, content);
            _isSending = false;
        }
        /// <summary>
        /// Queues a table from the current properties, then sends it at once on the calling thread
        /// instead of waiting for the next poll. If the polling thread takes the snapshot first,
        /// this call finds the queue empty and returns.
        /// </summary>
        public void OnResetData()
        {
            OnConfirmPre();
            OnSendData();
        }
        /// <summary>
        /// Contains no await, so it runs to completion on the caller's thread and catches and drops
        /// every exception. It writes bytes 3 to 23 of the data field, copies the values into
        /// ColorMatchingInfo and queues a clone. Bytes 0 to 2 of the field are never written, so
        /// they stay 0. For any ColorType other than 1 or 2, the buffer keeps its last contents and
        /// is still queued, but OnSendData then uploads nothing.
        /// </summary>
        public async void OnSendData_Loaded()
        {
            try
            {
                // Layout 1 spreads the nine values over 21 bytes. Bytes 3 to 8 and 12 to 14 hold
                // them scaled by White. Bytes 10, 11, 15, 17, 18, 19, 21, 22 and 23 repeat GreenG,
                // RedR or BlueB. Bytes 9, 16 and 20 hold averages of two blue, two green or two
                // red values.
                if (ColorType == 1)
                {
                    // With both factors within 0..255, each product is at most 65025, so it fits
                    // in an int and the quotient fits in a byte. For example, RedB 40 with White
                    // 200 gives 8000 / 255 = 31.
                    data[3] = (byte)CheckInfoData(RedB * White);
                    data[4] = (byte)CheckInfoData(RedG * White);
                    data[5] = (byte)CheckInfoData(RedR * White);
                    data[6] = (byte)CheckInfoData(GreenB * White);
                    data[7] = (byte)CheckInfoData(GreenG * White);
                    data[8] = (byte)CheckInfoData(GreenR * White);
                    // The average is taken before scaling, in integer arithmetic. RedB 100 and
                    // GreenB 51 give 151 / 2 = 75, so with White 255 byte 9 is 75.
                    data[9] = (byte)CheckInfoData((RedB + GreenB) / 2 * White);
                    data[10] = (byte)CheckInfoData(GreenG * White);
                    data[11] = (byte)CheckInfoData(RedR * White);
                    data[12] = (byte)CheckInfoData(BlueB * White);
                    data[13] = (byte)CheckInfoData(BlueG * White);
                    data[14] = (byte)CheckInfoData(BlueR * White);
                    data[15] = (byte)CheckInfoData(BlueB * White);
                    data[16] = (byte)CheckInfoData((RedG + BlueG) / 2 * White);
                    data[17] = (byte)CheckInfoData(RedR * White);
                    data[18] = (byte)CheckInfoData(BlueB * White);
                    data[19] = (byte)CheckInfoData(GreenG * White);
                    data[20] = (byte)CheckInfoData((GreenR + BlueR) / 2 * White);
                    data[21] = (byte)CheckInfoData(BlueB * White);
                    data[22] = (byte)CheckInfoData(GreenG * White);
                    data[23] = (byte)CheckInfoData(RedR * White);

                    // Only the raw values and White are stored, not the scaled bytes, so the info
                    // keeps the values as entered.
                    ColorAdjustData.ColorMatchingInfo.RedB = RedB;
                    ColorAdjustData.ColorMatchingInfo.RedG = RedG;
                    ColorAdjustData.ColorMatchingInfo.RedR = RedR;
                    ColorAdjustData.ColorMatchingInfo.GreenB = GreenB;
                    ColorAdjustData.ColorMatchingInfo.GreenG = GreenG;
                    ColorAdjustData.ColorMatchingInfo.GreenR = GreenR;
                    ColorAdjustData.ColorMatchingInfo.BlueB = BlueB;
                    ColorAdjustData.ColorMatchingInfo.BlueG = BlueG;
                    ColorAdjustData.ColorMatchingInfo.BlueR = BlueR;
                    ColorAdjustData.ColorMatchingInfo.White = White;

                }
                else if (ColorType == 2)
                {
                    // Layout 2 copies the 21 values unscaled. In the default unchecked context the
                    // (byte) cast keeps only the low 8 bits, so 256 would go out as 0.
                    data[3] = (byte)RedB7;
                    data[4] = (byte)RedG7;
                    data[5] = (byte)RedR7;
                    data[6] = (byte)GreenB7;
                    data[7] = (byte)GreenG7;
                    data[8] = (byte)GreenR7;
                    data[9] = (byte)YellowB;
                    data[10] = (byte)YellowG;
                    data[11] = (byte)YellowR;
                    data[12] = (byte)BlueB7;
                    data[13] = (byte)BlueG7;
                    data[14] = (byte)BlueR7;
                    data[15] = (byte)MagentaB;
                    data[16] = (byte)MagentaG;
                    data[17] = (byte)MagentaR;
                    data[18] = (byte)CyanB;
                    data[19] = (byte)CyanG;
                    data[20] = (byte)CyanR;
                    data[21] = (byte)WhiteB;
                    data[22] = (byte)WhiteG;
                    data[23] = (byte)WhiteR;
                    ColorAdjustData.ColorMatchingInfo.RedB7 = RedB7;
                    ColorAdjustData.ColorMatchingInfo.RedG7 = RedG7;
                    ColorAdjustData.ColorMatchingInfo.RedR7 = RedR7;
                    ColorAdjustData.ColorMatchingInfo.GreenB7 = GreenB7;
                    ColorAdjustData.ColorMatchingInfo.GreenG7 = GreenG7;
                    ColorAdjustData.ColorMatchingInfo.GreenR7 = GreenR7;
                    ColorAdjustData.ColorMatchingInfo.YellowB = YellowB;
                    ColorAdjustData.ColorMatchingInfo.YellowG = YellowG;
                    ColorAdjustData.ColorMatchingInfo.YellowR = YellowR;
                    ColorAdjustData.ColorMatchingInfo.BlueB7 = BlueB7;
                    ColorAdjustData.ColorMatchingInfo.BlueG7 = BlueG7;
                    ColorAdjustData.ColorMatchingInfo.BlueR7 = BlueR7;
                    ColorAdjustData.ColorMatchingInfo.MagentaB = MagentaB;
                    ColorAdjustData.ColorMatchingInfo.MagentaG = MagentaG;
                    ColorAdjustData.ColorMatchingInfo.MagentaR = MagentaR;
                    ColorAdjustData.ColorMatchingInfo.CyanB = CyanB;
                    ColorAdjustData.ColorMatchingInfo.CyanG = CyanG;
                    ColorAdjustData.ColorMatchingInfo.CyanR = CyanR;
                    ColorAdjustData.ColorMatchingInfo.WhiteB = WhiteB;
                    ColorAdjustData.ColorMatchingInfo.WhiteG = WhiteG;
                    ColorAdjustData.ColorMatchingInfo.WhiteR = WhiteR;
                }
                // Clearing before Enqueue keeps only this snapshot. Clone gives the queue its own
                // array, so later writes to the field cannot change a table already waiting.
                lock (qColorData)
                {
                    qColorData.Clear();
                    qColorData.Enqueue(data.Clone());
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Runs OnTaskCheckData on a thread pool thread and completes with an empty string once the
        /// loop ends.
        /// </summary>
        private Task<string> TaskCheckAsync()
        {
            return Task.Run(() =>
            {
                OnTaskCheckData();
                return "";
            });
        }
        /// <summary>
        /// Polls until IsStop is true. The Count check runs without the lock; OnSendData checks
        /// again under the lock, so if OnResetData takes the snapshot in between, OnSendData just
        /// returns early. Several edits within one poll interval leave only the last table, so they
        /// produce one upload.
        /// </summary>
        private void OnTaskCheckData()
        {
            while (!IsStop)
            {
                if (qColorData.Count != 0)
                {
                    OnSendData();
                }
                // The 10 ms sleep also sets how long an upload can trail the edit that queued it.
                System.Threading.Thread.Sleep(10);
            }
        }
    }
}
