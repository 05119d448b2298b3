/*
 * Drives the shared transform panel used when several objects are selected at once. Six nullable
 * fields each show a position or rotation axis that all selected non-collection objects share, and
 * null where their values differ. An edit to any Position_ or Rotation_ field runs through
 * OnPropertyChanged, which records the old values for undo, sends the new values for every
 * selected object through UpdateObjectMsg, writes them into each object's ConfigInfo, then records
 * the new values and pushes the entry. Updates that arrive by message set isUnitySend and IsInit,
 * so writing them back into the fields sends nothing and records no undo. OnUndoCallback replays
 * an entry's old or new values onto the objects and refreshes the fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio.Enumeration;
using LorviZa.Common;
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using Wpf.Ui.Controls;
using IIAController.Controller;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels.MultiControl
{
    public partial class MultiControlTransformPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Callbacks that Load and UnLoad run right after the undo actions are registered or
        /// unregistered; either may be left null.
        /// </summary>
        public Action UIUndoAction;
        public Action UnUIUndoAction;

        /// <summary>
        /// Shared X of the selected objects' centers, or null when they differ; the Y and Z fields
        /// below follow the same rule. The underscore in these names is what OnPropertyChanged keys
        /// on: the text before it picks position or rotation handling.
        /// </summary>
        [ObservableProperty]
        private double? _position_X = null;

        [ObservableProperty]
        private double? _position_Y = null;

        [ObservableProperty]
        private double? _position_Z = null;

        /// <summary>
        /// Rotation counterparts of the position fields: each holds the value all selected objects
        /// share on that axis, or null for mixed values. Values are written back with 1 instead of
        /// 6 as the second GetNumberFloat2 argument.
        /// </summary>
        [ObservableProperty]
        private double? _rotation_X = null;

        [ObservableProperty]
        private double? _rotation_Y = null;

        [ObservableProperty]
        private double? _rotation_Z = null;

        /// <summary>
        /// Input limits for the position fields, each a fixed range shifted by the first stage's
        /// UserCoordinate. With UserCoordinate.X = 10, X runs from -260 to 240; Y spans ±500
        /// instead of ±250.
        /// </summary>
        [ObservableProperty]
        private double _positionMinX;

        [ObservableProperty]
        private double _positionMaxX;
        [ObservableProperty]
        private double _positionMinY;
        [ObservableProperty]
        private double _positionMaxY;
        [ObservableProperty]
        private double _positionMinZ;
        [ObservableProperty]
        private double _positionMaxZ;

        /// <summary>
        /// Font size for the radio button text, set by UpdateFontSizeByLanguage: 14 for Japanese
        /// and 12 for any other language.
        /// </summary>
        [ObservableProperty]
        private double _radioTextFontSize = 14;

        /// <summary>
        /// True only while a device update message is being applied. Every Notify method returns at
        /// once when it is set, so values that came in by message are not sent back out.
        /// </summary>
        private bool isUnitySend;

        /// <summary>
        /// Caches the selection on the first undo entry after the page loads or the selection
        /// changes. CreateTransformUndoHistory compares it with the live selection.
        /// </summary>
        public string[] objectList;

        public bool IsUpdateValue;

        /// <summary>
        /// Entry under construction between CreateTransformUndoHistory and AddTransformUndoHistory.
        /// It is set to null when any object in the selection can't be found, and Add then skips
        /// it.
        /// </summary>
        public TransformUndoHistoryList undoHistory;


        /// <summary>
        /// Setting IsActive is what leads OnActivated to register the message handlers. IsInit is
        /// held true while the limits are set, so the property changes they raise don't enter the
        /// undo path in OnPropertyChanged. StageList(true) is indexed at 0, so at least one stage
        /// must exist when the page is built.
        /// </summary>
        public MultiControlTransformPageViewModel()
        {
            if (!IsActive)
            {
                IsActive = true;
            }
            UpdateFontSizeByLanguage();
            IsInit = true;
            var objList = MasterDataManager.Default.StageList(true);
            var stageData = objList[0];
            if (stageData != null)
            {
                PositionMinX = -250 - stageData.UserCoordinate.X;
                PositionMaxX = 250 - stageData.UserCoordinate.X;
                PositionMinY = -500 - stageData.UserCoordinate.Y;
                PositionMaxY = 500 - stageData.UserCoordinate.Y;

                PositionMinZ = -250 - stageData.UserCoordinate.Z;
                PositionMaxZ = 250 - stageData.UserCoordinate.Z;
            }
            IsInit = false;
            
        }

        /// <summary>
        /// Routes every edit of a transform field. Each qualifying change first refreshes the
        /// limits from the stage. It sets IsInit around those assignments so their own
        /// notifications skip this branch before the edit is handled.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // IsInit marks bulk or programmatic updates, so only changes made outside it, with a
            // property name, go on to the undo and send path.
            if (IsInit==false && string.IsNullOrEmpty(e.PropertyName) == false)
            {
                var objList = MasterDataManager.Default.StageList(true);
                var stageData = objList[0];
                if (stageData != null)
                {
                    IsInit = true;
                    PositionMinX = -250 - stageData.UserCoordinate.X;
                    PositionMaxX = 250 - stageData.UserCoordinate.X;
                    PositionMinY = -500 - stageData.UserCoordinate.Y;
                    PositionMaxY = 500 - stageData.UserCoordinate.Y;

                    PositionMinZ = -250 - stageData.UserCoordinate.Z;
                    PositionMaxZ = 250 - stageData.UserCoordinate.Z;
                    IsInit = false;
                }
                
                // The property name is cut at its first underscore and lower-cased, so
                // "Position_X" gives "position". Names without an underscore, such as PositionMinX
                // or RadioTextFontSize, never get past the pos check.
                var oPropertyName = e.PropertyName.Trim();
                int pos = oPropertyName.IndexOf("_");
                if (pos > -1)
                {

                    oPropertyName = oPropertyName.Substring(0, pos).ToLower();
                    var data = new TransformUndoHistory();
                    data.ObjId = ObjectId;
                    data.OwnerUIParts = this;
                    switch (oPropertyName)
                    {
                        // The order inside each case matters. CreateTransformUndoHistory reads the
                        // old values from ConfigInfo before SaveChange overwrites them, and
                        // AddTransformUndoHistory below reads the new values afterwards.
                        case "position":
                            CreateTransformUndoHistory(TransformOperate.Position);
                            NotifyUnityPosition(ObjectId);
                            SaveChangeInfoCenter(ObjectId);
                            break;
                        case "rotation":
                            CreateTransformUndoHistory(TransformOperate.Rotation);
                            NotifyUnityRotation(ObjectId);
                            SaveChangeInfoRotation(ObjectId);
                            break;
                    }
                    // Runs for any underscored name. It fills in the new values from ConfigInfo
                    // and pushes the entry built above, or returns when that entry was cancelled
                    // or the undo stack is locked.
                    AddTransformUndoHistory();
                }
            }
        }

        /// <summary>
        /// Subscribes to the tokens this page reacts to: close requests, center and rotation
        /// updates from the device side, undo activation and deactivation, and a change of the
        /// multi-selection. Each registration has a matching Unregister in OnDeactivated, keyed on
        /// the same message type and token.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.TransformPageClose, (o, m) => { CheckCanbeClose(m); });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.DeviceUpdateConfigInfoCenter, (o, m) => { UpdateDeviceConfigInfoCenter(m); });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.DeviceUpdateConfigInfoRotation, (o, m) => { UpdateDeviceConfigInfoRotation(m); });

            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoCommandDeactivate, (o, m) => { UnLoad(); });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SimUndoCommandActivation, (o, m) => { Load(); });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MultipleDeviceSelected, (o, m) => { Onload(); });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.TransformPageClose);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoCenter);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.DeviceUpdateConfigInfoRotation);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandDeactivate);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SimUndoCommandActivation);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MultipleDeviceSelected);
        }
        /// <summary>
        /// Resets the shown values to zero for the named tab. The token is compared
        /// case-sensitively against "Position" and "Rotation"; null or any other text does nothing.
        /// </summary>
        public override void InitShowData(object obj)
        {
            var name = obj == null ? string.Empty : obj.ToString();
            switch (name)
            {
                case "Position":
                    LoadPositionData(ObjectId);
                    break;
                case "Rotation":
                    LoadRotationData(ObjectId);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Replies only to a close request aimed at this page's ObjectId, and always allows
        /// closing. Requests for other pages get no reply from here.
        /// </summary>
        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            bool can = true;
            if (ObjectId != message.ObjectId)
                return;
            message.Reply(can);
        }
        /// <summary>
        /// Recomputes the six shown values from the given ids, skipping unknown ids and
        /// collections. For each axis, a value shared by all objects is shown and mixed values show
        /// null: center X values of 1.5 and 1.5 give 1.5, while 1.5 and 2.0 give null. IsInit stays
        /// true throughout, so these assignments record no undo and send nothing. With no usable
        /// objects it returns without touching the fields.
        /// </summary>
        private void CheckNumber(string[] ids)
        {
            IsInit = true;
            var generalObjList = new List<GeneralObject>();
            foreach (var id in ids)
            {
                var GeneralObject = MasterDataManager.Default.GetObject(id) as GeneralObject;
                if (GeneralObject != null && MasterDataManager.Default.GetObject(id).ObjType != ObjectTypes.Collection)
                {
                    generalObjList.Add(GeneralObject);
                }
            }
            if (generalObjList.Count <= 0)
            {
                IsInit = false;
                return;
            }
            var distinctValues_PositionX = generalObjList.Select(x => x.ConfigInfo.Center.X).Distinct().Count();
            if (distinctValues_PositionX <= 1)
            {
                Position_X = generalObjList[0].ConfigInfo.Center.X;
            }
            else
            {
                Position_X = null;
            }
            var distinctValues_PositionY = generalObjList.Select(x => x.ConfigInfo.Center.Y).Distinct().Count();
            if (distinctValues_PositionY <= 1)
            {
                Position_Y = generalObjList[0].ConfigInfo.Center.Y;
            }
            else
            {
                Position_Y = null;
            }
            var distinctValues_PositionZ = generalObjList.Select(x => x.ConfigInfo.Center.Z).Distinct().Count();
            if (distinctValues_PositionZ <= 1)
            {
                Position_Z = generalObjList[0].ConfigInfo.Center.Z;
            }
            else
            {
                Position_Z = null;
            }
            var distinctValues_RotationX = generalObjList.Select(x => x.ConfigInfo.Rotation.X).Distinct().Count();
            if (distinctValues_RotationX <= 1)
            {
                Rotation_X = generalObjList[0].ConfigInfo.Rotation.X;
            }
            else
            {
                Rotation_X = null;
            }
            var distinctValues_RotationY = generalObjList.Select(x => x.ConfigInfo.Rotation.Y).Distinct().Count();
            if (distinctValues_RotationY <= 1)
            {
                Rotation_Y = generalObjList[0].ConfigInfo.Rotation.Y;
            }
            else
            {
                Rotation_Y = null;
            }
            var distinctValues_RotationZ = generalObjList.Select(x => x.ConfigInfo.Rotation.Z).Distinct().Count();
            if (distinctValues_RotationZ <= 1)
            {
                Rotation_Z = generalObjList[0].ConfigInfo.Rotation.Z;
            }
            else
            {
                Rotation_Z = null;
            }
            IsInit = false;
        }
        /// <summary>
        /// Applies the same per-axis merge as CheckNumber, but over the live multi-selection
        /// without collections, after the base update. It returns early when that selection has one
        /// id or none, leaving the fields as they were.
        /// </summary>
        public override void UpdateShowData(string message)
        {
            IsInit = true;
            base.UpdateShowData(message);

            var ids = MasterDataManager.Default.GetMultiControlObjectExcludeCollect();
            var generalObjList = new List<GeneralObject>();
            if (ids.Count <= 1)
            {
                IsInit = false;
                return;
            }
            foreach (var id in ids)
            {
                var GeneralObject = MasterDataManager.Default.GetObject(id) as GeneralObject;
                if (GeneralObject!=null&&MasterDataManager.Default.GetObject(id).ObjType!=ObjectTypes.Collection)
                {
                    generalObjList.Add(GeneralObject);
                }
            }

            var distinctValues_PositionX = generalObjList.Select(x => x.ConfigInfo.Center.X).Distinct().Count();
            if (distinctValues_PositionX <= 1)
            {
                Position_X = generalObjList[0].ConfigInfo.Center.X;
            }
            else
            {
                Position_X = null;
            }
            var distinctValues_PositionY = generalObjList.Select(x => x.ConfigInfo.Center.Y).Distinct().Count();
            if (distinctValues_PositionY <= 1)
            {
                Position_Y = generalObjList[0].ConfigInfo.Center.Y;
            }
            else
            {
                Position_Y = null;
            }
            var distinctValues_PositionZ = generalObjList.Select(x => x.ConfigInfo.Center.Z).Distinct().Count();
            if (distinctValues_PositionZ <= 1)
            {
                Position_Z = generalObjList[0].ConfigInfo.Center.Z;
            }
            else
            {
                Position_Z = null;
            }
            var distinctValues_RotationX = generalObjList.Select(x => x.ConfigInfo.Rotation.X).Distinct().Count();
            if (distinctValues_RotationX <= 1)
            {
                Rotation_X = generalObjList[0].ConfigInfo.Rotation.X;
            }
            else
            {
                Rotation_X = null;
            }
            var distinctValues_RotationY = generalObjList.Select(x => x.ConfigInfo.Rotation.Y).Distinct().Count();
            if (distinctValues_RotationY <= 1)
            {
                Rotation_Y = generalObjList[0].ConfigInfo.Rotation.Y;
            }
            else
            {
                Rotation_Y = null;
            }
            var distinctValues_RotationZ = generalObjList.Select(x => x.ConfigInfo.Rotation.Z).Distinct().Count();
            if (distinctValues_RotationZ <= 1)
            {
                Rotation_Z = generalObjList[0].ConfigInfo.Rotation.Z;
            }
            else
            {
                Rotation_Z = null;
            }
            IsInit = false;
        }

        /// <summary>
        /// Shows zero on every position axis and applies it to all selected objects. Z is first set
        /// to a tiny nonzero value under IsInit so that the final Z = 0 is a real change. The
        /// generated setter raises PropertyChanged only when the value differs, and that
        /// notification, now outside IsInit, runs the undo, send and save path with X, Y and Z all
        /// at 0.
        /// </summary>
        private void LoadPositionData(string objID)
        {
            IsInit = true;
            Position_X = 0;
            Position_Y = 0;
            Position_Z = 0.000001;

            IsInit = false;
            Position_Z = 0;
        }
        /// <summary>
        /// Rotation version of LoadPositionData. It uses the same nonzero Z step to force one
        /// notification that applies zero rotation on all axes.
        /// </summary>
        private void LoadRotationData(string objID)
        {
            IsInit = true;
            Rotation_X = 0;
            Rotation_Y = 0;
            Rotation_Z = 0.000001;

            IsInit = false;
            Rotation_Z = 0;
        }

        /// <summary>
        /// Maps three mode flags to a number, and the first true flag wins: horizontal gives 0,
        /// vertical 1, roll 2. With vertical and roll both true it returns 1; with no flag set it
        /// returns 0, the same as horizontal.
        /// </summary>
        private int GetAngleMode(bool isHorizontalPlaneMode, bool isVerticalPlaneMode, bool isRollMode)
        {
            int angleMode = 0;

            if (isHorizontalPlaneMode)
                angleMode = 0;
            else if (isVerticalPlaneMode)
                angleMode = 1;
            else if (isRollMode)
                angleMode = 2;

            return angleMode;
        }
        /// <summary>
        /// Sends one center per selected non-collection object. Each axis that has a shared value
        /// replaces that axis for every object, after GetNumberFloat2 with 6; a null axis keeps
        /// each object's own value. With Position_X = 5 and Position_Y and Position_Z null, objects
        /// at (1,2,3) and (4,7,9) are sent as (5,2,3) and (5,7,9). The objectId argument isn't
        /// read.
        /// </summary>
        private void NotifyUnityPosition(string objectId)
        {
            if (isUnitySend == true)
            {
                return;
            }
            
            var ids = MasterDataManager.Default.GetMultiControlObjectExcludeCollect();
            var remainIds = new List<string>();
            var vector3s = new List<IIAVector3>();
            var msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            foreach (var id in ids)
            {
                var GeneralObject = MasterDataManager.Default.GetObject(id) as GeneralObject;
                if (GeneralObject != null)
                {
                    var vector3 = new IIAVector3();
                    if (Position_X != null)
                    {
                        vector3.X = Utilities.Utilities.GetNumberFloat2((double)Position_X, 6);
                    }
                    else
                    {
                        vector3.X = GeneralObject.ConfigInfo.Center.X;
                    }
                    if (Position_Y != null)
                    {
                        vector3.Y = Utilities.Utilities.GetNumberFloat2((double)Position_Y, 6);
                    }
                    else
                    {
                        vector3.Y = GeneralObject.ConfigInfo.Center.Y;
                    }
                    if (Position_Z != null)
                    {
                        vector3.Z = Utilities.Utilities.GetNumberFloat2((double)Position_Z, 6);
                    }
                    else
                    {
                        vector3.Z = GeneralObject.ConfigInfo.Center.Z;
                    }
                    // Ids and vectors are added together, so the two arrays stay the same length
                    // and aligned by index.
                    if (MasterDataManager.Default.GetObject(id).ObjType != ObjectTypes.Collection)
                    {
                        remainIds.Add(id);
                        vector3s.Add(vector3);
                    }
                }
            }
            // The reply callback is empty, so nothing here waits for or reads the result.
            msg.UpdateConfigInfo_CenterWpf(remainIds.ToArray(), vector3s.ToArray(), (v) => { });
        }
        /// <summary>
        /// Rotation counterpart of NotifyUnityPosition. It uses 1 as the GetNumberFloat2 argument
        /// and sends through UpdateConfigInfo_RotationWpf.
        /// </summary>
        private void NotifyUnityRotation(string objectId)
        {
            if (isUnitySend == true)
            {
                return;
            }
            var ids = MasterDataManager.Default.GetMultiControlObjectExcludeCollect();
            var msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            var remainIds = new List<string>();
            var vector3s = new List<IIAVector3>();
            foreach (var id in ids)
            {
                var GeneralObject = MasterDataManager.Default.GetObject(id) as GeneralObject;
                if (GeneralObject != null)
                {
                    var vector3 = new IIAVector3();
                    if (Rotation_X != null)
                    {
                        vector3.X = Utilities.Utilities.GetNumberFloat2((double)Rotation_X, 1);
                    }
                    else
                    {
                        vector3.X = GeneralObject.ConfigInfo.Rotation.X;
                    }
                    if (Rotation_Y != null)
                    {
                        vector3.Y = Utilities.Utilities.GetNumberFloat2((double)Rotation_Y, 1);
                    }
                    else
                    {
                        vector3.Y = GeneralObject.ConfigInfo.Rotation.Y;
                    }
                    if (Rotation_Z != null)
                    {
                        vector3.Z = Utilities.Utilities.GetNumberFloat2((double)Rotation_Z, 1);
                    }
                    else
                    {
                        vector3.Z = GeneralObject.ConfigInfo.Rotation.Z;
                    }
                    if (MasterDataManager.Default.GetObject(id).ObjType != ObjectTypes.Collection)
                    {
                        remainIds.Add(id);
                        vector3s.Add(vector3);
                    }
                }
            }
            msg.UpdateConfigInfo_RotationWpf(remainIds.ToArray(), vector3s.ToArray(), (v) => { });
        }
        private void NotifyUnityScale(string objID)
        {
        }
        /// <summary>
        /// Applies centers pushed by message: value[0] holds ids and value[1] the matching centers,
        /// paired by index. Ids past the end of the center array are skipped, and any array length
        /// other than 2 leaves the objects untouched. Both flags are set first, so the refresh
        /// through UpdateShowData at the end sends nothing back and records no undo.
        /// </summary>
        private void UpdateDeviceConfigInfoCenter(object obj)
        {
            isUnitySend = true;
            IsInit = true;
            var value = (object[])obj;
            if (value.Length == 2)
            {
                var objIDs = (string[])value[0];
                for (int i = 0; i < objIDs.Length; i++)
                {
                    var objID = objIDs[i];
                    var GeneralObject = MasterDataManager.Default.GetObject(objID) as GeneralObject;
                    var vector3arr = (IIAVector3[])value[1];
                    if (i < vector3arr.Length)
                    {
                        // The limits are recomputed from the first stage for each applied id,
                        // using the same formula as the constructor.
                        var objList = MasterDataManager.Default.StageList(true);
                        var stageData = objList[0];
                        if (stageData != null)
                        {
                            PositionMinX = -250 - stageData.UserCoordinate.X;
                            PositionMaxX = 250 - stageData.UserCoordinate.X;
                            PositionMinY = -500 - stageData.UserCoordinate.Y;
                            PositionMaxY = 500 - stageData.UserCoordinate.Y;

                            PositionMinZ = -250 - stageData.UserCoordinate.Z;
                            PositionMaxZ = 250 - stageData.UserCoordinate.Z;
                        }
                        var vector3 = vector3arr[i];
                        if (GeneralObject != null)
                        {
                            GeneralObject.ConfigInfo.Center = vector3;
                        }
                    }
                }
            }
            IsInit = false;
            isUnitySend = false;
            UpdateShowData(ObjectId);
        }
        /// <summary>
        /// Applies rotations pushed by message as a three-element array: ids, new rotations, and
        /// centers written as each object's Center at the same index. Because value[2] is read
        /// under the rotation array's bound, it must be at least that long for every id that gets a
        /// rotation. The shown values are then merged from the received ids by CheckNumber, and
        /// again from the live selection by UpdateShowData.
        /// </summary>
        private void UpdateDeviceConfigInfoRotation(object obj)
        {
            isUnitySend = true;
            IsInit = true;
            var value = (object[])obj;
            if (value.Length == 3)
            {
                var objIDs = (string[])value[0];
                for (int i = 0; i < objIDs.Length; i++)
                {
                    var objID = objIDs[i];
                    var GeneralObject = MasterDataManager.Default.GetObject(objID) as GeneralObject;
                    var vector3arr = (IIAVector3[])value[1];
                    var oldVector3Arr = (IIAVector3[])value[2];
                    if (i < vector3arr.Length)
                    {
                        var vector3 = vector3arr[i];
                        if (GeneralObject != null)
                        {
                            GeneralObject.ConfigInfo.Rotation = vector3;
                            GeneralObject.ConfigInfo.Center = oldVector3Arr[i];
                        }
                    }
                }
                CheckNumber(objIDs);
            }
            IsInit = false;
            isUnitySend = false;
            UpdateShowData(ObjectId);
        }
        private void UpdateDeviceConfigInfoScale(object obj)
        {
        }
        /// <summary>
        /// Writes the shared position into each selected non-collection object's ConfigInfo.Center.
        /// It uses the same per-axis rule and GetNumberFloat2 argument as NotifyUnityPosition, so
        /// the model matches what was sent. It runs after the undo entry has captured the old
        /// centers.
        /// </summary>
        private void SaveChangeInfoCenter(string objID)
        {
            var ids = MasterDataManager.Default.GetMultiControlObjectExcludeCollect();
            foreach (var id in ids)
            {
                var GeneralObject = MasterDataManager.Default.GetObject(id) as GeneralObject;
                if (GeneralObject != null)
                {
                    var vector3 = new IIAVector3();
                    if (Position_X != null)
                    {
                        vector3.X = Utilities.Utilities.GetNumberFloat2((double)Position_X, 6);
                    }
                    else
                    {
                        vector3.X = GeneralObject.ConfigInfo.Center.X;
                    }
                    if (Position_Y != null)
                    {
                        vector3.Y = Utilities.Utilities.GetNumberFloat2((double)Position_Y, 6);
                    }
                    else
                    {
                        vector3.Y = GeneralObject.ConfigInfo.Center.Y;
                    }
                    if (Position_Z != null)
                    {
                        vector3.Z = Utilities.Utilities.GetNumberFloat2((double)Position_Z, 6);
                    }
                    else
                    {
                        vector3.Z = GeneralObject.ConfigInfo.Center.Z;
                    }
                    GeneralObject.ConfigInfo.Center = vector3;
                }
            }
        }
        /// <summary>
        /// Rotation counterpart of SaveChangeInfoCenter. It walks the multi-control object's full
        /// SelectElement list, and any entry that is a GeneralObject gets the new rotation.
        /// </summary>
        private void SaveChangeInfoRotation(string objID)
        {
            var ids = MasterDataManager.Default.GetMultiControlObject().SelectElement;
            foreach (var id in ids)
            {
                var GeneralObject = MasterDataManager.Default.GetObject(id) as GeneralObject;
                if (GeneralObject != null)
                {
                    var vector3 = new IIAVector3();
                    if (Rotation_X != null)
                    {
                        vector3.X = Utilities.Utilities.GetNumberFloat2((double)Rotation_X, 1);
                    }
                    else
                    {
                        vector3.X = GeneralObject.ConfigInfo.Rotation.X;
                    }
                    if (Rotation_Y != null)
                    {
                        vector3.Y = Utilities.Utilities.GetNumberFloat2((double)Rotation_Y, 1);
                    }
                    else
                    {
                        vector3.Y = GeneralObject.ConfigInfo.Rotation.Y;
                    }
                    if (Rotation_Z != null)
                    {
                        vector3.Z = Utilities.Utilities.GetNumberFloat2((double)Rotation_Z, 1);
                    }
                    else
                    {
                        vector3.Z = GeneralObject.ConfigInfo.Rotation.Z;
                    }
                    GeneralObject.ConfigInfo.Rotation = vector3;
                }
            }
            
        }

        /// <summary>
        /// Replays a recorded multi-object transform. Only entries with no ObjId, recorded by an
        /// instance of this same class, are handled; anything else returns 0 so another handler can
        /// take it. Undo applies OldTransformDate and redo applies NewTransformDate. It returns 1
        /// after applying a non-empty list, and 0 otherwise.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            if (string.IsNullOrEmpty(message.ObjId) == false || message.OwnerUIParts.GetType() != GetType())
            {
                return 0;
            }

            if (message is TransformUndoHistoryList)
            {
                var tmpMsg = (TransformUndoHistoryList)message;
                if (tmpMsg.TransformList.Count > 0)
                {
                    var strIds = new List<string>();
                    if (tmpMsg.Operate == TransformOperate.Position)
                    {
                        var strObjId = new List<string>();
                        var vector3 = new List<IIAVector3>();
                        IsInit = true;
                        foreach (var item in tmpMsg.TransformList)
                        {
                            IIAVector3 transformdata;
                            // Position entries store a bare IIAVector3 per object.
                            if (message.DataType == HistoryType.Undo)
                            {
                                transformdata = (IIAVector3)item.OldTransformDate;
                            }
                            else
                            {
                                transformdata = (IIAVector3)item.NewTransformDate;
                            }
                            var GeneralObject = MasterDataManager.Default.GetObject(item.ObjId) as GeneralObject;

                            if (GeneralObject != null)
                            {
                                GeneralObject.ConfigInfo.Center = transformdata;
                            }
                            if (MasterDataManager.Default.GetObject(item.ObjId).ObjType != ObjectTypes.Collection)
                            {
                                strObjId.Add(item.ObjId);
                                vector3.Add(transformdata);
                            }
                        }
                        MultiNotifyUnityPosition(strObjId.ToArray(), vector3.ToArray());
                        IsInit = false;
                    }
                    else if (tmpMsg.Operate == TransformOperate.Rotation)
                    {
                        var strObjId = new List<string>();
                        var vector3 = new List<IIAVector3>();
                        var Rvector3 = new List<IIAVector3>();
                        IsInit = true;
                        foreach (var item in tmpMsg.TransformList)
                        {
                            // Rotation entries store a ConfigInformation that holds both center
                            // and rotation, so both are restored together.
                            ConfigInformation transformdata = null;
                            if (message.DataType == HistoryType.Undo)
                            {
                                transformdata = (ConfigInformation)item.OldTransformDate;
                            }
                            else
                            {
                                transformdata = (ConfigInformation)item.NewTransformDate;
                            }
                            var GeneralObject = MasterDataManager.Default.GetObject(item.ObjId) as GeneralObject;

                            if (GeneralObject != null)
                            {
                                GeneralObject.ConfigInfo.Center = transformdata.Center;
                                GeneralObject.ConfigInfo.Rotation = transformdata.Rotation;
                            }
                            if (MasterDataManager.Default.GetObject(item.ObjId).ObjType != ObjectTypes.Collection)
                            {
                                strObjId.Add(item.ObjId);
                                vector3.Add(transformdata.Center);
                                Rvector3.Add(transformdata.Rotation);
                            }
                            MultiNotifyUnityRotation(strObjId.ToArray(), vector3.ToArray(), Rvector3.ToArray());
                        }

                        IsInit = false;
                    }
                    foreach (var item in tmpMsg.TransformList)
                    {
                        strIds.Add(item.ObjId);
                    }
                    // Only the transformed objects feed the shown values. The collect ids kept in
                    // FMPOutPutIDs are added afterwards, so the DeviceSelected message reselects
                    // them as well.
                    CheckNumber(strIds.ToArray());
                    foreach (var item in tmpMsg.FMPOutPutIDs)
                    {
                        strIds.Add(item);
                    }
                    WeakReferenceMessenger.Default.Send<List<string>, string>(strIds, MessageToken.DeviceSelected);
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Used by undo replay: sends already paired id and center arrays as given, with none of
        /// the per-axis merging done in NotifyUnityPosition.
        /// </summary>
        private void MultiNotifyUnityPosition(string[] objID, IIAVector3[] vector3)
        {
            if (isUnitySend == true)
            {
                return;
            }
            var msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            msg.UpdateConfigInfo_CenterWpf(objID, vector3, (v) => { });
        }
        /// <summary>
        /// Sends centers and rotations together when a rotation entry is replayed.
        /// </summary>
        private void MultiNotifyUnityRotation(string[] objID, IIAVector3[] vector3, IIAVector3[] Rvector3)
        {
            if (isUnitySend == true)
            {
                return;
            }
            var msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            msg.UpdateConfigInfo_CenterRotationWpf(objID, vector3, Rvector3, (v) => { });
        }
        /// <summary>
        /// Handler for SimUndoCommandActivation: registers this page's undo action, then runs the
        /// UI callback.
        /// </summary>
        public void Load()
        {
            SimRegisterUndoAction();
            UIUndoAction?.Invoke();
        }

        /// <summary>
        /// Handler for MultipleDeviceSelected. Clearing objectList makes the next
        /// CreateTransformUndoHistory capture the new selection, and CheckNumber refreshes the
        /// shown values from it.
        /// </summary>
        public void Onload()
        {
            var ids = MasterDataManager.Default.GetMultiControlObjectExcludeCollect();
            objectList = null;
            CheckNumber(ids.ToArray());
        }

        /// <summary>
        /// Handler for SimUndoCommandDeactivate; it reverses Load in the same order.
        /// </summary>
        public void UnLoad()
        {
            SimUnregisterUndoAction();
            UnUIUndoAction?.Invoke();
        }

        /// <summary>
        /// Starts an undo entry by taking a snapshot of the current ConfigInfo of every cached
        /// selected object before the edit is applied. It does nothing while UndoUtils is locked.
        /// The entry's ObjId is null, which is what OnUndoCallback checks to claim it. The operate
        /// is also stored globally so AddTransformUndoHistory can compare against it.
        /// </summary>
        public override void CreateTransformUndoHistory(TransformOperate operate)
        {
            if (UndoUtils.IsLocked())
            {
                return;
            }

            undoHistory = new TransformUndoHistoryList();
            undoHistory.ObjId = null;
            undoHistory.OwnerUIParts = this;
            undoHistory.Operate = operate;
            CommonGlobal.NowTransformOperate = operate;
            // The selection is captured on first use and reused until it changes. When its size
            // no longer matches the live selection, the collect ids in the live selection are
            // stored so that undo can reselect them.
            if (objectList == null)
            {
                objectList = IIAController.Controller.MasterDataManager.Default.GetMultiControlObject().SelectElement.ToArray();
            }
            if (objectList.Count() != IIAController.Controller.MasterDataManager.Default.GetMultiControlObject().SelectElement.Count)
            {
                var remainIds = IIAController.Controller.MasterDataManager.Default.GetMultiControlObject().SelectElement.Where(objId => IIAController.Controller.MasterDataManager.Default.GetObject(objId)?.ObjType == ObjectTypes.Collection).ToList();
                if (remainIds.Count != 0)
                {
                    foreach (string id in remainIds)
                    {
                        undoHistory.FMPOutPutIDs.Add(id);
                    }
                }
            }
            // Objects that are collects on the current stage are left out of the snapshot, so only
            // non-collect objects get restored.
            var remainCollectsByStage = IIAController.Controller.MasterDataManager.Default.CollectList(true);
            var remainCollectIds = remainCollectsByStage.Select(x => x.ObjId).ToHashSet();

            foreach (var objId in objectList.Where(id => !remainCollectIds.Contains(id)).ToList()) // 過濾出不在remainCollectIds中的objId
            {
                var tmpData = new TransformUndoHistory();
                var tmpObj = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(objId);
                // A missing object cancels the whole entry instead of recording a partial one.
                if (tmpObj == null)
                {
                    undoHistory = null;
                    return;
                }
                tmpData.ObjId = tmpObj.ObjId;
                switch (operate)
                {
                    // Each axis is copied into a new vector, so the entry holds its own values
                    // rather than the object's Center instance.
                    case TransformOperate.Position:
                        var oldvector3 = new IIAVector3();
                        oldvector3.X = tmpObj.ConfigInfo.Center.X;
                        oldvector3.Y = tmpObj.ConfigInfo.Center.Y;
                        oldvector3.Z = tmpObj.ConfigInfo.Center.Z;
                        tmpData.OldTransformDate = oldvector3;
                        break;
                    case TransformOperate.Rotation:
                        var oldRvector3 = new ConfigInformation();
                        var oldcvector3 = new IIAVector3();
                        oldcvector3.X = tmpObj.ConfigInfo.Center.X;
                        oldcvector3.Y = tmpObj.ConfigInfo.Center.Y;
                        oldcvector3.Z = tmpObj.ConfigInfo.Center.Z;
                        oldRvector3.Center = oldcvector3;
                        var oldRotationvector3 = new IIAVector3();
                        oldRotationvector3.X = tmpObj.ConfigInfo.Rotation.X;
                        oldRotationvector3.Y = tmpObj.ConfigInfo.Rotation.Y;
                        oldRotationvector3.Z = tmpObj.ConfigInfo.Rotation.Z;
                        oldRvector3.Rotation = oldRotationvector3;
                        tmpData.OldTransformDate = oldRvector3;
                        break;
                    default:
                        break;
                }
                undoHistory.TransformList.Add(tmpData);
            }
        }

        /// <summary>
        /// Completes the pending entry with the current ConfigInfo values, which now hold the
        /// applied edit, and pushes it to UndoUtils. It returns without pushing when undo is
        /// locked, when no entry is pending, or when the global operate no longer matches the
        /// entry's, for example after an entry of the other kind was started.
        /// </summary>
        public override void AddTransformUndoHistory()
        {
            if (UndoUtils.IsLocked())
            {
                return;
            }
            if (undoHistory == null)
            {
                return;
            }
            if (undoHistory.Operate != CommonGlobal.NowTransformOperate)
            {
                return;
            }
            foreach (var item in undoHistory.TransformList)
            {
                var tmpObj = (GeneralObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.ObjId);
                // As in CreateTransformUndoHistory, a vanished object drops the whole entry.
                if (tmpObj == null)
                {
                    undoHistory = null;
                    return;
                }
                item.ObjId = tmpObj.ObjId;
                switch (undoHistory.Operate)
                {
                    case TransformOperate.Position:
                        var newvector3 = new IIAVector3();
                        newvector3.X = tmpObj.ConfigInfo.Center.X;
                        newvector3.Y = tmpObj.ConfigInfo.Center.Y;
                        newvector3.Z = tmpObj.ConfigInfo.Center.Z;
                        item.NewTransformDate = newvector3;
                        break;
                    case TransformOperate.Rotation:
                        var newRvector3 = new ConfigInformation();
                        var oldcvector3 = new IIAVector3();
                        oldcvector3.X = tmpObj.ConfigInfo.Center.X;
                        oldcvector3.Y = tmpObj.ConfigInfo.Center.Y;
                        oldcvector3.Z = tmpObj.ConfigInfo.Center.Z;
                        newRvector3.Center = oldcvector3;
                        var oldRotationvector3 = new IIAVector3();
                        oldRotationvector3.X = tmpObj.ConfigInfo.Rotation.X;
                        oldRotationvector3.Y = tmpObj.ConfigInfo.Rotation.Y;
                        oldRotationvector3.Z = tmpObj.ConfigInfo.Rotation.Z;
                        newRvector3.Rotation = oldRotationvector3;
                        item.NewTransformDate = newRvector3;
                        break;
                    default:
                        break;
                }
            }
            UndoUtils.Add(undoHistory);
        }
        /// <summary>
        /// A language change also updates the radio text font size.
        /// </summary>
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();
            UpdateFontSizeByLanguage();
        }
        private void UpdateFontSizeByLanguage()
        {
            var lang = (ApplicationSettingTypes.LangTypes)GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.LangType;
            RadioTextFontSize = lang == ApplicationSettingTypes.LangTypes.ja_JP ? 14 : 12;
        }

        /// <summary>
        /// Requests the current centers and rotations of the selected non-collection objects, then
        /// writes the returned centers into ConfigInfo by index. The reply must be an object array
        /// of three elements; only the ids and centers are used here, and the shown fields are not
        /// refreshed.
        /// </summary>
        public void UpdateObjectData()
        {
            var msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            var ids = MasterDataManager.Default.GetMultiControlObjectExcludeCollect();
            msg.SelectConfigInfo_CenterRotationWpf(ids.ToArray(), (v) =>
            {
                if (v != null)
                {
                    var value = (object[])v;
                    if (value.Length == 3)
                    {
                        var objIDs = (string[])value[0];
                        for (int i = 0; i < objIDs.Length; i++)
                        {
                            var objID = objIDs[i];
                            var GeneralObject = MasterDataManager.Default.GetObject(objID) as GeneralObject;
                            var vector3arr = (IIAVector3[])value[1];
                            if (i < vector3arr.Length && GeneralObject != null)
                            {
                                var vector3 = vector3arr[i];
                                GeneralObject.ConfigInfo.Center = vector3;
                            }
                        }
                    }
                }
            });
        }
    }
}
