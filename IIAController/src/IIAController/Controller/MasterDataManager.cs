/*
 * Keeps one shared, in-memory store of layout objects (cameras, projectors, FMPs, structures,
 * content outlines and more) and answers queries over it. Each object is held twice: in a
 * dictionary keyed by ObjId for lookup by ID, and in a list in insertion order for the
 * type-filtered snapshots. AddObject, UpdateObject, DeleteObject and Clear keep the two in step,
 * and delete and clear also call ProjectManager to drop each object's controller. The typed list
 * methods copy matching entries into new lists, and the link checks walk the content outlines'
 * projector and camera layouts to find which devices are tied to which outline. Non-3D outlines
 * are searched for the regular data and 3D outlines for the Sim data, while a separate
 * MultiControlObject holds the IDs of the current multi-selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarvoLio.Data;
using LorviZa.Controller;
using LorviZa.Model;

namespace IIAController.Controller
{
    /// <summary>
    /// DataMaster管理
    /// </summary>
    public class MasterDataManager
    {
        /// <summary>
        /// データ保存用
        /// </summary>
        private Dictionary<string, BaseObject> _objectsDict = new Dictionary<string, BaseObject>();
        /// <summary>
        /// データ保存用
        /// </summary>
        private List<BaseObject> _objectsList = new List<BaseObject>();
        public List<SceneItemObject> ScenceItemImageList = new List<SceneItemObject>();
        /// <summary>
        /// Single selection holder read and written by GetMultiControlObject, SetMultiControlObject
        /// and GetMultiControlObjectExcludeCollect; being a public field, it can also be reached
        /// directly.
        /// </summary>
        public MultiControlObject _multiControlObject = new MultiControlObject();
        /// <summary>
        /// The switch state the auto-adjust page last chose; set by the app, read by nobody here.
        /// </summary>
        public bool SwitchState { get; set; }
        /// <summary>
        /// 唯一のインスタンス
        /// </summary>
        private static MasterDataManager sInstance = new MasterDataManager();
        /// <summary>
        /// 唯一のセッションを返す
        /// </summary>
        public static MasterDataManager Default
        {
            get
            {
                // Created once by the static initializer, so every caller of Default works on the
                // same two collections; the lookup helpers further down also go through Default
                // rather than this.
                return sInstance;
            }
        }
        /// <summary>
        /// データ追加
        /// </summary>
        /// <param name="objectData">データオブジェクトサブタイプ</param>
        public void AddObject(BaseObject objectData)
        {
            // A null argument is ignored without throwing and without touching either collection.
            if (objectData != null)
            {
                lock (_objectsDict)
                {
                    // Dictionary.Add throws on a duplicate or null ObjId; because the dictionary
                    // is written first, such a failure leaves the list untouched and the two
                    // collections still match.
                    _objectsDict.Add(objectData.ObjId, objectData);
                }

                // The list keeps insertion order, which is the order every snapshot method and
                // link search below walks.
                lock (_objectsList)
                {
                    _objectsList.Add(objectData);
                }
            }
        }

        /// <summary>
        /// データ取得
        /// </summary>
        /// <param name="objectId">判定IDオブジェクト</param>
        public BaseObject GetObject(string objectId)
        {
            BaseObject temp = null;
            lock (_objectsDict)
            {
                // Null, empty and unknown IDs all give null, so callers check the result instead
                // of catching KeyNotFoundException.
                if (!string.IsNullOrEmpty(objectId) && _objectsDict.ContainsKey(objectId))
                {
                    temp = _objectsDict[objectId];
                }
            }
            return temp;
        }

        /// <summary>
        /// 指定する物理タイプのデータが数を返す
        /// </summary>
        public int GetObjectNum(ObjectTypes objectTypes)
        {
            int result = 0;
            lock (_objectsDict)
            {
                // ContentsOutlineProjector and ContentsOutlineFMP are counting keys only. The
                // stored objects carry ObjType ContentsOutline and are split by their
                // ContentsOutlineTypes.
                if (objectTypes == ObjectTypes.ContentsOutlineProjector)
                {
                    // The cast in the second FindAll runs only on 3D ContentsOutline objects that
                    // passed the first filter, and throws InvalidCastException if one of them is
                    // not a ContentsOutlineSimObject. Example: three such objects, two of
                    // Projector type and one of FMP type, give 2 here and 1 in the FMP branch.
                    result = _objectsList.FindAll(x => (x.ObjType == ObjectTypes.ContentsOutline)
                                                                && x.Is3DObject).FindAll(x => ((ContentsOutlineSimObject)x).ContentsOutlineTypes
                                                                == ContentsOutlineTypes.Projector).Count();
                }
                else if (objectTypes == ObjectTypes.ContentsOutlineFMP)
                {
                    result = _objectsList.FindAll(x => (x.ObjType == ObjectTypes.ContentsOutline)
                                                                && x.Is3DObject).FindAll(x => ((ContentsOutlineSimObject)x).ContentsOutlineTypes
                                                                == ContentsOutlineTypes.FMP).Count();
                }
                else
                {
                    // All three branches count only 3D objects; a 2D object of the requested type
                    // adds nothing to the result.
                    var objectTempList = _objectsList.FindAll(x => x.ObjType == objectTypes && x.Is3DObject);
                    // Human figures are left out of the Structure count. With 5 structures of which 2 are
                    // human figures, the result is 3. The cast assumes each Structure-typed object is a
                    // StructureObject.
                    if (objectTypes == ObjectTypes.Structure)
                        objectTempList = objectTempList.FindAll(x => ((StructureObject)x).StructureType != StructureTypes.Human);
                    result = objectTempList.Count();
                }
            }
            return result;
        }

        /// <summary>
        /// 指定する物理タイプのデータが数を返す
        /// </summary>
        public int GetObjectNum(StructureTypes structureTypes)
        {
            // Unlike the ObjectTypes overload, this one counts 2D and 3D structures alike, and it
            // includes human figures when Human is asked for.
            int result = 0;
            lock (_objectsDict)
            {
                // As in the Structure branch above, every Structure-typed object must be a
                // StructureObject or the cast throws. Example: two 2D and one 3D Human structure
                // give 3 for StructureTypes.Human.
                result = _objectsList.FindAll(x => x.ObjType == ObjectTypes.Structure).FindAll(y => ((StructureObject)y).StructureType
                                                                == structureTypes).Count();
            }
            return result;
        }

        /// <summary>
        /// 物理の位置と回転を更新
        /// </summary>
        public void UpdateObjectPj(string objectId, ContentsOutlineObject contentsOutlineObject)
        {
            lock (_objectsDict)
            {
                if (!string.IsNullOrEmpty(objectId) && _objectsDict.ContainsKey(objectId))
                {
                    var temp = _objectsDict[objectId];
                }
            }
        }

        /// <summary>
        /// 指定IDのデータを渡されたオブジェクトに置き換える。未登録のIDでは何もしない。
        /// </summary>
        public void UpdateObject(BaseObject objectData)
        {
            // A null object or an empty ObjId is dropped before any lock is taken.
            if (objectData == null || string.IsNullOrEmpty(objectData.ObjId))
            {
                return;
            }
            lock (_objectsDict)
            {
                // Unregistered IDs are ignored; this method never adds, so new objects must go
                // through AddObject.
                if (!_objectsDict.ContainsKey(objectData.ObjId))
                {
                    return;
                }
                _objectsDict[objectData.ObjId] = objectData;
            }
            lock (_objectsList)
            {
                // The list is searched by ObjId rather than by reference, because the stored
                // instance is the old object, not objectData. The entry keeps its position, so
                // snapshot order does not change.
                int index = _objectsList.FindIndex(x => x.ObjId == objectData.ObjId);
                if (index >= 0)
                {
                    _objectsList[index] = objectData;
                }
            }
        }

        /// <summary>
        /// 指定IDの物理オブジェクトを削除
        /// </summary>
        /// <param name="objectId">IDオブジェクト</param>
        public void DeleteObject(string objectId)
        {
            lock (_objectsDict)
            {
                if (!string.IsNullOrEmpty(objectId) && _objectsDict.ContainsKey(objectId))
                {
                    // ProjectManager is told first, then the object leaves both collections; an
                    // unknown or empty ID skips both steps.
                    ProjectManager.GetInstance().DeleteController(objectId);
                    // The instance is fetched before removal so the list entry can be removed by
                    // reference, since the list has no key.
                    var temp = _objectsDict[objectId];
                    _objectsDict.Remove(objectId);
                    // The dictionary lock is taken before the list lock here and in Clear, so two
                    // threads running these methods cannot each hold one lock while waiting for
                    // the other.
                    lock (_objectsList)
                    {
                        _objectsList.Remove(temp);
                    }
                }
            }
        }

        /// <summary>
        /// キャッシュをクリア
        /// </summary>
        public void Clear()
        {
            lock (_objectsDict)
            {
                lock (_objectsList)
                {
                    // Every stored object's controller is deleted through ProjectManager before
                    // the list is emptied.
                    foreach (var item in _objectsList)
                    {
                        ProjectManager.GetInstance().DeleteController(item.ObjId);
                    }
                    _objectsList.Clear();
                }
            }
            // After this step both collections are empty, so GetObject returns null and every
            // snapshot is empty until objects are added again.
            _objectsDict.Clear();
        }

        /// <summary>
        /// カメラ
        /// </summary>
        public List<CameraObject> CameraList
        {
            get
            {
                // Each call builds a fresh list, so adding to or removing from the result leaves
                // the store unchanged; the elements themselves are the stored objects.
                List<CameraObject> _cameraList = new List<CameraObject>();
                lock (_objectsList)
                {
                    _objectsList.ForEach(new Action<BaseObject>((obj) =>
                    {
                        // The is test also matches types derived from CameraObject. Unlike the
                        // methods taking is3DObject, this getter returns 2D and 3D cameras alike.
                        if (obj is CameraObject)
                        {
                            _cameraList.Add((CameraObject)obj);
                        }
                    }));
                }
                return _cameraList;
            }
        }

        /// <summary>
        /// プロジェクター
        /// </summary>
        public List<ProjectorObject> ProjectorList
        {
            get
            {
                List<ProjectorObject> _projectorList = new List<ProjectorObject>();
                lock (_objectsList)
                {
                    _objectsList.ForEach(new Action<BaseObject>((obj) =>
                    {
                        // Same snapshot pattern as CameraList: every ProjectorObject, 2D or 3D, in
                        // insertion order.
                        if (obj is ProjectorObject)
                        {
                            _projectorList.Add((ProjectorObject)obj);
                        }
                    }));
                }
                return _projectorList;
            }
        }

        /// <summary>
        /// Fmp
        /// </summary>
        public List<FmpObject> FmpList
        {
            get
            {
                List<FmpObject> _fmpList = new List<FmpObject>();
                lock (_objectsList)
                {
                    _objectsList.ForEach(new Action<BaseObject>((obj) =>
                    {
                        // Ignores Is3DObject, unlike FmpObjectList, which returns only one of the
                        // two kinds per call.
                        if (obj is FmpObject)
                        {
                            _fmpList.Add((FmpObject)obj);
                        }
                    }));
                }
                return _fmpList;
            }
        }

        /// <summary>
        /// Fmp Output
        /// </summary>
        public List<FmpOutput> FmpOutputList
        {
            get
            {
                List<FmpOutput> _fmpOutputList = new List<FmpOutput>();
                lock (_objectsList)
                {
                    _objectsList.ForEach(new Action<BaseObject>((obj) =>
                    {
                        // Every FmpOutput in the store is returned, whatever its Is3DObject value.
                        if (obj is FmpOutput)
                        {
                            _fmpOutputList.Add((FmpOutput)obj);
                        }
                    }));
                }
                return _fmpOutputList;
            }
        }

        /// <summary>
        /// 構造物
        /// </summary>
        public List<StructureObject> StructureList
        {
            get
            {
                // Also ignores Is3DObject, so 2D and 3D structures both appear.
                List<StructureObject> _structureList = new List<StructureObject>();
                lock (_objectsList)
                {
                    _objectsList.ForEach(new Action<BaseObject>((obj) =>
                    {
                        // Human figures are included here, unlike in GetObjectNum(ObjectTypes.Structure).
                        if (obj is StructureObject)
                        {
                            _structureList.Add((StructureObject)obj);
                        }
                    }));
                }
                return _structureList;
            }
        }

        /// <summary>
        /// コンテンツ領域
        /// </summary>
        public List<ContentsOutlineObject> ContentAreaList(bool is3DObject = true)
        {
            List<ContentsOutlineObject> _outLineList = new List<ContentsOutlineObject>();
            lock (_objectsList)
            {
                _objectsList.ForEach(new Action<BaseObject>((obj) =>
                {
                    // Is3DObject must match exactly: the default true gives only 3D outlines,
                    // while the link helpers below pass false to read the regular non-3D data.
                    if (obj.Is3DObject == is3DObject && obj is ContentsOutlineObject)
                    {
                        _outLineList.Add((ContentsOutlineObject)obj);
                    }
                }));
            }
            return _outLineList;
        }
        /// <summary>
        /// Contents領域の長方形(Sim作成専用)
        /// </summary>
        public List<ContentsOutlineSimObject> ContentAreaSimList(bool is3DObject = true)
        {
            List<ContentsOutlineSimObject> _outLineList = new List<ContentsOutlineSimObject>();
            lock (_objectsList)
            {
                _objectsList.ForEach(new Action<BaseObject>((obj) =>
                {
                    // The Sim helpers call this with true, so Sim outlines are read from the 3D
                    // side.
                    if (obj.Is3DObject == is3DObject && obj is ContentsOutlineSimObject)
                    {
                        _outLineList.Add((ContentsOutlineSimObject)obj);
                    }
                }));
            }
            return _outLineList;
        }

        /// <summary>
        /// LED-HUB位置
        /// </summary>
        public List<LedHubObject> LedHubList(bool is3DObject = true)
        {
            List<LedHubObject> _ledHubList = new List<LedHubObject>();
            lock (_objectsList)
            {
                _objectsList.ForEach(new Action<BaseObject>((obj) =>
                {
                    // Same filter as ContentAreaList: an exact Is3DObject match plus an is test,
                    // which also accepts derived types.
                    if (obj.Is3DObject == is3DObject && obj is LedHubObject)
                    {
                        _ledHubList.Add((LedHubObject)obj);
                    }
                }));
            }
            return _ledHubList;
        }
        /// <summary>
        /// 照明
        /// </summary>
        public List<LightObject> LightList(bool is3DObject = true)
        {
            List<LightObject> _lightList = new List<LightObject>();
            lock (_objectsList)
            {
                _objectsList.ForEach(new Action<BaseObject>((obj) =>
                {
                    if (obj.Is3DObject == is3DObject && obj is LightObject)
                    {
                        _lightList.Add((LightObject)obj);
                    }
                }));
            }
            return _lightList;
        }

        /// <summary>
        /// Scence
        /// </summary>
        public List<SceneObject> SceneList(bool is3DObject = true)
        {
            List<SceneObject> _sceneList = new List<SceneObject>();
            lock (_objectsList)
            {
                _objectsList.ForEach(new Action<BaseObject>((obj) =>
                {
                    if (obj.Is3DObject == is3DObject && obj is SceneObject)
                    {
                        _sceneList.Add((SceneObject)obj);
                    }
                }));
            }
            return _sceneList;
        }

        /// <summary>
        /// ステージ
        /// </summary>
        public List<StageObject> StageList(bool is3DObject = true)
        {
            List<StageObject> _stageList = new List<StageObject>();
            lock (_objectsList)
            {
                _objectsList.ForEach(new Action<BaseObject>((obj) =>
                {
                    // With the default, 2D stages are left out; passing false returns only them.
                    if (obj.Is3DObject == is3DObject && obj is StageObject)
                    {
                        _stageList.Add((StageObject)obj);
                    }
                }));
            }
            return _stageList;
        }

        /// <summary>
        /// 測定モード
        /// </summary>
        public List<DimensionObject> DimensionList(bool is3DObject = true)
        {
            List<DimensionObject> _dimensionList = new List<DimensionObject>();
            lock (_objectsList)
            {
                _objectsList.ForEach(new Action<BaseObject>((obj) =>
                {
                    if (obj.Is3DObject == is3DObject && obj is DimensionObject)
                    {
                        _dimensionList.Add((DimensionObject)obj);
                    }
                }));
            }
            return _dimensionList;
        }

        /// <summary>
        /// ゾーン
        /// </summary>
        public List<CollectObject> CollectList(bool is3DObject = true)
        {
            List<CollectObject> _dimensionList = new List<CollectObject>();
            lock (_objectsList)
            {
                _objectsList.ForEach(new Action<BaseObject>((obj) =>
                {
                    // CollectList(true) supplies the IDs that GetMultiControlObjectExcludeCollect
                    // removes from the selection.
                    if (obj.Is3DObject == is3DObject && obj is CollectObject)
                    {
                        _dimensionList.Add((CollectObject)obj);
                    }
                }));
            }
            return _dimensionList;
        }

        /// <summary>
        /// Fmp2 : Model Only
        /// </summary>
        public List<FmpObject> FmpObjectList(bool is3DObject = true)
        {
            List<FmpObject> _fmpList = new List<FmpObject>();
            lock (_objectsList)
            {
                _objectsList.ForEach(new Action<BaseObject>((obj) =>
                {
                    // ProjectorIsLinked calls this with true to find the FMP whose outputs include
                    // a projector's parent.
                    if (obj.Is3DObject == is3DObject && obj is FmpObject)
                    {
                        _fmpList.Add((FmpObject)obj);
                    }
                }));
            }
            return _fmpList;
        }

        /// <summary>
        /// LEDディスプレイ
        /// </summary>
        public List<LedDisplayObject> LedDisplayObjectList(bool is3DObject = true)
        {
            List<LedDisplayObject> _LedDisplayObject = new List<LedDisplayObject>();
            lock (_objectsList)
            {
                _objectsList.ForEach(new Action<BaseObject>((obj) =>
                {
                    if (obj.Is3DObject == is3DObject && obj is LedDisplayObject)
                    {
                        _LedDisplayObject.Add((LedDisplayObject)obj);
                    }
                }));
            }
            return _LedDisplayObject;
        }

        /// <summary>
        /// 物理モード
        /// </summary>
        public List<BaseObject> AllObjectList(bool is3DObject = true)
        {
            List<BaseObject> _baseList = new List<BaseObject>();
            lock (_objectsList)
            {
                _objectsList.ForEach(new Action<BaseObject>((obj) =>
                {
                    // No type filter: the whole store split only by Is3DObject.
                    // CheckFMPForProjector uses the default true, so only 3D objects reach it.
                    if (obj.Is3DObject == is3DObject)
                    {
                        _baseList.Add(obj);
                    }
                }));
            }
            return _baseList;
        }

        /// <summary>
        /// フィスラー出力が連結したかどうかを判別する。
        /// </summary>
        public bool FmpOutputIsLinked(string fmpOutputId)
        {
            var ret = false;
            // Only non-3D content outlines are searched; FmpOutputIsLinkedSim searches the 3D
            // ones.
            var contentsOutlineObjects = MasterDataManager.Default.ContentAreaList(false);
            foreach (var outlineObject in contentsOutlineObjects)
            {
                var pjLayoutList = outlineObject.PjLayoutInfo.PjLayoutList;
                foreach (var pjLayout in pjLayoutList)
                {
                    // Matches when the output ID appears directly in a layout's DevicseID. The
                    // break leaves only this innermost loop, but ret never goes back to false, so
                    // the result is true if any layout of any outline holds the ID, and false when
                    // there are no outlines.
                    foreach (var id in pjLayout.DevicseID)
                    {
                        if (id == fmpOutputId)
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Simデータ専用
        /// フィスラー出力が連結したかどうかを判別する。
        /// </summary>
        public bool FmpOutputIsLinkedSim(string fmpOutputId)
        {
            var ret = false;
            // Same walk as FmpOutputIsLinked, over the 3D Sim outlines.
            var contentsOutlineObjects = MasterDataManager.Default.ContentAreaSimList(true);
            foreach (var outlineObject in contentsOutlineObjects)
            {
                var pjLayoutList = outlineObject.PjLayoutInfo.PjLayoutList;
                foreach (var pjLayout in pjLayoutList)
                {
                    foreach (var id in pjLayout.DevicseID)
                    {
                        if (id == fmpOutputId)
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// フィスラーが連結したかどうかを判別する。
        /// </summary>
        public bool FmpIsLinked(string fmpId)
        {
            var ret = false;
            var contentsOutlineObjects = MasterDataManager.Default.ContentAreaList(false);
            foreach (var outlineObject in contentsOutlineObjects)
            {
                var pjLayoutList = outlineObject.PjLayoutInfo.PjLayoutList;
                foreach (var pjLayout in pjLayoutList)
                {
                    foreach (var id in pjLayout.DevicseID)
                    {
                        // Each linked device is resolved through GetObject and tested by its
                        // ParentId, so an FMP counts as linked when any of its children, for
                        // example an output whose ParentId is fmpId, sits in a layout. IDs that no
                        // longer resolve are skipped here.
                        var baseObj = MasterDataManager.Default.GetObject(id);

                        if (baseObj != null && fmpId == baseObj.ParentId)
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Simデータ専用
        /// フィスラーが連結したかどうかを判別する。
        /// </summary>
        public bool SimFmpIsLinked(string fmpId)
        {
            var ret = false;
            var contentsOutlineObjects = MasterDataManager.Default.ContentAreaSimList(true);
            foreach (var outlineSimObject in contentsOutlineObjects)
            {
                var pjLayoutList = outlineSimObject.PjLayoutInfo.PjLayoutList;
                foreach (var pjLayout in pjLayoutList)
                {
                    foreach (var id in pjLayout.DevicseID)
                    {
                        // Same parent test as FmpIsLinked, over the 3D Sim outlines.
                        var baseObj = MasterDataManager.Default.GetObject(id);

                        if (baseObj != null && fmpId == baseObj.ParentId)
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// プロジェクターまたはその親（FMPまたはFMP出力）が紐づいたままになっているか確かめる。
        /// 【漏れ防止策】
        /// デバイスを紐づけないときは、プロジェクターを消すこともないので
        /// デバイスの削除の漏れがあってもチェックできるようにしたい
        /// </summary>
        public bool ProjectorIsLinked(string ProjectorId)
        {
            // Up to four passes run, each only if all earlier ones found nothing: direct or sub-ID
            // matches in the regular outlines, direct matches in the Sim outlines, the projector's
            // parent in the Sim outlines, and the parent among the 3D FMPs' outputs.
            var ret = false;  // 戻り値（初期値：falseで紐づけ無しとする）

            // コンテンツ領域取得（取得データは紐づけ有無チェック済み）
            var contentsOutlineObjects = MasterDataManager.Default.ContentAreaList(false);

            // 先にContentsOutlineのチェックを全てやる
            foreach (var outlineObject in contentsOutlineObjects)
            {
                // 調整ポイント情報を取得
                var pjLayoutList = outlineObject.PjLayoutInfo.PjLayoutList;
                foreach (var pjLayout in pjLayoutList)
                {
                    // 紐づくデバイスのリスト（プロジェクター、レーザープロジェクター）を取得
                    foreach (var id in pjLayout.DevicseID)
                    {
                        // Example: with DevicseID [p1, x9] where p1 is registered and x9 is not,
                        // asking about p2 gives true once the lookup of x9 returns null.
                        var baseObj = MasterDataManager.Default.GetObject(id);

                        // 紐づくデバイスが見つからない or プロジェクター自体のIDが見つかれば
                        if ((baseObj == null) || (ProjectorId == baseObj.ObjId))
                        {
                            // プロジェクターが連結している
                            ret = true;
                            break;
                        }
                        // プロジェクター親の重複複数個の紐づけは無いので
                        // とりあえずここで後付けの if を作る
                        if (outlineObject.PjLayoutInfo.PjLayoutList.Any(
                            x => x.DevicseSubID.Any(j => j.Equals(ProjectorId))))
                        {
                            // プロジェクターが連結している
                            ret = true;
                            break;
                        }
                    }
                }
            }

            // 連結チェック falseならば再度チェック
            if (false == ret)
            {
                // Second pass: only a direct DevicseID match counts; Sim outlines get neither the
                // null-lookup nor the sub-ID rule.
                var contentsOutlineSimObjects = MasterDataManager.Default.ContentAreaSimList(true);
                foreach (var outlineSimObject in contentsOutlineSimObjects)
                {
                    // 調整ポイント情報を取得
                    var pjLayoutList = outlineSimObject.PjLayoutInfo.PjLayoutList;
                    foreach (var pjLayout in pjLayoutList)
                    {
                        // 紐づくデバイスのリスト（プロジェクター、レーザープロジェクター）を取得
                        foreach (var id in pjLayout.DevicseID)
                        {
                            // プロジェクター自体のIDが見つかれば
                            if (id == ProjectorId)
                            {
                                // プロジェクターが連結している
                                ret = true;
                                break;
                            }
                        }
                    }
                }
            }

            // 連結チェック falseならば再度チェック
            // 【追加】
            // プロジェクター IDが無くてもプロジェクター親FMP IDだけ調べてみる
            if (false == ret)
            {
                // The third and fourth passes read projector.ParentId without a null check, so
                // ProjectorId must be registered whenever the first two passes find nothing.
                var projector = MasterDataManager.Default.GetObject(ProjectorId);
                // プロジェクター親のIDから接続を確認する。
                // ストラクチャーを削除すると紐づけ無しでもそこにプロジェクターを配置しているかもしれないので
                // ストラクチャーを削除しようとして紐づけが無いとしても
                // 先にその上に配置しているプロジェクタが連結しているか確認が必要
                if (!string.IsNullOrEmpty(projector.ParentId))
                {
                    // An outline matches as soon as any of its layouts lists the parent ID in
                    // DevicseID, and the break then stops the outline loop. Example: ParentId o1
                    // with a Sim layout holding [o1] gives true.
                    var contentsOutlineSimObjects = MasterDataManager.Default.ContentAreaSimList(true);
                    foreach (var outlineSimObject in contentsOutlineSimObjects)
                    {
                        // 調整ポイント情報を取得
                        var pjLayoutList = outlineSimObject.PjLayoutInfo.PjLayoutList;

                        // プロジェクター親のIDから接続を確認する
                        if (pjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(projector.ParentId))))
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }

            // 連結チェック falseならば再度チェック
            // 【追加】
            // プロジェクター IDが無くてもプロジェクター親FMP IDだけ調べてみる
            if (false == ret)
            {
                var projector = MasterDataManager.Default.GetObject(ProjectorId);

                // プロジェクター親のIDから接続を確認する。
                // ストラクチャーを削除すると紐づけ無しでもそこにプロジェクターを配置しているかもしれないので
                // ストラクチャーを削除しようとして紐づけが無いとしても
                // 先にその上に配置しているプロジェクタが連結しているか確認が必要
                if (!string.IsNullOrEmpty(projector.ParentId))
                {
                    // Fourth pass: the projector counts as linked when its parent ID is one of the
                    // FmpOutputs of any 3D FMP, whether or not that FMP sits in a layout. Example:
                    // ParentId o2 and an FMP with FmpOutputs [o1, o2] gives true.
                    var fmpObjects = MasterDataManager.Default.FmpObjectList(true);

                    // プロジェクター親のIDから接続を確認する
                    foreach (var fmpObject in fmpObjects)
                    {
                        if (fmpObject.FmpOutputs.Any(id => id == projector.ParentId))
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// カメラを連結したかどうかを判別する。
        /// </summary>
        public bool CameraIsLinked(string cameraId)
        {
            var ret = false;
            var contentsOutlineObjects = MasterDataManager.Default.ContentAreaList(false);
            foreach (var outlineObject in contentsOutlineObjects)
            {
                var camLayoutList = outlineObject.CamLayoutInfo.CamLayoutList;
                foreach (var camLayout in camLayoutList)
                {
                    // Each camera layout holds a single CameraID, compared by string equality; a
                    // null cameraId only matches a layout whose CameraID is also null.
                    var id = camLayout.CameraID;
                    if (cameraId == id)
                    {
                        ret = true;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Simデータ専用
        /// カメラを連結したかどうかを判別する。
        /// </summary>
        public bool SimCameraIsLinked(string cameraId)
        {
            var ret = false;
            // Same scan as CameraIsLinked, over the 3D Sim outlines.
            var contentsOutlineSimObjects = MasterDataManager.Default.ContentAreaSimList(true);
            foreach (var outlineSimObject in contentsOutlineSimObjects)
            {
                var camLayoutList = outlineSimObject.CamLayoutInfo.CamLayoutList;
                foreach (var camLayout in camLayoutList)
                {
                    var id = camLayout.CameraID;
                    if (cameraId == id)
                    {
                        ret = true;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// プロジェクターとFMPとの連結したかどうかを判別する。
        /// </summary>
        public bool CheckFMPForProjector(string fmpId)
        {
            var ret = false;
            // The as cast gives null when fmpId is unknown or not an FmpObject, and fmp.FmpOutputs
            // is then read without a check, so callers must pass a registered FMP ID.
            var fmp = MasterDataManager.Default.GetObject(fmpId) as FmpObject;
            // Only 3D objects are considered, since AllObjectList defaults to true, and projectors
            // are picked by ObjType rather than by class.
            var projector = MasterDataManager.Default.AllObjectList().FindAll(o => o.ObjType == ObjectTypes.Projector);
            foreach (var p in projector)
            {
                // A projector is tied to this FMP when its ParentId is one of the FMP's outputs.
                // Example: FmpOutputs [o1, o2] and a projector with ParentId o2 give true.
                if (fmp.FmpOutputs.Contains(p.ParentId))
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Simデータ専用
        /// カメラを連結したかどうかを判別し対象のコンテンツ領域を返す
        /// </summary>
        public ContentsOutlineSimObject GetSimContentAreasByCameraId(string cameraId)
        {
            ContentsOutlineSimObject tempContentsOutlineSimObject = null;
            var contentsOutlineSimObjects = MasterDataManager.Default.ContentAreaSimList(true);
            foreach (var outlineSimObject in contentsOutlineSimObjects)
            {
                var camLayoutList = outlineSimObject.CamLayoutInfo.CamLayoutList;
                foreach (var camLayout in camLayoutList)
                {
                    var id = camLayout.CameraID;
                    if (id == cameraId)
                    {
                        tempContentsOutlineSimObject = outlineSimObject;
                        break;
                    }
                }

                // The inner break only leaves the layout loop; this second test stops the outline
                // loop, so the first outline in list order holding the camera is returned, or null
                // when none does.
                if (tempContentsOutlineSimObject != null)
                {
                    break;
                }
            }
            return tempContentsOutlineSimObject;
        }

        /// <summary>
        /// Simデータ専用
        /// フィスラー出力が連結したかどうかを判別しコンテンツ領域を返す
        /// </summary>
        public ContentsOutlineSimObject GetSimContentAreasByFmpOutputId(string outputId)
        {
            ContentsOutlineSimObject tempContentsOutlineSimObject = null;
            var contentsOutlineSimObjects = MasterDataManager.Default.ContentAreaSimList(true);
            foreach (var outlineObject in contentsOutlineSimObjects)
            {
                var pjLayoutList = outlineObject.PjLayoutInfo.PjLayoutList;
                foreach (var pjLayout in pjLayoutList)
                {
                    foreach (var id in pjLayout.DevicseID)
                    {
                        if (id == outputId)
                        {
                            tempContentsOutlineSimObject = outlineObject;
                            break;
                        }
                    }
                    // The three-level search exits at the first hit: each enclosing level checks
                    // the found value after its inner loop ends and breaks in turn.
                    if (tempContentsOutlineSimObject != null)
                    {
                        break;
                    }
                }
                if (tempContentsOutlineSimObject != null)
                {
                    break;
                }
            }
            return tempContentsOutlineSimObject;
        }

        /// <summary>
        /// カメラを連結したかどうかを判別し対象のコンテンツ領域を返す
        /// </summary>
        public ContentsOutlineObject GetContentAreasByCameraId(string cameraId)
        {
            ContentsOutlineObject tempContentsOutlineObject = null;
            // Searches the non-3D outlines; the first one in list order holding the camera wins.
            var contentsOutlineObjects = MasterDataManager.Default.ContentAreaList(false);
            foreach (var outlineObject in contentsOutlineObjects)
            {
                var camLayoutList = outlineObject.CamLayoutInfo.CamLayoutList;
                foreach (var camLayout in camLayoutList)
                {
                    var id = camLayout.CameraID;
                    if (id == cameraId)
                    {
                        tempContentsOutlineObject = outlineObject;
                        break;
                    }
                }

                if (tempContentsOutlineObject != null)
                {
                    break;
                }
            }
            return tempContentsOutlineObject;
        }

        /// <summary>
        /// Simデータ専用
        /// カメラを連結したかどうかを判別し対象のコンテンツ領域を返す（SIM）
        /// </summary>
        public ContentsOutlineSimObject GetContentAreasSimByCameraId(string cameraId)
        {
            ContentsOutlineSimObject tempContentsOutlineObject = null;
            var contentsOutlineSimObjects = MasterDataManager.Default.ContentAreaSimList(true);
            // Same first-match search as GetSimContentAreasByCameraId over the 3D Sim outlines.
            foreach (var outlineObject in contentsOutlineSimObjects)
            {
                var camLayoutList = outlineObject.CamLayoutInfo.CamLayoutList;
                foreach (var camLayout in camLayoutList)
                {
                    var id = camLayout.CameraID;
                    if (id == cameraId)
                    {
                        tempContentsOutlineObject = outlineObject;
                        break;
                    }
                }

                if (tempContentsOutlineObject != null)
                {
                    break;
                }
            }
            return tempContentsOutlineObject;
        }

        /// <summary>
        /// フィスラー出力が連結したかどうかを判別しコンテンツ領域を返す
        /// </summary>
        public ContentsOutlineObject GetContentAreasByFmpOutputId(string outputId)
        {
            ContentsOutlineObject tempContentsOutlineObject = null;
            // Same first-match search as GetSimContentAreasByFmpOutputId, but over the non-3D
            // outlines.
            var contentsOutlineObjects = MasterDataManager.Default.ContentAreaList(false);
            foreach (var outlineObject in contentsOutlineObjects)
            {
                var pjLayoutList = outlineObject.PjLayoutInfo.PjLayoutList;
                foreach (var pjLayout in pjLayoutList)
                {
                    foreach (var id in pjLayout.DevicseID)
                    {
                        if (id == outputId)
                        {
                            tempContentsOutlineObject = outlineObject;
                            break;
                        }
                    }
                    if (tempContentsOutlineObject != null)
                    {
                        break;
                    }
                }
                if (tempContentsOutlineObject != null)
                {
                    break;
                }
            }
            return tempContentsOutlineObject;
        }

        /// <summary>
        /// プロジェクターが連結したかどうかを判別しコンテンツ領域を返す
        /// </summary>
        public ContentsOutlineObject GetContentAreasByProjectorId(string projectorId)
        {
            ContentsOutlineObject tempContentsOutlineObject = null;
            var contentsOutlineObjects = MasterDataManager.Default.ContentAreaList(false);
            foreach (var outlineObject in contentsOutlineObjects)
            {
                var pjLayoutList = outlineObject.PjLayoutInfo.PjLayoutList;
                foreach (var pjLayout in pjLayoutList)
                {
                    foreach (var id in pjLayout.DevicseID)
                    {
                        // Only a direct DevicseID match counts here. ProjectorIsLinked's sub-ID,
                        // parent and null-lookup rules are not applied, so this can return null
                        // for a projector that ProjectorIsLinked reports as linked.
                        if (id == projectorId)
                        {
                            tempContentsOutlineObject = outlineObject;
                            break;
                        }
                    }
                    if (tempContentsOutlineObject != null)
                    {
                        break;
                    }
                }
                if (tempContentsOutlineObject != null)
                {
                    break;
                }
            }
            return tempContentsOutlineObject;
        }

        /// <summary>
        /// 調整ポイントIDが対象のコンテンツ領域を返す(本データ、シミュレーションデータ)
        /// </summary>
        public object GetContentAreasByPjLayoutId(string pjLayoutId)
        {
            // The return type is object because the match may be a ContentsOutlineObject from the
            // regular data or a ContentsOutlineSimObject from the Sim data, so callers test the
            // type.
            object tempBase = null;
            var contentsOutlineObjects = MasterDataManager.Default.ContentAreaList(false);
            foreach (var outlineObject in contentsOutlineObjects)
            {
                var pjLayoutList = outlineObject.PjLayoutInfo.PjLayoutList;
                foreach (var pjLayout in pjLayoutList)
                {
                    if (pjLayout.ObjId.Equals(pjLayoutId))
                    {
                        tempBase = outlineObject;
                        break;
                    }
                    if (tempBase != null)
                    {
                        break;
                    }
                }
                if (tempBase != null)
                {
                    break;
                }
            }
            // The Sim search runs after the regular one. Because the tempBase test follows the
            // comparison, once a regular outline has matched, the Sim loop looks only at the first
            // layout of the first Sim outline before stopping.
            var contentsOutlineSimObjects = MasterDataManager.Default.ContentAreaSimList(true);
            foreach (var outlineObject in contentsOutlineSimObjects)
            {
                var pjLayoutList = outlineObject.PjLayoutInfo.PjLayoutList;
                foreach (var pjLayout in pjLayoutList)
                {
                    if (pjLayout.ObjId.Equals(pjLayoutId))
                    {
                        tempBase = outlineObject;
                        break;
                    }
                    if (tempBase != null)
                    {
                        break;
                    }
                }
                if (tempBase != null)
                {
                    break;
                }
            }
            return tempBase;
        }

        /// <summary>
        /// フィスラー出力が連結したかどうかを判別し調整ポイントデータを返す
        /// </summary>
        public PjLayout GetPJLayoutByFmpOutputId(string outputId, out int pjLayoutNo)
        {
            PjLayout tempPJLayout = null;
            var contentsOutlineObjects = MasterDataManager.Default.ContentAreaList(false);
            foreach (var outlineObject in contentsOutlineObjects)
            {
                var pjLayoutList = outlineObject.PjLayoutInfo.PjLayoutList;
                foreach (var pjLayout in pjLayoutList)
                {
                    foreach (var id in pjLayout.DevicseID)
                    {
                        if (id == outputId)
                        {
                            // pjLayoutNo is the layout's position in its own outline's
                            // PjLayoutList, not a count across outlines. Example: layouts [A, B,
                            // C] with the output listed in B give pjLayoutNo 1 and return B.
                            pjLayoutNo = outlineObject.PjLayoutInfo.PjLayoutList.IndexOf(pjLayout);
                            return pjLayout;
                        }
                    }
                }
            }
            // An out parameter must be set on every path, so a miss gives -1 together with a null
            // layout.
            pjLayoutNo = -1;
            return tempPJLayout;
        }

        /// <summary>
        /// Simデータ専用
        /// フィスラー出力が連結したかどうかを判別し調整ポイントデータを返す
        /// </summary>
        public PjLayout SimGetPJLayoutByFmpOutputId(string outputId, out int pjLayoutNo)
        {
            PjLayout tempPJLayout = null;
            var contentsOutlineSimObjects = MasterDataManager.Default.ContentAreaSimList(true);
            foreach (var outlineObject in contentsOutlineSimObjects)
            {
                var pjLayoutList = outlineObject.PjLayoutInfo.PjLayoutList;
                foreach (var pjLayout in pjLayoutList)
                {
                    foreach (var id in pjLayout.DevicseID)
                    {
                        if (id == outputId)
                        {
                            // Same index rule as GetPJLayoutByFmpOutputId, over the 3D Sim
                            // outlines.
                            pjLayoutNo = outlineObject.PjLayoutInfo.PjLayoutList.IndexOf(pjLayout);
                            return pjLayout;
                        }
                    }
                }
            }
            pjLayoutNo = -1;
            return tempPJLayout;
        }

        public MultiControlObject GetMultiControlObject()
        {
            // Returns the shared instance itself, so changes made through it are seen by every
            // later caller.
            return _multiControlObject;
        }

        public List<string> GetMultiControlObjectExcludeCollect()
        {
            var collectObjects = MasterDataManager.Default.CollectList(true);
            // A HashSet gives constant-time membership tests, so filtering n selected IDs against
            // m collect objects costs about n + m steps rather than n × m.
            var collectIds = collectObjects.Select(x => x.ObjId).ToHashSet();

            // The order of SelectElement is kept and only 3D collect IDs are dropped. Example:
            // SelectElement [a, b, c] with collect ID b gives [a, c].
            return _multiControlObject.SelectElement.Where(id => !collectIds.Contains(id)).ToList();
        }

        public void SetMultiControlObject(List<string> _listIds)
        {
            // Replaces the whole selection; earlier IDs are not merged in.
            _multiControlObject.SelectElement = _listIds;
        }
    }
}
