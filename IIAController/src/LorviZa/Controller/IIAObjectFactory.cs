/*
 * Builds new scene objects. Each public Create entry point draws a fresh GUID id and passes it to
 * a type-specific builder, which fills defaults and asks ProjectManager to create a controller
 * under that id. The entry point then gives the result a numbered default name and registers it
 * with MasterDataManager. The input object is only a template: its runtime type picks the builder,
 * and a few fields are copied across, such as camera device data, the structure shape or hub
 * connection details. Entry points write Is3DObject onto the template first, because
 * GetObjectDefaultName reads the template's flag to choose which master list to scan. Shared state
 * lives outside this class, in the MasterDataManager and ProjectManager singletons.
 */
using LorviZa.Model;
using System.Collections.Generic;
using System.Linq;
using System;

namespace LorviZa.Controller
{
    /// <summary>
    /// オブジェクトのマスターデータ管理クラス。アプリ起動時及び新規オブジェクト生成時に使用される。
    /// </summary>
    public class IIAObjectFactory
    {
        /// <summary>
        /// Process-wide instance, created once by the static field initializer below, so every
        /// caller that goes through Default shares the same factory.
        /// </summary>
        public static IIAObjectFactory Default { get { return sInstance; } }
        private static IIAObjectFactory sInstance = new IIAObjectFactory();

        /// <summary>
        /// 配置オブジェクトIDの生成
        /// </summary>
        /// <returns></returns>
        public string GenerateObjectId()
        {
            // Each call yields a new GUID in its default 36-character hyphenated form; the same
            // generator supplies ids for objects, FMP outputs, layouts and outline points alike.
            return System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// オブジェクトデフォルト表記名取得
        /// </summary>
        /// <param name="objectParam"></param>
        /// <returns></returns>
        public string GetObjectDefaultName(Model.BaseObject objectParam)
        {
            // Remains the prefix when objectParam matches none of the branches below; objList then
            // stays empty and the result is "Unknow001".
            string defaultName = "Unknow";     //デフォルト表記名
            List<int> numList = new List<int>();          //既にオブジェクト表記名に使用されている数値情報

            //既存のオブジェクト情報を取得。
            List<Model.BaseObject> objList = new List<Model.BaseObject>();

            // The runtime type of the template picks both the name prefix and the master list to
            // scan. The first matching branch wins, so a type tested earlier takes precedence over
            // any later test that would also match it.
            if (objectParam is ProjectorObject)
            {
                defaultName = "PJ";
                objList.AddRange(IIAController.Controller.MasterDataManager.Default.ProjectorList);
            }
            else if (objectParam is CameraObject)
            {
                defaultName = "Camera";
                objList.AddRange(IIAController.Controller.MasterDataManager.Default.CameraList);
            }
            else if (objectParam is ContentsOutlineObject)
            {
                // If ContentsOutlineTypes is neither FMP nor Projector, the prefix stays "Unknow"
                // while the content-area list is still loaded and scanned.
                if ((objectParam as ContentsOutlineObject).ContentsOutlineTypes == ContentsOutlineTypes.FMP)
                {
                    defaultName = "Contents Area (Media Proc.)";
                }
                else if ((objectParam as ContentsOutlineObject).ContentsOutlineTypes == ContentsOutlineTypes.Projector)
                {
                    defaultName = "Contents Area (Projector)";
                }
                // Content-area lists and several lists below are fetched per 2D/3D flag, but the
                // projector, camera, FMP and structure lists are not, so the loop further down
                // filters on Is3DObject again for every object.
                objList.AddRange(IIAController.Controller.MasterDataManager.Default.ContentAreaList((objectParam.Is3DObject)));
            }
            else if (objectParam is GarvoLio.Data.ContentsOutlineSimObject)
            {
                if ((objectParam as GarvoLio.Data.ContentsOutlineSimObject).ContentsOutlineTypes == ContentsOutlineTypes.FMP)
                {
                    defaultName = "Contents Area (Media Proc.)";
                }
                else if ((objectParam as GarvoLio.Data.ContentsOutlineSimObject).ContentsOutlineTypes == ContentsOutlineTypes.Projector)
                {
                    defaultName = "Contents Area (Projector)";
                }
                objList.AddRange(IIAController.Controller.MasterDataManager.Default.ContentAreaSimList(objectParam.Is3DObject));
            }
            else if (objectParam is FmpObject)
            {
                defaultName = "Media Proc.";
                objList.AddRange(IIAController.Controller.MasterDataManager.Default.FmpList);
            }
            else if (objectParam is StructureObject)
            {
                // All structure shapes share one StructureList, so numbering is per shape only
                // through the prefix match: "Cube002" counts for cubes but not for spheres. A
                // StructureType not listed here keeps the prefix "Unknow".
                switch ((objectParam as StructureObject).StructureType)
                {
                    case StructureTypes.Screen: defaultName = "Screen"; break;
                    case StructureTypes.Cube: defaultName = "Cube"; break;
                    case StructureTypes.Sphere: defaultName = "Sphere"; break;
                    case StructureTypes.Cylinder: defaultName = "Cylinder"; break;
                    case StructureTypes.Pyramid: defaultName = "Pyramid"; break;
                    case StructureTypes.Cone: defaultName = "Cone"; break;
                    case StructureTypes.Drawing: defaultName = "Polygon"; break;
                    case StructureTypes.Diagram: defaultName = "Diagram"; break;
                    case StructureTypes.Torus: defaultName = "Torus"; break;
                    case StructureTypes.Import: defaultName = "External Object"; break;
                    case StructureTypes.Human: defaultName = "Human"; break;
                }
                objList.AddRange(IIAController.Controller.MasterDataManager.Default.StructureList);
            }
            else if (objectParam is LedHubObject)
            {
                defaultName = "LedHub";
                objList.AddRange(IIAController.Controller.MasterDataManager.Default.LedHubList(objectParam.Is3DObject));
            }
            else if (objectParam is StageObject)
            {
                defaultName = "Stage";
                objList.AddRange(IIAController.Controller.MasterDataManager.Default.StageList(objectParam.Is3DObject));
            }
            else if (objectParam is LightObject)
            {
                defaultName = "Light";
                objList.AddRange(IIAController.Controller.MasterDataManager.Default.LightList(objectParam.Is3DObject));
            }
            else if (objectParam is GarvoLio.Data.SceneObject)
            {
                defaultName = "Scene";
                objList.AddRange(IIAController.Controller.MasterDataManager.Default.SceneList(objectParam.Is3DObject));
            }
            else if (objectParam is LedDisplayObject)
            {
                defaultName = "LED Display";
                objList.AddRange(IIAController.Controller.MasterDataManager.Default.LedDisplayObjectList(objectParam.Is3DObject));
            }
            else if (objectParam is DimensionObject)
            {
                defaultName = "Dimension";
                objList.AddRange(IIAController.Controller.MasterDataManager.Default.DimensionList(objectParam.Is3DObject));
            }
            else if (objectParam is CollectObject)
            {
                defaultName = "Collection";
                objList.AddRange(IIAController.Controller.MasterDataManager.Default.CollectList(objectParam.Is3DObject));
            }

            //オブジェクト一覧から、デフォルト名と一致する数値情報を取得する。
            foreach (var obj in objList)
            {
                // 2D and 3D objects are numbered independently, so a name such as "PJ001" can
                // exist once among 2D and once among 3D objects.
                if (objectParam.Is3DObject != obj.Is3DObject)
                {
                    continue;
                }

                // Example with prefix "PJ": "PJ003" leaves the suffix "003". "PJ01" leaves "01"
                // and is ignored below, because a suffix shorter than three characters never
                // counts.
                if (obj.ObjName.StartsWith(defaultName))
                {
                    //数値だけ抜き出す
                    int num = 0;
                    string name_num = obj.ObjName.Substring(defaultName.Length);
                    if (name_num.Length >= 3)
                    {
                        // A suffix of four or more characters counts only when its first character
                        // parses to 1-9. TryParse gives 0 for a non-digit, so "PJ0005" and
                        // "PJx123" are skipped while "PJ1000" counts as 1000. This matches the
                        // "000" format at the end, which pads only up to three digits and so never
                        // produces a leading zero on longer numbers.
                        if (name_num.Length >= 4)
                        {
                            //先頭が1以上の数値でなければ無視する
                            int.TryParse(name_num.Substring(0, 1), out int firstDigit);
                            if (firstDigit <= 0)
                            {
                                continue;
                            }
                        }

                        num = 0;
                        // A suffix that is not a whole integer, such as "001a", fails to parse and
                        // leaves num at 0, so that name reserves no number.
                        int.TryParse(name_num, out num);
                        if (num > 0)
                        {
                            numList.Add(num);
                        }
                    }
                }
            }

            // After the loop, seqNum is the last number of the unbroken run starting at 1. If the
            // smallest used number is above 1, the loop breaks on its first step and seqNum stays
            // 0, so number 1 is reused.
            int seqNum = 0;
            if (numList.Count > 0)
            {
                //オブジェクト一覧から、余っている最小の数値を取得する。
                numList.Sort();
                foreach (var num in numList)
                {
                    // Trace for [1, 2, 4]: 1-0 and 2-1 are both 1, so seqNum becomes 2; then 4-2
                    // is 2, the loop breaks, and the gap 3 is chosen. Duplicates such as [1, 1, 2]
                    // give a difference of 0 and do not break the run, so the result is 3.
                    if (num - seqNum > 1)
                    {
                        //差が2以上ならば、表記名は一番最初が2となるため、ここでループを抜ける。
                        break;
                    }
                    seqNum = num;
                }
            }

            //表記名は、一番最初が1となるようにする。
            seqNum += 1;

            // The "000" format pads to at least three digits: 3 becomes "003", giving "PJ003",
            // while 1000 stays "1000".
            return defaultName + seqNum.ToString("000");
        }


        /// <summary>
        /// CMS画面用オブジェクト生成処理
        /// </summary>
        /// <param name="objectParam"></param>
        /// <returns></returns>
        public BaseObject CreateObjectCMS(BaseObject objectParam, string objectId = "")
        {
            // Remains null, and is returned as null, for any template that is not an FmpObject.
            BaseObject newObject = null;

            // IDは引数を優先的に使用する
            string newObjectId = "";
            // A caller-supplied id is used as given, so an FMP can be recreated under a known id.
            // A null or empty id falls back to a new GUID.
            if (string.IsNullOrEmpty(objectId))
            {
                newObjectId = GenerateObjectId();
            }
            else
            {
                newObjectId = objectId;
            }

            //----- オブジェクトID生成
            if (objectParam is FmpObject)
            {
                //----- Float Media Player
                newObject = CreateFmpObject(objectParam, newObjectId);

                // Four outputs named "Output1" to "Output4" are attached regardless of the
                // template's OutputNum. Each output's id is stored in the parent's FmpOutputs, and
                // its ParentId points back to the parent. Unlike CreateObject, this path neither
                // renames the objects nor adds them to MasterDataManager.
                for (int outputNum = 0; outputNum < 4; outputNum++)//CMSはFMP出力ポート数固定
                {
                    //----- Projector
                    FmpOutput tmpOutput = new FmpOutput();
                    string outPutId = GenerateObjectId();
                    FmpOutput newOutputObj = CreateFmpOutput(tmpOutput, outPutId);
                    newOutputObj.ParentId = newObject.ObjId;
                    newOutputObj.ObjName = "Output" + (outputNum + 1).ToString();
                    ((FmpObject)newObject).FmpOutputs.Add(newOutputObj.ObjId);
                }
            }

            return newObject;
        }

        /// <summary>
        /// オブジェクト生成処理
        /// </summary>
        /// <param name="objectParam"></param>
        /// <returns></returns>
        public BaseObject CreateObject(BaseObject objectParam, bool is3DObject = true)
        {
            BaseObject newObject = null;

            string newObjectId = GenerateObjectId();

            // Written onto the template before anything else, because GetObjectDefaultName at the
            // end reads objectParam.Is3DObject to select and filter the lists it scans.
            objectParam.Is3DObject = is3DObject;

            if (is3DObject)
            {
                // For 3D objects the template's module types are replaced with the combined
                // STAGE_3D and MAP_CONTROLLER flags. For 2D objects the template keeps its
                // existing value. Either way this writes to the template, not to the new object.
                objectParam.ModuleTypes = VSSModuleTypes.STAGE_3D | VSSModuleTypes.MAP_CONTROLLER;
            }

            //----- オブジェクトID生成
            if (objectParam is ProjectorObject)
            {
                // Projector is the only builder here that receives the 2D/3D flag, which it needs
                // to number ObjNumId among projectors of the same flag.
                newObject = CreatePjObject((objectParam as ProjectorObject), newObjectId, is3DObject);
            }
            else if (objectParam is CameraObject)
            {
                newObject = CreateCameraObject(objectParam, newObjectId);
            }
            else if (objectParam is StructureObject)
            {
                newObject = CreateStructureObject(objectParam, newObjectId);
            }
            else if (objectParam is FmpObject)
            {
                // The template supplies the output count. Its OutputNum is copied to the new FMP,
                // and the loop below creates that many outputs.
                FmpObject orgFmp = (objectParam as FmpObject);
                //----- Float Media Player
                newObject = CreateFmpObject(objectParam, newObjectId);

                //ポート数
                ((FmpObject)newObject).OutputNum = orgFmp.OutputNum;

                // A count of zero or less creates no outputs.
                for (int outputNum = 0; outputNum < orgFmp.OutputNum; outputNum++)
                {
                    //----- Projector
                    FmpOutput tmpOutput = new FmpOutput();
                    string outPutId = GenerateObjectId();
                    FmpOutput newOutputObj = CreateFmpOutput(tmpOutput, outPutId);
                    newOutputObj.ParentId = newObject.ObjId;
                    newOutputObj.Is3DObject = is3DObject;
                    // Output names are fixed as "Output1", "Output2" and so on, and never pass
                    // through GetObjectDefaultName. Each output is registered in master data
                    // inside this loop, before the parent FMP itself is added at the end of the
                    // method.
                    newOutputObj.ObjName = "Output" + (outputNum + 1).ToString();
                    ((FmpObject)newObject).FmpOutputs.Add(newOutputObj.ObjId);

                    //FMPに紐づくジェネラルリストに、Outputオブジェクトの情報を持たせる必要があるので、
                    //ここでマスターへの登録も行う
                    IIAController.Controller.MasterDataManager.Default.AddObject(newOutputObj);
                }
            }
            else if (objectParam is FmpOutput)
            {
                newObject = CreateFmpOutput(objectParam, newObjectId);
            }
            else if (objectParam is LedHubObject)
            {
                newObject = CreateLedHubObject(objectParam, newObjectId);
            }
            else if (objectParam is StageObject)
            {
                newObject = CreateStageObject(objectParam, newObjectId);
            }

            else if (objectParam is LightObject)
            {
                newObject = CreateLightObject(objectParam, newObjectId);
            }
            else if (objectParam is LedDisplayObject)
            {
                newObject = CreateLedDisplayObject(objectParam, newObjectId);
            }
            else if (objectParam is GarvoLio.Data.SceneObject)
            {
                newObject = CreateSceneObject(objectParam, newObjectId);
            }
            else if (objectParam is DimensionObject)
            {
                newObject = CreateDimensionObject(objectParam, newObjectId);
            }
            else if (objectParam is CollectObject)
            {
                newObject = CreateCollectObject(objectParam, newObjectId);
            }

            // A null result means the template's type had no branch above, as with content
            // outlines, and then nothing is named or registered.
            if (newObject != null)
            {
                newObject.Is3DObject = is3DObject;

                // Stages keep the fixed name "Stage" set by CreateStageObject. Every other type
                // gets a numbered default name, which replaces the plain names such as "Light" or
                // "LedDisplay" that their builders set.
                if (!(objectParam is StageObject))
                {
                    // The name is computed before AddObject, so the object being created is not
                    // yet in any list and cannot occupy its own number.
                    newObject.ObjName = this.GetObjectDefaultName(objectParam);
                }

                IIAController.Controller.MasterDataManager.Default.AddObject(newObject);
            }

            return newObject;
        }

        /// <summary>
        /// (Simulator用)オブジェクト生成処理
        /// </summary>
        /// <param name="objectParam"></param>
        /// <returns></returns>
        public BaseObject CreateObjectContentsSim(BaseObject objectParam, ContentsOutlineTypes simType)
        {
            BaseObject newObject = null;

            string newObjectId = GenerateObjectId();

            // The simulator path always creates 3D content areas. Setting the flag on the template
            // makes GetObjectDefaultName scan the 3D simulator content-area list when the template
            // is a simulator outline.
            objectParam.Is3DObject = true;

            // simType becomes the new object's ContentsOutlineTypes. The name prefix and scanned
            // list, however, come from the template's own type and ContentsOutlineTypes, which
            // this path leaves unchanged.
            newObject = CreateContentSimObject(objectParam, newObjectId, simType);

            if (newObject != null)
            {
                newObject.Is3DObject = true;
                newObject.ObjName = this.GetObjectDefaultName(objectParam);

                IIAController.Controller.MasterDataManager.Default.AddObject(newObject);
            }

            return newObject;
        }

        /// <summary>
        /// Projector用 オブジェクト生成処理
        /// </summary>
        /// <param name="objectParam"></param>
        /// <returns></returns>
        public BaseObject CreateObjectContentsProjector(BaseObject objectParam, bool is3DObject = true)
        {
            BaseObject newObject = null;

            string newObjectId = GenerateObjectId();

            // Works like the simulator path above, except that the outline type is fixed to
            // Projector and the 2D/3D flag comes from the caller, defaulting to 3D.
            objectParam.Is3DObject = is3DObject;

            newObject = CreateContentSimObject(objectParam, newObjectId, ContentsOutlineTypes.Projector);

            if (newObject != null)
            {
                newObject.Is3DObject = is3DObject;
                newObject.ObjName = this.GetObjectDefaultName(objectParam);

                IIAController.Controller.MasterDataManager.Default.AddObject(newObject);
            }

            return newObject;
        }

        /// <summary>
        /// オブジェクト生成処理
        /// </summary>
        /// <param name="objectParam"></param>
        /// <returns></returns>
        public BaseObject CreateObjectContents(BaseObject objectParam, ContentsOutlineTypes type)
        {
            BaseObject newObject = null;

            string newObjectId = GenerateObjectId();

            // Content areas created here are always 2D, so naming scans ContentAreaList(false)
            // when the template is a ContentsOutlineObject.
            objectParam.Is3DObject = false;

            // CreateContentObject also writes the requested type onto the template, which lets
            // GetObjectDefaultName choose between the FMP and Projector prefixes.
            newObject = CreateContentObject(objectParam, newObjectId, type);

            if (newObject != null)
            {
                newObject.Is3DObject = false;
                newObject.ObjName = this.GetObjectDefaultName(objectParam);

                IIAController.Controller.MasterDataManager.Default.AddObject(newObject);
            }

            return newObject;
        }


        #region 各種オブジェクトの作成 Createメソッド

        /// <summary>
        /// is3DObject defaults to false here, but CreateObject always passes its own flag
        /// explicitly.
        /// </summary>
        private ProjectorObject CreatePjObject(ProjectorObject objectParam, string objectId, bool is3DObject = false)
        {
            ProjectorObject newPjObject = new ProjectorObject();

            newPjObject.ObjId = objectId;
            // Only projectors with the same 2D/3D flag feed the number list, so ObjNumId is
            // whatever GetMaxNumWithVacancy returns for those numbers alone.
            List<int> numList = IIACommonUtility.GetNumList(IIAController.Controller.MasterDataManager.Default.ProjectorList.Where(x => (x.Is3DObject == is3DObject)).ToList());
            newPjObject.ObjNumId = IIACommonUtility.GetMaxNumWithVacancy(numList);

            {
                // コントローラ生成。
                ProjectManager.GetInstance().CreateController(ProjectManager.ControllerType.ProjectorController, objectId);
            }

            // オブジェクトタイプのセット。
            newPjObject.ObjType = ObjectTypes.Projector;

            // 中心、拡大率、向きをセット。
            newPjObject.ConfigInfo.Center = new Model.IIAVector3(0, 0, 0);
            newPjObject.ConfigInfo.Scaling = new Model.IIAVector3(1, 1, 1);
            newPjObject.ConfigInfo.Rotation = new Model.IIAVector3(0, 0, 0);

            // Only the IP address is taken from the template. Placement starts at the origin with
            // unit scale, and the perspective aspect defaults to 1280 by 800.
            newPjObject.ProjectorInfo.IpAddress = objectParam.ProjectorInfo.IpAddress;
            newPjObject.ProjectionInfo.PerspectiveInfo.AspectInfo.X = 1280;
            newPjObject.ProjectionInfo.PerspectiveInfo.AspectInfo.Y = 800;

            newPjObject.AdjustInfo.LensFocus = 1;

            return newPjObject;
        }

        /// <summary>
        /// The cast further down throws InvalidCastException unless objectParam is a CameraObject.
        /// CreateObject calls this method only from its CameraObject branch.
        /// </summary>
        private CameraObject CreateCameraObject(BaseObject objectParam, string objectId)
        {
            CameraObject newCameraObject = new CameraObject();

            newCameraObject.ObjId = objectId;

            // コントローラ生成。
            ProjectManager.GetInstance().CreateController(ProjectManager.ControllerType.CameraController, objectId);

            // オブジェクトタイプのセット。
            newCameraObject.ObjType = ObjectTypes.Camera;

            // 中心、拡大率、向きをセット。
            newCameraObject.ConfigInfo.Center = new Model.IIAVector3(0, 0, 0);
            newCameraObject.ConfigInfo.Scaling = new Model.IIAVector3(1, 1, 1);
            newCameraObject.ConfigInfo.Rotation = new Model.IIAVector3(0, 0, 0);

            // The camera's GraphyInfo aspect defaults to a square 1024 by 1024, unlike the
            // projector's 1280 by 800.
            newCameraObject.GraphyInfo.PerspectiveInfo.AspectInfo.X = 1024;
            newCameraObject.GraphyInfo.PerspectiveInfo.AspectInfo.Y = 1024;

            // The device type, id, IP address, model name, vendor and serial number are copied
            // field by field from the template onto the new camera's CameraInfo.
            CameraObject tempCamera = (CameraObject)objectParam;
            newCameraObject.CameraInfo.DeviceType = tempCamera.CameraInfo.DeviceType;
            newCameraObject.CameraInfo.DeviceId = tempCamera.CameraInfo.DeviceId;
            newCameraObject.CameraInfo.IpAddress = tempCamera.CameraInfo.IpAddress;
            newCameraObject.CameraInfo.ModelName = tempCamera.CameraInfo.ModelName;
            newCameraObject.CameraInfo.Vendor = tempCamera.CameraInfo.Vendor;
            newCameraObject.CameraInfo.SerialNo = tempCamera.CameraInfo.SerialNo;

            return newCameraObject;
        }

        private StructureObject CreateStructureObject(BaseObject objectParam, string objectId)
        {
            StructureObject newStructureObject = new StructureObject();

            newStructureObject.ObjId = objectId;

            // コントローラ生成。
            ProjectManager.GetInstance().CreateController(ProjectManager.ControllerType.StructureController, objectId);

            // オブジェクトタイプのセット。
            StructureObject structureObject = (StructureObject)objectParam;
            // The shape is copied from the template. GetObjectDefaultName reads the same field on
            // the template to pick prefixes such as "Cube" or "Polygon".
            newStructureObject.StructureType = structureObject.StructureType;
            newStructureObject.ObjType = ObjectTypes.Structure;

            // 中心、拡大率、向きをセット。
            newStructureObject.ConfigInfo.Center = new Model.IIAVector3(0, 0, 0);
            newStructureObject.ConfigInfo.Scaling = new Model.IIAVector3(1, 1, 1);
            newStructureObject.ConfigInfo.Rotation = new Model.IIAVector3(0, 0, 0);

            return newStructureObject;
        }

        /// <summary>
        /// Creates no outputs itself. CreateObject and CreateObjectCMS build and attach the outputs
        /// after this returns.
        /// </summary>
        private FmpObject CreateFmpObject(BaseObject objectParam, string objectId)
        {
            FmpObject newFmpObject = new FmpObject();

            newFmpObject.ObjId = objectId;

            // オブジェクトタイプのセット。
            newFmpObject.ObjType = ObjectTypes.Fmp;

            // 中心、拡大率、向きをセット。
            newFmpObject.ConfigInfo.Center = new Model.IIAVector3(0, 0, 0);
            newFmpObject.ConfigInfo.Scaling = new Model.IIAVector3(1, 1, 1);
            newFmpObject.ConfigInfo.Rotation = new Model.IIAVector3(0, 0, 0);

            // コントローラ生成。
            ProjectManager.GetInstance().CreateController(ProjectManager.ControllerType.FmpController, objectId);

            return newFmpObject;
        }

        /// <summary>
        /// The template is not read. Each output gets a controller of the same FmpController kind
        /// as its parent, registered under the output's own id.
        /// </summary>
        private FmpOutput CreateFmpOutput(BaseObject objectParam, string objectId)
        {
            FmpOutput newFmpOutput = new FmpOutput();

            newFmpOutput.ObjId = objectId;

            // オブジェクトタイプのセット。
            newFmpOutput.ObjType = ObjectTypes.FmpOutput;

            // コントローラ生成。
            ProjectManager.GetInstance().CreateController(ProjectManager.ControllerType.FmpController, objectId);

            return newFmpOutput;
        }

        /// <summary>
        /// Requires objectParam to be a ContentsOutlineObject: otherwise the as-cast further down
        /// yields null, and writing its type throws NullReferenceException.
        /// </summary>
        public ContentsOutlineObject CreateContentObject(BaseObject objectParam, string objectId, ContentsOutlineTypes contentsOutlineTypes)
        {
            ContentsOutlineObject newContentsOutlineObject = new ContentsOutlineObject();

            newContentsOutlineObject.ObjId = objectId;
            newContentsOutlineObject.Is3DObject = false;
            // オブジェクトタイプのセット。
            newContentsOutlineObject.ObjType = ObjectTypes.ContentsOutline;
            // The requested type is written both to the new object and to the template;
            // GetObjectDefaultName later reads the template's copy.
            newContentsOutlineObject.ContentsOutlineTypes = contentsOutlineTypes;
            (objectParam as ContentsOutlineObject).ContentsOutlineTypes = contentsOutlineTypes;
            // The projector layout starts as a single aligned 1 by 1 grid with no blending.
            newContentsOutlineObject.PjLayoutInfo.LayoutType = PjLayoutTypes.Aligned;
            newContentsOutlineObject.PjLayoutInfo.PjLayoutNumH = 1;
            newContentsOutlineObject.PjLayoutInfo.PjLayoutNumV = 1;
            newContentsOutlineObject.PjLayoutInfo.PjLayoutNumS = 1;
            newContentsOutlineObject.PjLayoutInfo.BlendingX = 0;
            newContentsOutlineObject.PjLayoutInfo.BlendingY = 0;

            // With the 1 by 1 default, the loop creates one PjLayout named "01", with ObjNameHV
            // "1-1", whose ParentId is this outline's id.
            int rmaxnum = newContentsOutlineObject.PjLayoutInfo.PjLayoutNumV * newContentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
            for (int i = 0; i < rmaxnum; i++)
            {
                Model.PjLayout tmpLayout = new Model.PjLayout();

                tmpLayout.ObjId = this.GenerateObjectId();
                tmpLayout.ObjName = (i + 1).ToString("00");
                tmpLayout.ObjNameHV = string.Format("{0}-{1}", i + 1, i + 1);
                tmpLayout.ParentId = objectId;

                newContentsOutlineObject.PjLayoutInfo.PjLayoutList.Add(tmpLayout);
            }

            // NumV,NumHは、Controllerの初期化でセットされるので、さくっと数値を入れておく。
            newContentsOutlineObject.NumV = 2;
            newContentsOutlineObject.NumH = 2;

            // ShapePoint生成
            float vertical = 1.0f / (newContentsOutlineObject.NumV - 1);
            // NumV and NumH must be at least 2, because each spacing is 1 divided by the count
            // minus one. With 2 and 2, both spacings are 1.0.
            float horizontal = 1.0f / (newContentsOutlineObject.NumH - 1);

            // Points are added with the horizontal index in the outer loop. With a 2 by 2 grid the
            // centers are (0,0), (0,1), (1,0) and (1,1), the corners of the unit square, each with
            // the outline as parent.
            for (int j = 0; j < newContentsOutlineObject.NumH; j++)
            {
                for (int k = 0; k < newContentsOutlineObject.NumV; k++)
                {
                    var point = new ContentsOutlinePoint();

                    point.ObjId = GenerateObjectId();
                    point.ParentId = objectId;
                    point.ConfigInfo.Center = new IIAVector3(horizontal * j, vertical * k, 0);
                    newContentsOutlineObject.ContetnsOutlinePointList.Add(point);
                }
            }

            // コントローラ生成。
            ProjectManager.GetInstance().CreateController(ProjectManager.ControllerType.ContentOutlineController, objectId);

            return newContentsOutlineObject;

        }

        /// <summary>
        /// Simulator counterpart of CreateContentObject. Unlike it, this method leaves the template
        /// untouched and does not set Is3DObject on the new object; both callers shown set the flag
        /// afterwards.
        /// </summary>
        public GarvoLio.Data.ContentsOutlineSimObject CreateContentSimObject(BaseObject objectParam, string objectId, ContentsOutlineTypes contentsOutlineTypes)
        {
            GarvoLio.Data.ContentsOutlineSimObject newContentsOutlineObject = new GarvoLio.Data.ContentsOutlineSimObject();

            newContentsOutlineObject.ObjId = objectId;
            // オブジェクトタイプのセット。
            newContentsOutlineObject.ObjType = ObjectTypes.ContentsOutline;
            newContentsOutlineObject.ContentsOutlineTypes = contentsOutlineTypes;
            newContentsOutlineObject.PjLayoutInfo.LayoutType = PjLayoutTypes.Aligned;
            newContentsOutlineObject.PjLayoutInfo.PjLayoutNumH = 1;
            newContentsOutlineObject.PjLayoutInfo.PjLayoutNumV = 1;
            newContentsOutlineObject.PjLayoutInfo.PjLayoutNumS = 1;
            newContentsOutlineObject.PjLayoutInfo.BlendingX = 0;
            newContentsOutlineObject.PjLayoutInfo.BlendingY = 0;

            //PjLayoutの名前 （1-1/1-2/... ）が渡されるので、それに相当する名前をここで作る
            List<string> pjLayoutList = new List<string>();
            // Names are built row by row as "V-H", so for a V by H grid index i maps to "(i / H +
            // 1)-(i % H + 1)". With the 1 by 1 default, the only name is "1-1".
            for (int n = 1; n <= newContentsOutlineObject.PjLayoutInfo.PjLayoutNumV; n++)
            {
                for (int m = 1; m <= newContentsOutlineObject.PjLayoutInfo.PjLayoutNumH; m++)
                {
                    pjLayoutList.Add(n.ToString() + "-" + m.ToString());
                }
            }

            int rmaxnum = newContentsOutlineObject.PjLayoutInfo.PjLayoutNumV * newContentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
            for (int i = 0; i < rmaxnum; i++)
            {
                LorviZa.Model.PjLayout tmpLayout = new Model.PjLayout();

                tmpLayout.ObjId = this.GenerateObjectId();
                tmpLayout.ObjName = (i + 1).ToString("00");
                // ObjName is "01", "02" and so on, so parsing it and subtracting 1 gives back i
                // and selects the matching grid name.
                tmpLayout.ObjNameHV = pjLayoutList[int.Parse(tmpLayout.ObjName) - 1];
                tmpLayout.ParentId = objectId;
                tmpLayout.Is3DObject = true;
                // Every simulator layout is marked 3D and defaults to 1920 by 1080.
                tmpLayout.LayoutWidth = 1920;
                tmpLayout.LayoutHeight = 1080;

                newContentsOutlineObject.PjLayoutInfo.PjLayoutList.Add(tmpLayout);
            }

            // NumV,NumHは、Controllerの初期化でセットされるので、さくっと数値を入れておく。
            newContentsOutlineObject.NumV = 2;
            newContentsOutlineObject.NumH = 2;

            // ShapePoint生成
            float vertical = 1.0f / (newContentsOutlineObject.NumV - 1);
            float horizontal = 1.0f / (newContentsOutlineObject.NumH - 1);

            // Builds the same 2 by 2 corner grid as the non-simulator builder; the controller
            // created below is of the simulator outline kind.
            for (int j = 0; j < newContentsOutlineObject.NumH; j++)
            {
                for (int k = 0; k < newContentsOutlineObject.NumV; k++)
                {
                    var point = new ContentsOutlinePoint();

                    point.ObjId = GenerateObjectId();
                    point.ParentId = objectId;

                    point.ConfigInfo.Center = new IIAVector3(horizontal * j, vertical * k, 0);
                    newContentsOutlineObject.ContetnsOutlinePointList.Add(point);
                }
            }

            // コントローラ生成。
            ProjectManager.GetInstance().CreateController(ProjectManager.ControllerType.ContentOutlineSimController, objectId);

            return newContentsOutlineObject;

        }

        /// <summary>
        /// Requires an LedHubObject template: otherwise the as-cast yields null, and reading
        /// LedHubInfo throws NullReferenceException.
        /// </summary>
        private LedHubObject CreateLedHubObject(BaseObject objectParam, string objectId)
        {
            LedHubObject newLedHubObject = new LedHubObject();

            newLedHubObject.ObjId = objectId;

            // オブジェクトタイプのセット。
            newLedHubObject.ObjType = ObjectTypes.LedHub;

            // Address and credentials of the hub, as the projector and FMP objects carry theirs.
            var info = (objectParam as LedHubObject).LedHubInfo;
            newLedHubObject.LedHubInfo.IpAddress = info.IpAddress;
            newLedHubObject.LedHubInfo.Port = info.Port;
            newLedHubObject.LedHubInfo.UserName = info.UserName;
            newLedHubObject.LedHubInfo.PassWord = info.PassWord;

            // コントローラ生成。
            ProjectManager.GetInstance().CreateController(ProjectManager.ControllerType.LedHubController, objectId);

            return newLedHubObject;
        }

        /// <summary>
        /// Stage Object作成
        /// </summary>
        /// <param name="objectParam"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        public StageObject CreateStageObject(BaseObject objectParam, string objectId)
        {
            StageObject stageObject = new StageObject();

            // The name "Stage" set just below survives CreateObject, which skips default naming
            // for stages, so every stage created there is named "Stage".
            stageObject.ObjId = objectId;

            // オブジェクトタイプのセット。
            stageObject.ObjName = "Stage";
            stageObject.ObjType = ObjectTypes.Stage;

            // Both ranging markers start hidden, with the start and end points at opposite
            // corners, (1,0,1) and (-1,0,-1), on the y=0 plane.
            stageObject.Appearance.Ranging.ShowStartPoint = false;
            stageObject.Appearance.Ranging.ShowEndPoint = false;

            stageObject.Appearance.Ranging.StartPoint = new IIAVector3(1.0f, 0.0f, 1.0f);
            stageObject.Appearance.Ranging.EndPoint = new IIAVector3(-1.0f, 0.0f, -1.0f);
            // コントローラ生成。
            ProjectManager.GetInstance().CreateController(ProjectManager.ControllerType.StageController, objectId);

            return stageObject;
        }

        /// <summary>
        /// The template is not read. Through CreateObject, the name "Light" set here is replaced by
        /// a numbered one such as "Light001".
        /// </summary>
        public LightObject CreateLightObject(BaseObject objectParam, string objectId)
        {
            LightObject newLightObject = new LightObject();

            newLightObject.ObjId = objectId;

            newLightObject.ObjName = "Light";
            // オブジェクトタイプのセット。
            newLightObject.ObjType = ObjectTypes.Light;

            // コントローラ生成。
            ProjectManager.GetInstance().CreateController(ProjectManager.ControllerType.LightController, objectId);

            return newLightObject;
        }

        /// <summary>
        /// Through CreateObject, "LedDisplay" is replaced by a name with the prefix "LED Display",
        /// such as "LED Display001".
        /// </summary>
        public LedDisplayObject CreateLedDisplayObject(BaseObject objectParam, string objectId)
        {
            Model.LedDisplayObject newLedDisplayObject = new Model.LedDisplayObject();

            newLedDisplayObject.ObjId = objectId;

            newLedDisplayObject.ObjName = "LedDisplay";
            // オブジェクトタイプのセット。
            newLedDisplayObject.ObjType = ObjectTypes.LedDisplay;

            // コントローラ生成。
            ProjectManager.GetInstance().CreateController(ProjectManager.ControllerType.LedDisplayController, objectId);

            return newLedDisplayObject;
        }

        /// <summary>
        /// Through CreateObject, "Scene" becomes a numbered name such as "Scene001", counted within
        /// the scene list for the same 2D/3D flag.
        /// </summary>
        public GarvoLio.Data.SceneObject CreateSceneObject(BaseObject objectParam, string objectId)
        {
            GarvoLio.Data.SceneObject newScene = new GarvoLio.Data.SceneObject();

            newScene.ObjId = objectId;

            newScene.ObjName = "Scene";
            // オブジェクトタイプのセット。
            newScene.ObjType = ObjectTypes.Scene;

            // コントローラ生成。
            ProjectManager.GetInstance().CreateController(ProjectManager.ControllerType.SceneController, objectId);

            return newScene;
        }

        /// <summary>
        /// Through CreateObject, "Dimension" becomes a numbered name such as "Dimension001".
        /// </summary>
        public DimensionObject CreateDimensionObject(BaseObject objectParam, string objectId)
        {
            DimensionObject newDimensionObject = new DimensionObject();
            newDimensionObject.ObjId = objectId;
            newDimensionObject.ObjName = "Dimension";
            // オブジェクトタイプのセット。
            newDimensionObject.ObjType = ObjectTypes.Dimension;

            // コントローラ生成。
            ProjectManager.GetInstance().CreateController(ProjectManager.ControllerType.DimensionController, objectId);

            return newDimensionObject;
        }

        /// <summary>
        /// The name "Collect" set here differs from the naming prefix: through CreateObject it
        /// becomes "Collection001" and so on.
        /// </summary>
        public CollectObject CreateCollectObject(BaseObject objectParam, string objectId)
        {
            CollectObject newCollectObject = new CollectObject();
            newCollectObject.ObjId = objectId;
            newCollectObject.ObjName = "Collect";
            // オブジェクトタイプのセット。
            newCollectObject.ObjType = ObjectTypes.Collection;

            // コントローラ生成。
            ProjectManager.GetInstance().CreateController(ProjectManager.ControllerType.CollectController, objectId);

            return newCollectObject;
        }

        #endregion
    }
}
