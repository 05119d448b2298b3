/*
 * Manages content areas for the web API's geometry work. It creates projector and media-processor
 * areas, grows their projector grids, and binds projectors, media-processor outputs and cameras to
 * layout slots. It also runs camera exposure in the background and reports area details. Areas are
 * read from three places: the in-process master data, the in-memory APIManager.Contents list, or a
 * database endpoint through the helper. Many endpoints catch exceptions and return
 * InternalServerError with the exception's message. The private _contents field carries the
 * current area between calls: CreateFMPContentArea sets it, getPjLayout replaces it, and the
 * layout, binding and detection methods read it, so one of those must run first.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IIAWebApi.ViewModel;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;


using IIAWebApi.Interface;
using System.Net.Sockets;
using Microsoft.Extensions.Options;
using IIAWebApi.Constant;
using IIAWebApi.Model;
using Path = System.IO.Path;


using CustomizedStatusCode = IIAWebApi.Constant.CustomizedStatusCode;

using Point = System.Drawing.Point;
using Size = System.Windows.Size;
using Newtonsoft.Json.Linq;


namespace IIAWebApi.Service
{
    /// <summary>
    /// Implements IGEOService on top of master data, the project controllers and three injected
    /// services. Instances hold per-area state in _contents plus one adjustment helper and one
    /// blending controller, so concurrent calls on the same instance share that state.
    /// </summary>
    public class GEOService : IGEOService
    {
        /// <summary>
        /// Injected collaborators. The helper reads the database endpoint and deserializes its
        /// JSON. The equipment service searches for and connects projectors and cameras. The
        /// media-processor service receives the layout of a newly created FMP area.
        /// </summary>
        private readonly IHelper _helper;
        private readonly IEquipmentService _equipmentService;
        private readonly IMediaProcService _mediaProcService;

        #region Maintenance
        /// <summary>
        /// The area that the layout, binding and detection methods work on. It stays null until
        /// CreateFMPContentArea or getPjLayout assigns it. Methods that read it without a null
        /// check throw before then.
        /// </summary>
        private LorviZa.Model.ContentsOutlineObject _contents;
        /// <summary>
        /// StartDetection assigns this just before the adjustment run and passes it to
        /// ALLAutoAdjustExecute as the route back into RefreshLoadImageCallback.
        /// </summary>
        public OnRefreshLoadImageCallback refreshLoadImageCallback;
        /// <summary>
        /// StartDetection passes this controller into the adjustment run and afterwards cancels its
        /// grid detection. It also sets the helper's _isCancel flag to false before a run and to
        /// true after a run that was not cancelled.
        /// </summary>
        AutoGeoEdgeblendingController _autoGeoBlendController = new AutoGeoEdgeblendingController();
        AutoAdjustHelp _autoAdjust = new AutoAdjustHelp();
        #endregion

        #region Constructor

        /// <summary>
        /// Only stores the three services. _contents is still null when the constructor ends.
        /// </summary>
        public GEOService(IHelper helper, IEquipmentService equipmentService, IMediaProcService mediaProcService)
        {
            _helper = helper;
            _equipmentService = equipmentService;
            _mediaProcService = mediaProcService;

        }

        #endregion

        #region public Method

        /// <summary>
        /// Builds a new area object through the object factory, fills in a fixed projector grid and
        /// a camera list, and then returns the detail read back from master data for its id. Any
        /// exception sets InternalServerError with an empty detail model instead of propagating.
        /// </summary>
        public async Task<ResultModel<IIAWebApi.ViewModel.ContentAreaDetailViewModel>> CreateContentArea(GenerateContentAreaViewModel data)
        {

            var result = new ResultModel<IIAWebApi.ViewModel.ContentAreaDetailViewModel>();
            var request = new ContentAreaBaseViewModel();
            try
            {
                LorviZa.Model.ContentsOutlineObject contentObj = new LorviZa.Model.ContentsOutlineObject();
                LorviZa.Model.ContentsOutlineTypes projectionmodel = new LorviZa.Model.ContentsOutlineTypes();
                // The test is exact and case-sensitive, so "projector", an empty string or null
                // all choose FMC. A null request object throws on this line and ends up in the
                // catch.
                if (data.type == "Projector")
                {
                    projectionmodel = LorviZa.Model.ContentsOutlineTypes.Normal;
                }
                else
                {
                    projectionmodel = LorviZa.Model.ContentsOutlineTypes.FMC;

                }
                // The cast requires the factory to return a ContentsOutlineObject for both Normal
                // and FMC. Otherwise an InvalidCastException is returned as an error result.
                LorviZa.Model.ContentsOutlineObject contents = (LorviZa.Model.ContentsOutlineObject)LorviZa.Controller.IIAObjectFactory.Default.CreateObjectContents(contentObj, projectionmodel);

                contents.ObjName = $"{contents.ObjName}"; // default name
                // The new area defaults to a 4x1 projector grid with one stack layer and one
                // camera. Each slot gets one empty device and sub-device entry per stack layer.
                int pjLayoutH = 4, pjLayoutV = 1, pjLayoutStack = 1, camLayoutCount = 1;
                contents.PjLayoutInfo.PjLayoutNumH = pjLayoutH;
                contents.PjLayoutInfo.PjLayoutNumV = pjLayoutV;
                contents.PjLayoutInfo.PjLayoutNumS = pjLayoutStack;
                contents.PjLayoutInfo.PjLayoutList.Clear();
                // The slot count is width times height. The stack depth only adds entries inside
                // each slot.
                var totalPJ = contents.PjLayoutInfo.PjLayoutNumV * contents.PjLayoutInfo.PjLayoutNumH;
                for (var i = 0; i < totalPJ; i++)
                {
                    // Each slot gets a fresh GUID id and a two-digit name. With four slots the
                    // names are "01" to "04", and ParentId ties each slot to the new area's id.
                    var pjIayout = new LorviZa.Model.PjLayout();
                    //default objId
                    pjIayout.ObjId = LorviZa.Controller.IIAObjectFactory.Default.GenerateObjectId();
                    // ObjNameHV uses the slot index on both sides of the dash, so slot 3 is
                    // labelled "3-3" here. CreatePjLayout and GetNameHV later relabel slots as
                    // row-col.
                    pjIayout.ObjName = (i + 1).ToString("00");
                    pjIayout.ObjNameHV = $"{i + 1}-{i + 1}";
                    pjIayout.ParentId = contents.ObjId;
                    //DevicseSubID
                    for (var j = 0; j < pjLayoutStack; j++)
                    {
                        // These empty strings are the placeholders that ConnectFMPLayout
                        // overwrites. A slot with no sub-device entry is skipped there, so these
                        // entries make the slots writable.
                        pjIayout.DevicseID.Add("");
                        pjIayout.DevicseSubID.Add("");
                    }
                    contents.PjLayoutInfo.PjLayoutList.Add(pjIayout);

                }
                // The camera grid is one row of camLayoutCount units. totalPJ is reused below as
                // the camera count, so the loop creates exactly CamNum camera layouts.
                contents.CamLayoutInfo.CamNum = camLayoutCount;
                contents.CamLayoutInfo.CamLayoutNumH = camLayoutCount;
                contents.CamLayoutInfo.CamLayoutNumV = 1;
                // With camLayoutCount at 1 this makes one camera layout named "01" with no camera
                // id yet. A layout like that reports the area as "Pending Setup" in
                // GetContentAreaByContentIdTodb.
                totalPJ = contents.CamLayoutInfo.CamNum;
                for (var i = 0; i < totalPJ; i++)
                {
                    //Create Camera layout object
                    LorviZa.Model.CamLayout camLayout = new LorviZa.Model.CamLayout();
                    camLayout.ObjId = LorviZa.Controller.IIAObjectFactory.Default.GenerateObjectId();
                    camLayout.ObjName = (i + 1).ToString("00");
                    camLayout.ParentId = contents.ObjId;

                    contents.CamLayoutInfo.CamLayoutList.Add(camLayout);
                }

                // The returned detail comes from master data by this id, so an area not registered
                // there yields an empty model.
                var info = GetContentAreaByContentIdTodb(contents.ObjId);
                result.Data = info;

            }
            catch (Exception ex)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
                result.Data = new ContentAreaDetailViewModel();
            }
            return result;

        }

        /// <summary>
        /// Reads the in-memory APIManager.Contents list, not master data or the database. The
        /// summary lists the first area's projector slot ObjIds and its non-empty camera ids. An
        /// empty list returns a message with the state left at its default.
        /// </summary>
        public async Task<ResultModel<IIAWebApi.ViewModel.ContentAreaListViewModel>> GetContentArea()
        {
            var result = new ResultModel<IIAWebApi.ViewModel.ContentAreaListViewModel>();
            var request = new ContentAreaBaseViewModel();
            try
            {

                // Only the first content area is reported, and its status and time are fixed
                // values, not stored state.
                var contents = IIAWebApi.Constant.APIManager.Contents;
                if (contents.Count > 0)
                {
                    // lastAdjustedAt is DateTime.Now formatted with the server's current culture,
                    // so its text layout depends on machine settings.
                    var data = new ContentAreaListViewModel { id = contents[0].ObjId, name = contents[0].ObjName, type = "Projector", status = "Ready", lastAdjustedAt = DateTime.Now.ToString() };
                    var pjLayouts = contents[0].PjLayoutInfo?.PjLayoutList;
                    if (pjLayouts != null)
                    {
                        foreach (var projector in pjLayouts)
                        {
                            // displayDevices here holds slot ObjIds, not device ids. This differs
                            // from GetContentAreaByContentIdTodb, which lists each slot's first
                            // DevicseID.
                            if (!String.IsNullOrEmpty(projector.ObjId))
                            {
                                data.displayDevices.Add(projector.ObjId);
                            }
                        }
                    }
                    var camLayouts = contents[0].CamLayoutInfo?.CamLayoutList;
                    if (camLayouts != null)
                    {
                        foreach (var camera in camLayouts)
                        {
                            if (!String.IsNullOrEmpty(camera.CameraID))
                            {
                                data.cameras.Add(camera.CameraID);
                            }
                        }
                    }
                    result.Data = data;
                }
                else
                {
                    result.Message = "ContentArea は存在しません";
                    result.Data = new ContentAreaListViewModel();
                }
            }

            catch (Exception ex)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
                result.Data = new ContentAreaListViewModel();
            }

            return result;

        }
        /// <summary>
        /// Looks up the area by id in APIManager.Contents and maps the first match into a full
        /// detail model. No match, or an area without a camera layout, indexes an empty list. That
        /// exception lands in the catch and returns InternalServerError with an empty model.
        /// </summary>
        public async Task<ResultModel<IIAWebApi.ViewModel.ContentAreaDetailViewModel>> GetContentAreaByContentId(string contentAreaId)
        {
            var result = new ResultModel<IIAWebApi.ViewModel.ContentAreaDetailViewModel>();
            var request = new ContentAreaBaseViewModel();
            try
            {
                // The id comparison is exact and ordinal. Duplicate ids are possible in the list,
                // and only the first one is used.
                var contents = IIAWebApi.Constant.APIManager.Contents.Where(c => c.ObjId == contentAreaId).ToList();

                // orientation is the enum's ToString name, while GetContentAreaByContentIdTodb
                // maps the same index to display text. The camera layoutType and direction are
                // fixed strings here.
                var data = new ContentAreaDetailViewModel
                {

                    id = contents[0].ObjId,
                    name = contents[0].ObjName,
                    type = "Projector",
                    status = "Ready",
                    lastAdjustedAt = DateTime.Now.ToString(),
                    displayDevices = contents[0].PjLayoutInfo.PjLayoutList.Select(p => p.ObjId).ToList(),
                    cameras = new List<string> { contents[0].CamLayoutInfo.CamLayoutList[0].CameraID },
                    configuration = new ConfigurationViewModel
                    {
                        projectorLayout = new ProjectorLayoutViewModel
                        {
                            unitHorizontal = contents[0].PjLayoutInfo.PjLayoutNumH,
                            unitVertical = contents[0].PjLayoutInfo.PjLayoutNumV,
                            stackLayer = contents[0].PjLayoutInfo.PjLayoutNumS,
                            orientation = contents[0].OrientationModeSelectIndex.ToString(),
                        },
                        cameraLayout = new CamerasLayoutViewModel
                        {
                            layoutType = "Normal",
                            unitCount = contents[0].CamLayoutInfo.CamLayoutList.Count(),
                            arrangementDirection = "Horizontal",
                        }
                    },

                };
                result.Data = data;
            }

            catch (Exception ex)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
                result.Data = new ContentAreaDetailViewModel();
            }

            return result;

        }

        /// <summary>
        /// Creates an FMC area with the given name. CreateObjectContents builds it and registers it
        /// in master data, then this method makes it the current area and hands its layout to the
        /// media-processor service. The layout-growing and binding methods work on the area this
        /// call leaves in _contents.
        /// </summary>
        public async Task<ResultModel<ContentsOutlineObject>> CreateFMPContentArea(string FMPName)
        {
            var result = new ResultModel<ContentsOutlineObject>();
            var request = new ContentAreaBaseViewModel();
            try
            {
                // A null or empty name returns a message with the state left at its default and no
                // data.
                if (!String.IsNullOrEmpty(FMPName))
                {
                    LorviZa.Model.ContentsOutlineObject contents = new LorviZa.Model.ContentsOutlineObject();
                    LorviZa.Model.BaseObject objBase = await CreateObjectContents(contents,LorviZa.Model.ContentsOutlineTypes.FMC, FMPName);
                    // The cast needs CreateObjectContents to return a ContentsOutlineObject. Its
                    // fallback is a plain BaseObject, and that would fail this cast and be
                    // reported through the catch.
                    _contents = (LorviZa.Model.ContentsOutlineObject)objBase;
                    // The FMP layout is updated only after _contents is set, so later calls in
                    // this class act on this new area.
                    _mediaProcService.UpdateFMPLayout(_contents);
                    // Success requires a non-empty id on the stored area. Otherwise the state is
                    // InternalServerError with an empty message and no data.
                    if (!String.IsNullOrEmpty(_contents.ObjId))
                    {
                        result.Data = _contents;
                        result.State = CustomizedStatusCode.Ok;
                    }
                    else
                    {
                        result.State = CustomizedStatusCode.InternalServerError;
                        result.Message = "";
                    }
                }
                else
                    result.Message = "Name is null";

            }

            catch (Exception ex)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
                result.Data = new ContentsOutlineObject();
            }
            return result;

        }


        /// <summary>
        /// Reads a single area from the database endpoint and deserializes the response body into
        /// the detail model. Exceptions from the request or from deserialization return
        /// InternalServerError with an empty model.
        /// </summary>
        public async Task<ResultModel<IIAWebApi.ViewModel.ContentAreaDetailViewModel>> ContentAreas(string contentAreaId)
        {
            var result = new ResultModel<IIAWebApi.ViewModel.ContentAreaDetailViewModel>();
            try
            {
                // The id is appended as given after a slash. For id "abc" the URL is the base
                // content-area URL followed by "/abc".
                var url = UriConstant.GeoContentAreaUrl + "/" + contentAreaId;

                // The content area is read from the database endpoint. Any non-Ok state becomes
                // InternalServerError with the helper's message.
                var response = await _helper.SelectToDB(url);
                if (response.State == CustomizedStatusCode.Ok)
                {
                    result.State = CustomizedStatusCode.Ok;
                    result.Data = new IIAWebApi.ViewModel.ContentAreaDetailViewModel();
                    result.Data = _helper.JsonConvertDeserializeObject<IIAWebApi.ViewModel.ContentAreaDetailViewModel>(response.Data);
                }
                else
                {
                    result.State = CustomizedStatusCode.InternalServerError;
                    result.Message = response.Message ?? "";
                }


            }
            catch (Exception ex)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
                result.Data = new IIAWebApi.ViewModel.ContentAreaDetailViewModel();
            }
            return result;

        }

        /// <summary>
        /// The list form of the same database read. It uses the base URL with no id and
        /// deserializes the body as a list. A non-Ok response leaves Data at the model's default,
        /// while an exception sets an empty list.
        /// </summary>
        public async Task<ResultListModel<IIAWebApi.ViewModel.ContentAreaListViewModel>> ContentAreas()
        {
            var result = new ResultListModel<IIAWebApi.ViewModel.ContentAreaListViewModel>();
            try
            {
                var url = UriConstant.GeoContentAreaUrl;
                var response = await _helper.SelectToDB(url);
                if (response.State == CustomizedStatusCode.Ok)
                {
                    result.State = CustomizedStatusCode.Ok;
                    // The helper's deserializer decides what an empty or malformed body produces.
                    // Its exceptions are caught below.
                    result.Data = _helper.JsonConvertDeserializeObject<List<IIAWebApi.ViewModel.ContentAreaListViewModel>>(response.Data);
                }
                else
                {
                    result.State = CustomizedStatusCode.InternalServerError;
                    result.Message = response.Message ?? "";
                }

            }
            catch (Exception ex)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
                result.Data = new List<IIAWebApi.ViewModel.ContentAreaListViewModel>();
            }
            return result;
        }

        /// <summary>
        /// Creates an area with a new GUID through CreateContentObject, marks it as 2D, names it
        /// and registers it in master data. Only the returned object is named and registered.
        /// objectParam only has its outline type changed, so callers must use the return value.
        /// </summary>
        public async Task<BaseObject> CreateObjectContents(BaseObject objectParam, LorviZa.Model.ContentsOutlineTypes type, string ContentName)
        {
            BaseObject objContent = null;
            var objectId = GenerateObjectId();

            // objectParam must be a ContentsOutlineObject, because CreateContentObject casts it to
            // copy the outline type onto it.
            objectParam.Is3DObject = false;
            objContent = CreateContentObject(objectParam, objectId, type);

            if (objContent != null)
            {
                objContent.Is3DObject = false;
                objContent.ObjName = ContentName;
                // The object is registered in master data only when creation returned something.
                // Otherwise an empty BaseObject is returned and not registered.
                IIAController.Controller.MasterDataManager.Default.AddObject(objContent);
            }
            else
            {
                objContent = new BaseObject();
            }
            return objContent;
        }

        /// <summary>
        /// Builds a fresh area object with a 1x1 projector layout, zero blending, a 2x2 grid of
        /// outline corner points in unit coordinates, and a Contents controller registered under
        /// the same id. The caller supplies the id, so CreateObjectContents and the controller
        /// registration agree on the key.
        /// </summary>
        public LorviZa.Model.ContentsOutlineObject CreateContentObject(BaseObject objectParam, string objectId, LorviZa.Model.ContentsOutlineTypes contentsOutlineTypes)
        {

            LorviZa.Model.ContentsOutlineObject contents = new LorviZa.Model.ContentsOutlineObject();
            contents.ObjId = objectId;
            contents.Is3DObject = false;
            contents.ObjType = LorviZa.Model.ObjectTypes.ContentsOutline;
            // The requested type is set both on the new object and on objectParam. The cast of
            // objectParam throws InvalidCastException if it is any other BaseObject subtype.
            contents.ContentsOutlineTypes = contentsOutlineTypes;
            ((LorviZa.Model.ContentsOutlineObject)objectParam).ContentsOutlineTypes = contentsOutlineTypes;
            contents.PjLayoutInfo.LayoutType = LorviZa.Model.PjLayoutTypes.Normal;
            contents.PjLayoutInfo.PjLayoutNumH = 1;
            contents.PjLayoutInfo.PjLayoutNumV = 1;
            contents.PjLayoutInfo.PjLayoutNumS = 1;
            contents.PjLayoutInfo.BlendingX = 0.0f;
            contents.PjLayoutInfo.BlendingY = 0.0f;

            // With the 1x1 grid set above, this makes one slot named "01" with ObjNameHV "1-1".
            // Its ParentId is the new area's id.
            var totalPJ = contents.PjLayoutInfo.PjLayoutNumV * contents.PjLayoutInfo.PjLayoutNumH;
            for (var i = 0; i < totalPJ; i++)
            {
                var pjIayout = new LorviZa.Model.PjLayout();
                //default objId
                pjIayout.ObjId = GenerateObjectId();
                pjIayout.ObjName = (i + 1).ToString("00");
                pjIayout.ObjNameHV = $"{i + 1}-{i + 1}";
                pjIayout.ParentId = objectId;
                contents.PjLayoutInfo.PjLayoutList.Add(pjIayout);
            }

            // The 2x2 grid gives four corner points, from (0,0) to (1,1). Raising either count
            // adds evenly spaced points, for example 3 rows give y steps of 0, 0.5 and 1.
            contents.NumV = 2;
            contents.NumH = 2;
            // Each step is 1/(count-1), so NumV and NumH must be at least 2. With 2 by 2 the
            // points are (0,0), (0,1), (1,0), (1,1), column by column.
            var vStep = 1.0f / (contents.NumV - 1);
            var hStep = 1.0f / (contents.NumH - 1);
            for (int x = 0; x < contents.NumH; x++)
            {
                for (int y = 0; y < contents.NumV; y++)
                {
                    var point = new LorviZa.Model.ContentsOutlinePoint();
                    point.ObjId = GenerateObjectId();
                    point.ParentId = objectId;
                    point.ConfigInfo.Center = new LorviZa.Model.IIAVector3(hStep * x, vStep * y, 0);
                    contents.ContetnsOutlinePointList.Add(point);
                }
            }

            // A Contents controller is registered under the same id, so the object and its
            // controller share one key.
            LorviZa.Controller.ProjectManager.GetInstance()
                          .CreateController(LorviZa.Controller.ProjectManager.ControllerType.ContentOutlineController, objectId);
            return contents;
        }

        /// <summary>
        /// Each call returns a new random GUID in its standard 36-character hyphenated text form.
        /// Slots, points, cameras and areas all take their ids from here.
        /// </summary>
        public string GenerateObjectId()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Grows the current area's grid to 4 wide, 1 high and 1 stack deep. It then connects the
        /// projectors found by the search and binds them to slots in order, connects the first
        /// camera found, rebuilds the camera layouts' projector lists and puts that camera on the
        /// first camera layout. All work goes through _contents, which must already be set.
        /// </summary>
        public void BindEquipmentToLayout(LorviZa.Model.ContentsOutlineObject contentObj)
        {

            // The current counts are captured before they are overwritten. Name generation below
            // and CreatePjLayout both need the old width.
            int curPjLayoutH = _contents.PjLayoutInfo.PjLayoutNumH;
            int curPjLayoutV = _contents.PjLayoutInfo.PjLayoutNumV;
            int curPjLayoutS = _contents.PjLayoutInfo.PjLayoutNumS;

            // User input
            int newPjLayoutH = 4;  //変更
            int newPjLayoutV = 1;  //変更
            int newPjLayoutS = 1;  //変更

            List<ContentsDeviceLinkItem> _linkItem = new List<ContentsDeviceLinkItem>();
            List<string> pjAddLayoutNames = new List<string>();
            List<int> pjLayoutHVS = new List<int>();
            // pjLayoutHVS holds the old width, height and stack in that order. CreatePjLayout
            // reads index 0 as the old width when it renumbers.
            pjLayoutHVS.Add(curPjLayoutH);
            pjLayoutHVS.Add(curPjLayoutV);
            pjLayoutHVS.Add(curPjLayoutS);

            for (int k = 1; k <= curPjLayoutV; k++)
            {

                // The count of new names per row is the absolute width difference. If the old
                // width is already 4, no names are made and CreatePjLayout only re-sorts and
                // relabels the existing slots.
                for (int i = 1; i <= Math.Abs(newPjLayoutH - curPjLayoutH); i++)
                {
                    // Names for the added slots go row by row after the existing ones and take two
                    // digits. Example: current 1x1 grown to 4 wide gives k=1, i=1..3, so the names
                    // are "02", "03", "04". Any name above 99 ends that row, because names must
                    // stay two digits.
                    string curNum = (curPjLayoutH * k + i + Math.Abs(newPjLayoutH - curPjLayoutH) * (k - 1)).ToString("D2");
                    if (int.Parse(curNum) > 99) break;
                    pjAddLayoutNames.Add(curNum);
                }
            }

            // The new counts must be stored before CreatePjLayout runs, because it renumbers and
            // builds the "row-col" names from the new width. The old counts reach it only through
            // pjLayoutHVS.
            _contents.PjLayoutInfo.PjLayoutNumH = newPjLayoutH;
            _contents.PjLayoutInfo.PjLayoutNumV = newPjLayoutV;
            _contents.PjLayoutInfo.PjLayoutNumS = newPjLayoutS;

            CreatePjLayout(pjAddLayoutNames, pjLayoutHVS, _contents);


            //プロジェクターを検索（ダミー機器か本物プロジェクターを検索します。
            var item = _equipmentService.SearchProjector("127.0.0.11", "127.0.0.14", 1024, "dispadmin", "123", false, true);

            //プロジェクターを接続
            var pj = _equipmentService.ConnectProjector(item);
            // layoutIndex walks the slots in their sorted order after CreatePjLayout. The first
            // connected projector goes to slot "01", the second to "02", and so on.
            int layoutIndex = 0;

            // Projectors are bound to layout slots by position in the list. If more projectors
            // connect than there are slots, indexing throws.
            foreach (ProjectorObject projectorObject in pj)
            {
                LinkedToDevice(_contents.ObjId, _contents.PjLayoutInfo.PjLayoutList[layoutIndex].ObjId, projectorObject.ObjId);
                layoutIndex++;
            }

            //カメラ機器を検索（ダミー機器）
            var cameraDeviceModel = _equipmentService.SearchCamera();

            //カメラを接続
            var cameraList = new List<RegisterCameraViewModel.CameraDeviceModel>() { cameraDeviceModel[0] };
            // Only the first camera found is connected, and an empty search result throws when it
            // is indexed. Its id is stored after every camera layout's projector lists are rebuilt
            // from the new slot list.
            var camera = _equipmentService.ConnectCamera(cameraList);

            //カメラレイアウト更新
            RefreshCameraBindingInfo(_contents.PjLayoutInfo.PjLayoutList);
            // Only the first camera layout gets a camera, and it is the first camera found.
            _contents.CamLayoutInfo.CamLayoutList[0].CameraID = camera[0].ObjId;


        }


        /// <summary>
        /// For every camera layout, rebuilds both projector id lists from _contents' current slot
        /// list, so each camera is set to see all slots. Example: slots "a" and "a_copy" give
        /// UiPjObjIdList [a, a_copy] and PjObjIdList [a].
        /// </summary>
        private void RefreshCameraBindingInfo(List<LorviZa.Model.PjLayout> pjLayoutIdList)
        {
            var camInfo = _contents.CamLayoutInfo;
            int numX = _contents.PjLayoutInfo.PjLayoutNumH;
            int numY = _contents.PjLayoutInfo.PjLayoutNumV;
            for (int i = 0; i < camInfo.CamLayoutList.Count; i++)
            {
                var camLayout = camInfo.CamLayoutList[i];
                // Both lists are cleared first, so calling this again after a layout change does
                // not pile up stale ids.
                camLayout.UiPjObjIdList.Clear();
                camLayout.PjObjIdList.Clear();

                for (int j = 0; j < _contents.PjLayoutInfo.PjLayoutList.Count; j++)
                {
                    camLayout.UiPjObjIdList.Add(_contents.PjLayoutInfo.PjLayoutList[j].ObjId);
                    // "_copy" is stripped and duplicates are skipped. The raw ids still go into
                    // UiPjObjIdList, so the two lists can differ in length.
                    if (!camLayout.PjObjIdList.Contains(_contents.PjLayoutInfo.PjLayoutList[j].ObjId.Replace("_copy", "")))
                    {
                        camLayout.PjObjIdList.Add(_contents.PjLayoutInfo.PjLayoutList[j].ObjId.Replace("_copy", ""));
                    }
                }
            }
        }

        /// <summary>
        /// Merges the new slots named in addDeviceProjectionAreaList into the area's slot list.
        /// Existing slots are renamed so numbering stays row-major under the new width already
        /// stored on contents. It then ensures a camera layout exists and normalises device
        /// entries. The return value is the number of new slots built, for example 3 when growing a
        /// 1x1 grid to 4 wide.
        /// </summary>
        private int CreatePjLayout(List<string> addDeviceProjectionAreaList, List<int> pjLayoutHVS, LorviZa.Model.ContentsOutlineObject contents)
        {
            // Layout タイルサイズ X (横)
            var addDeviceHorizontalLayout = 3840;
            // Layout タイルサイズ Y (縦)
            var addDeviceVirticalLayout = 2160;


            var addLayoutDeviceList = new List<LorviZa.Model.PjLayout>();
            var resultPjLayoutList = new List<LorviZa.Model.PjLayout>();
            for (int i = 0; i < addDeviceProjectionAreaList.Count; i++)
            {
                // 新規レイアウト
                var device = new LorviZa.Model.PjLayout();
                device.ObjId = Guid.NewGuid().ToString();
                device.ParentId = contents.ObjId;
                device.ObjName = addDeviceProjectionAreaList[i];
                // The numbers already given to earlier new slots in this loop are added to the
                // registered projectors' numbers. GetMaxNumWithVacancy is handed all of them
                // together.
                var pjList = LorviZa.Controller.IIACommonUtility.GetNumList(IIAController.Controller.MasterDataManager.Default.ProjectorList);
                pjList.AddRange(addLayoutDeviceList.Select(x => x.ObjNumId));
                device.ObjNumId = LorviZa.Controller.IIACommonUtility.GetMaxNumWithVacancy(pjList);
                // The row-col label uses the new width and height already stored on contents. A
                // name above width times height makes GetNameHV throw.
                device.ObjNameHV = GetNameHV(device.ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                device.Is3DObject = true;
                device.LayoutWidth = addDeviceHorizontalLayout;
                device.LayoutHeight = addDeviceVirticalLayout;

                // New slots get one empty device entry and no sub-device entry. ConnectFMPLayout
                // therefore skips them, and the standby and shutter checks see no projector there.
                for (var j = 0; j < 1; j++)
                {
                    device.DevicseID.Add(string.Empty);
                }
                addLayoutDeviceList.Add(device);
            }

            var curDeviceCount = 0; // 追加済Lauoutの数
            var addDeviceYNums = 1; // 旧設置レイアウトで新設置レイアウトがどの行目にあるかの行目
            // Walks existing slots in their current order. Each slot's old row comes from its
            // number, and the row decides how far the slot moves when a new slot takes its number.
            for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                var contentsObjName = contents.PjLayoutInfo.PjLayoutList[i].ObjName;
                // yNum is the slot's number divided by the old width, which gives its old row.
                // Example: old width 2, name "03" gives 1.5, so row 2. A value of 1 or less is
                // bumped up by one.
                decimal yNum = decimal.Parse(contentsObjName) / pjLayoutHVS[0];

                if (yNum <= 1)
                    addDeviceYNums = (int)Math.Ceiling(yNum) + 1;
                else
                    addDeviceYNums = (int)Math.Ceiling(yNum);

                // An existing slot whose name is not among the new names is kept as is. It is
                // renamed only if a slot with the same name is already in the result list.
                if (!addDeviceProjectionAreaList.Contains(contentsObjName))
                {
                    // 新規レイアウト以外で、リストの下から既にLayoutが存在する場合
                    if (resultPjLayoutList.Where(x => x.ObjName.Equals(contentsObjName)).ToList().Count() > 0)
                    {
                        var tmp = contents.PjLayoutInfo.PjLayoutList[i];
                        // Each later row moves forward by the added width times the rows above it.
                        // Example: old width 2, new width 4, "03" in row 2 becomes 3 + 2*1 = "05".
                        var curContentsObjName = int.Parse(contents.PjLayoutInfo.PjLayoutList[i].ObjName) + (contents.PjLayoutInfo.PjLayoutNumH - pjLayoutHVS[0]) * (addDeviceYNums - 1);
                        tmp.ObjName = (curContentsObjName).ToString("D2");
                        contents.PjLayoutInfo.PjLayoutList[i].ObjNameHV = GetNameHV(contents.PjLayoutInfo.PjLayoutList[i].ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                        resultPjLayoutList.Add(contents.PjLayoutInfo.PjLayoutList[i]);

                        continue;
                    }

                    //新規でないLayoutの場合、何もしない
                    resultPjLayoutList.Add(contents.PjLayoutInfo.PjLayoutList[i]);
                    continue;
                }

                //新規Layoutの場合
                resultPjLayoutList.Add(addLayoutDeviceList[curDeviceCount]);
                // New slots are taken in list order, so this relies on the added names appearing
                // in the same order as the existing slots that carry them. Example: 2x2 grown to 4
                // wide adds "03", "04", "07" and "08". Old "03" and "04" become "05" and "06", and
                // the tail loop appends "07" and "08".
                curDeviceCount++;
                var shiftedLayout = contents.PjLayoutInfo.PjLayoutList[i];
                var shiftedObjName = int.Parse(contents.PjLayoutInfo.PjLayoutList[i].ObjName) + (contents.PjLayoutInfo.PjLayoutNumH - pjLayoutHVS[0]) * (addDeviceYNums - 1);
                shiftedLayout.ObjName = shiftedObjName.ToString("D2");
                contents.PjLayoutInfo.PjLayoutList[i].ObjNameHV = GetNameHV(contents.PjLayoutInfo.PjLayoutList[i].ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                resultPjLayoutList.Add(contents.PjLayoutInfo.PjLayoutList[i]);

            }



            // Added slots not placed in the pass above are appended here, unless a slot with the
            // same name already exists.
            for (int i = curDeviceCount; i < addDeviceProjectionAreaList.Count(); i++)
            {
                if (resultPjLayoutList.Where(x => x.ObjName.Equals(addDeviceProjectionAreaList[i])).ToList().Count() <= 0)
                {
                    resultPjLayoutList.Add(addLayoutDeviceList[i]);
                }
            }

            // The sort is numeric, so ObjName must parse as an int. A blank or non-numeric name
            // throws.
            resultPjLayoutList = resultPjLayoutList.OrderBy(x => int.Parse(x.ObjName)).ToList();
            contents.PjLayoutInfo.PjLayoutList.Clear();
            contents.PjLayoutInfo.PjLayoutList.AddRange(resultPjLayoutList);


            // This check reads _contents while the next one reads the contents parameter. Both
            // callers in this class pass _contents, so the two refer to the same area.
            if (_contents != null && !_contents.Is3DObject && _contents.CamLayoutInfo.CamLayoutList.Count == 0)
            {
                _contents.CamLayoutInfo.CamLayoutNumH = 1;
                _contents.CamLayoutInfo.CamLayoutNumV = 1;
            }
            // An empty camera layout is appended only when the area has none yet.
            if (contents.CamLayoutInfo.CamLayoutList.Count == 0)
            {
                addCameraLayout(contents);
            }
            // The slot list is sorted in place by name and each slot is trimmed or padded to one
            // device entry. It also gets its row-col label again.
            transferPjLayoutToDRAtAligned(contents.PjLayoutInfo.PjLayoutList);

            return addLayoutDeviceList.Count();

        }

        /// <summary>
        /// The added camera layout has an empty camera id and no ObjId set here.
        /// GetContentAreaByContentIdTodb keeps reporting the area as "Pending Setup" until a camera
        /// is bound.
        /// </summary>
        private void addCameraLayout(LorviZa.Model.ContentsOutlineObject contents)
        {

            var camLayout = new LorviZa.Model.CamLayout();
            camLayout.CameraID = string.Empty;
            camLayout.ParentId = contents.ObjId;
            contents.CamLayoutInfo.CamLayoutList.Add(camLayout);
        }

        /// <summary>
        /// Builds every row-col label of the grid and indexes into that list. curNum must parse as
        /// an int, and leading zeros such as "04" are fine.
        /// </summary>
        public static string GetNameHV(string curNum, int pjLayoutH, int pjLayoutV)
        {
            List<string> curNumHV = new List<string>();

            for (int k = 1; k <= pjLayoutV; k++)
            {

                for (int i = 1; i <= pjLayoutH; i++)
                {
                    curNumHV.Add(k.ToString() + "-" + i.ToString());
                }
            }
            // Maps a 1-based slot number to "row-col" in row-major order. Example: width 4, height
            // 1, "03" gives "1-3". A number below 1 or above width*height throws.
            return curNumHV[int.Parse(curNum) - 1];
        }

        /// <summary>
        /// Sorts slots by name, forces each slot to exactly one device entry, refreshes its row-col
        /// label from _contents' width and height, and builds one link row per device entry. The
        /// rows go into a local collection created here.
        /// </summary>
        private void transferPjLayoutToDRAtAligned(List<LorviZa.Model.PjLayout> pjLayoutList)
        {
            int pjNums = 1; //pjLayoutListの中で割り当て可能なPJ数（PJ数ー1（master)＊スタック数
            ObservableCollection<ContentsDeviceLinkItem> linkItemList = new ObservableCollection<ContentsDeviceLinkItem>();
            // Names are compared as strings. This orders correctly only because they are all
            // zero-padded to two digits.
            pjLayoutList.Sort(new Comparison<LorviZa.Model.PjLayout>((x, y) => x.ObjName.CompareTo(y.ObjName)));
            foreach (LorviZa.Model.PjLayout layout in pjLayoutList)
            {
                // Every layout is trimmed or padded so that it has exactly pjNums (1) device
                // entries. Code that reads DevicseID[0] relies on this.
                if (layout.DevicseID.Count > pjNums)
                {
                    // Entries are removed from the end, so the first device id survives. Example:
                    // three entries with pjNums 1 removes index 2 and then index 1.
                    for (int i = layout.DevicseID.Count; i > pjNums; i--)
                    {
                        layout.DevicseID.RemoveAt(i - 1);
                    }

                }
                else if (layout.DevicseID.Count < pjNums)
                {
                    for (int i = layout.DevicseID.Count; i < pjNums; i++)
                    {
                        layout.DevicseID.Add(string.Empty);
                    }
                }

                for (int i = 0; i < pjNums; i++)
                {
                    var item = new ContentsDeviceLinkItem();
                    item._pjLayoutID = layout.ObjId;
                    // An empty name is shown as area "01" in the link row. The row-col label is
                    // still computed from the slot's own name.
                    item._projectionArea = string.IsNullOrEmpty(layout.ObjName) ? "01" : layout.ObjName;
                    layout.ObjNameHV = GetNameHV(layout.ObjName, _contents.PjLayoutInfo.PjLayoutNumH, _contents.PjLayoutInfo.PjLayoutNumV);
                    item._projectionAreaHV = layout.ObjNameHV;
                    item._index = i;
                    item._linkedDeviceId = layout.DevicseID[i];
                    linkItemList.Add(item);
                }
            }
        }

        /// <summary>
        /// Finds the slot by area id and slot id, then writes the device id into one of its device
        /// entries. A missing area or slot returns with no change. The slot needs at least one
        /// device entry, or indexing entry 0 throws.
        /// </summary>
        public void LinkedToDevice(string Objid, string PjLayoutId, string DeviceObjID)
        {
            string selDevice = "";
            int index = 0;

            LorviZa.Model.PjLayout pjLayout = new LorviZa.Model.PjLayout();

            selDevice = PjLayoutId;

            // getPjLayout also replaces _contents with the area loaded from master data. After
            // this call the rest of the class works on that object.
            pjLayout = getPjLayout(selDevice, Objid);


            if (pjLayout == null)
            {
                return;
            }
            // If the device is already in the slot, it keeps its position. Otherwise it overwrites
            // entry 0.
            index = pjLayout.DevicseID.IndexOf(DeviceObjID);
            if (index == -1)
            {
                index = 0;
            }

            var reselectDeviceId = pjLayout.DevicseID[index];
            pjLayout.DevicseID[index] = DeviceObjID;
        }

        /// <summary>
        /// Returns the slot with the given ObjId from the area registered under _Objid, or null if
        /// either is missing. A registered object of another type makes the cast throw.
        /// </summary>
        private LorviZa.Model.PjLayout getPjLayout(string pjLayoutId, string _Objid)
        {
            LorviZa.Model.PjLayout pjLayout = null;

            // This replaces the _contents field with the object found in master data. Everything
            // that later reads _contents then sees that object, or null.
            _contents = (LorviZa.Model.ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_Objid);

            if (_contents != null)
            {
                pjLayout = _contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjId == pjLayoutId);
            }
            return pjLayout;
        }


        /// <summary>
        /// Opens the shutters only after the standby check passes, and starts detection only when
        /// both succeed.
        /// </summary>
        private void Detection_Click()
        {
            if (!CheckedPJShutterOrStandBy())
            {
                return;
            }
            StartDetection();
        }
        /// <summary>
        /// Runs the standby check on the current area and then opens the shutter of every projector
        /// listed in the slots' sub-device entries. If the standby check fails it returns false
        /// without touching any shutter.
        /// </summary>
        public bool CheckedPJShutterOrStandBy()
        {
            var isSuccess = true;
            LorviZa.Model.ContentsOutlineObject contentsObj = _contents;
            isSuccess = CheckStandbyStatus(contentsObj);
            if (isSuccess)
            {
                List<Task> tasks = new List<Task>();
                for (int i = 0; i < contentsObj.PjLayoutInfo.PjLayoutList.Count; i++)
                {
                    if (contentsObj.PjLayoutInfo.PjLayoutList[i].DevicseSubID.Count != 0)
                    {
                        for (int j = 0; j < contentsObj.PjLayoutInfo.PjLayoutList[i].DevicseSubID.Count; j++)
                        {
                            // Sub-device entries hold the projector ids written by
                            // ConnectFMPLayout. Empty placeholders, such as those from new slots,
                            // are skipped.
                            var pjObjId = contentsObj.PjLayoutInfo.PjLayoutList[i].DevicseSubID[j].ToString();
                            if (!string.IsNullOrEmpty(pjObjId))
                            {
                                // Shutters are opened in parallel, and the method blocks until
                                // every call ends. A missing controller is skipped through ?.
                                tasks.Add(Task.Run(() => ((ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId))?.SetShutter(false)));
                            }
                        }

                    }
                }

                Task.WaitAll(tasks.ToArray());
            }

            return isSuccess;
        }

        /// <summary>
        /// Collects the master-data objects whose ids appear in the slots' sub-device entries,
        /// skipping blank or unregistered ids. It passes them to the connection-status and power
        /// checks. Returns false, after showing the standby error dialog, only in the case
        /// described below.
        /// </summary>
        public bool CheckStandbyStatus(LorviZa.Model.ContentsOutlineObject contents)
        {
            var isSuccess = true;
            var checkStateObj = new List<LorviZa.Model.BaseObject>();
            LorviZa.Model.ContentsOutlineObject contentsObj = contents;
            // The full object list is read once and searched linearly for each id, so the cost
            // grows with slots times registered objects.
            var allObj = IIAController.Controller.MasterDataManager.Default.AllObjectList();
            for (int i = 0; i < contentsObj.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                if (contentsObj.PjLayoutInfo.PjLayoutList[i].DevicseSubID.Count != 0)
                {
                    for (int j = 0; j < contentsObj.PjLayoutInfo.PjLayoutList[i].DevicseSubID.Count; j++)
                    {
                        var pjObjId = contentsObj.PjLayoutInfo.PjLayoutList[i].DevicseSubID[j].ToString();
                        if (!string.IsNullOrEmpty(pjObjId))
                        {
                            var prjObj = allObj.FirstOrDefault(Item => Item.ObjId.Equals(pjObjId));
                            if (prjObj != null)
                                checkStateObj.Add(prjObj);
                        }
                    }
                }
            }
            var result = LorviZa.Utilities.Utilities.CheckProjectorConnectedStatus(checkStateObj);
            // The standby error is shown only when every status code is 0 and the power check also
            // passes. Any non-zero code lets detection continue.
            if (result.All(x => x.Equals(0u)) && LorviZa.Utilities.Utilities.CheckPowerStatus(checkStateObj))
            {
                var dialog = MessageBoxWindow.ShowErrorDialog(null, ErrorCode.PJ_AutoAdjust_StandbyErrorCode);
                isSuccess = false;
            }

            return isSuccess;
        }


        /// <summary>
        /// Captures one image per bound camera, checks disk space, requires a device in every slot,
        /// rebuilds projector filters and runs the full automatic adjustment with the shared
        /// controller and callback. It then stops live view and updates the camera flags or reports
        /// the failure.
        /// </summary>
        public void StartDetection()
        {
            var contents = _contents;
            // Capture runs before the disk-space and device checks, so images are written even
            // when detection stops at one of those checks.
            SelectCamera();
            if (!LorviZa.Utilities.Utilities.CheckDiskSpaceForAutoAdjust(_contents, 0))
            {
                return;
            }

            bool isCanceled = false;
            _autoAdjust._isCancel = isCanceled;
            if (contents == null) { return; }
            foreach (var layout in contents.PjLayoutInfo.PjLayoutList)
            {
                // Detection is not run if any layout has no device in its first entry.
                if (layout.DevicseID.Count <= 0 || string.IsNullOrEmpty(layout.DevicseID[0]))
                {
                    return;
                }
            }
            // Every filter state is disabled and emptied first. Only cameras whose filter list was
            // already empty get new states in the loop below.
            ClearFilterSetting(contents);
            foreach (var camInfo in contents.CamLayoutInfo.CamLayoutList)
            {
                // Filters are rebuilt only for cameras with an empty filter list. Existing lists
                // were just disabled and emptied above, not removed.
                if (camInfo.PjObjectFilterList.Count == 0)
                {
                    // A camera gets one PjFilterState per device entry of each slot in its
                    // PjObjIdList. That list is filled by RefreshCameraBindingInfo or
                    // ConnectCameraLayout, so a camera with an empty list gets no filters.
                    foreach (var PjlayoutObjId in camInfo.PjObjIdList)
                    {
                        LorviZa.Model.PjLayout pjlayout = contents.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => item.ObjId.Equals(PjlayoutObjId));
                        if (pjlayout != null)
                        {
                            foreach (var deviceId in pjlayout.DevicseID)
                                camInfo.PjObjectFilterList.Add(new LorviZa.Model.PjFilterState(deviceId, false));
                        }
                    }
                }
            }
            refreshLoadImageCallback = new OnRefreshLoadImageCallback(RefreshLoadImageCallback);
            // The adjustment receives the area, the cancel flag, the shared controller and the
            // callback. Its integer return alone decides between the success and failure branches
            // below.
            int nRet = _autoAdjust.ALLAutoAdjustExecute(
                contents,
                0,
                isCanceled,
                _autoGeoBlendController,
                null,
                refreshLoadImageCallback);

            // Live view is stopped whether the adjustment succeeded or failed.
            ALLStopCameraLive();

            // A result of 0 counts as success and marks every camera's grid as detected and due
            // for re-detection.
            if (nRet == 0)
            {
                contents.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsDetectGridDone = true);
                contents.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsReDetectGridForGeo = true);
                contents.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsReDetectGridForMask = true);
                contents.CamLayoutInfo.CamLayoutList.ForEach(item => item.FeaturePointEnable = true);
            }
            else
            {

                if (isCanceled)
                {
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning, LanguageUtils.GetLanguageText("WM_Onsite_CDA_Title"), null);
                }
                else
                {
                    var dialog = MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode);
                    // On failure the filters and grid-done flags are reset, so the next run
                    // rebuilds them.
                    _contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());
                    _contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);

                }
            }
            // After a run that was not cancelled, grid detection on the controller is cancelled
            // and the helper's flag is set to true. It stays true until the next StartDetection
            // resets it.
            if (!isCanceled)
            {
                _autoGeoBlendController.CancelDetectGridOnsiteWithCamera();
                _autoAdjust._isCancel = isCanceled = true;
            }
        }

        /// <summary>
        /// Keeps the filter states but disables them and clears their inner lists. StartDetection
        /// therefore does not rebuild states for cameras that already had some.
        /// </summary>
        private void ClearFilterSetting(LorviZa.Model.ContentsOutlineObject contentArea)
        {
            foreach (var camLayout in contentArea.CamLayoutInfo.CamLayoutList)
            {
                camLayout.PjObjectFilterList.ForEach(obj => obj.FilterEnable = false);
                camLayout.PjObjectFilterList.ForEach(obj => obj.FilterList.Clear());
            }
        }

        /// <summary>
        /// Blocks the calling thread for 1.5 seconds. Then, for each layout with a camera id, it
        /// creates the camera's folder under the workspace and area id, captures testK001.bmp there
        /// and stops that camera's live view. Example: the second camera layout writes to its
        /// Cam002 folder.
        /// </summary>
        private void SelectCamera()
        {
            LorviZa.Model.ContentsOutlineObject contents = _contents;
            System.Threading.Thread.Sleep(1500); //Wait set shutter timing.
            for (var i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                var camLayout = contents.CamLayoutInfo.CamLayoutList[i];
                if (!string.IsNullOrEmpty(camLayout.CameraID))
                {
                    CameraController camControl = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camLayout.CameraID);
                    // The folder format Cam{i:D3} must match the "000" format read back in
                    // RefreshLoadImageCallback.
                    String temperatureFilePath = string.Format("{0}\\{1}\\testK\\Cam{2:D3}", ProjectManager.GetInstance().GetWorkspace(), contents.ObjId, i + 1);
                    System.IO.Directory.CreateDirectory(temperatureFilePath);
                    string filePath = string.Format("{0}\\testK001.bmp", temperatureFilePath);
                    camControl.Capture(filePath);
                    camControl.StopCameraLive();
                    var camObj = IIAController.Controller.MasterDataManager.Default.GetObject(camLayout.CameraID);
                }
            }

        }
        /// <summary>
        /// Static, so one GUID string is created per process and shared by all instances of the
        /// service.
        /// </summary>
        public static string SimCameraLayoutFeaturePointDetectionImage = Guid.NewGuid().ToString();
        /// <summary>
        /// For each camera layout, looks for LoadImage.png in its CamNNN folder. When the file
        /// exists, it sets ResultImagePath on the entry with the matching camera id in a
        /// ProjectorContentsAdjustPanelViewModel.
        /// </summary>
        public void RefreshLoadImageCallback()
        {
            // This runs on the WPF dispatcher, so the view model is created on the UI thread. It
            // throws if Application.Current is null.
            System.Windows.Application.Current.Dispatcher.Invoke(delegate ()
            {
                string autoAdjustmentPath = (ProjectManager.GetInstance().GetWorkspace() + "\\" + _contents.ObjId.ToString());
                for (int i = 0; i < _contents.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    // The folder number is the layout's position plus one, padded to three digits.
                    // The first layout checks Cam001, the same folder SelectCamera wrote into.
                    var loadImagePath = autoAdjustmentPath + string.Format("\\testK\\Cam{0}", (i + 1).ToString("000")) + "\\LoadImage.png";
                    if (System.IO.File.Exists(loadImagePath))
                    {
                        ProjectorContentsAdjustPanelViewModel viewModel = new ProjectorContentsAdjustPanelViewModel();
                        var recv = viewModel.AutoAdjustCameraInfo.FirstOrDefault(x => x.CameraID.Equals(_contents.CamLayoutInfo.CamLayoutList[i].CameraID));
                        if (recv != null)
                            recv.ResultImagePath = loadImagePath;
                    }

                }
            });
        }
        /// <summary>
        /// Stops live view on every camera layout that has a camera id. Each such id must have a
        /// CameraController registered, or the call on the cast result throws.
        /// </summary>
        private void ALLStopCameraLive()
        {
            LorviZa.Model.ContentsOutlineObject contents = _contents;
            for (var i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                var camLayout = contents.CamLayoutInfo.CamLayoutList[i];
                if (!string.IsNullOrEmpty(camLayout.CameraID))
                {
                    ((CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camLayout.CameraID)).StopCameraLive();
                }
            }
        }


        /// <summary>
        /// Searches projectors with the same search arguments as the binding methods and maps each
        /// one to a display device. The serial number becomes the id and the type is always
        /// "Projector". A null search result gives an empty list.
        /// </summary>
        public async Task<ResultModel<List<DisplayDevicesViewModel>>> GetDisplayDevices()
        {
            var result = new ResultModel<List<DisplayDevicesViewModel>>();
            try
            {

                var item = _equipmentService.SearchProjector("127.0.0.11", "127.0.0.14", 1024, "dispadmin", "123", false, true); // Search for the projector (dummy device)

                // Build list
                var resultData = item?.Select(projector => new DisplayDevicesViewModel
                {
                    id = projector.SerialNo,
                    type = "Projector",
                    model = projector.Model,
                    ipAddress = projector.IpAddress,
                    port = projector.Port,
                    status = projector.StatusText
                }).ToList() ?? new List<DisplayDevicesViewModel>();

                result.Data = resultData;
            }
            catch (Exception ex)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
                result.Data = new List<DisplayDevicesViewModel>();
            }

            return result;


        }
        /// <summary>
        /// Runs the projector part of BindEquipmentToLayout with no camera steps. The width stays
        /// 4, while the height and stack come from the request's layoutPosition. On success it
        /// returns the current area itself, so later changes to _contents are visible through the
        /// returned object.
        /// </summary>
        public async Task<ResultModel<LorviZa.Model.ContentsOutlineObject>> ConnectProjectorLayout(ProjectorDispDevicesViewModel data)
        {
            var result = new ResultModel<LorviZa.Model.ContentsOutlineObject>();
            var request = new ContentAreaBaseViewModel();
            try
            {
                // This needs _contents to have been set by an earlier create call. Otherwise this
                // throws and the catch returns an error result.
                int curPjLayoutH = _contents.PjLayoutInfo.PjLayoutNumH;
                int curPjLayoutV = _contents.PjLayoutInfo.PjLayoutNumV;
                int curPjLayoutS = _contents.PjLayoutInfo.PjLayoutNumS;

                // User input
                int newPjLayoutH = 4;  //変更
                // A null request or layoutPosition throws here, and the catch returns it as
                // InternalServerError.
                int newPjLayoutV = data.layoutPosition.unitVertical;  //変更
                int newPjLayoutS = data.layoutPosition.stackLayer;  //変更

                List<ContentsDeviceLinkItem> _linkItem = new List<ContentsDeviceLinkItem>();
                List<string> pjAddLayoutNames = new List<string>();
                List<int> pjLayoutHVS = new List<int>();
                pjLayoutHVS.Add(curPjLayoutH);
                pjLayoutHVS.Add(curPjLayoutV);
                pjLayoutHVS.Add(curPjLayoutS);

                // Example: an old 2x2 grid grown to width 4 gives "03" and "04" for row 1 and "07"
                // and "08" for row 2. Rows beyond the old height get no new names here.
                for (int k = 1; k <= curPjLayoutV; k++)
                {

                    for (int i = 1; i <= Math.Abs(newPjLayoutH - curPjLayoutH); i++)
                    {
                        string curNum = (curPjLayoutH * k + i + Math.Abs(newPjLayoutH - curPjLayoutH) * (k - 1)).ToString("D2");
                        if (int.Parse(curNum) > 99) break;
                        pjAddLayoutNames.Add(curNum);
                    }
                }

                _contents.PjLayoutInfo.PjLayoutNumH = newPjLayoutH;
                _contents.PjLayoutInfo.PjLayoutNumV = newPjLayoutV;
                _contents.PjLayoutInfo.PjLayoutNumS = newPjLayoutS;


                CreatePjLayout(pjAddLayoutNames, pjLayoutHVS, _contents);

                var item = _equipmentService.SearchProjector("127.0.0.11", "127.0.0.14", 1024, "dispadmin", "123", false, true);//プロジェクターを検索（ダミー機器か本物プロジェクターを検索します。

                var pj = _equipmentService.ConnectProjector(item);//プロジェクターを接続
                // Slots are filled in sorted order after CreatePjLayout, the first projector going
                // to slot "01". LinkedToDevice reloads _contents from master data by id before
                // each write.
                int layoutIndex = 0;


                // Projectors are bound to slots in list order. If there are more projectors than
                // slots, indexing throws and is reported as an error.
                foreach (ProjectorObject projectorObject in pj)
                {
                    LinkedToDevice(_contents.ObjId, _contents.PjLayoutInfo.PjLayoutList[layoutIndex].ObjId, projectorObject.ObjId);
                    layoutIndex++;
                }

                result.Data = _contents;
                result.State = CustomizedStatusCode.Ok;


            }

            catch (Exception ex)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
                result.Data = new LorviZa.Model.ContentsOutlineObject();
            }

            return result;

        }

        /// <summary>
        /// Writes each requested output into the slot at its 1-based column and row in the area's
        /// current grid. Only stack entry 0 is written. The result is the area's detail read back
        /// from master data after the writes.
        /// </summary>
        public async Task<ResultModel<IIAWebApi.ViewModel.ContentAreaDetailViewModel>> ConnectFMPLayout(string contentAreaId, IIAWebApi.ViewModel.MediaProcessorDispDevicesViewModel request)
        {
            var result = new ResultModel<IIAWebApi.ViewModel.ContentAreaDetailViewModel>();
            LorviZa.Model.ContentsOutlineObject contents = IIAController.Controller.MasterDataManager.Default.GetObject(contentAreaId) as LorviZa.Model.ContentsOutlineObject;
            if (contents == null)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = "ContentArea は存在しません";
                result.Data = new IIAWebApi.ViewModel.ContentAreaDetailViewModel();
                return result;
            }
            var outputList = request.outputs;

            foreach (var output in outputList)
            {
                int pjLayoutHCnt = output.layoutPosition.unitHorizontal;
                int pjLayoutVCnt = output.layoutPosition.unitVertical;
                // The stack position is fixed at 1, so every write goes to entry 0 of the device
                // lists.
                int pjLayoutHStackCnt = 1;
                // Outputs outside the current layout grid are skipped silently, not reported.
                if (pjLayoutHCnt < 1 || pjLayoutHCnt > contents.PjLayoutInfo.PjLayoutNumH
                    || pjLayoutVCnt < 1 || pjLayoutVCnt > contents.PjLayoutInfo.PjLayoutNumV)
                {
                    continue;
                }
                // Row-major index from 1-based column and row. Example: width 4, column 3, row 1
                // gives 0*4 + 3 - 1 = 2.
                int layoutIndex = (pjLayoutVCnt - 1) * contents.PjLayoutInfo.PjLayoutNumH + pjLayoutHCnt - 1;
                // An output is skipped when its slot is past the end of the list or has no
                // sub-device entry, as with slots added by CreatePjLayout.
                if (layoutIndex >= contents.PjLayoutInfo.PjLayoutList.Count
                    || contents.PjLayoutInfo.PjLayoutList[layoutIndex].DevicseSubID.Count < pjLayoutHStackCnt)
                {
                    continue;
                }
                // For "Projector" only the sub-device entry gets the projector id. For any other
                // type, the output id goes to the device entry and the projector id to the
                // sub-device entry.
                if (request.type == "Projector")
                {
                    contents.PjLayoutInfo.PjLayoutList[layoutIndex].DevicseSubID[pjLayoutHStackCnt - 1] = output.projectorCredentials.projId;

                }
                else
                {
                    LorviZa.Model.PjLayout pjLayout = contents.PjLayoutInfo.PjLayoutList[layoutIndex];
                    if (pjLayout.DevicseID.Count < pjLayoutHStackCnt)
                    {
                        continue;
                    }
                    pjLayout.DevicseID[pjLayoutHStackCnt - 1] = output.id;
                    pjLayout.DevicseSubID[pjLayoutHStackCnt - 1] = output.projectorCredentials.projId;

                }
            }

            // The returned status reflects master data after these writes. The area reads "Ready"
            // only once every slot has a first device and every camera layout a camera.
            var info = GetContentAreaByContentIdTodb(contentAreaId);
            result.Data = info;
            return result;
        }

        /// <summary>
        /// Maps each camera found to its model, connection type text and address, with id and
        /// status returned as empty strings. A null search result gives an empty list.
        /// </summary>
        public async Task<ResultModel<List<CameraListvViewModel>>> GetCameras()
        {
            var result = new ResultModel<List<CameraListvViewModel>>();
            try
            {
                var item = _equipmentService.SearchCamera();
                // Build list
                var resultData = item?.Select(camera => new CameraListvViewModel
                {
                    id = "",
                    model = camera.Model,
                    connectionType = camera.TypeText,
                    ipAddress = camera.IpAddress,
                    status = ""
                }).ToList() ?? new List<CameraListvViewModel>();

                result.Data = resultData;

            }
            catch (Exception ex)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
                result.Data = new List<CameraListvViewModel>();
            }

            return result;
        }

        /// <summary>
        /// Requires the area to exist in master data with at least one camera layout. Otherwise it
        /// returns InternalServerError with an empty detail model.
        /// </summary>
        public async Task<ResultModel<ContentAreaDetailViewModel>> ConnectCameraLayout(string contentAreaId, CameraDevicesViewModel data)
        {
            var result = new ResultModel<ContentAreaDetailViewModel>();

            LorviZa.Model.ContentsOutlineObject contents = IIAController.Controller.MasterDataManager.Default.GetObject(contentAreaId) as LorviZa.Model.ContentsOutlineObject;
            if (contents == null || contents.CamLayoutInfo.CamLayoutList.Count == 0)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = "ContentArea は存在しません";
                result.Data = new ContentAreaDetailViewModel();
                return result;
            }
            // Only the first camera layout is bound, and it is set to see every projector slot in
            // the area.
            LorviZa.Model.CamLayout camLayout = contents.CamLayoutInfo.CamLayoutList[0];
            // The previous projector list is replaced with every slot id in order. UiPjObjIdList
            // is left as it was.
            camLayout.CameraID = data.cameraId;
            camLayout.PjObjIdList.Clear();
            foreach (LorviZa.Model.PjLayout pjObj in contents.PjLayoutInfo.PjLayoutList)
            {
                camLayout.PjObjIdList.Add(pjObj.ObjId);
            }
            var info = GetContentAreaByContentIdTodb(contentAreaId);
            result.Data = info;
            return result;


        }

        /// <summary>
        /// Starts camera exposure for an area as a background task tracked in APIManager and
        /// returns its snapshot at once. If a task for the area is already in Start state, that
        /// task is returned instead of starting another. Callers poll GetExposureTask with the area
        /// id for progress.
        /// </summary>
        public async Task<ResultModel<ExposureTask>> CreateAutoAdjustment(string contentAreaId, AutoAdjustmentViewModel data, Action<LorviZa.Model.ContentsOutlineObject> prepare)
        {
            var result = new ResultModel<ExposureTask>();
            var contents = IIAController.Controller.MasterDataManager.Default.GetObject(contentAreaId) as LorviZa.Model.ContentsOutlineObject;
            if (contents == null || contents.CamLayoutInfo.CamLayoutList.Count == 0)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = "ContentArea は存在しません";
                return result;
            }
            var running = APIManager.GetTask(contentAreaId, VssTaskType.Exposure);
            if (running != null && running.Status == VssTaskStatus.Start)
            {
                result.Data = ToExposureTask(running);
                return result;
            }

            // The task id is the area id, so GetExposureTask must be called with the area id to
            // find this task.
            var vssTask = new VssTask { TaskType = VssTaskType.Exposure, TaskId = contentAreaId, Status = VssTaskStatus.Start };
            // The same list object is read by ToExposureTask snapshots while the task adds to it.
            // Both sides lock on it.
            var results = new List<ExposureCameraResult>();
            vssTask.Results = results;
            APIManager.AddTask(vssTask);
            // As the program's exposure page: projectors set up, OSD off, then each camera's
            // colour exposure through its controller; the result text is kept on the layout.
            vssTask.TaskObject = Task.Run(() =>
            {
                try
                {
                    // prepare runs inside the task, so its exceptions are logged and mark the task
                    // Fail rather than reaching the caller.
                    prepare(contents);
                    AutoAdjustHelp.SetContentAreaProjectorOSD2Off(contents);
                    foreach (var camLayout in contents.CamLayoutInfo.CamLayoutList)
                    {
                        if (!string.IsNullOrEmpty(data?.CameraId) && camLayout.CameraID != data.CameraId)
                        {
                            continue;
                        }
                        // When data names a camera, only the matching layout gets here. Its camera
                        // id must have a registered CameraController, or the cast result is null
                        // and the task fails.
                        var controller = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camLayout.CameraID);
                        int errorCode = controller.ExecuteAutoExposureColorOnsite(camLayout.CameraID, LorviZa.Model.ExposureType.NORMAL);
                        // Error code 0 is stored as an empty string. Any other code is stored as
                        // its decimal text, for example 5 gives "5".
                        camLayout.ExposureResults = errorCode == 0 ? "" : errorCode.ToString();
                        camLayout.IsExposureGridDone = true;
                        var camera = IIAController.Controller.MasterDataManager.Default.GetObject(camLayout.CameraID) as CameraObject;
                        lock (results)
                        {
                            results.Add(new ExposureCameraResult { CameraId = camLayout.CameraID, CameraName = camera?.ObjName ?? "", ErrorCode = errorCode });
                        }
                    }
                    // Success needs at least one result and every code equal to 0. A CameraId that
                    // matches no layout produces no results and so ends as Fail.
                    vssTask.Status = results.Count > 0 && results.All(r => r.ErrorCode == 0) ? VssTaskStatus.Success : VssTaskStatus.Fail;
                }
                catch (Exception ex)
                {
                    LogUtils.Error(ex);
                    vssTask.Status = VssTaskStatus.Fail;
                }
            });
            result.Data = ToExposureTask(vssTask);
            return result;
        }

        /// <summary>
        /// Looks up an exposure task by the area id used as its task id. Returns its current
        /// snapshot, or InternalServerError with "task not found".
        /// </summary>
        public async Task<ResultModel<ExposureTask>> GetExposureTask(string taskId)
        {
            var result = new ResultModel<ExposureTask>();
            var vssTask = APIManager.GetTask(taskId, VssTaskType.Exposure);
            if (vssTask == null)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = "task not found";
                return result;
            }
            result.Data = ToExposureTask(vssTask);
            return result;
        }

        /// <summary>
        /// Maps Start to InProgress, Success to Completed and any other status to Failed. Results
        /// are copied under the lock, so the snapshot does not change while the task keeps adding.
        /// Results must be the list set by CreateAutoAdjustment, or the cast throws.
        /// </summary>
        private static ExposureTask ToExposureTask(VssTask vssTask)
        {
            var results = (List<ExposureCameraResult>)vssTask.Results;
            lock (results)
            {
                return new ExposureTask
                {
                    TaskId = vssTask.TaskId,
                    Status = vssTask.Status == VssTaskStatus.Start ? ExposureTaskStatus.InProgress
                        : vssTask.Status == VssTaskStatus.Success ? ExposureTaskStatus.Completed : ExposureTaskStatus.Failed,
                    Results = results.ToList(),
                };
            }
        }



        public async Task<ResultModel<ExposureTask>> SubmitAdjustments(AdjustmentViewModel request)
        {
            var result = new ResultModel<ExposureTask>();
            var baseRequest = new ContentAreaBaseViewModel();
            return result;

        }

        public async Task<ResultModel<ContentsOutlineObject>> CreateFeatureDetection(CameraDetectionConfig data)
        {
            ResultModel<ContentsOutlineObject> result = new ResultModel<ContentsOutlineObject>();
            return result;

        }

        public async Task<ResultModel<FeatureDetectionTaskResult>> GetFeatureDetection()
        {
            var result = new ResultModel<FeatureDetectionTaskResult>();
            return result;
        }



        public async Task<ResultModel<AdjustmentsTaskRunStatus>> GetAdjustments()
        {
            ResultModel<AdjustmentsTaskRunStatus> result = new ResultModel<AdjustmentsTaskRunStatus>();
            return result;

        }


        /// <summary>
        /// Checks that the id names a registered content area, then saves through ProjectFileUtils,
        /// with 0 meaning success.
        /// </summary>
        public async Task<ResultModel<AdjustmentSaveResponse>> SaveAdjustmentResults(string contentAreaId, AdjustmentSaveRequest request)
        {
            ResultModel<AdjustmentSaveResponse> result = new ResultModel<AdjustmentSaveResponse>();
            if (!(IIAController.Controller.MasterDataManager.Default.GetObject(contentAreaId) is LorviZa.Model.ContentsOutlineObject))
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = "ContentArea は存在しません";
                return result;
            }
            // The detect grids and the auto-adjustment history go to the area's final data, as
            // the program saves them with the project.
            bool saved = ProjectFileUtils.SaveAutoAdjustFile(contentAreaId) == 0;
            // The response echoes the id and the saved flag whatever the outcome, and the state
            // carries the same success or failure.
            result.State = saved ? CustomizedStatusCode.Ok : CustomizedStatusCode.InternalServerError;
            result.Data = new AdjustmentSaveResponse { ContentAreaId = contentAreaId, Saved = saved };
            return result;
        }
        #endregion





        #region protected Method
        /// <summary>
        /// ContentAreaテータを取得
        /// </summary>
        /// <param name="contentAreaId">Id</param>
        /// <returns></returns>
        public ContentAreaDetailViewModel GetContentAreaByContentIdTodb(string contentAreaId)
        {
            // Walks master data's content-area list and builds the detail for the first area with
            // a matching id. If nothing matches, the new empty model is returned.
            var result = new ContentAreaDetailViewModel();

            // error starts at 0 and is set to -1 on any gap. The loop stops after the matching
            // area, so only that area's gaps count.
            var error = 0;
            var conetnsitems = IIAController.Controller.MasterDataManager.Default.ContentAreaList();
            foreach (var item in conetnsitems)
            {
                // The first area with a matching id wins. If none matches, an empty model is
                // returned.
                if (item.ObjId != contentAreaId) { continue; }
                // This writes into configuration, projectorLayout and cameraLayout directly, so
                // the detail model must create those nested objects itself.
                var row = new ContentAreaDetailViewModel();

                row.id = item.ObjId;
                row.name = item.ObjName;
                // Any type other than Normal, including FMC, is reported as "MediaProcessor".
                row.type = item.ContentsOutlineTypes == LorviZa.Model.ContentsOutlineTypes.Normal ? "Projector" : "MediaProcessor";
                row.configuration.projectorLayout.unitHorizontal = item.PjLayoutInfo.PjLayoutNumH;
                row.configuration.projectorLayout.unitVertical = item.PjLayoutInfo.PjLayoutNumV;
                row.configuration.projectorLayout.stackLayer = item.PjLayoutInfo.PjLayoutNumS;
                // Orientation is left as the model sets it when the index matches none of the four
                // modes.
                if (item.OrientationModeSelectIndex == LorviZa.Model.ContentsOutlineObject.Layout_RenderingModeListMode.EnUp_WindowHandleUp)
                {
                    row.configuration.projectorLayout.orientation = "LandScape";
                }
                else if (item.OrientationModeSelectIndex == LorviZa.Model.ContentsOutlineObject.Layout_RenderingModeListMode.EnUp_WindowHandleDown)
                {
                    row.configuration.projectorLayout.orientation = "LandScape Flipped";
                }
                else if (item.OrientationModeSelectIndex == LorviZa.Model.ContentsOutlineObject.Layout_RenderingModeListMode.EnDown_WindowHandleUp)
                {
                    row.configuration.projectorLayout.orientation = "Portrait Clockwise";
                }
                else if (item.OrientationModeSelectIndex == LorviZa.Model.ContentsOutlineObject.Layout_RenderingModeListMode.EnDown_WindowHandleDown)
                {
                    row.configuration.projectorLayout.orientation = "Portrait CounterClockwise";
                }
                // LayoutType 0 and 1 map to named types. Every other value, negative ones
                // included, gives "1by1".
                if (item.LayoutType == 0)
                {
                    row.configuration.cameraLayout.layoutType = "Normal";
                }
                else if (item.LayoutType == 1)
                {
                    row.configuration.cameraLayout.layoutType = "360 deg";
                }
                else
                {
                    row.configuration.cameraLayout.layoutType = "1by1";
                }

                // Unit count is width times height of the camera grid, not the number of camera
                // layouts in the list.
                row.configuration.cameraLayout.unitCount = (item.CamLayoutInfo.CamLayoutNumH * item.CamLayoutInfo.CamLayoutNumV);
                if (item.IsHorizontalMode)
                {
                    row.configuration.cameraLayout.arrangementDirection = "Horizontal";
                }
                else
                {
                    row.configuration.cameraLayout.arrangementDirection = "Vertical";
                }
                foreach (LorviZa.Model.PjLayout pj in item.PjLayoutInfo.PjLayoutList)
                {
                    // "Ready" requires every slot to have a first device and every camera layout
                    // to have a camera id. One gap gives "Pending Setup".
                    if (pj.DevicseID.Count > 0 && !string.IsNullOrEmpty(pj.DevicseID[0]))
                    {
                        // Only each slot's first device id is listed, so unbound slots are left
                        // out rather than shown as blanks.
                        row.displayDevices.Add(pj.DevicseID[0]);

                    }
                    else
                    {
                        error = -1;
                    }
                }
                // An area with no camera layouts adds no camera gap, so it can still be reported
                // as "Ready".
                foreach (LorviZa.Model.CamLayout cam in item.CamLayoutInfo.CamLayoutList)
                {
                    if (string.IsNullOrEmpty(cam.CameraID))
                    {
                        error = -1;
                    }
                    else
                    {
                        row.cameras.Add(cam.CameraID);

                    }
                }
                if (error == 0)
                {
                    row.status = "Ready";

                }
                else
                {
                    row.status = "Pending Setup";

                }
                result = row;
                break;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// A row that links one device entry of a projector slot to that slot's name and "row-col"
        /// position.
        /// </summary>
        public class ContentsDeviceLinkItem
        {
            /// <summary>
            /// _index is the device entry's position within its slot, from 0 to pjNums minus 1.
            /// _linkedDeviceId is that entry's device id, empty while unbound.
            /// </summary>
            public int _index;
            public string _pjLayoutID = string.Empty;
            public string _projectionArea = string.Empty;
            public string _linkedDeviceId = string.Empty;
            public string _projectionAreaHV = string.Empty;
        }

    }
}
