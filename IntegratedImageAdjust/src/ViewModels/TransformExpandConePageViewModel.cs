/*
 * Backs the property page of a cone-shaped structure object. UpdateShowData copies the object's
 * stored cone into bindable properties. Each later user edit passes through OnPropertyChanged,
 * which clamps and links the radii, snapshots the stored cone, sends a rebuilt cone through
 * UpdateObjectMsg, writes the values back into the stored cone and records an undo entry. The
 * IsInit flag is raised around every programmatic assignment so that loads, undo replays and
 * clamping never re-enter that pipeline. StructureUpdateInfo and OnUndoCallback apply cones that
 * arrive from outside without creating new history.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels
{
    public partial class TransformExpandConePageViewModel : StructureBasePageViewModel
    {
        #region private memberp
        /// <summary>
        /// Fetched once in the constructor; NotifyUnityToCone sends each rebuilt cone through it.
        /// </summary>
        private UpdateObjectMsg updateObjectMsg;

        /// <summary>
        /// True only while StructureUpdateInfo runs; NotifyUnityToCone returns at once while it is
        /// set, so values received from outside are not sent straight back.
        /// </summary>
        private bool isUnitySend;

        /// <summary>
        /// Invoked by BaseOnLoad and BaseOnDeactivated without a null check, so both must be
        /// assigned before the undo activation messages arrive.
        /// </summary>
        public Action UIUndoAction;
        public Action UnUIUndoAction;
        #endregion

        #region binding
        [ObservableProperty]
        bool _isTopFace = true;

        [ObservableProperty]
        bool _isBottomFace = true;

        [ObservableProperty]
        ScreenSeeThroughMode _seeThroughMode;

        [ObservableProperty]
        double _topRadius = 0.25;

        [ObservableProperty]
        double _topRadiusX = 0.25;

        /// <summary>
        /// The _Max fields are per-object upper limits enforced at the end of every pipeline run;
        /// UpdateShowData derives them from getMaxWHD or falls back to 250, or 500 for height.
        /// </summary>
        [ObservableProperty]
        double _topRadiusX_Max = 0.25;

        [ObservableProperty]
        double _topRadiusZ = 0.25;

        [ObservableProperty]
        double _topRadiusZ_Max = 0.25;

        /// <summary>
        /// Start and end of the swept arc, 0 to 360 by default; InitCircleAnglesData restores
        /// these.
        /// </summary>
        [ObservableProperty]
        double _circleAngleStartPos;

        [ObservableProperty]
        double _circleAngleEndPos = 360;

        [ObservableProperty]
        double _bottomRadius = 0.5;

        [ObservableProperty]
        double _bottomRadiusX = 0.5;

        [ObservableProperty]
        double _bottomRadiusX_Max = 0.5;

        [ObservableProperty]
        double _bottomRadiusZ = 0.5;

        [ObservableProperty]
        double _bottomRadiusZ_Max = 0.5;

        [ObservableProperty]
        double _coneHeight = 1.0;

        [ObservableProperty]
        double _coneHeight_Max = 1.0;

        /// <summary>
        /// Hypot, Circum and Diameter are derived outputs copied from AutoCalculaterStructureCone;
        /// in this class they are only written while IsInit is set, so they never start a save.
        /// </summary>
        [ObservableProperty]
        double _hypot;

        [ObservableProperty]
        double _circum;

        [ObservableProperty]
        double _diameter;

        /// <summary>
        /// Segment count; sent to the receiver as an int.
        /// </summary>
        [ObservableProperty]
        double _division = 32;

        /// <summary>
        /// Last values are the baselines for linked editing: the change of one axis is measured
        /// against its Last value and applied to the other axis. They are re-synced after every
        /// edit, load and undo.
        /// </summary>
        double LastRadiusX_Top = 0.25;
        double LastRadiusY_Top = 0.25;
        double LastRadiusZ_Top = 0.25;

        double LastRadiusX_Base = 0.5;
        double LastRadiusY_Base = 0.5;
        double LastRadiusZ_Base = 0.5;



        /// <summary>
        /// When a linked flag is true, changing the X or Z radius of that face moves the other axis
        /// by the same amount.
        /// </summary>
        [ObservableProperty]
        public bool _isSolidLinked_Top = true;

        /// <summary>
        /// White by default; not changed anywhere in this class.
        /// </summary>
        [ObservableProperty]
        public Brush _solidLinkedIconColor_Top = new SolidColorBrush(System.Windows.Media.Colors.White);

        [ObservableProperty]
        public bool _isSolidLinked_Base = true;

        [ObservableProperty]
        public Brush _solidLinkedIconColor_Base = new SolidColorBrush(System.Windows.Media.Colors.White);
        #endregion

        #region load
        /// <summary>
        /// Activation is wrapped in IsInit so that any property notifications raised while it runs
        /// skip the save pipeline.
        /// </summary>
        public TransformExpandConePageViewModel() : base()
        {
            if (!IsActive)
            {
                IsInit = true;
                IsActive = true;
                IsInit = false;
            }
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
        }
        /// <summary>
        /// Central save pipeline for user edits. It runs for any property change except while
        /// IsInit is set or when the property is declared on BasePageViewModel. Before saving, it
        /// clamps the radii, applies linking and applies the per-object maxima.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            
            if (!IsInit)
            {
                // Public properties of BasePageViewModel, including inherited ones, are page state
                // rather than cone data, so their notifications are ignored. The lookup uses
                // reflection on every notification.
                var mastProps = typeof(BasePageViewModel).GetProperties().ToList().Find((PropertyInfo p) => { return p.Name == e.PropertyName; });
                if(mastProps != null)
                {
                    return;
                }
                // Raised so that the corrective assignments below fire notifications that return
                // immediately instead of recursing into this method.
                IsInit = true;
                // Linked example: Last X and Z are both 0.25 and the user sets X to 0.75. The
                // delta is 0.5, so Z becomes 0.75. If Z were 240 and X rose by 20, Z would stop at
                // 250.
                if (e.PropertyName == nameof(TopRadiusX))
                {
                    // The value is clamped to 0..250 first, so the delta is taken from the clamped
                    // value.
                    if (TopRadiusX < 0f)
                    {
                        TopRadiusX = 0f;
                    }
                    else if (TopRadiusX > 250f)
                    {
                        TopRadiusX = 250f;
                    }
                    if (IsSolidLinked_Top)
                    {
                        double value = TopRadiusX - LastRadiusX_Top;
                        if (LastRadiusZ_Top + value < 0)
                        {
                            TopRadiusZ = 0;
                        }
                        else if (LastRadiusZ_Top + value > 250f)
                        {
                            TopRadiusZ = 250f;
                        }
                        else
                        {
                            TopRadiusZ += value;
                        }
                        // The partner's baseline is updated too, so the next delta starts from
                        // where the linked change left it.
                        LastRadiusZ_Top = TopRadiusZ;
                    }
                    LastRadiusX_Top = TopRadiusX;
                    // Tells listeners on the top-face token which axis the user moved.
                    ScaleChange_Top("X");
                }
                else if (e.PropertyName == nameof(TopRadiusZ))
                {
                    if (TopRadiusZ < 0f)
                    {
                        TopRadiusZ = 0f;
                    }
                    else if (TopRadiusZ > 250f)
                    {
                        TopRadiusZ = 250f;
                    }
                    if (IsSolidLinked_Top)
                    {
                        double value = TopRadiusZ - LastRadiusZ_Top;
                        if (LastRadiusX_Top + value < 0)
                        {
                            TopRadiusX = 0;
                        }
                        else if (LastRadiusX_Top + value > 250f)
                        {
                            TopRadiusX = 250f;
                        }
                        else
                        {
                            TopRadiusX += value;
                        }
                        LastRadiusX_Top = TopRadiusX;
                    }
                    LastRadiusZ_Top = TopRadiusZ;
                    ScaleChange_Top("Z");
                }

                // This is a separate if rather than an else, but a notification carries one
                // property name, so at most one of the four branches runs.
                if(e.PropertyName == nameof(BottomRadiusX))
                {
                    if (BottomRadiusX < 0f)
                    {
                        BottomRadiusX = 0f;
                    }
                    else if (BottomRadiusX > 250f)
                    {
                        BottomRadiusX = 250f;
                    }
                    if (IsSolidLinked_Base)
                    {
                        double value = BottomRadiusX - LastRadiusX_Base;
                        if (LastRadiusZ_Base + value < 0)
                        {
                            BottomRadiusZ = 0;
                        }
                        else if (LastRadiusZ_Base + value > 250f)
                        {
                            BottomRadiusZ = 250f;
                        }
                        else
                        {
                            BottomRadiusZ += value;
                        }
                        LastRadiusZ_Base = BottomRadiusZ;
                    }
                    LastRadiusX_Base = BottomRadiusX;
                    ScaleChange_Base("X");
                }
                else if (e.PropertyName == nameof(BottomRadiusZ))
                {
                    if (BottomRadiusZ < 0f)
                    {
                        BottomRadiusZ = 0f;
                    }
                    else if (BottomRadiusZ > 250f)
                    {
                        BottomRadiusZ = 250f;
                    }
                    if (IsSolidLinked_Base)
                    {
                        double value = BottomRadiusZ - LastRadiusZ_Base;
                        if (LastRadiusX_Base + value < 0)
                        {
                            BottomRadiusX = 0;
                        }
                        else if (LastRadiusX_Base + value > 250f)
                        {
                            BottomRadiusX = 250f;
                        }
                        else
                        {
                            BottomRadiusX += value;
                        }
                        LastRadiusX_Base = BottomRadiusX;
                    }
                    LastRadiusZ_Base = BottomRadiusZ;
                    ScaleChange_Base("Z");
                }

                // These limits apply on every run, whichever property changed. For example,
                // getMaxWHD returning 200 gives a top radius maximum of 100, so an X of 150 is cut
                // to 100 here, after linking.
                if (TopRadiusX > TopRadiusX_Max)
                {
                    TopRadiusX = TopRadiusX_Max;
                }
                if (TopRadiusZ > TopRadiusZ_Max)
                {
                    TopRadiusZ = TopRadiusZ_Max;
                }

                if (BottomRadiusX > BottomRadiusX_Max)
                {
                    BottomRadiusX = BottomRadiusX_Max;
                }
                if (ConeHeight > ConeHeight_Max)
                {
                    ConeHeight = ConeHeight_Max;
                }
                if (BottomRadiusZ > BottomRadiusZ_Max)
                {
                    BottomRadiusZ = BottomRadiusZ_Max;
                }
                // The baselines are re-synced after the max clamp, so the next linked delta is
                // measured from the values actually kept.
                LastRadiusX_Top = TopRadiusX;
                LastRadiusZ_Top = TopRadiusZ;
                LastRadiusX_Base = BottomRadiusX;
                LastRadiusZ_Base = BottomRadiusZ;

                // From here the values are final; the remaining calls must stay in this order.
                IsInit = false;

                // Must run before SaveChangeInfoExpand, because that method overwrites the stored
                // cone in place and the old snapshot would otherwise already hold the new values.
                CreateTransformUndoHistory(TransformOperate.StructureProp);

                NotifyUnityToCone(ObjectId);
                // Writes the values into the stored cone, so that AddTransformUndoHistory below
                // reads the new state.
                SaveChangeInfoExpand(ObjectId);
                AddTransformUndoHistory();
            }
        }

        /// <summary>
        /// Broadcasts on the top-face token; the payload is "X", "Z" or "IsSolidLinked_Top".
        /// </summary>
        private void ScaleChange_Top(string scale)
        {
            WeakReferenceMessenger.Default.Send<string, string>(scale, MessageToken.FlatScaleSelectedUpdate_Top);
        }

        private void ScaleChange_Base(string scale)
        {
            WeakReferenceMessenger.Default.Send<string, string>(scale, MessageToken.FlatScaleSelectedUpdate_Base);
        }

        /// <summary>
        /// Registers three handlers; OnDeactivated removes the same message types and tokens, so
        /// the two lists must be changed together.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            WeakReferenceMessenger.Default.Register<object, CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose, (object o, CloseSubPageRequestMessager<bool> m) =>
            {
                this.CheckCanbeClose(m);
            });
            WeakReferenceMessenger.Default.Register<object, object, string>(this, MessageToken.SimUndoCommandDeactivate, (object o, object m) => { BaseOnDeactivated(); });
            WeakReferenceMessenger.Default.Register<object, object, string>(this, MessageToken.SimUndoPageCommandActivation, (object o, object m) => { BaseOnLoad(); });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandDeactivate);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoPageCommandActivation);
        }

        /// <summary>
        /// Answers a close request only when it targets this page's object, and then always allows
        /// closing; requests for other objects get no reply from this instance.
        /// </summary>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            if (message.ObjectId != this.ObjectId)
            {
                return;
            }
            message.Reply(true);
            return;
        }

        /// <summary>
        /// Loads the stored cone for the given object id with the pipeline suppressed. The
        /// baselines are set first, the maxima are recomputed, and the derived values are
        /// refreshed. Radii are assigned before their maxima are set, and no clamping happens here.
        /// </summary>
        public override void UpdateShowData(string message)
        {
            IsInit = true;
            base.UpdateShowData(message);

            StructureObject structureObject = (StructureObject)IIAController.Controller.MasterDataManager.Default.GetObject(message);
            if (structureObject != null && structureObject.StructurePrefab != null)
            {
                StructureCone cone = (StructureCone)structureObject.StructurePrefab;
                if (cone != null)
                {
                    LastRadiusX_Top = cone.TopRadiusX;
                    LastRadiusZ_Top = cone.TopRadiusZ;
                    LastRadiusX_Base = cone.BottomRadiusX;
                    LastRadiusZ_Base = cone.BottomRadiusZ;

                    IsTopFace         = cone.IsTopFace;
                    IsBottomFace      = cone.IsBottomFace;
                    SeeThroughMode    = cone.SeeThroughMode;
                    TopRadius         = cone.TopRadius;
                    TopRadiusX        = cone.TopRadiusX;
                    TopRadiusZ        = cone.TopRadiusZ;

                    // A "Max" of -1 means no limit was found, so the fixed 250 is used. Otherwise
                    // the radius limit is half of it, because the value spans a diameter.
                    var result = Utilities.Utilities.getMaxWHD(false);
                    if (result["Max"] != -1)
                    {
                        TopRadiusX_Max = result["Max"] / 2;
                        TopRadiusZ_Max = result["Max"] / 2;
                    }
                    else
                    {
                        TopRadiusX_Max = 250;
                        TopRadiusZ_Max = 250;
                    }
                    CircleAngleStartPos = cone.CircleAngleStartPos;
                    CircleAngleEndPos = cone.CircleAngleEndPos;
                    BottomRadius = cone.BottomRadius;
                    BottomRadiusX = cone.BottomRadiusX;
                    BottomRadiusZ = cone.BottomRadiusZ;
                    ConeHeight = cone.ConeHeight;

                    // The bottom and height limits come from getMaxWHD(true). For example, a Max
                    // of 300 gives bottom radii up to 150 and a height up to 300.
                    var result2 = Utilities.Utilities.getMaxWHD(true);
                    if (result2["Max"] != -1)
                    {
                        BottomRadiusX_Max = result2["Max"] / 2;
                        ConeHeight_Max = result2["Max"];
                        BottomRadiusZ_Max = result2["Max"] / 2;
                    }
                    else
                    {
                        BottomRadiusX_Max = 250;
                        ConeHeight_Max = 500;
                        BottomRadiusZ_Max = 250;
                    }
                    
                    Division = cone.Division;

                    IsSolidLinked_Top = cone.IsSolidLinked_Top;
                    IsSolidLinked_Base = cone.IsSolidLinked_Base;

                    // Recomputes the derived values on the loaded cone before they are shown.
                    Utilities.Utilities.AutoCalculaterStructureCone(ref cone);
                    Hypot = cone.Hypot;
                    Circum = cone.Circum;
                    Diameter = cone.Diameter;

                }
            }
            IsInit = false;
        }

        /// <summary>
        /// Builds a new cone from the current values and sends it out. Lengths go through
        /// GetNumberFloat2 with 6, angles with 1 and the division with 0. The linked flags are not
        /// included, and the reply callback is empty, so the result is ignored.
        /// </summary>
        private void NotifyUnityToCone(string objID)
        {
            if (isUnitySend)
            {
                return;
            }
            StructureCone cone = new StructureCone();
            cone.IsTopFace = this.IsTopFace;
            cone.IsBottomFace = this.IsBottomFace;
            cone.SeeThroughMode = this.SeeThroughMode;
            cone.TopRadius = Utilities.Utilities.GetNumberFloat2(this.TopRadius, 6);
            cone.TopRadiusX = Utilities.Utilities.GetNumberFloat2(this.TopRadiusX, 6);
            cone.TopRadiusZ = Utilities.Utilities.GetNumberFloat2(this.TopRadiusZ, 6);
            cone.CircleAngleStartPos = Utilities.Utilities.GetNumberFloat2(this.CircleAngleStartPos, 1);
            cone.CircleAngleEndPos = Utilities.Utilities.GetNumberFloat2(this.CircleAngleEndPos, 1);
            cone.BottomRadius = Utilities.Utilities.GetNumberFloat2(this.BottomRadius, 6);
            cone.BottomRadiusX = Utilities.Utilities.GetNumberFloat2(this.BottomRadiusX, 6);
            cone.BottomRadiusZ = Utilities.Utilities.GetNumberFloat2(this.BottomRadiusZ, 6);
            cone.ConeHeight = Utilities.Utilities.GetNumberFloat2(this.ConeHeight, 6);
            cone.Division = (int)Utilities.Utilities.GetNumberFloat2(this.Division, 0);

            Utilities.Utilities.AutoCalculaterStructureCone(ref cone);
            updateObjectMsg.UpdateStructurePrefabWpf(objID, cone, (bool v) =>
            {
            });
        }

        /// <summary>
        /// Writes the current values into the stored cone object in place, recomputes the derived
        /// values and shows them. It returns without effect if the object id is unknown. Unlike
        /// NotifyUnityToCone, it sets the division by a plain cast and also stores the linked
        /// flags.
        /// </summary>
        private void SaveChangeInfoExpand(string objID)
        {
            StructureObject structureObject = (StructureObject)IIAController.Controller.MasterDataManager.Default.GetObject(objID);
            if (structureObject == null)
            {
                return;
            }
            StructureCone cone = (StructureCone)structureObject.StructurePrefab;
            if (cone == null) { cone = new StructureCone(); }
            cone.IsTopFace = this.IsTopFace;
            cone.IsBottomFace = this.IsBottomFace;
            cone.SeeThroughMode = this.SeeThroughMode;
            cone.TopRadius = Utilities.Utilities.GetNumberFloat2(this.TopRadius, 6);
            cone.TopRadiusX = Utilities.Utilities.GetNumberFloat2(this.TopRadiusX, 6);
            cone.TopRadiusZ = Utilities.Utilities.GetNumberFloat2(this.TopRadiusZ, 6);
            cone.CircleAngleStartPos = Utilities.Utilities.GetNumberFloat2(this.CircleAngleStartPos, 1);
            cone.CircleAngleEndPos = Utilities.Utilities.GetNumberFloat2(this.CircleAngleEndPos, 1);
            cone.BottomRadius = Utilities.Utilities.GetNumberFloat2(this.BottomRadius, 6);
            cone.BottomRadiusX = Utilities.Utilities.GetNumberFloat2(this.BottomRadiusX, 6);
            cone.BottomRadiusZ = Utilities.Utilities.GetNumberFloat2(this.BottomRadiusZ, 6);
            cone.ConeHeight = Utilities.Utilities.GetNumberFloat2(this.ConeHeight, 6);
            cone.Division = (int)this.Division;

            cone.IsSolidLinked_Top = this.IsSolidLinked_Top;
            cone.IsSolidLinked_Base = this.IsSolidLinked_Base;

            Utilities.Utilities.AutoCalculaterStructureCone(ref cone);
            // The derived properties are set under IsInit so that showing them does not start
            // another save.
            this.IsInit = true;
            Hypot = cone.Hypot;
            Circum = cone.Circum;
            Diameter = cone.Diameter;
            this.IsInit = false;
        }

        /// <summary>
        /// Applies a cone pushed from outside. Both guards are raised, so no save pipeline runs and
        /// NotifyUnityToCone cannot echo the cone back. Non-cone objects are ignored. The values
        /// are stored with SaveChangeInfoExpand but no undo entry is recorded.
        /// </summary>
        public override void StructureUpdateInfo(object obj)
        {
            isUnitySend = true;
            IsInit = true;
            if (obj is StructureCone)
            {
                StructureCone cone = (StructureCone)obj;

                IsTopFace = cone.IsTopFace;
                IsBottomFace = cone.IsBottomFace;
                SeeThroughMode = cone.SeeThroughMode;
                TopRadius = cone.TopRadius;
                TopRadiusX = cone.TopRadiusX;
                TopRadiusZ = cone.TopRadiusZ;
                CircleAngleStartPos = cone.CircleAngleStartPos;
                CircleAngleEndPos = cone.CircleAngleEndPos;
                BottomRadius = cone.BottomRadius;
                BottomRadiusX = cone.BottomRadiusX;
                BottomRadiusZ = cone.BottomRadiusZ;
                ConeHeight = cone.ConeHeight;
                Division = cone.Division;
                // The baselines are taken from the received values, so the next linked edit
                // measures its delta from them.
                LastRadiusX_Top = TopRadiusX;
                LastRadiusZ_Top = TopRadiusZ;
                LastRadiusX_Base = BottomRadiusX;
                LastRadiusZ_Base = BottomRadiusZ;

                Utilities.Utilities.AutoCalculaterStructureCone(ref cone);
                Hypot = cone.Hypot;
                Circum = cone.Circum;
                Diameter = cone.Diameter;

                SaveChangeInfoExpand(ObjectId);
            }
            IsInit = false;
            isUnitySend = false;
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Reloads everything from the stored object whenever the view loads.
        /// </summary>
        [RelayCommand]
        public void Loaded(object obj)
        {
            this.UpdateShowData(ObjectId);
        }
        [RelayCommand]
        public void UnLoaded(object obj)
        {

        }
        #endregion

        #region command
        /// <summary>
        /// Resets both face flags silently, then raises one notification named "InitFaceData". That
        /// name is not a BasePageViewModel property, so the pipeline saves both flags in a single
        /// undo entry.
        /// </summary>
        [RelayCommand]
        public void InitFaceData()
        {
            this.IsInit = true;
            this.IsBottomFace = true;
            this.IsTopFace = true;
            this.IsInit = false;
            OnPropertyChanged("InitFaceData");
        }
        /// <summary>
        /// Resets the top radii and baselines silently. It then sets the linked flag to false under
        /// IsInit and back to true without IsInit. The generated setter only notifies when the
        /// value changes, so forcing false first guarantees exactly one real notification and one
        /// save.
        /// </summary>
        [RelayCommand]
        public void InitTopSurfaceData()
        {
            this.IsInit = true;
            this.TopRadiusX = 0.25;
            this.TopRadiusZ = 0.25;
            LastRadiusX_Top = 0.25;
            LastRadiusZ_Top = 0.25;
            this.IsSolidLinked_Top = false;
            this.IsInit = false;
            this.IsSolidLinked_Top = true;
            ScaleChange_Top("IsSolidLinked_Top");
        }
        /// <summary>
        /// Same pattern as InitTopSurfaceData for the bottom radii and height; TopRadius and
        /// BottomRadius are not reset by either method.
        /// </summary>
        [RelayCommand]
        public void InitBaseSurfaceData()
        {
            this.IsInit = true;
            this.BottomRadiusX = 0.5;
            this.BottomRadiusZ = 0.5;
            this.ConeHeight = 1.0;
            LastRadiusX_Base = 0.5;
            LastRadiusY_Base = 0.5;
            LastRadiusZ_Base = 0.5;
            this.IsSolidLinked_Base = false;
            this.IsInit = false;
            this.IsSolidLinked_Base = true;
            ScaleChange_Base("IsSolidLinked_Base");
        }
        /// <summary>
        /// If the division is already 32, it is first set to -1 silently so that the final
        /// assignment is a real change. For example, 32 becomes -1 and then 32 again, and that is
        /// saved; 16 goes straight to 32, and that is saved.
        /// </summary>
        [RelayCommand]
        public void InitDivisionData()
        {
            this.IsInit = true;
            if (this.Division == 32)
            {
                this.Division = -1;
            }
            this.IsInit = false;
            this.Division = 32;
        }
        /// <summary>
        /// Zeroes the derived values without saving; the next SaveChangeInfoExpand call recomputes
        /// them.
        /// </summary>
        [RelayCommand]
        public void InitAutoCalculaterData()
        {
            this.IsInit = true;
            this.Hypot = 0;
            this.Circum = 0;
            this.Diameter = 0;
            this.IsInit = false;
        }
        /// <summary>
        /// Both angles get a silent -1 where they already hold their defaults. The start is then
        /// restored silently, and only the end assignment runs the pipeline, which saves both
        /// angles in one undo entry.
        /// </summary>
        [RelayCommand]
        public void InitCircleAnglesData()
        {
            this.IsInit = true;
            if (CircleAngleStartPos == 0)
            {
                CircleAngleStartPos = -1;
            }
            if (CircleAngleEndPos == 360)
            {
                CircleAngleEndPos = -1;
            }
            this.CircleAngleStartPos = 0;
            this.IsInit = false;
            this.CircleAngleEndPos = 360;
        }
        #endregion

        #region undo
        /// <summary>
        /// Replays an undo or redo snapshot for this page's object. It returns 0 for other objects
        /// and for non-transform history, and returns 1 for any transform history of this object.
        /// The cone is applied under IsInit, so no new history is created, and then it is sent out
        /// and stored directly.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            if (message.ObjId != this.ObjectId)
            {
                return 0;
            }
            if (message is TransformUndoHistory)
            {
                TransformUndoHistory undoHis = (TransformUndoHistory)message;
                if (undoHis.Operate == TransformOperate.StructureProp)
                {
                    this.IsInit = true;
                    StructureCone cone = null;
                    // Undo applies the snapshot taken before the edit and redo applies the one
                    // taken after it. The snapshots carry no linked flags, so those keep their
                    // current values.
                    if (message.DataType == HistoryType.Undo)
                    {
                        cone = (StructureCone)undoHis.OldTransformDate;
                    }
                    else
                    {
                        cone = (StructureCone)undoHis.NewTransformDate;
                    }
                    IsTopFace = cone.IsTopFace;
                    IsBottomFace = cone.IsBottomFace;
                    SeeThroughMode = cone.SeeThroughMode;
                    TopRadius = cone.TopRadius;
                    TopRadiusX = cone.TopRadiusX;
                    TopRadiusZ = cone.TopRadiusZ;
                    CircleAngleStartPos = cone.CircleAngleStartPos;
                    CircleAngleEndPos = cone.CircleAngleEndPos;
                    BottomRadius = cone.BottomRadius;
                    BottomRadiusX = cone.BottomRadiusX;
                    BottomRadiusZ = cone.BottomRadiusZ;
                    ConeHeight = cone.ConeHeight;
                    Division = cone.Division;
                    LastRadiusX_Top = TopRadiusX;
                    LastRadiusZ_Top = TopRadiusZ;
                    LastRadiusX_Base = BottomRadiusX;
                    LastRadiusZ_Base = BottomRadiusZ;

                    NotifyUnityToCone(undoHis.ObjId);
                    SaveChangeInfoExpand(undoHis.ObjId);
                    this.IsInit = false;
                }
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Starts a history entry by copying the stored cone field by field into a new object. The
        /// copy is needed because SaveChangeInfoExpand later mutates the stored cone in place. If
        /// the object id is unknown, the entry is cleared so that AddTransformUndoHistory does
        /// nothing.
        /// </summary>
        public override void CreateTransformUndoHistory(TransformOperate operate)
        {
            if (UndoUtils.IsLocked())
            {
                return;
            }
            this.undoHistory = new TransformUndoHistory();
            this.undoHistory.ObjId = ObjectId;
            this.undoHistory.OwnerUIParts = this;
            this.undoHistory.Operate = operate;

            GeneralObject obj = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (obj == null)
            {
                this.undoHistory = null;
                return;
            }

            if (operate == TransformOperate.StructureProp)
            {
                StructureCone cone = (StructureCone)((StructureObject)obj).StructurePrefab;
                StructureCone newCone = new StructureCone();
                newCone.IsTopFace = (cone.IsTopFace);
                newCone.IsBottomFace = (cone.IsBottomFace);
                newCone.SeeThroughMode = (cone.SeeThroughMode);
                newCone.TopRadius = (cone.TopRadius);
                newCone.TopRadiusX = (cone.TopRadiusX);
                newCone.TopRadiusZ = (cone.TopRadiusZ);
                newCone.CircleAngleStartPos = (cone.CircleAngleStartPos);
                newCone.CircleAngleEndPos = (cone.CircleAngleEndPos);
                newCone.BottomRadius = (cone.BottomRadius);
                newCone.BottomRadiusX = (cone.BottomRadiusX);
                newCone.BottomRadiusZ = (cone.BottomRadiusZ);
                newCone.ConeHeight = (cone.ConeHeight);
                newCone.Division = (cone.Division);

                this.undoHistory.OldTransformDate = newCone;
            }
        }
        /// <summary>
        /// Completes the entry started by CreateTransformUndoHistory, snapshotting the stored cone
        /// after the save, and adds it only for structure-property edits; it does nothing while
        /// undo is locked.
        /// </summary>
        public override void AddTransformUndoHistory()
        {
            if (UndoUtils.IsLocked())
            {
                return;
            }
            if (this.undoHistory == null)
            {
                return;
            }

            GeneralObject obj = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);

            if (undoHistory.Operate == TransformOperate.StructureProp)
            {
                StructureCone cone = (StructureCone)((StructureObject)obj).StructurePrefab;
                StructureCone newCone = new StructureCone();
                newCone.IsTopFace = (cone.IsTopFace);
                newCone.IsBottomFace = (cone.IsBottomFace);
                newCone.SeeThroughMode = (cone.SeeThroughMode);
                newCone.TopRadius = (cone.TopRadius);
                newCone.TopRadiusX = (cone.TopRadiusX);
                newCone.TopRadiusZ = (cone.TopRadiusZ);
                newCone.CircleAngleStartPos = (cone.CircleAngleStartPos);
                newCone.CircleAngleEndPos = (cone.CircleAngleEndPos);
                newCone.BottomRadius = (cone.BottomRadius);
                newCone.BottomRadiusX = (cone.BottomRadiusX);
                newCone.BottomRadiusZ = (cone.BottomRadiusZ);
                newCone.ConeHeight = (cone.ConeHeight);
                newCone.Division = (cone.Division);

                this.undoHistory.NewTransformDate = newCone;
                UndoUtils.Add(this.undoHistory);
            }

        }

        /// <summary>
        /// Runs on the SimUndoCommandDeactivate message: it removes the undo registration, then the
        /// page-specific action.
        /// </summary>
        public void BaseOnDeactivated()
        {
            SimUnregisterUndoAction();
            UnUIUndoAction();
        }

        /// <summary>
        /// Runs on the SimUndoPageCommandActivation message, mirroring BaseOnDeactivated in
        /// reverse.
        /// </summary>
        public void BaseOnLoad()
        {
            SimRegisterUndoAction();
            UIUndoAction();
        }
        #endregion
    }
}
