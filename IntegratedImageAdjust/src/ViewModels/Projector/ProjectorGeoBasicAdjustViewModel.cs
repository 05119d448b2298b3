/*
 * Edits the geometric warp settings of one projector or FMP output: four corner offsets,
 * pincushion, linearity, keystone angles, shifts, throw ratio and rotation. SetProjectId loads the
 * stored WarpAdjustData through MasterDataManager into the bound properties, and
 * RecalcByBasicAdjustParam then pushes every value to the ProjectorGeoAdjustGridPanel service.
 * After loading, a property change goes through OnPropertyChanged: it forwards the value to the
 * panel and records one undo entry holding old and new values. It then copies the new values back
 * into _data, so _data always holds the last committed state. Messenger handlers and the undo
 * callback change values only through the same properties, so they take that same path.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views;
using LorviZa.Views.Pages.Projector;
using System.ComponentModel;
using System;
using System.Linq;

namespace LorviZa.ViewModels.Projector
{
    public partial class ProjectorGeoBasicAdjustViewModel : Common.BasePageViewModel
    {
        #region プロパティ定義
        /// <summary>
        /// Chooses between keystone mode (true) and four-corner mode (false). OnPropertyChanged and
        /// RecalcByBasicAdjustParam keep Is4CornerShow equal to its negation and IsKeystoneShow
        /// equal to it. It is saved to _data.IsKyeStone.
        /// </summary>
        [ObservableProperty]
        private bool _isKeystoneChecked = true;

        /// <summary>
        /// Visibility flags for the two editing groups. SetProjectId turns both on while it loads.
        /// RecalcByBasicAdjustParam, and any later change of IsKeystoneChecked, leave exactly one
        /// of them true.
        /// </summary>
        [ObservableProperty]
        private bool _is4CornerShow = true;

        [ObservableProperty]
        private bool _isKeystoneShow = true;

        /// <summary>
        /// Limits for the corner inputs, set in RecalcByBasicAdjustParam from the panel's
        /// resolution height. CornerMin is always the negative of CornerMax.
        /// </summary>
        [ObservableProperty]
        private int _cornerMax;

        [ObservableProperty]
        private int _cornerMin;

        /// <summary>
        /// Corner offsets in the same units as the panel resolution. Update4cornerLinearityAuto
        /// adds Width to the right corners' H and Height to the lower corners' V to get absolute
        /// positions. Values coming in by message are rounded to one decimal place.
        /// </summary>
        [ObservableProperty]
        private double _upperLeftH;

        [ObservableProperty]
        private double _upperLeftV;

        [ObservableProperty]
        private double _upperRightH;

        [ObservableProperty]
        private double _upperRightV;

        /// <summary>
        /// Lower corners are stored in _data under the FourCornerBL_* and FourCornerBR_* names.
        /// </summary>
        [ObservableProperty]
        private double _lowerLeftH;

        [ObservableProperty]
        private double _lowerLeftV;

        [ObservableProperty]
        private double _lowerRightH;

        [ObservableProperty]
        private double _lowerRightV;

        /// <summary>
        /// When true, every corner or pincushion edit recalculates LinearityH and LinearityV from
        /// the corner geometry, overwriting any hand-set linearity. It is saved as
        /// _data.LinearityAuto.
        /// </summary>
        [ObservableProperty]
        private bool _autoAdjustFlg;

        /// <summary>
        /// Linearity values go to the panel through SetLinearity, vertical first. When
        /// CalcLinearity produces them they lie within -127 to 127.
        /// </summary>
        [ObservableProperty]
        private int _linearityV;

        [ObservableProperty]
        private int _linearityH;

        /// <summary>
        /// Pincushion amounts, held as ints here. The stored _data values are cast to int when they
        /// are loaded, when undo entries are built and when a slider is pressed.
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
        /// Lens throw ratio, saved as _data.KeyStoneDistance. OnPropertyChanged rounds it to one
        /// decimal place, and an aspect-ratio message resets it to this same default of 2.
        /// </summary>
        [ObservableProperty]
        private double _lensThrowRatio = 2.0;

        /// <summary>
        /// Keystone angles and shifts. KeystoneVK is stored as KeyStoneRotationX, KeystoneHK as
        /// KeyStoneRotationY, KeystoneHB as KeyStoneShiftX and KeystoneVB as KeyStoneShiftY.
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
        /// Set only by the RefreshProjectorGeoEnable message. Nothing else in this class reads or
        /// writes it.
        /// </summary>
        [ObservableProperty]
        private bool _isEnable;

        /// <summary>
        /// Auto-reduce flags are passed to the panel with the corner and keystone calls. They are
        /// loaded from _data but are neither written back to _data nor recorded for undo here.
        /// </summary>
        [ObservableProperty]
        private bool _is4CornerAutoReduce;

        [ObservableProperty]
        private bool _isKeyStoneAutoReduce;

        /// <summary>
        /// Rotation values are loaded from _data and sent to the panel. Like the auto-reduce flags,
        /// they are not copied back to _data and not recorded for undo.
        /// </summary>
        [ObservableProperty]
        private double _rotation4Corner;

        [ObservableProperty]
        private double _rotationKeystone;

        /// <summary>
        /// A value that carries no meaning of its own. The corner reset methods raise it by
        /// 0.0000001 so that a change notification named CornerResetFlag is always raised, even
        /// when the zeroed corner was already zero.
        /// </summary>
        [ObservableProperty]
        private double _cornerResetFlag;
        #endregion

        #region 変数定義
        /// <summary>
        /// Panel resolution captured by RecalcByBasicAdjustParam. Update4cornerLinearityAuto and
        /// CornerMax depend on it, so they only see a real size after that method has run with the
        /// panel available.
        /// </summary>
        private Model.Resolution _resolutionInfo = new Model.Resolution();
        /// <summary>
        /// Last committed warp data: the object found in, or just added to, the model's history
        /// list by GetGeoWarpAdjData. Undo entries take their old values from it, and
        /// OnPropertyChanged overwrites it after each recorded change.
        /// </summary>
        private Model.WarpAdjustData _data = new Model.WarpAdjustData();
        /// <summary>
        /// While true, OnPropertyChanged returns at once. This lets bulk loads and two-coordinate
        /// resets change properties without touching the panel, the undo stack or _data.
        /// </summary>
        private bool _isInitial;
        /// <summary>
        /// Device id used to look up the model object and to filter messages. It keeps its previous
        /// value when no new id is available.
        /// </summary>
        private string _projectId = "";
        #endregion

        #region 処理
        public ProjectorGeoBasicAdjustViewModel()
            : base()
        {
            // Setting IsActive on an ObservableRecipient calls OnActivated, which registers every
            // message handler below as soon as the view model is constructed.
            IsActive = true;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Each registration pairs a message token with one refresh handler. Every handler
            // first checks Utilities.IsCurrentObject against _projectId, so messages aimed at
            // another device are dropped.
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<bool>, string>(this, Messager.MessageToken.RefreshProjectorGeoEnable, (o, m) =>
            {
                this.refreshEnable(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerLTH, (o, m) =>
            {
                this.refresh4CornerLTH(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerLTV, (o, m) =>
            {
                this.refresh4CornerLTV(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerRTH, (o, m) =>
            {
                this.refresh4CornerRTH(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerRTV, (o, m) =>
            {
                this.refresh4CornerRTV(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerLBH, (o, m) =>
            {
                this.refresh4CornerLBH(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerLBV, (o, m) =>
            {
                this.refresh4CornerLBV(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerRBH, (o, m) =>
            {
                this.refresh4CornerRBH(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerRBV, (o, m) =>
            {
                this.refresh4CornerRBV(m);
            });
            // Linearity and pincushion values arrive as int messages. Corner, keystone and
            // rotation values arrive as double messages.
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerLinearityH, (o, m) =>
            {
                this.refresh4CornerLinearityH(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerLinearityV, (o, m) =>
            {
                this.refresh4CornerLinearityV(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerPincushionU, (o, m) =>
            {
                this.refresh4CornerPincushionU(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerPincushionD, (o, m) =>
            {
                this.refresh4CornerPincushionD(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerPincushionL, (o, m) =>
            {
                this.refresh4CornerPincushionL(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerPincushionR, (o, m) =>
            {
                this.refresh4CornerPincushionR(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeoKeyStoneVK, (o, m) =>
            {
                this.refreshKeyStoneVK(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeoKeyStoneHK, (o, m) =>
            {
                this.refreshKeyStoneHK(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeoKeyStoneVB, (o, m) =>
            {
                this.refreshKeyStoneVB(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeoKeyStoneHB, (o, m) =>
            {
                this.refreshKeyStoneHB(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerRotation, (o, m) =>
            {
                this.refresh4CornerRotation(m);
            });
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeoKeyStoneRotation, (o, m) =>
            {
                this.refreshKeyStoneRotation(m);
            });
            // The auto-reduce flags arrive as bool messages and are handled like the other refresh
            // messages.
            WeakReferenceMessenger.Default.Register<LorviZa.ViewModels.Messager.TransferValueMessage<bool>, string>(this, LorviZa.ViewModels.Messager.MessageToken.RefreshFmpGeo4CornerAutoReduce, (o, m) =>
            {
                this.refresh4CornerAutoReduce(m);
            });
            WeakReferenceMessenger.Default.Register<LorviZa.ViewModels.Messager.TransferValueMessage<bool>, string>(this, LorviZa.ViewModels.Messager.MessageToken.RefreshFmpGeoKeyStoneAutoReduce, (o, m) =>
            {
                this.refreshKeyStoneAutoReduce(m);
            });
            // A change of save slot reloads all values from the model and pushes them to the panel
            // again.
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.RefreshProjectorGeoSaveIn, (o, m) =>
            {
                this.refreshSaveIn(m);
            });

            // An aspect-ratio change resets most geometry to defaults; refreshAspectRatio lists
            // exactly which.
            WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.RefreshProjectorGeoAspectRatio, (o, m) =>
            {
                this.refreshAspectRatio(m);
            });

            // The reload message's string payload is ignored. It reuses the save-slot path and
            // passes a value of 0, which refreshSaveIn never reads.
            WeakReferenceMessenger.Default.Register<string, string>(this, Messager.MessageToken.ProjectorGeoReload, (o, m) =>
            {
                this.refreshSaveIn(new Messager.TransferValueMessage<int>(0));
            });
        }
        /// <summary>
        /// Removes the registrations by message type and token, so no handler runs on this instance
        /// after deactivation.
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<bool>, string>(this, Messager.MessageToken.RefreshProjectorGeoEnable);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerLTH);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerLTV);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerRTH);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerRTV);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerLBH);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerLBV);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerRBH);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerRBV);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerLinearityH);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerLinearityV);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerPincushionU);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerPincushionD);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerPincushionL);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerPincushionR);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeoKeyStoneVK);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeoKeyStoneHK);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeoKeyStoneVB);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeoKeyStoneHB);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerRotation);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeoKeyStoneRotation);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeo4CornerAutoReduce);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double>, string>(this, Messager.MessageToken.RefreshFmpGeoKeyStoneAutoReduce);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.RefreshProjectorGeoSaveIn);
            WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<int>, string>(this, Messager.MessageToken.RefreshProjectorGeoAspectRatio);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, Messager.MessageToken.ProjectorGeoReload);
        }

        /// <summary>
        /// Loads the stored warp data for the device shown in the right floating window and copies
        /// it into the bound properties without raising any edit handling.
        /// </summary>
        public void SetProjectId()
        {
            var rightWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
            var projectId = string.Empty;
            if (rightWindowViewModel != null)
            {
                // An empty ShowDeviceId, or no RightFloatingWindowViewModel service, leaves
                // _projectId unchanged, so the previously selected device is reloaded.
                projectId = rightWindowViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(projectId))
                {
                    _projectId = projectId;
                }
            }
            // Replaces _data with the model's object. From here on, committed edits are written
            // into the model's history entry.
            _data = GetGeoWarpAdjData();

            // Suppresses OnPropertyChanged for the whole copy, so loading creates no undo entries
            // and sends nothing to the panel.
            _isInitial = true;
            Is4CornerShow = true;
            IsKeystoneShow = true;

            // The property-to-field mapping used here must match the one used when writing back in
            // OnPropertyChanged and in the undo snapshots.
            IsKeystoneChecked = _data.IsKyeStone;
            UpperLeftH = _data.FourCornerUL_H;
            UpperLeftV = _data.FourCornerUL_V;
            UpperRightH = _data.FourCornerUR_H;
            UpperRightV = _data.FourCornerUR_V;
            LowerLeftH = _data.FourCornerBL_H;
            LowerLeftV = _data.FourCornerBL_V;
            LowerRightH = _data.FourCornerBR_H;
            LowerRightV = _data.FourCornerBR_V;
            // Pincushion and linearity fields are cast to int, which truncates any fractional
            // part.
            PincushionU = (int)_data.PincushionU;
            PincushionD = (int)_data.PincushionD;
            PincushionL = (int)_data.PincushionL;
            PincushionR = (int)_data.PincushionR;
            LinearityH = (int)_data.LinearityH;
            LinearityV = (int)_data.LinearityV;
            AutoAdjustFlg = _data.LinearityAuto;
            // The keystone fields cross names: VK comes from RotationX, HK from RotationY, HB from
            // ShiftX and VB from ShiftY.
            KeystoneVK = _data.KeyStoneRotationX;
            KeystoneHK = _data.KeyStoneRotationY;
            KeystoneHB = _data.KeyStoneShiftX;
            KeystoneVB = _data.KeyStoneShiftY;
            LensThrowRatio = _data.KeyStoneDistance;
            RotationKeystone = _data.KeyStoneRotation;
            IsKeyStoneAutoReduce = _data.KeyStoneRotationAuto;
            Rotation4Corner = _data.FourCornerRotation;
            Is4CornerAutoReduce = _data.FourCornerRotationAuto;
            // Turned off again only after every property is set. A change made after this line
            // would be handled as a user edit.
            _isInitial = false;
        }

        /// <summary>
        /// Reloads the stored values, sets which group is visible, and sends the complete geometry
        /// to the panel. Use it whenever the device, save slot or panel may have changed.
        /// </summary>
        public void RecalcByBasicAdjustParam()
        {
            // The reload runs with _isInitial set, so the panel receives the values only through
            // the explicit calls below.
            SetProjectId();

            Is4CornerShow = !IsKeystoneChecked;
            IsKeystoneShow = IsKeystoneChecked;

            var basePanel = App.GetService<ProjectorGeoAdjustGridPanel>();
            if (basePanel != null)
            {
                int width = 0;
                int height = 0;
                // GetResolution fills width and height by ref. They start at 0, so those are the
                // values if the panel leaves them untouched.
                basePanel.GetResolution(ref width, ref height);
                _resolutionInfo.Width = width;
                _resolutionInfo.Height = height;

                // Integer division: for a height of 1080, CornerMax is 539 and CornerMin is -539.
                // A height of 1081 gives the same 539.
                CornerMax = _resolutionInfo.Height / 2 - 1;
                CornerMin = CornerMax * -1;

                // The mode is set first, then linearity, corner points, corner rotation and
                // keystone. Every call passes false as its last flag, whereas edits in
                // OnPropertyChanged pass true.
                basePanel.SetKeyStoneMode(IsKeystoneChecked, false);
                basePanel.SetLinearity(LinearityV, LinearityH, false);
                basePanel.Set4CornerPoint(UpperLeftH, UpperLeftV, UpperRightH, UpperRightV, LowerLeftH, LowerLeftV, LowerRightH, LowerRightV, PincushionU, PincushionD, PincushionL, PincushionR, Is4CornerAutoReduce, false);
                basePanel.Set4CornerRotation(Rotation4Corner, Is4CornerAutoReduce, false);
                basePanel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, false);
            }
        }

        /// <summary>
        /// Zeroes one corner while _isInitial is set, so the two coordinate changes are not handled
        /// one at a time. The CornerResetFlag bump then triggers a single panel update and a single
        /// undo entry covering both.
        /// </summary>
        public void ResetLeftTopCorner()
        {
            _isInitial = true;
            UpperLeftH = 0;
            UpperLeftV = 0;
            _isInitial = false;
            // For example, a flag of 0 becomes 0.0000001. The new value always differs, so the
            // notification always fires.
            CornerResetFlag = CornerResetFlag + 0.0000001;
        }

        /// <summary>
        /// Same pattern as ResetLeftTopCorner, for the upper right corner.
        /// </summary>
        public void ResetRightTopCorner()
        {
            _isInitial = true;
            UpperRightH = 0;
            UpperRightV = 0;
            _isInitial = false;
            CornerResetFlag = CornerResetFlag + 0.0000001;
        }

        /// <summary>
        /// Same pattern, for the lower left corner.
        /// </summary>
        public void ResetLeftBottomCorner()
        {
            _isInitial = true;
            LowerLeftH = 0;
            LowerLeftV = 0;
            _isInitial = false;
            CornerResetFlag = CornerResetFlag + 0.0000001;
        }

        /// <summary>
        /// Same pattern, for the lower right corner.
        /// </summary>
        public void ResetRightBottomCorner()
        {
            _isInitial = true;
            LowerRightH = 0;
            LowerRightV = 0;
            _isInitial = false;
            CornerResetFlag = CornerResetFlag + 0.0000001;
        }

        /// <summary>
        /// Central edit handler. It forwards the changed value to the panel, lets auto linearity
        /// react to corner edits, records an undo entry and commits the values to _data. This
        /// happens only outside loads, because _isInitial suppresses it.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The base call raises PropertyChanged for bindings before any of the extra handling
            // below, including for changes made during a load.
            base.OnPropertyChanged(e);
            decimal newValue = 0;
            // Because of this early return, every !_isInitial argument further down evaluates to
            // true.
            if (_isInitial)
                return;

            // Without the panel service, panel calls are skipped, but auto linearity, undo
            // recording and the write to _data still run.
            var basePanel = App.GetService<ProjectorGeoAdjustGridPanel>();

            switch (e.PropertyName)
            {
                // Any corner, pincushion or reset-flag change re-sends all eight corner values and
                // four pincushion values together.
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
                    if (basePanel != null)
                    {
                        basePanel.Set4CornerPoint(UpperLeftH, UpperLeftV, UpperRightH, UpperRightV, LowerLeftH, LowerLeftV, LowerRightH, LowerRightV, PincushionU, PincushionD, PincushionL, PincushionR, Is4CornerAutoReduce, !_isInitial);
                    }
                    // Runs after the points are sent. If auto linearity changes LinearityH or
                    // LinearityV, those assignments re-enter this method through the linearity
                    // case.
                    Update4cornerLinearityAuto();
                    break;
                // Turning the flag on recalculates linearity at once. Turning it off leaves the
                // current linearity values unchanged.
                case "AutoAdjustFlg":
                    Update4cornerLinearityAuto();
                    break;
                case "LinearityH":
                case "LinearityV":
                    if (basePanel != null)
                    {
                        // SetLinearity takes the vertical value before the horizontal one.
                        basePanel.SetLinearity(LinearityV, LinearityH, !_isInitial);
                    }
                    break;
                // Rounds to one decimal with midpoints away from zero, so 1.25 becomes 1.3 and
                // -1.25 becomes -1.3. When rounding changes the value, the assignment re-enters
                // this method. The nested pass sees a value that rounds to itself, so the setter
                // does not notify again.
                case "KeystoneVK":
                    newValue = (decimal)KeystoneVK;
                    newValue = Math.Round(newValue, 1, MidpointRounding.AwayFromZero);
                    KeystoneVK = Convert.ToDouble(newValue);
                    if (basePanel != null)
                    {
                        basePanel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                    }
                    break;
                // Same rounding as KeystoneVK, applied to the horizontal keystone angle.
                case "KeystoneHK":
                    newValue = (decimal)KeystoneHK;
                    newValue = Math.Round(newValue, 1, MidpointRounding.AwayFromZero);
                    KeystoneHK = Convert.ToDouble(newValue);
                    if (basePanel != null)
                    {
                        basePanel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                    }
                    break;
                // Shift values are sent to the panel as they are, without rounding.
                case "KeystoneVB":
                    if (basePanel != null)
                    {
                        basePanel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                    }
                    break;
                case "KeystoneHB":
                    if (basePanel != null)
                    {
                        basePanel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                    }
                    break;
                // Switching mode updates visibility and the panel mode, then re-sends the
                // parameters of whichever mode is now active: keystone values or the corner
                // rotation.
                case "IsKeystoneChecked":
                    Is4CornerShow = !IsKeystoneChecked;
                    IsKeystoneShow = IsKeystoneChecked;
                    if (basePanel != null)
                    {
                        basePanel.SetKeyStoneMode(IsKeystoneChecked, !_isInitial);

                        if (IsKeystoneChecked)
                        {
                            basePanel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                        }
                        else
                        {
                            basePanel.Set4CornerRotation(Rotation4Corner, Is4CornerAutoReduce, !_isInitial);
                        }
                    }
                    break;
                // Either auto-reduce flag re-sends the active mode's data. Keystone mode takes
                // IsKeyStoneAutoReduce, and corner mode re-sends points and rotation with
                // Is4CornerAutoReduce.
                case "Is4CornerAutoReduce":
                case "IsKeyStoneAutoReduce":
                    if (basePanel != null)
                    {
                        if (IsKeystoneChecked)
                        {
                            basePanel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                        }
                        else
                        {
                            basePanel.Set4CornerPoint(UpperLeftH, UpperLeftV, UpperRightH, UpperRightV, LowerLeftH, LowerLeftV, LowerRightH, LowerRightV, PincushionU, PincushionD, PincushionL, PincushionR, Is4CornerAutoReduce, !_isInitial);
                            basePanel.Set4CornerRotation(Rotation4Corner, Is4CornerAutoReduce, !_isInitial);
                        }
                    }
                    break;
                // Rounded to one decimal like the keystone angles, e.g. 2.35 becomes 2.4, and then
                // sent with the keystone set.
                case "LensThrowRatio":
                    newValue = (decimal)LensThrowRatio;
                    newValue = Math.Round(newValue, 1, MidpointRounding.AwayFromZero);
                    LensThrowRatio = Convert.ToDouble(newValue);
                    if (basePanel != null)
                    {
                        basePanel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                    }
                    break;
                // Only the active mode's rotation is sent. In keystone mode the mode is first
                // re-asserted with a false flag, and then the keystone values are sent.
                case "Rotation4Corner":
                case "RotationKeystone":
                    if (basePanel != null)
                    {
                        if (IsKeystoneChecked)
                        {
                            basePanel.SetKeyStoneMode(true, false);
                            basePanel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                        }
                        else
                        {
                            basePanel.Set4CornerRotation(Rotation4Corner, Is4CornerAutoReduce, !_isInitial);
                        }
                    }
                    break;
            }


            //値が変わったときだけスタックに登録する
            if (e.PropertyName == "IsKeystoneChecked" ||
               e.PropertyName == "UpperLeftH" ||
               e.PropertyName == "UpperLeftV" ||
               e.PropertyName == "UpperRightH" ||
               e.PropertyName == "UpperRightV" ||
               e.PropertyName == "LowerLeftH" ||
               e.PropertyName == "LowerLeftV" ||
               e.PropertyName == "LowerRightH" ||
               e.PropertyName == "LowerRightV" ||
               e.PropertyName == "PincushionU" ||
               e.PropertyName == "PincushionD" ||
               e.PropertyName == "PincushionL" ||
               e.PropertyName == "PincushionR" ||
               e.PropertyName == "LinearityH" ||
               e.PropertyName == "LinearityV" ||
               e.PropertyName == "AutoAdjustFlg" ||
               e.PropertyName == "KeystoneVK" ||
               e.PropertyName == "KeystoneHK" ||
               e.PropertyName == "KeystoneVB" ||
               e.PropertyName == "KeystoneHB" ||
               e.PropertyName == "LensThrowRatio" ||
               e.PropertyName == "CornerResetFlag")
            {
                // Every listed change records one entry with all 21 committed values, even though
                // only one may differ. Rotation and auto-reduce values are not part of it.
                UndoPropertyValueList undoList = new UndoPropertyValueList();
                UndoPropertyValue value = null;
                // Old values come from _data, the last committed state, and new values from the
                // current properties. The types must match pairwise for CreateUndoPropertyHistory.
                value = this.CreateUndoPropertyHistory("IsKeystoneChecked", _data.IsKyeStone, IsKeystoneChecked);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("UpperLeftH", _data.FourCornerUL_H, UpperLeftH);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("UpperLeftV", _data.FourCornerUL_V, UpperLeftV);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("UpperRightH", _data.FourCornerUR_H, UpperRightH);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("UpperRightV", _data.FourCornerUR_V, UpperRightV);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("LowerLeftH", _data.FourCornerBL_H, LowerLeftH);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("LowerLeftV", _data.FourCornerBL_V, LowerLeftV);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("LowerRightH", _data.FourCornerBR_H, LowerRightH);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("LowerRightV", _data.FourCornerBR_V, LowerRightV);
                undoList.PropertyValues.Add(value);
                // The int casts make the old value's runtime type int, matching the int property.
                // Without them CreateUndoPropertyHistory would pick a different branch from the
                // one the undo callback reads.
                value = this.CreateUndoPropertyHistory("PincushionU", (int)_data.PincushionU, PincushionU);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("PincushionD", (int)_data.PincushionD, PincushionD);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("PincushionL", (int)_data.PincushionL, PincushionL);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("PincushionR", (int)_data.PincushionR, PincushionR);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("LinearityH", (int)_data.LinearityH, LinearityH);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("LinearityV", (int)_data.LinearityV, LinearityV);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("AutoAdjustFlg", _data.LinearityAuto, AutoAdjustFlg);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("KeystoneVK", _data.KeyStoneRotationX, KeystoneVK);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("KeystoneHK", _data.KeyStoneRotationY, KeystoneHK);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("KeystoneHB", _data.KeyStoneShiftX, KeystoneHB);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("KeystoneVB", _data.KeyStoneShiftY, KeystoneVB);
                undoList.PropertyValues.Add(value);
                value = this.CreateUndoPropertyHistory("LensThrowRatio", _data.KeyStoneDistance, LensThrowRatio);
                undoList.PropertyValues.Add(value);
                // The owner tag lets OnUndoCallback recognise its own entries.
                undoList.OwnerUIParts = this;
                UndoUtils.Add(undoList);

                // Committing here makes the next entry's old values equal to these new values, so
                // consecutive edits form a chain of undo steps.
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
        /// 水平、垂直リニアリティ計算
        /// </summary>
        private bool Update4cornerLinearityAuto()
        {
            // Converts the corner offsets to absolute positions and derives LinearityH from the
            // vertical edge lengths and LinearityV from the horizontal ones. It returns true when
            // either linearity changed.
            var ret = false;

            if (AutoAdjustFlg)
            {
                //左上Ｈ、左上Ｖ、右上Ｈ、右上Ｖ、左下Ｈ、左下Ｖ、右下Ｈ、右下Ｖ

                //左上Ｈ=UpperLeftH[0]
                double uppLefH = UpperLeftH;
                //左上Ｖ=UpperLeftV[1]
                double uppLefV = UpperLeftV;
                //右上Ｈ=UpperRightH
                double uppRigH = _resolutionInfo.Width + UpperRightH;
                //右上Ｖ=UpperRightV
                double uppRigV = UpperRightV;
                //左下Ｈ=LowerLeftH
                double lowLefH = LowerLeftH;
                //左下Ｖ=LowerLeftV
                double lowLefV = _resolutionInfo.Height + LowerLeftV;
                //右下Ｈ=LowerRightH
                double lowRigH = _resolutionInfo.Width + LowerRightH;
                //右下Ｖ=LowerRightV
                double lowRigV = _resolutionInfo.Height + LowerRightV;

                //水平リニアリティを計算
                var linearityH = CalcLinearity(uppLefV, uppRigV, lowLefV, lowRigV);
                // Left edge height divided by right edge height: c = (LowerLeftV + Height -
                // UpperLeftV) / (LowerRightV + Height - UpperRightV). Assigning a new value
                // re-enters OnPropertyChanged, which sends it to the panel and records it.
                if (linearityH != LinearityH)
                {
                    LinearityH = linearityH;
                    ret = true;
                }

                //垂直リニアリティを計算
                var linearityV = CalcLinearity(uppLefH, lowLefH, uppRigH, lowRigH);
                // Top width divided by bottom width: c = (UpperRightH + Width - UpperLeftH) /
                // (LowerRightH + Width - LowerLeftH).
                if (linearityV != LinearityV)
                {
                    LinearityV = linearityV;
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// リニアリティを求める
        /// </summary>
        private int CalcLinearity(double d00, double d01, double d10, double d11)
        {
            // A zero denominator yields 0 instead of a division by zero. This also covers the case
            // where the resolution is still unset and all offsets are zero.
            if (d11 - d01 == 0)
            {
                return 0;
            }

            //AUTO補正時ckは上下、左右、d11 - d01は0以上 
            int linearity;
            // For a 1920x1080 panel with LowerLeftV = 108 and the other corners at 0, LinearityH
            // gets c = (1188 - 0) / (1080 - 0) = 1.1.
            var c = (d10 - d00) / (d11 - d01);

            //c == 1は0にする
            if (c == 1)
            {
                linearity = 0;
            }
            else
            {
                // The polynomial is evaluated in the squared ratio. For c = 1.1, the squared value
                // is 1.21 and the polynomial gives 36.4366, so the result is 36.
                c = Math.Pow(c, 2);
                // The +0.5 followed by an int cast rounds positive results, but negative ones
                // truncate toward zero. For example, c = 0.9 gives about -39.647 and therefore
                // -39.
                linearity = (int)(42.6521 * Math.Pow(c, 3) - 232.6243 * Math.Pow(c, 2) + 527.8745 * c - 337.7671 + 0.5);
            }

            //リニアリティ -127～127の範囲内に収める
            if (linearity < -127)
            {
                // Results outside -127 to 127 are pinned to the nearest bound.
                linearity = -127;
            }
            if (linearity > 127)
            {
                linearity = 127;
            }



            return linearity;
        }

        /// <summary>
        /// Finds the WarpData entry in the model object for _projectId and creates any missing list
        /// item, history slot or data entry on the way. The returned object is the one stored in
        /// the model.
        /// </summary>
        private Model.WarpAdjustData GetGeoWarpAdjData()
        {
            var adjData = new Model.WarpAdjustData();
            // If no object is found, or it is neither an FmpOutput nor a ProjectorObject, the new
            // detached WarpAdjustData is returned and edits reach no model.
            var objectData = IIAController.Controller.MasterDataManager.Default.GetObject(_projectId);
            if (objectData != null)
            {
                if (objectData is Model.FmpOutput)
                {
                    var fmpModel = (Model.FmpOutput)objectData;
                    // An FMP output with no adjust information gets one empty entry, so the first
                    // entry can always be read.
                    if (fmpModel.FmpAdjustInfoList.Count == 0)
                    {
                        var adjustInfo = new Model.FmpAdjustInformation();
                        fmpModel.FmpAdjustInfoList.Add(adjustInfo);
                    }
                    // FMP outputs always use the first adjust entry and history slot 0.
                    if (fmpModel.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                    {
                        fmpModel.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new Model.AdjustHistory();
                    }

                    var isAdjData = false;
                    // The first entry typed WarpData wins. Any later WarpData entries in the same
                    // list are ignored.
                    foreach (Model.AdjustData adjustData in fmpModel.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                    {
                        if (adjustData.AdjustDataType == Model.AdjustDataTypes.WarpData)
                        {
                            adjData = (Model.WarpAdjustData)adjustData;
                            isAdjData = true;
                            break;
                        }
                    }
                    // If no entry exists, the fresh object is tagged and added, so later writes to
                    // _data persist in the model.
                    if (!isAdjData)
                    {
                        adjData.AdjustDataType = Model.AdjustDataTypes.WarpData;
                        fmpModel.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(adjData);
                    }
                }
                else if (objectData is Model.ProjectorObject)
                {
                    var prjModel = (Model.ProjectorObject)objectData;

                    // Projector objects use the save slot given by GeoSaveInIndex. A null slot is
                    // filled with an empty history before searching.
                    if (prjModel.AdjustInfo.WarpHistoryList[prjModel.AdjustInfo.GeoSaveInIndex] == null)
                    {
                        prjModel.AdjustInfo.WarpHistoryList[prjModel.AdjustInfo.GeoSaveInIndex] = new Model.AdjustHistory();
                    }

                    var isAdjData = false;
                    foreach (Model.AdjustData adjustData in prjModel.AdjustInfo.WarpHistoryList[prjModel.AdjustInfo.GeoSaveInIndex].AdjustDataList)
                    {
                        if (adjustData.AdjustDataType == Model.AdjustDataTypes.WarpData)
                        {
                            adjData = (Model.WarpAdjustData)adjustData;
                            isAdjData = true;
                            break;
                        }
                    }
                    if (!isAdjData)
                    {
                        adjData.AdjustDataType = Model.AdjustDataTypes.WarpData;
                        prjModel.AdjustInfo.WarpHistoryList[prjModel.AdjustInfo.GeoSaveInIndex].AdjustDataList.Add(adjData);
                    }
                }
            }
            // Returns either the found or newly added model entry, or a detached default when no
            // usable object exists.
            return adjData;
        }

        #region Messager受信
        /// <summary>
        /// Corner values from messages are nudged by 0.01 and then rounded to one decimal with
        /// Math.Round's default to-even midpoint rule. For example, 12.26 becomes 12.27 and then
        /// 12.3. The assignment then goes through OnPropertyChanged like a user edit.
        /// </summary>
        private void refresh4CornerLTH(Messager.TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            UpperLeftH = Math.Round(msg.TValue + 0.01, 1);
        }
        private void refresh4CornerLTV(Messager.TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            UpperLeftV = Math.Round(msg.TValue + 0.01, 1);
        }
        private void refresh4CornerRTH(Messager.TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            UpperRightH = Math.Round(msg.TValue + 0.01, 1);
        }
        private void refresh4CornerRTV(Messager.TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            UpperRightV = Math.Round(msg.TValue + 0.01, 1);
        }
        private void refresh4CornerLBH(Messager.TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            LowerLeftH = Math.Round(msg.TValue + 0.01, 1);
        }
        private void refresh4CornerLBV(Messager.TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            LowerLeftV = Math.Round(msg.TValue + 0.01, 1);
        }
        private void refresh4CornerRBH(Messager.TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            LowerRightH = Math.Round(msg.TValue + 0.01, 1);
        }
        private void refresh4CornerRBV(Messager.TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            LowerRightV = Math.Round(msg.TValue + 0.01, 1);
        }

        /// <summary>
        /// Integer values are assigned as received. No rounding or range check happens here.
        /// </summary>
        private void refresh4CornerLinearityH(Messager.TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            LinearityH = msg.TValue;
        }
        private void refresh4CornerLinearityV(Messager.TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            LinearityV = msg.TValue;
        }
        private void refresh4CornerPincushionU(Messager.TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            PincushionU = msg.TValue;
        }
        private void refresh4CornerPincushionD(Messager.TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            PincushionD = msg.TValue;
        }
        private void refresh4CornerPincushionL(Messager.TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            PincushionL = msg.TValue;
        }
        private void refresh4CornerPincushionR(Messager.TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            PincushionR = msg.TValue;
        }
        /// <summary>
        /// Keystone values are assigned unrounded. OnPropertyChanged then rounds VK, HK and
        /// LensThrowRatio to one decimal, but not the shift values.
        /// </summary>
        private void refreshKeyStoneVK(Messager.TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            KeystoneVK = msg.TValue;
        }
        private void refreshKeyStoneHK(Messager.TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            KeystoneHK = msg.TValue;
        }
        private void refreshKeyStoneVB(Messager.TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            KeystoneVB = msg.TValue;
        }
        private void refreshKeyStoneHB(Messager.TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            KeystoneHB = msg.TValue;
        }
        /// <summary>
        /// Rotation changes reach the panel through OnPropertyChanged but are neither recorded for
        /// undo nor saved to _data by this class.
        /// </summary>
        private void refresh4CornerRotation(Messager.TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            Rotation4Corner = msg.TValue;
        }
        private void refreshKeyStoneRotation(Messager.TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            RotationKeystone = msg.TValue;
        }
        /// <summary>
        /// Auto-reduce changes re-send the active mode's geometry through OnPropertyChanged.
        /// </summary>
        private void refresh4CornerAutoReduce(Messager.TransferValueMessage<bool> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            Is4CornerAutoReduce = msg.TValue;
        }
        private void refreshKeyStoneAutoReduce(Messager.TransferValueMessage<bool> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            IsKeyStoneAutoReduce = msg.TValue;
        }
        /// <summary>
        /// Only toggles IsEnable. Nothing is sent to the panel.
        /// </summary>
        private void refreshEnable(Messager.TransferValueMessage<bool> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            IsEnable = msg.TValue;
        }

        /// <summary>
        /// The message value is not read. The handler reloads from the model, whose save-slot index
        /// may have changed, and refreshes the panel.
        /// </summary>
        private void refreshSaveIn(Messager.TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

            // RecalcByBasicAdjustParam calls SetProjectId itself, so the model is read twice on
            // this path.
            SetProjectId();

            RecalcByBasicAdjustParam();
        }
        
        /// <summary>
        /// Each assignment here is a separate edit. Every value that actually changes sends its own
        /// panel update and its own undo entry. Rotation, auto-reduce and the mode flag are left as
        /// they are.
        /// </summary>
        private void refreshAspectRatio(Messager.TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
                return;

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
            // Restores the same throw ratio as the field initializer.
            LensThrowRatio = 2;
        }
        #endregion

        #region Undo/Redo
        /// <summary>
        /// Builds one undo record, choosing the value slot from the runtime type of oldValue.
        /// newVlaue is cast to that same type, so a mismatched pair throws InvalidCastException. A
        /// type outside the four handled ones leaves both slots at their defaults.
        /// </summary>
        private UndoPropertyValue CreateUndoPropertyHistory(string propertyName, object oldValue, object newVlaue)
        {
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
        /// Fills in the release-time value of a slider record. It returns -1 when the value equals
        /// the recorded old value and 0 otherwise, including when the type matches no branch.
        /// </summary>
        private int UpdateNewPropertyHistory(UndoPropertyValue propertyValue, object newVlaue)
        {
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
                // Doubles are compared exactly, so a value that returns to within rounding of the
                // start still counts as changed unless it is bit-identical.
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
        /// Replays one of this view model's entries. A DataType of 0 restores old values and any
        /// other value restores new ones. Each assignment passes through OnPropertyChanged, so the
        /// panel and _data follow the restored values.
        /// </summary>
        public  override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Entries owned by other view models are left alone and 0 is returned. Entries owned
            // by this instance return 1.
            if (!object.ReferenceEquals(message.OwnerUIParts, this))
            {
                return 0;
            }

            if (message is UndoPropertyValueList)
            {
                UndoPropertyValueList history = message as UndoPropertyValueList;
                if (history == null)
                {
                    try
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex, null);
                    }
                    return 0;
                }
                // Items are applied in the order they were recorded, starting with
                // IsKeystoneChecked, so the mode is restored before the values that depend on it.
                foreach (var historyItem in history.PropertyValues)
                {
                    if (historyItem.PropertyName == "IsKeystoneChecked")
                    {
                        // DataType 0 selects the old value. Every other DataType value selects the
                        // new one.
                        if (history.DataType == 0)
                        {
                            this.IsKeystoneChecked = historyItem.OldValue.BoolValue;
                        }
                        else
                        {
                            this.IsKeystoneChecked = historyItem.NewValue.BoolValue;
                        }
                    }
                    else if (historyItem.PropertyName == "UpperLeftH")
                    {
                        if (history.DataType == 0)
                        {
                            this.UpperLeftH = historyItem.OldValue.DoubleValue;
                        }
                        else
                        {
                            this.UpperLeftH = historyItem.NewValue.DoubleValue;
                        }
                    }
                    else if (historyItem.PropertyName == "UpperLeftV")
                    {
                        if (history.DataType == 0)
                        {
                            this.UpperLeftV = historyItem.OldValue.DoubleValue;
                        }
                        else
                        {
                            this.UpperLeftV = historyItem.NewValue.DoubleValue;
                        }
                    }
                    else if (historyItem.PropertyName == "UpperRightH")
                    {
                        if (history.DataType == 0)
                        {
                            this.UpperRightH = historyItem.OldValue.DoubleValue;
                        }
                        else
                        {
                            this.UpperRightH = historyItem.NewValue.DoubleValue;
                        }
                    }
                    else if (historyItem.PropertyName == "UpperRightV")
                    {
                        if (history.DataType == 0)
                        {
                            this.UpperRightV = historyItem.OldValue.DoubleValue;
                        }
                        else
                        {
                            this.UpperRightV = historyItem.NewValue.DoubleValue;
                        }
                    }
                    else if (historyItem.PropertyName == "LowerLeftH")
                    {
                        if (history.DataType == 0)
                        {
                            this.LowerLeftH = historyItem.OldValue.DoubleValue;
                        }
                        else
                        {
                            this.LowerLeftH = historyItem.NewValue.DoubleValue;
                        }
                    }
                    else if (historyItem.PropertyName == "LowerLeftV")
                    {
                        if (history.DataType == 0)
                        {
                            this.LowerLeftV = historyItem.OldValue.DoubleValue;
                        }
                        else
                        {
                            this.LowerLeftV = historyItem.NewValue.DoubleValue;
                        }
                    }
                    else if (historyItem.PropertyName == "LowerRightH")
                    {
                        if (history.DataType == 0)
                        {
                            this.LowerRightH = historyItem.OldValue.DoubleValue;
                        }
                        else
                        {
                            this.LowerRightH = historyItem.NewValue.DoubleValue;
                        }
                    }
                    else if (historyItem.PropertyName == "LowerRightV")
                    {
                        if (history.DataType == 0)
                        {
                            this.LowerRightV = historyItem.OldValue.DoubleValue;
                        }
                        else
                        {
                            this.LowerRightV = historyItem.NewValue.DoubleValue;
                        }
                    }
                    else if (historyItem.PropertyName == "PincushionU")
                    {
                        if (history.DataType == 0)
                        {
                            this.PincushionU = historyItem.OldValue.IntValue;
                        }
                        else
                        {
                            this.PincushionU = historyItem.NewValue.IntValue;
                        }
                    }
                    else if (historyItem.PropertyName == "PincushionD")
                    {
                        if (history.DataType == 0)
                        {
                            this.PincushionD = historyItem.OldValue.IntValue;
                        }
                        else
                        {
                            this.PincushionD = historyItem.NewValue.IntValue;
                        }
                    }
                    else if (historyItem.PropertyName == "PincushionL")
                    {
                        if (history.DataType == 0)
                        {
                            this.PincushionL = historyItem.OldValue.IntValue;
                        }
                        else
                        {
                            this.PincushionL = historyItem.NewValue.IntValue;
                        }
                    }
                    else if (historyItem.PropertyName == "PincushionR")
                    {
                        if (history.DataType == 0)
                        {
                            this.PincushionR = historyItem.OldValue.IntValue;
                        }
                        else
                        {
                            this.PincushionR = historyItem.NewValue.IntValue;
                        }
                    }
                    else if (historyItem.PropertyName == "LinearityH")
                    {
                        if (history.DataType == 0)
                        {
                            this.LinearityH = historyItem.OldValue.IntValue;
                        }
                        else
                        {
                            this.LinearityH = historyItem.NewValue.IntValue;
                        }
                    }
                    else if (historyItem.PropertyName == "LinearityV")
                    {
                        if (history.DataType == 0)
                        {
                            this.LinearityV = historyItem.OldValue.IntValue;
                        }
                        else
                        {
                            this.LinearityV = historyItem.NewValue.IntValue;
                        }
                    }
                    else if (historyItem.PropertyName == "AutoAdjustFlg")
                    {
                        if (history.DataType == 0)
                        {
                            this.AutoAdjustFlg = historyItem.OldValue.BoolValue;
                        }
                        else
                        {
                            this.AutoAdjustFlg = historyItem.NewValue.BoolValue;
                        }
                    }
                    else if (historyItem.PropertyName == "KeystoneVK")
                    {
                        if (history.DataType == 0)
                        {
                            this.KeystoneVK = historyItem.OldValue.DoubleValue;
                        }
                        else
                        {
                            this.KeystoneVK = historyItem.NewValue.DoubleValue;
                        }
                    }
                    else if (historyItem.PropertyName == "KeystoneHK")
                    {
                        if (history.DataType == 0)
                        {
                            this.KeystoneHK = historyItem.OldValue.DoubleValue;
                        }
                        else
                        {
                            this.KeystoneHK = historyItem.NewValue.DoubleValue;
                        }
                    }
                    else if (historyItem.PropertyName == "KeystoneHB")
                    {
                        if (history.DataType == 0)
                        {
                            this.KeystoneHB = historyItem.OldValue.DoubleValue;
                        }
                        else
                        {
                            this.KeystoneHB = historyItem.NewValue.DoubleValue;
                        }
                    }
                    else if (historyItem.PropertyName == "KeystoneVB")
                    {
                        if (history.DataType == 0)
                        {
                            this.KeystoneVB = historyItem.OldValue.DoubleValue;
                        }
                        else
                        {
                            this.KeystoneVB = historyItem.NewValue.DoubleValue;
                        }
                    }
                    else if (historyItem.PropertyName == "LensThrowRatio")
                    {
                        if (history.DataType == 0)
                        {
                            this.LensThrowRatio = historyItem.OldValue.DoubleValue;
                        }
                        else
                        {
                            this.LensThrowRatio = historyItem.NewValue.DoubleValue;
                        }
                    }
                }
            }

            return 1;
        }


        /// <summary>
        /// Holds the undo record between a slider press and its release. It is null when no drag is
        /// in progress.
        /// </summary>
        UndoPropertyValue? sliderUndoPropertyValue = null;

        /// <summary>
        /// On press, locks the undo utility and captures the slider's committed value from _data as
        /// the old value. Slider names not listed here leave the captured record unchanged.
        /// </summary>
        [RelayCommand]
        private void SliderMouseDown(string sliderType)
        {
            // Lock is paired with UnLock in SliderMouseUp, bracketing the whole drag.
            UndoUtils.Lock();

            if (sliderType == "LinearityV")
            {
                // The old value is read from _data. During the drag, OnPropertyChanged keeps
                // overwriting _data, so this press-time capture is the only record of the starting
                // value.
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
                // The mapping matches OnPropertyChanged: VK to RotationX, HK to RotationY, VB to
                // ShiftY and HB to ShiftX.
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

        /// <summary>
        /// On release, fills in the final value and adds one undo entry for the whole drag, but
        /// only when the value differs from the one captured at press.
        /// </summary>
        [RelayCommand]
        private void SliderMouseUp(string sliderType)
        {
            // With nothing captured at press, release returns here before UnLock is reached.
            if (sliderUndoPropertyValue == null)
            {
                return;
            }

            int ret = 0;
            // Unlocked before the entry is added below.
            UndoUtils.UnLock();

            if (sliderType == "LinearityV")
            {
                ret = UpdateNewPropertyHistory(sliderUndoPropertyValue, LinearityV);
            }
            else if (sliderType == "LinearityH")
            {
                ret = UpdateNewPropertyHistory(sliderUndoPropertyValue, LinearityH);
            }
            else if (sliderType == "PincushionU")
            {
                ret = UpdateNewPropertyHistory(sliderUndoPropertyValue, PincushionU);
            }
            else if (sliderType == "PincushionD")
            {
                ret = UpdateNewPropertyHistory(sliderUndoPropertyValue, PincushionD);
            }
            else if (sliderType == "PincushionL")
            {
                ret = UpdateNewPropertyHistory(sliderUndoPropertyValue, PincushionL);
            }
            else if (sliderType == "PincushionR")
            {
                ret = UpdateNewPropertyHistory(sliderUndoPropertyValue, PincushionR);
            }
            else if (sliderType == "KeystoneVK")
            {
                ret = UpdateNewPropertyHistory(sliderUndoPropertyValue, KeystoneVK);
            }
            else if (sliderType == "KeystoneHK")
            {
                ret = UpdateNewPropertyHistory(sliderUndoPropertyValue, KeystoneHK);
            }
            else if (sliderType == "KeystoneVB")
            {
                ret = UpdateNewPropertyHistory(sliderUndoPropertyValue, KeystoneVB);
            }
            else if (sliderType == "KeystoneHB")
            {
                ret = UpdateNewPropertyHistory(sliderUndoPropertyValue, KeystoneHB);
            }

            // A return of -1 means the drag ended where it started, so no entry is added.
            if (ret == 0)
            {
                UndoUtils.Add(new UndoPropertyValueList { PropertyValues = { sliderUndoPropertyValue }, OwnerUIParts = this });
            }
            // Cleared so that a later release without a matching press returns early.
            sliderUndoPropertyValue = null;
        }

        #endregion

        #endregion
    }
}
