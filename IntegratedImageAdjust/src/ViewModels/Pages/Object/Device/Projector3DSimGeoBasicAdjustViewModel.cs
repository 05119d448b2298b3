/*
 * Keeps the values of a set of geometry correction controls (four corner offsets, pincushion,
 * linearity, keystone angles and shifts, lens throw ratio) in sync with a grid preview panel, a
 * stored data object and undo history. SetProjectId loads the stored values for the shown device
 * into the properties under the _isInitial guard, and RecalcByBasicAdjustParam then pushes the
 * whole state to the panel. After that, each property change passes through OnPropertyChanged. It
 * forwards the affected group to the panel, records a before/after snapshot against _data, and
 * then copies the current values into _data. Message handlers registered in OnActivated feed in
 * values sent from elsewhere, while the slider press/release commands and OnUndoCallback add to
 * and replay the same history.
 */
using System;
using System.ComponentModel;
using System.Linq;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

using IIAController.Controller;

using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Object.Device;

namespace LorviZa.ViewModels.Pages.Object.Device
{
    public partial class Projector3DSimGeoBasicAdjustViewModel : BasePageViewModel
    {

        #region プロパティ
        /// <summary>
        /// キーストン補正状態
        /// </summary>
        [ObservableProperty]
        private bool _isKeystoneChecked = true;

        /// <summary>
        /// 4隅指定調整スライダー
        /// </summary>
        [ObservableProperty]
        private int _cornerMax;

        /// <summary>
        /// 4隅指定調整スライダー
        /// </summary>
        [ObservableProperty]
        private int _cornerMin;
        /// <summary>
        /// Corner offsets, an H and a V value for each of the four corners. The Reset methods and
        /// refreshAspectRatio set them to 0. Update4cornerLinearityAuto adds the right corners' H
        /// offsets to the resolution width and the lower corners' V offsets to the height.
        /// </summary>
        [ObservableProperty]
        private double _upperLeftH;
        [ObservableProperty]
        private double _upperLeftV;
        [ObservableProperty]
        private double _upperRightH;
        [ObservableProperty]
        private double _upperRightV;
        [ObservableProperty]
        private double _lowerLeftH;
        [ObservableProperty]
        private double _lowerLeftV;
        [ObservableProperty]
        private double _lowerRightH;
        [ObservableProperty]
        private double _lowerRightV;
        /// <summary>
        /// When true, each corner, pincushion or reset-flag change recomputes LinearityH and
        /// LinearityV through Update4cornerLinearityAuto, and switching it on recomputes them at
        /// once.
        /// </summary>
        [ObservableProperty]
        private bool _autoAdjustFlg;
        /// <summary>
        /// Integer linearity values. The automatic path keeps them within -127..127 through
        /// CalcLinearity. Messages and undo assign them as received.
        /// </summary>
        [ObservableProperty]
        private int _linearityV;
        [ObservableProperty]
        private int _linearityH;
        /// <summary>
        /// Pincushion values travel with the corner offsets in every Set4CornerPoint call and are
        /// read back from _data through an int cast.
        /// </summary>
        [ObservableProperty]
        private int _pincushionU;
        [ObservableProperty]
        private int _pincushionD;
        [ObservableProperty]
        private int _pincushionL;
        [ObservableProperty]
        private int _pincushionR;

        /// <summary>
        /// Outside SetProjectId, which shows both, these two flags are kept opposite by
        /// IsKeystoneChecked: the corner controls show when keystone mode is off, and the keystone
        /// controls show when it is on.
        /// </summary>
        [ObservableProperty]
        private bool _is4CornerShow = true;
        [ObservableProperty]
        private bool _isKeystoneShow = true;
        /// <summary>
        /// Defaults to 2, the same value refreshAspectRatio restores. OnPropertyChanged rounds
        /// changes to one decimal before they reach the panel.
        /// </summary>
        [ObservableProperty]
        private double _lensThrowRatio = 2;
        /// <summary>
        /// Keystone angles (VK, HK) and shifts (VB, HB) are stored in _data as KeyStoneRotationX,
        /// KeyStoneRotationY, KeyStoneShiftY and KeyStoneShiftX respectively, so the horizontal
        /// shift HB pairs with X and the vertical shift VB with Y.
        /// </summary>
        [ObservableProperty]
        private double _keystoneVK;
        [ObservableProperty]
        private double _keystoneHK;
        [ObservableProperty]
        private double _keystoneVB;
        [ObservableProperty]
        private double _keystoneHB;

        /// <summary>
        /// Only the enable message sets this; nothing else in this class reads it.
        /// </summary>
        [ObservableProperty]
        private bool _isEnable;

        /// <summary>
        /// The auto-reduce flags are passed to the panel calls but are not part of undo snapshots
        /// or _data.
        /// </summary>
        [ObservableProperty]
        private bool _is4CornerAutoReduce;

        [ObservableProperty]
        private bool _isKeyStoneAutoReduce;

        /// <summary>
        /// Rotations reach only the panel, through Set4CornerRotation or SetKeyStone depending on
        /// IsKeystoneChecked. They are not stored in _data or in undo entries.
        /// </summary>
        [ObservableProperty]
        private double _rotation4Corner;

        [ObservableProperty]
        private double _rotationKeystone;

        /// <summary>
        /// Its numeric value carries no meaning. Each Reset*Corner method adds 0.0000001 so the
        /// value changes and raises one property change, which OnPropertyChanged handles like a
        /// corner edit.
        /// </summary>
        [ObservableProperty]
        private double _cornerResetFlag;

        // 解像度情報
        private Resolution _resolutionInfo = new Resolution();

        /// <summary>
        /// Last committed values for the current device, as returned by GetGeoWarpAdjData.
        /// OnPropertyChanged and SliderMouseDown read it as the old side of undo entries, and
        /// OnPropertyChanged overwrites it afterwards with the current values.
        /// </summary>
        private WarpAdjustData _data = new WarpAdjustData();
        /// <summary>
        /// Key for MasterDataManager.GetObject and for the IsCurrentObject filter in every message
        /// handler. It stays empty until SetProjectId finds a non-empty ShowDeviceId, and it keeps
        /// its earlier value when a later call finds none.
        /// </summary>
        private string _projectId = "";

        /// <summary>
        /// While true, OnPropertyChanged returns right after the base notification, so bulk
        /// assignments reach bindings but make no panel calls, no undo entries and no _data writes.
        /// </summary>
        private bool _isInitial;

        /// <summary>
        /// Pending undo entry for one slider drag. It is created on press and completed or dropped
        /// on release, and it is null when no drag is pending.
        /// </summary>
        private UndoPropertyValue? sliderUndoPropertyValue;

        #endregion

        #region 初期処理

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Projector3DSimGeoBasicAdjustViewModel()
            : base()
        {
            // Activating the recipient runs OnActivated, so the message handlers are registered as
            // soon as the view model is built.
            IsActive = true;
        }

        /// <summary>
        /// プロジェクトID設定
        /// </summary>
        public void SetProjectId()
        {
            // The device shown in the floating window decides which stored object is edited. If
            // the service cannot be resolved or its ShowDeviceId is empty, the earlier _projectId
            // is kept.
            RightFloatingWindowViewModel? viewmodel = LorviZa.IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
            string showDeviceId = string.Empty;
            if (viewmodel != null)
            {
                showDeviceId = viewmodel.ShowDeviceId;
                if (!string.IsNullOrEmpty(showDeviceId))
                {
                    _projectId = showDeviceId;
                }
            }
            // Reloads _data for the device, then copies it into the properties with _isInitial
            // set, so loading fires no panel calls, no linearity recalculation and no undo
            // records. The panel has to be updated afterwards through RecalcByBasicAdjustParam, as
            // refreshSaveIn does.
            _data = GetGeoWarpAdjData();
            _isInitial = true;
            Is4CornerShow = true;
            IsKeystoneShow = true;
            IsKeystoneChecked = _data.IsKyeStone;
            // Corner offsets are copied as they are stored; only message-driven updates are
            // rounded.
            UpperLeftH = _data.FourCornerUL_H;
            UpperLeftV = _data.FourCornerUL_V;
            UpperRightH = _data.FourCornerUR_H;
            UpperRightV = _data.FourCornerUR_V;
            LowerLeftH = _data.FourCornerBL_H;
            LowerLeftV = _data.FourCornerBL_V;
            LowerRightH = _data.FourCornerBR_H;
            LowerRightV = _data.FourCornerBR_V;
            // Pincushion and linearity values go through an int cast, which truncates any
            // fractional part the stored type may hold. The same cast produces their undo old
            // values.
            PincushionU = (int)_data.PincushionU;
            PincushionD = (int)_data.PincushionD;
            PincushionL = (int)_data.PincushionL;
            PincushionR = (int)_data.PincushionR;
            LinearityH = (int)_data.LinearityH;
            LinearityV = (int)_data.LinearityV;
            AutoAdjustFlg = _data.LinearityAuto;
            // X and Y here are the stored names. The vertical angle VK takes RotationX and the
            // horizontal shift HB takes ShiftX.
            KeystoneVK = _data.KeyStoneRotationX;
            KeystoneHK = _data.KeyStoneRotationY;
            KeystoneHB = _data.KeyStoneShiftX;
            KeystoneVB = _data.KeyStoneShiftY;
            LensThrowRatio = _data.KeyStoneDistance ;
            _isInitial = false;
        }

        /// <summary>
        /// キーストン基本調整にて、状態が変わったら補正
        /// </summary>
        public void RecalcByBasicAdjustParam()
        {
            // Shows either the corner controls or the keystone controls, according to the current
            // mode.
            Is4CornerShow = IsKeystoneChecked == false;
            IsKeystoneShow = IsKeystoneChecked == true;
            // When the panel service cannot be resolved, only the visibility flags change, and
            // CornerMax, CornerMin and _resolutionInfo stay as they were.
            Projector3DSimGeoAdjustGridPanel? instance = LorviZa.IntegratedImageAdjust.App.GetService<Projector3DSimGeoAdjustGridPanel>();
            if (instance != null)
            {
                var resoltion_w = 0;    // 東西解像度
                var resoltion_h = 0;    // 南北解像度
                // The panel supplies the resolution. _resolutionInfo is refreshed only here, so
                // automatic linearity uses the size read at the last recalculation.
                instance.GetResolution(ref resoltion_w, ref resoltion_h);
                _resolutionInfo.Width = resoltion_w;     // 東西解像度
                _resolutionInfo.Height = resoltion_h;    // 南北解像度

                // The slider range is symmetric, built from integer half the height minus one. For
                // height 1080, CornerMax is 539 and CornerMin is -539. For height 1081, 1081/2 is
                // 540, which also gives ±539.
                CornerMax = _resolutionInfo.Height / 2 - 1;
                CornerMin = CornerMax * -1;

                // Sends mode, linearity, corner points, corner rotation and keystone in that
                // order, each with false as the last argument, whereas OnPropertyChanged passes
                // true for the same calls.
                instance.SetKeyStoneMode(IsKeystoneChecked, false);
                instance.SetLinearity(LinearityV, LinearityH, false);
                instance.Set4CornerPoint(UpperLeftH, UpperLeftV, UpperRightH, UpperRightV, LowerLeftH, LowerLeftV, LowerRightH, LowerRightV, PincushionU, PincushionD, PincushionL, PincushionR, Is4CornerAutoReduce, false);
                instance.Set4CornerRotation(Rotation4Corner, Is4CornerAutoReduce, false);

                // The 0 argument is a fixed value in every SetKeyStone call in this class.
                instance.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, false);
            }
        }

        /// <summary>
        /// Zeroes both coordinates of one corner with _isInitial set, so neither change is handled
        /// on its own. It then bumps CornerResetFlag to trigger one combined pass: a single
        /// Set4CornerPoint call, one automatic linearity update and one undo snapshot whose old
        /// values still come from _data before the reset.
        /// </summary>
        public void ResetLeftTopCorner()
        {
            _isInitial = true;
            UpperLeftH = 0;
            UpperLeftV = 0;
            _isInitial = false;

            // The bump fires even when the corner was already 0, so a panel call and an undo
            // snapshot happen although no offset moved.
            CornerResetFlag += 0.0000001;
        }

        /// <summary>
        /// Same two-step reset as ResetLeftTopCorner, applied to the upper-right corner.
        /// </summary>
        public void ResetRightTopCorner()
        {
            _isInitial = true;
            UpperRightH = 0;
            UpperRightV = 0;
            _isInitial = false;

            CornerResetFlag += 0.0000001;
        }

        /// <summary>
        /// Same two-step reset as ResetLeftTopCorner, applied to the lower-left corner.
        /// </summary>
        public void ResetLeftBottomCorner()
        {
            _isInitial = true;
            LowerLeftH = 0;
            LowerLeftV = 0;
            _isInitial = false;
            CornerResetFlag += 0.0000001;
        }

        /// <summary>
        /// Same two-step reset as ResetLeftTopCorner, applied to the lower-right corner.
        /// </summary>
        public void ResetRightBottomCorner()
        {
            _isInitial = true;
            LowerRightH = 0;
            LowerRightV = 0;
            _isInitial = false;

            CornerResetFlag += 0.0000001;
        }

        /// <summary>
        /// Runs on every property change. The base raises PropertyChanged first. Then, unless
        /// _isInitial is set, the change is forwarded to the panel by group and, for tracked
        /// properties, recorded in undo and copied into _data. Properties assigned inside a branch
        /// re-enter this method before the outer call continues, so the inner change is forwarded
        /// and recorded first.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            decimal temp;

            // Returning after the base call still lets bindings update during loads and resets.
            if (_isInitial)
            {
                return;
            }
            // The panel is resolved on each change. Each forward is skipped when it is null, but
            // the undo and _data steps below still run.
            Projector3DSimGeoAdjustGridPanel? instance = LorviZa.IntegratedImageAdjust.App.GetService<Projector3DSimGeoAdjustGridPanel>();

            switch (e.PropertyName)
            {
                // Any corner, pincushion or reset-flag change resends all corner and pincushion
                // values together. Past the guard _isInitial is false, so !_isInitial is true in
                // every call in this switch.
                case "UpperLeftH":
                case "LowerLeftH":
                case "UpperLeftV":
                case "LowerLeftV":
                case "UpperRightH":
                case "LowerRightH":
                case "UpperRightV":
                case "LowerRightV":
                case "PincushionU":
                case "PincushionD":
                case "PincushionL":
                case "PincushionR":
                case "CornerResetFlag":
                    if (instance != null) instance.Set4CornerPoint(UpperLeftH, UpperLeftV, UpperRightH, UpperRightV, LowerLeftH, LowerLeftV, LowerRightH, LowerRightV, PincushionU, PincushionD, PincushionL, PincushionR, Is4CornerAutoReduce, !_isInitial);
                    // Runs after the panel has the new corners. A changed LinearityH or LinearityV
                    // re-enters this method through the linearity branch, calling SetLinearity and
                    // recording its own snapshot before this pass records one.
                    Update4cornerLinearityAuto();
                    break;

                // Switching automatic mode on recalculates linearity at once from the current
                // corners; switching it off leaves the last values in place.
                case "AutoAdjustFlg":
                    Update4cornerLinearityAuto();
                    break;

                case "LinearityH":
                case "LinearityV":
                    if (instance != null) instance.SetLinearity(LinearityV, LinearityH, !_isInitial);
                    break;

                // Rounds to one decimal with midpoints away from zero, done in decimal so it acts
                // on the decimal digits: 12.35 becomes 12.4 and -12.35 becomes -12.4. If rounding
                // changes the value, the assignment re-enters this method with 12.4, which rounds
                // to itself and raises nothing further. SetKeyStone is therefore called by the
                // inner pass and again by this one.
                case "KeystoneVK":
                    // A NaN or infinite angle makes the decimal cast throw OverflowException.
                    temp = (decimal)KeystoneVK;
                    temp = Math.Round(temp, 1, MidpointRounding.AwayFromZero);
                    KeystoneVK = (double)temp;
                    if (instance != null) instance.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone,
                        LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                    break;

                case "KeystoneHK":
                    temp = (decimal)KeystoneHK;
                    temp = Math.Round(temp, 1, MidpointRounding.AwayFromZero);
                    KeystoneHK = (double)temp;
                    if (instance != null) instance.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone,
                        LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                    break;

                // Shifts are forwarded without rounding. Like the angles, they go to SetKeyStone
                // even while corner mode is active.
                case "KeystoneVB":
                    if (instance != null) instance.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone,
                        LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                    break;

                case "KeystoneHB":
                    if (instance != null) instance.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone,
                        LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                    break;

                // A mode switch updates visibility, tells the panel the mode, and then resends the
                // active mode's settings: the full keystone set, or only the corner rotation when
                // switching to corners.
                case "IsKeystoneChecked":
                    Is4CornerShow = IsKeystoneChecked == false;
                    IsKeystoneShow = IsKeystoneChecked == true;
                    if (instance != null)
                    {
                        instance.SetKeyStoneMode(IsKeystoneChecked, !_isInitial);
                        if (IsKeystoneChecked)
                        {
                            instance.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone,
                             LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                        }
                        else
                        {
                            instance.Set4CornerRotation(Rotation4Corner, Is4CornerAutoReduce, !_isInitial);
                        }
                    }
                    break;
                // Either auto-reduce flag resends the active mode's data, whichever flag changed.
                // Toggling the inactive mode's flag therefore still causes a panel call. In corner
                // mode, points are sent before rotation.
                case "Is4CornerAutoReduce":
                case "IsKeyStoneAutoReduce":
                    if (instance != null)
                    {
                        if (IsKeystoneChecked)
                        {
                            instance.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone,
                            LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                        }
                        else
                        {
                            instance.Set4CornerPoint(UpperLeftH, UpperLeftV, UpperRightH, UpperRightV, LowerLeftH, LowerLeftV, LowerRightH, LowerRightV, PincushionU, PincushionD, PincushionL, PincushionR,
                            Is4CornerAutoReduce, !_isInitial);
                            instance.Set4CornerRotation(Rotation4Corner, Is4CornerAutoReduce, !_isInitial);
                        }
                    }
                    break;

                // Uses the same one-decimal, away-from-zero rounding as the keystone angles, so
                // 1.25 becomes 1.3. The keystone set is sent whatever the mode.
                case "LensThrowRatio":
                    temp = (decimal)LensThrowRatio;
                    temp = Math.Round(temp, 1, MidpointRounding.AwayFromZero);
                    LensThrowRatio = (double)temp;
                    if (instance != null) instance.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone,
                        LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                    break;

                // Either rotation resends the active mode's values, so changing the inactive
                // mode's rotation produces a call that carries the active mode's rotation.
                case "Rotation4Corner":
                case "RotationKeystone":
                    if (instance != null)
                    {
                        if (IsKeystoneChecked)
                        {
                            instance.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone,
                             LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                        }
                        else
                        {
                            instance.Set4CornerRotation(Rotation4Corner, Is4CornerAutoReduce, !_isInitial);
                        }
                    }
                    break;
            }

            // Only stored settings are tracked. Rotations, auto-reduce flags, visibility, IsEnable
            // and the corner range create no undo entry and are not written to _data.
            if (e.PropertyName == "IsKeystoneChecked" || e.PropertyName == "UpperLeftH" || e.PropertyName == "UpperLeftV" || e.PropertyName == "UpperRightH" || e.PropertyName == "UpperRightV" || e.PropertyName == "LowerLeftH" || e.PropertyName == "LowerLeftV" || e.PropertyName == "LowerRightH" || e.PropertyName == "LowerRightV" || e.PropertyName == "PincushionU" || e.PropertyName == "PincushionD" || e.PropertyName == "PincushionL" || e.PropertyName == "PincushionR" || e.PropertyName == "LinearityH" || e.PropertyName == "LinearityV" || e.PropertyName == "AutoAdjustFlg" || e.PropertyName == "KeystoneVK" || e.PropertyName == "KeystoneHK" || e.PropertyName == "KeystoneVB" || e.PropertyName == "KeystoneHB" || e.PropertyName == "LensThrowRatio" || e.PropertyName == "CornerResetFlag")
            {
                // Each tracked change records all twenty-one tracked settings, not just the one
                // that changed. Old values come from _data, which still holds the state before
                // this change, and new values come from the properties.
                var list = new UndoPropertyValueList();
                UndoPropertyValue? value;

                value = CreateUndoPropertyHistory("IsKeystoneChecked", _data.IsKyeStone, IsKeystoneChecked);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("UpperLeftH", _data.FourCornerUL_H, UpperLeftH);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("UpperLeftV", _data.FourCornerUL_V, UpperLeftV);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("UpperRightH", _data.FourCornerUR_H, UpperRightH);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("UpperRightV", _data.FourCornerUR_V, UpperRightV);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("LowerLeftH", _data.FourCornerBL_H, LowerLeftH);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("LowerLeftV", _data.FourCornerBL_V, LowerLeftV);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("LowerRightH", _data.FourCornerBR_H, LowerRightH);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("LowerRightV", _data.FourCornerBR_V, LowerRightV);
                list.PropertyValues.Add(value);
                // Integer settings pass an int-cast old value so that CreateUndoPropertyHistory
                // takes its int branch.
                value = CreateUndoPropertyHistory("PincushionU", (int)_data.PincushionU, PincushionU);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("PincushionD", (int)_data.PincushionD, PincushionD);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("PincushionL", (int)_data.PincushionL, PincushionL);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("PincushionR", (int)_data.PincushionR, PincushionR);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("LinearityH", (int)_data.LinearityH, LinearityH);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("LinearityV", (int)_data.LinearityV, LinearityV);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("AutoAdjustFlg", _data.LinearityAuto, AutoAdjustFlg);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("KeystoneVK", _data.KeyStoneRotationX, KeystoneVK);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("KeystoneHK", _data.KeyStoneRotationY, KeystoneHK);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("KeystoneHB", _data.KeyStoneShiftX, KeystoneHB);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("KeystoneVB", _data.KeyStoneShiftY, KeystoneVB);
                list.PropertyValues.Add(value);
                value = CreateUndoPropertyHistory("LensThrowRatio", _data.KeyStoneDistance, LensThrowRatio);
                list.PropertyValues.Add(value);
                // The owner mark lets OnUndoCallback skip lists that belong to other view models.
                list.OwnerUIParts = this;
                UndoUtils.Add(list);

                // Copying the current values after recording makes them the baseline for the next
                // change's old values.
                _data.IsKyeStone = IsKeystoneChecked;
                _data.FourCornerUL_H = UpperLeftH;
                _data.FourCornerUL_V = UpperLeftV;
                _data.FourCornerUR_H = UpperRightH;
                _data.FourCornerUR_V = UpperRightV;
                _data.FourCornerBL_H = LowerLeftH;
                _data.FourCornerBL_V = LowerLeftV;
                _data.FourCornerBR_H = LowerRightH;
                _data.FourCornerBR_V = LowerRightV;
                _data.PincushionU = PincushionU;
                _data.PincushionD = PincushionD;
                _data.PincushionL = PincushionL;
                _data.PincushionR = PincushionR;
                _data.LinearityH = LinearityH;
                _data.LinearityV = LinearityV;
                _data.LinearityAuto = AutoAdjustFlg;
                _data.KeyStoneRotationX = KeystoneVK;
                _data.KeyStoneRotationY = KeystoneHK;
                _data.KeyStoneShiftX = KeystoneHB;
                _data.KeyStoneShiftY = KeystoneVB;
                _data.KeyStoneDistance = LensThrowRatio;
            }
        }

        /// <summary>
        /// 4隅指定調整の直線性自動値更新
        /// </summary>
        /// <returns>変更有無</returns>
        private bool Update4cornerLinearityAuto()
        {
            // Derives automatic linearity from the four corner positions when AutoAdjustFlg is on
            // and reports whether either value changed. With the flag off, it returns false and
            // changes nothing. Assigning LinearityH or LinearityV here raises their change
            // notifications and so reaches the panel through OnPropertyChanged.
            bool changed = false;
            if (AutoAdjustFlg)
            {
                // Turns offsets into absolute positions on the frame edges. Left and upper edges
                // sit at 0, right H values are offset from the width and lower V values from the
                // height. With a 1920 by 1080 frame and all offsets 0, the upper-right H position
                // is 1920 and the lower-left V position is 1080.
                double ult = UpperLeftH;
                double ulb = UpperLeftV;
                double uwt = _resolutionInfo.Width + UpperRightH;
                double uwb = UpperRightV;
                double dlt = LowerLeftH;
                double dlb = _resolutionInfo.Height + LowerLeftV;
                double dwt = _resolutionInfo.Width + LowerRightH;
                double dwb = _resolutionInfo.Height + LowerRightV;

                // Horizontal linearity compares the vertical span of the left edge (top V to
                // bottom V) with that of the right edge. With height 1080 and all offsets 0, the
                // ratio is 1080/1080 = 1, which gives 0.
                int lh = CalcLinearity(ulb, uwb, dlb, dwb);
                if (lh != LinearityH)
                {
                    LinearityH = lh;
                    changed = true;
                }

                // Vertical linearity compares the horizontal span of the top edge (left H to right
                // H) with that of the bottom edge.
                int lv = CalcLinearity(ult, dlt, uwt, dwt);
                if (lv != LinearityV)
                {
                    LinearityV = lv;
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>
        /// 直線性自動値算出
        /// </summary>
        /// <param name="d00">起点から1番目</param>
        /// <param name="d01">起点から2番目</param>
        /// <param name="d10">終点から1番目</param>
        /// <param name="d11">終点から2番目</param>
        /// <returns>直線性補正値</returns>
        private int CalcLinearity(double d00, double d01, double d10, double d11)
        {
            // Guards the division: when the second span (d11 - d01) is zero, the result is 0
            // whatever the first span is.
            if (d11 - d01 == 0)
            {
                return 0;
            }
            // Ratio of the first span (d10 - d00) to the second. Equal spans give exactly 1 and
            // take the shortcut to 0. A negative ratio is squared below, so its sign does not
            // matter.
            double ratio = (d10 - d00) / (d11 - d01);
            int ret;
            if (ratio == 1)
            {
                ret = 0;
            }
            else
            {
                // Evaluates a cubic in the squared ratio, adds 0.5 and truncates toward zero with
                // the int cast. For ratio 0.9, the square is 0.81, the cubic gives about -40.15,
                // and adding 0.5 gives -39.65, which truncates to -39. At ratio 1 the cubic gives
                // about 0.135, which plus 0.5 also truncates to 0.
                ratio *= ratio;
                ret = (int)(42.6521 * ratio * ratio * ratio - 232.6243 * ratio * ratio + 527.8745 * ratio - 337.7671 + 0.5);
            }

            // Clamps to -127..127. A zero first span gives ratio 0: the constant term -337.77 plus
            // 0.5 truncates to -337, which clamps to -127.
            if (ret < -127)  // 画面外の場合、-127に置き換え
            {
                ret = -127;
            }
            if (ret > 127)  // 画面外の場合、127に置き換え
            {
                ret = 127;
            }
            return ret;
        }

        /// <summary>
        /// GEO補正情報取得(ControllerIFの情報を使用)
        /// </summary>
        /// <returns>GEO補正情報(歪み補正IF向け)</returns>
        private WarpAdjustData GetGeoWarpAdjData()
        {
            // A fresh data object is returned as is when _projectId matches no object, or matches
            // one that is neither an output nor a projector object.
            WarpAdjustData value = new WarpAdjustData();

            // controllerIFからGEO補正情報を取得
            BaseObject? obj = MasterDataManager.Default.GetObject(_projectId);
            if (obj != null)
            {
                // Output objects keep their geometry data in history slot 0 of their first adjust
                // info. A missing first adjust info is created before that slot is read.
                if (obj is FmpOutput)
                {
                    FmpOutput fmp_output_object = (FmpOutput)obj;
                    if (fmp_output_object.FmpAdjustInfoList.Count == 0)
                    {
                        FmpAdjustInformation info = new FmpAdjustInformation();
                        fmp_output_object.FmpAdjustInfoList.Add(info);
                    }
                    // WarpHistoryList is indexed at 0 directly, so it needs at least one element;
                    // only a null element is replaced with a new history.
                    if (fmp_output_object.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                    {
                        fmp_output_object.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new AdjustHistory();
                    }

                    // Searches the slot's data list for the first CornerCurvedSurface entry and
                    // returns it. Later entries of that type are ignored.
                    bool hit_flag = false;  // GEO補正情報有無

                    // 取得した履歴数分ループ
                    foreach (var history_value in fmp_output_object.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                    {
                        // 歪み補正処理の種類ごとに処理
                        if (history_value.AdjustDataType == AdjustDataTypes.CornerCurvedSurface)
                        {
                            value = (WarpAdjustData)history_value;
                            hit_flag = true;
                            break;
                        }
                    }

                    // If none exists, the new object is typed CornerCurvedSurface and appended, so
                    // the next call finds it instead of adding another.
                    if (!hit_flag)
                    {
                        value.AdjustDataType = AdjustDataTypes.CornerCurvedSurface;
                        fmp_output_object.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(value);
                    }
                }
                // プロジェクター補正情報だった場合
                else if (obj is ProjectorObject)
                {
                    // Projector objects use the history slot chosen by GeoSaveInIndex rather than
                    // slot 0. refreshSaveIn reloads through here when that slot changes.
                    ProjectorObject proj_object = (ProjectorObject)obj;
                    // GeoSaveInIndex must index an existing element of WarpHistoryList. A null
                    // element there is replaced with a new history.
                    if (proj_object.AdjustInfo.WarpHistoryList[proj_object.AdjustInfo.GeoSaveInIndex] == null)
                    {
                        proj_object.AdjustInfo.WarpHistoryList[proj_object.AdjustInfo.GeoSaveInIndex] = new AdjustHistory();
                    }

                    bool hit_flag = false;  // GEO補正情報有無

                    // 取得した履歴数分ループ
                    foreach (var history_value in proj_object.AdjustInfo.WarpHistoryList[proj_object.AdjustInfo.GeoSaveInIndex].AdjustDataList)
                    {
                        // 歪み補正処理の種類ごとに処理
                        if (history_value.AdjustDataType == AdjustDataTypes.CornerCurvedSurface)
                        {
                            value = (WarpAdjustData)history_value;
                            hit_flag = true;
                            break;
                        }
                    }

                    if (!hit_flag)
                    {
                        value.AdjustDataType = AdjustDataTypes.CornerCurvedSurface;
                        proj_object.AdjustInfo.WarpHistoryList[proj_object.AdjustInfo.GeoSaveInIndex].AdjustDataList.Add(value);
                    }
                }
            }
            return value;
        }
        #endregion 初期処理

        /// <summary>
        /// 4隅指定左上X位置更新メッセージ
        /// </summary>
        /// <param name="msg"></param>
        private void refresh4CornerLTH(TransferValueMessage<double> msg)
        {
            // Messages for other devices are ignored. An accepted value is shifted up by 0.01 and
            // rounded to one decimal with Math.Round's default to-even midpoint rule, so 3.18
            // becomes 3.19 and then 3.2. The assignment then goes through OnPropertyChanged like a
            // user edit.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            UpperLeftH = Math.Round(msg.TValue + 0.01, 1);
        }

        /// <summary>
        /// 4隅指定左上Y位置更新メッセージ
        /// </summary>
        /// <param name="msg"></param>
        private void refresh4CornerLTV(TransferValueMessage<double> msg)
        {
            // Same device filter and +0.01 one-decimal rounding as refresh4CornerLTH, for the
            // upper-left V offset.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            UpperLeftV = Math.Round(msg.TValue + 0.01, 1);
        }

        /// <summary>
        /// 4隅指定右上X位置更新メッセージ
        /// </summary>
        /// <param name="msg"></param>
        private void refresh4CornerRTH(TransferValueMessage<double> msg)
        {
            // Same filter and rounding as refresh4CornerLTH, for the upper-right H offset.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            UpperRightH = Math.Round(msg.TValue + 0.01, 1);
        }

        /// <summary>
        /// 4隅指定右上Y位置更新メッセージ
        /// </summary>
        /// <param name="msg"></param>
        private void refresh4CornerRTV(TransferValueMessage<double> msg)
        {
            // Same filter and rounding as refresh4CornerLTH, for the upper-right V offset.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            UpperRightV = Math.Round(msg.TValue + 0.01, 1);
        }

        /// <summary>
        /// 4隅指定左下X位置更新メッセージ
        /// </summary>
        /// <param name="msg"></param>
        private void refresh4CornerLBH(TransferValueMessage<double> msg)
        {
            // Same filter and rounding as refresh4CornerLTH, for the lower-left H offset.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            LowerLeftH = Math.Round(msg.TValue + 0.01, 1);
        }

        /// <summary>
        /// 4隅指定左下Y位置更新メッセージ
        /// </summary>
        /// <param name="msg"></param>
        private void refresh4CornerLBV(TransferValueMessage<double> msg)
        {
            // Same filter and rounding as refresh4CornerLTH, for the lower-left V offset.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            LowerLeftV = Math.Round(msg.TValue + 0.01, 1);
        }

        /// <summary>
        /// 4隅指定右下X位置更新メッセージ
        /// </summary>
        /// <param name="msg"></param>
        private void refresh4CornerRBH(TransferValueMessage<double> msg)
        {
            // Same filter and rounding as refresh4CornerLTH, for the lower-right H offset.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            LowerRightH = Math.Round(msg.TValue + 0.01, 1);
        }

        /// <summary>
        /// 4隅指定右下Y位置更新メッセージ
        /// </summary>
        /// <param name="msg"></param>
        private void refresh4CornerRBV(TransferValueMessage<double> msg)
        {
            // Same filter and rounding as refresh4CornerLTH, for the lower-right V offset.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            LowerRightV = Math.Round(msg.TValue + 0.01, 1);
        }

        /// <summary>
        /// 4隅指定直線性横更新メッセージ
        /// </summary>
        /// <param name="msg"></param>
        private void refresh4CornerLinearityH(TransferValueMessage<int> msg)
        {
            // Linearity values from messages are assigned as sent, without clamping. A change
            // re-enters OnPropertyChanged, which calls SetLinearity and records a snapshot.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            LinearityH = msg.TValue;
        }

        /// <summary>
        /// 4隅指定直線性縦更新メッセージ
        /// </summary>
        /// <param name="msg"></param>
        private void refresh4CornerLinearityV(TransferValueMessage<int> msg)
        {
            // Same as refresh4CornerLinearityH, for the vertical linearity.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            LinearityV = msg.TValue;
        }

        /// <summary>
        /// Pincushion messages use the same device filter and assign the value as sent. Through
        /// OnPropertyChanged, this resends all corner data and may recompute automatic linearity.
        /// </summary>
        private void refresh4CornerPincushionU(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            PincushionU = msg.TValue;
        }

        private void refresh4CornerPincushionD(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            PincushionD = msg.TValue;
        }

        private void refresh4CornerPincushionL(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            PincushionL = msg.TValue;
        }

        private void refresh4CornerPincushionR(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            PincushionR = msg.TValue;
        }

        /// <summary>
        /// キーストン角度垂直更新メッセージ
        /// </summary>
        /// <param name="msg"></param>
        private void refreshKeyStoneVK(TransferValueMessage<double> msg)
        {
            // The angle is assigned unrounded; OnPropertyChanged rounds it to one decimal before
            // sending it to the panel.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            KeystoneVK = (double)msg.TValue;
        }

        /// <summary>
        /// キーストン角度水平更新メッセージ
        /// </summary>
        /// <param name="msg"></param>
        private void refreshKeyStoneHK(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            KeystoneHK = (double)msg.TValue;
        }

        /// <summary>
        /// キーストンシフト垂直更新メッセージ
        /// </summary>
        /// <param name="msg"></param>
        private void refreshKeyStoneVB(TransferValueMessage<double> msg)
        {
            // Shift values are assigned and forwarded without any rounding.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            KeystoneVB = (double)msg.TValue;
        }

        /// <summary>
        /// キーストンシフト水平更新メッセージ
        /// </summary>
        /// <param name="msg"></param>
        private void refreshKeyStoneHB(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            KeystoneHB = (double)msg.TValue;
        }
        /// <summary>
        /// Rotation messages only reach the panel through OnPropertyChanged and create no undo
        /// entry.
        /// </summary>
        private void refresh4CornerRotation(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            Rotation4Corner = (double)msg.TValue;
        }

        private void refreshKeyStoneRotation(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            RotationKeystone = (double)msg.TValue;
        }

        /// <summary>
        /// 4隅指定調整画像縮小更新メッセージ
        /// </summary>
        /// <param name="msg"></param>
        private void refresh4CornerAutoReduce(TransferValueMessage<bool> msg)
        {
            // Auto-reduce messages resend the active mode's data through OnPropertyChanged,
            // whichever flag is changed.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            Is4CornerAutoReduce = msg.TValue;
        }

        private void refreshKeyStoneAutoReduce(TransferValueMessage<bool> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            IsKeyStoneAutoReduce = msg.TValue;
        }

        /// <summary>
        /// The enable flag is taken from the message as is, after the same device filter.
        /// </summary>
        private void refreshEnable(TransferValueMessage<bool> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            IsEnable = msg.TValue;
        }

        // 退避先更新
        private void refreshSaveIn(TransferValueMessage<int> msg)
        {
            // The int payload is not read. The message only signals that the save slot changed, so
            // the data is reloaded from the new slot and the whole state is resent to the panel,
            // in that order.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            SetProjectId();

            // 再計算
            RecalcByBasicAdjustParam();
        }

        /// <summary>
        /// 縦横比変更更新メッセージ
        /// </summary>
        /// <param name="msg"></param>
        private void refreshAspectRatio(TransferValueMessage<int> msg)
        {
            // Resets every stored setting except IsKeystoneChecked and AutoAdjustFlg to 0, and
            // LensThrowRatio to 2. The payload is not read. These assignments run outside
            // _isInitial, so each one that changes a value is forwarded and recorded separately.
            // With automatic mode on, zeroing corners recomputes linearity along the way, and the
            // later LinearityH and LinearityV assignments then set it back to 0.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            UpperLeftH = 0;
            UpperLeftV = 0;
            UpperRightH = 0;
            UpperRightV = 0;
            LowerLeftH = 0;
            LowerLeftV = 0;
            LowerRightH = 0;
            LowerRightV = 0;
            PincushionU = 0;
            PincushionD = 0;
            PincushionL = 0;
            PincushionR = 0;
            LinearityH = 0;
            LinearityV = 0;
            KeystoneVK = 0;
            KeystoneHK = 0;
            KeystoneHB = 0;
            KeystoneVB = 0;
            LensThrowRatio = 2;
        }

        /// <summary>
        /// プロパティ履歴作成
        /// </summary>
        /// <param name="propertyName">プロパティ名</param>
        /// <param name="oldValue">旧データ(オブジェクト)</param>
        /// <param name="newVlaue">新データ(オブジェクト)</param>
        /// <returns>プロパティ履歴情報</returns>
        private UndoPropertyValue CreateUndoPropertyHistory(string propertyName, object oldValue, object newVlaue)
        {
            // Chooses the storage slot from the runtime type of oldValue and casts newVlaue to
            // that same type, so both arguments must be boxed as the same type; an int old value
            // with a double new value throws InvalidCastException. For types other than int, bool,
            // double and string, neither side is set.
            UndoPropertyValue value = new UndoPropertyValue();

            value.OwnerUIParts = this;
            value.PropertyName = propertyName;
            if (oldValue is int)
            {
                value.OldValue.IntValue = (int)oldValue;
                value.NewValue.IntValue = (int)newVlaue;
            }
            else if (oldValue is bool)
            {
                value.OldValue.BoolValue = (bool)oldValue;
                value.NewValue.BoolValue = (bool)newVlaue;
            }
            else if (oldValue is double)
            {
                value.OldValue.DoubleValue = (double)oldValue;
                value.NewValue.DoubleValue = (double)newVlaue;
            }
            else if (oldValue is string)
            {
                value.OldValue.StringValue = oldValue as string;
                value.NewValue.StringValue = newVlaue as string;
            }

            return value;
        }

        /// <summary>
        /// プロパティ履歴作成
        /// </summary>
        /// <param name="propertyValue">プロパティ履歴情報</param>
        /// <param name="newVlaue">新データ(オブジェクト)</param>
        private int UpdateNewPropertyHistory(UndoPropertyValue propertyValue, object newVlaue)
        {
            // Fills in the new side of a pending entry. It returns -1 when the new side equals the
            // old side and 0 otherwise, and SliderMouseUp records the entry only on 0. A
            // pincushion slider pressed at 5 and released at 5 returns -1 and leaves no undo step.
            // An unmatched type sets nothing and returns 0.
            if (newVlaue is int)
            {
                propertyValue.NewValue.IntValue = (int)newVlaue;
                if (propertyValue.NewValue.IntValue == propertyValue.OldValue.IntValue)
                {
                    return -1;
                }
            }
            else if (newVlaue is bool)
            {
                propertyValue.NewValue.BoolValue = (bool)newVlaue;
                if (propertyValue.NewValue.BoolValue == propertyValue.OldValue.BoolValue)
                {
                    return -1;
                }
            }
            else if (newVlaue is double)
            {
                propertyValue.NewValue.DoubleValue = (double)newVlaue;
                if (propertyValue.NewValue.DoubleValue == propertyValue.OldValue.DoubleValue)
                {
                    return -1;
                }
            }
            else if (newVlaue is string)
            {
                propertyValue.NewValue.StringValue = newVlaue as string;
                if (propertyValue.NewValue.StringValue == propertyValue.OldValue.StringValue)
                {
                    return -1;
                }
            }

            return 0;
        }


        /// <summary>
        /// 元に戻すやり直しの通知.
        /// </summary>
        /// <param name="message">元戻し情報</param>
        /// <returns>>0:UIの更新を行う(OnActivatedを呼び出す).
        ///          0:UIの更新を行わない</returns>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // 元戻し情報の所有が本UIでない場合
            if (message.OwnerUIParts != this)
            {
                // Returning 0 requests no UI refresh for history owned by other view models.
                return 0;
            }

            // Only property-value lists are replayed. Any other owned history type falls through
            // to the final return.
            if (message is UndoPropertyValueList)
            {
                var history = message as UndoPropertyValueList;

                try
                {
                    // A null history is logged through LogUtils, and the callback returns 0
                    // without touching any property.
                    DebugInfo.GetLocation();
                    if (history == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return 0;
                }

                // Undo applies each entry's old value, and any other DataType applies the new
                // value. Each assignment goes through the generated setter, so a value that
                // actually changes runs OnPropertyChanged and is forwarded to the panel and copied
                // into _data. IsKeystoneChecked comes first in snapshots, so the mode is restored
                // before that mode's settings.
                foreach (var value in history.PropertyValues)
                {
                    switch (value.PropertyName)
                    {
                        case "IsKeystoneChecked":
                            if (history.DataType == HistoryType.Undo)
                            {
                                IsKeystoneChecked = value.OldValue.BoolValue;
                            }
                            else
                            {
                                IsKeystoneChecked = value.NewValue.BoolValue;
                            }
                            break;
                        case "UpperLeftH":
                            if (history.DataType == HistoryType.Undo)
                            {
                                UpperLeftH = value.OldValue.DoubleValue;
                            }
                            else
                            {
                                UpperLeftH = value.NewValue.DoubleValue;
                            }
                            break;
                        case "UpperLeftV":
                            if (history.DataType == HistoryType.Undo)
                            {
                                UpperLeftV = value.OldValue.DoubleValue;
                            }
                            else
                            {
                                UpperLeftV = value.NewValue.DoubleValue;
                            }
                            break;
                        case "UpperRightH":
                            if (history.DataType == HistoryType.Undo)
                            {
                                UpperRightH = value.OldValue.DoubleValue;
                            }
                            else
                            {
                                UpperRightH = value.NewValue.DoubleValue;
                            }
                            break;
                        case "UpperRightV":
                            if (history.DataType == HistoryType.Undo)
                            {
                                UpperRightV = value.OldValue.DoubleValue;
                            }
                            else
                            {
                                UpperRightV = value.NewValue.DoubleValue;
                            }
                            break;
                        case "LowerLeftH":
                            if (history.DataType == HistoryType.Undo)
                            {
                                LowerLeftH = value.OldValue.DoubleValue;
                            }
                            else
                            {
                                LowerLeftH = value.NewValue.DoubleValue;
                            }
                            break;
                        case "LowerLeftV":
                            if (history.DataType == HistoryType.Undo)
                            {
                                LowerLeftV = value.OldValue.DoubleValue;
                            }
                            else
                            {
                                LowerLeftV = value.NewValue.DoubleValue;
                            }
                            break;
                        case "LowerRightH":
                            if (history.DataType == HistoryType.Undo)
                            {
                                LowerRightH = value.OldValue.DoubleValue;
                            }
                            else
                            {
                                LowerRightH = value.NewValue.DoubleValue;
                            }
                            break;
                        case "LowerRightV":
                            if (history.DataType == HistoryType.Undo)
                            {
                                LowerRightV = value.OldValue.DoubleValue;
                            }
                            else
                            {
                                LowerRightV = value.NewValue.DoubleValue;
                            }
                            break;
                        case "PincushionU":
                            if (history.DataType == HistoryType.Undo)
                            {
                                PincushionU = value.OldValue.IntValue;
                            }
                            else
                            {
                                PincushionU = value.NewValue.IntValue;
                            }
                            break;
                        case "PincushionD":
                            if (history.DataType == HistoryType.Undo)
                            {
                                PincushionD = value.OldValue.IntValue;
                            }
                            else
                            {
                                PincushionD = value.NewValue.IntValue;
                            }
                            break;
                        case "PincushionL":
                            if (history.DataType == HistoryType.Undo)
                            {
                                PincushionL = value.OldValue.IntValue;
                            }
                            else
                            {
                                PincushionL = value.NewValue.IntValue;
                            }
                            break;
                        case "PincushionR":
                            if (history.DataType == HistoryType.Undo)
                            {
                                PincushionR = value.OldValue.IntValue;
                            }
                            else
                            {
                                PincushionR = value.NewValue.IntValue;
                            }
                            break;
                        case "LinearityH":
                            if (history.DataType == HistoryType.Undo)
                            {
                                LinearityH = value.OldValue.IntValue;
                            }
                            else
                            {
                                LinearityH = value.NewValue.IntValue;
                            }
                            break;
                        case "LinearityV":
                            if (history.DataType == HistoryType.Undo)
                            {
                                LinearityV = value.OldValue.IntValue;
                            }
                            else
                            {
                                LinearityV = value.NewValue.IntValue;
                            }
                            break;
                        case "AutoAdjustFlg":
                            if (history.DataType == HistoryType.Undo)
                            {
                                AutoAdjustFlg = value.OldValue.BoolValue;
                            }
                            else
                            {
                                AutoAdjustFlg = value.NewValue.BoolValue;
                            }
                            break;
                        case "KeystoneVK":
                            if (history.DataType == HistoryType.Undo)
                            {
                                KeystoneVK = value.OldValue.DoubleValue;
                            }
                            else
                            {
                                KeystoneVK = value.NewValue.DoubleValue;
                            }
                            break;
                        case "KeystoneHK":
                            if (history.DataType == HistoryType.Undo)
                            {
                                KeystoneHK = value.OldValue.DoubleValue;
                            }
                            else
                            {
                                KeystoneHK = value.NewValue.DoubleValue;
                            }
                            break;
                        case "KeystoneHB":
                            if (history.DataType == HistoryType.Undo)
                            {
                                KeystoneHB = value.OldValue.DoubleValue;
                            }
                            else
                            {
                                KeystoneHB = value.NewValue.DoubleValue;
                            }
                            break;
                        case "KeystoneVB":
                            if (history.DataType == HistoryType.Undo)
                            {
                                KeystoneVB = value.OldValue.DoubleValue;
                            }
                            else
                            {
                                KeystoneVB = value.NewValue.DoubleValue;
                            }
                            break;
                        case "LensThrowRatio":
                            if (history.DataType == HistoryType.Undo)
                            {
                                LensThrowRatio = value.OldValue.DoubleValue;
                            }
                            else
                            {
                                LensThrowRatio = value.NewValue.DoubleValue;
                            }
                            break;
                    }
                }
            }

            // Returns 1 for every owned message, including non-list types, to request a UI
            // refresh.
            return 1;
        }

        [RelayCommand]
        private void SliderMouseDown(string sliderType)
        {
            // Starts a drag by locking UndoUtils, which SliderMouseUp unlocks. It captures an
            // entry whose old value is _data's value at press time and whose new value is the
            // current property. Names other than the linearity, pincushion and keystone sliders
            // leave the pending field unchanged.
            UndoUtils.Lock();
            if (sliderType == "LinearityV")
            {
                sliderUndoPropertyValue = CreateUndoPropertyHistory("LinearityV", (int)_data.LinearityV, LinearityV);
            }
            else if (sliderType == "LinearityH")
            {
                sliderUndoPropertyValue = CreateUndoPropertyHistory("LinearityH", (int)_data.LinearityH, LinearityH);
            }
            else if (sliderType == "PincushionU")
            {
                sliderUndoPropertyValue = CreateUndoPropertyHistory("PincushionU", (int)_data.PincushionU, PincushionU);
            }
            else if (sliderType == "PincushionD")
            {
                sliderUndoPropertyValue = CreateUndoPropertyHistory("PincushionD", (int)_data.PincushionD, PincushionD);
            }
            else if (sliderType == "PincushionL")
            {
                sliderUndoPropertyValue = CreateUndoPropertyHistory("PincushionL", (int)_data.PincushionL, PincushionL);
            }
            else if (sliderType == "PincushionR")
            {
                sliderUndoPropertyValue = CreateUndoPropertyHistory("PincushionR", (int)_data.PincushionR, PincushionR);
            }
            else if (sliderType == "KeystoneVK")
            {
                sliderUndoPropertyValue = CreateUndoPropertyHistory("KeystoneVK", _data.KeyStoneRotationX, KeystoneVK);
            }
            else if (sliderType == "KeystoneHK")
            {
                sliderUndoPropertyValue = CreateUndoPropertyHistory("KeystoneHK", _data.KeyStoneRotationY, KeystoneHK);
            }
            else if (sliderType == "KeystoneVB")
            {
                sliderUndoPropertyValue = CreateUndoPropertyHistory("KeystoneVB", _data.KeyStoneShiftY, KeystoneVB);
            }
            else if (sliderType == "KeystoneHB")
            {
                sliderUndoPropertyValue = CreateUndoPropertyHistory("KeystoneHB", _data.KeyStoneShiftX, KeystoneHB);
            }
        }

        [RelayCommand]
        private void SliderMouseUp(string sliderType)
        {
            // Without a pending entry from a press, the release does nothing.
            if (sliderUndoPropertyValue == null)
            {
                return;
            }
            int resultValue = 0;

            // Reverses the Lock from SliderMouseDown before the entry is added below.
            UndoUtils.UnLock();

            if (sliderType == "LinearityV")
            {
                resultValue = UpdateNewPropertyHistory(sliderUndoPropertyValue, LinearityV);
            }
            else if (sliderType == "LinearityH")
            {
                resultValue = UpdateNewPropertyHistory(sliderUndoPropertyValue, LinearityH);
            }
            else if (sliderType == "PincushionU")
            {
                resultValue = UpdateNewPropertyHistory(sliderUndoPropertyValue, PincushionU);
            }
            else if (sliderType == "PincushionD")
            {
                resultValue = UpdateNewPropertyHistory(sliderUndoPropertyValue, PincushionD);
            }
            else if (sliderType == "PincushionL")
            {
                resultValue = UpdateNewPropertyHistory(sliderUndoPropertyValue, PincushionL);
            }
            else if (sliderType == "PincushionR")
            {
                resultValue = UpdateNewPropertyHistory(sliderUndoPropertyValue, PincushionR);
            }
            else if (sliderType == "KeystoneVK")
            {
                resultValue = UpdateNewPropertyHistory(sliderUndoPropertyValue, KeystoneVK);
            }
            else if (sliderType == "KeystoneHK")
            {
                resultValue = UpdateNewPropertyHistory(sliderUndoPropertyValue, KeystoneHK);
            }
            else if (sliderType == "KeystoneVB")
            {
                resultValue = UpdateNewPropertyHistory(sliderUndoPropertyValue, KeystoneVB);
            }
            else if (sliderType == "KeystoneHB")
            {
                resultValue = UpdateNewPropertyHistory(sliderUndoPropertyValue, KeystoneHB);
            }

            // One entry per drag holds the value at press and the value at release. For example,
            // LinearityV pressed at 0 and released at 12 records 0 to 12.
            if (resultValue == 0)
            {
                UndoUtils.Add(new UndoPropertyValueList()
                {
                    PropertyValues = { sliderUndoPropertyValue },
                    OwnerUIParts = this
                });
            }
            // Cleared so that a later release with no matching press is ignored.
            sliderUndoPropertyValue = null;
        }

        /// <summary>
        /// Registers one handler per message token with the weak-reference messenger. Each handler
        /// forwards to its refresh method, which applies the device filter. Payloads are bool for
        /// enable and auto-reduce, int for linearity, pincushion, save slot and aspect ratio, and
        /// double for corners, keystone values and rotations.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            WeakReferenceMessenger.Default.Register<TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoEnable, (o, m) =>
            {
                refreshEnable(m);
            });

            // 4隅指定左上X位置更新メッセージ
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerLTH, (o, m) =>
            {
                refresh4CornerLTH(m);
            });

            // 4隅指定左上Y位置更新メッセージ
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerLTV, (o, m) =>
            {
                refresh4CornerLTV(m);
            });

            // 4隅指定右上X位置更新メッセージ
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRTH, (o, m) =>
            {
                refresh4CornerRTH(m);
            });

            // 4隅指定右上Y位置更新メッセージ
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRTV, (o, m) =>
            {
                refresh4CornerRTV(m);
            });

            // 4隅指定左下X位置更新メッセージ
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerLBH, (o, m) =>
            {
                refresh4CornerLBH(m);
            });

            // 4隅指定左下Y位置更新メッセージ
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerLBV, (o, m) =>
            {
                refresh4CornerLBV(m);
            });

            // 4隅指定右下X位置更新メッセージ
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRBH, (o, m) =>
            {
                refresh4CornerRBH(m);
            });

            // 4隅指定右下Y位置更新メッセージ
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRBV, (o, m) =>
            {
                refresh4CornerRBV(m);
            });

            // 4隅指定直線性横更新メッセージ
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeo4CornerLinearityH, (o, m) =>
            {
                refresh4CornerLinearityH(m);
            });

            // 4隅指定直線性縦更新メッセージ
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeo4CornerLinearityV, (o, m) =>
            {
                refresh4CornerLinearityV(m);
            });

            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeo4CornerPincushionU, (o, m) =>
            {
                refresh4CornerPincushionU(m);
            });

            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeo4CornerPincushionD, (o, m) =>
            {
                refresh4CornerPincushionD(m);
            });

            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeo4CornerPincushionL, (o, m) =>
            {
                refresh4CornerPincushionL(m);
            });

            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeo4CornerPincushionR, (o, m) =>
            {
                refresh4CornerPincushionR(m);
            });

            // キーストン角度垂直更新メッセージ
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneVK, (o, m) =>
            {
                refreshKeyStoneVK(m);
            });

            // キーストン角度水平更新メッセージ
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneHK, (o, m) =>
            {
                refreshKeyStoneHK(m);
            });

            // キーストンシフト垂直更新メッセージ
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneVB, (o, m) =>
            {
                refreshKeyStoneVB(m);
            });

            // キーストンシフト水平更新メッセージ
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneHB, (o, m) =>
            {
                refreshKeyStoneHB(m);
            });

            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRotation, (o, m) =>
            {
                refresh4CornerRotation(m);
            });

            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneRotation, (o, m) =>
            {
                refreshKeyStoneRotation(m);
            });

            // 4隅指定調整画像縮小更新メッセージ
            WeakReferenceMessenger.Default.Register<TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeo4CornerAutoReduce, (o, m) =>
            {
                refresh4CornerAutoReduce(m);
            });

            WeakReferenceMessenger.Default.Register<TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoKeyStoneAutoReduce, (o, m) =>
            {
                refreshKeyStoneAutoReduce(m);
            });

            // 退避先更新
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.RefreshProjectorGeoSaveIn, (o, m) =>
            {
                refreshSaveIn(m);
            });

            // 縦横比更新
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.RefreshProjectorGeoAspectRatio, (o, m) =>
            {
                refreshAspectRatio(m);
            });
        }

        /// <summary>
        /// Unregisters handlers by message type and token when the recipient is deactivated.
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            // メッセージ解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoEnable);

            // 4隅指定左上X位置更新メッセージ解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerLTH);

            // 4隅指定左上Y位置更新メッセージ解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerLTV);

            // 4隅指定右上X位置更新メッセージ解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRTH);

            // 4隅指定右上Y位置更新メッセージ解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRTV);

            // 4隅指定左下X位置更新メッセージ解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerLBH);

            // 4隅指定左下Y位置更新メッセージ解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerLBV);

            // 4隅指定右下X位置更新メッセージ解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRBH);

            // 4隅指定右下Y位置更新メッセージ解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRBV);

            // 4隅指定直線性横更新メッセージ解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeo4CornerLinearityH);

            // 4隅指定直線性縦更新メッセージ解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeo4CornerLinearityV);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeo4CornerPincushionU);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeo4CornerPincushionD);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeo4CornerPincushionL);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeo4CornerPincushionR);

            // キーストン角度垂直更新メッセージ解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneVK);

            // キーストン角度水平更新メッセージ解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneHK);

            // キーストンシフト垂直更新メッセージ解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneVB);

            // キーストンシフト水平更新メッセージ解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneHB);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRotation);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneRotation);

            // 4隅指定調整画像縮小更新メッセージ解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerAutoReduce);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneAutoReduce);

            // 退避先更新メッセージ解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshProjectorGeoSaveIn);

            // 縦横比更新解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshProjectorGeoAspectRatio);
        }
    }
}
