/*
 * Exports visible scene entities to a DXF drawing, one entity per frame through a coroutine.
 * ExportDxf picks entities from EntityManager by type and the types flags, halts any running
 * export and starts CoroutineTask. CoroutineTask draws each entity into one DxfDocument, reports
 * progress through ShareMemoryMsgManager, then saves. Mesh geometry goes through DrawModel, which
 * moves vertices to world space, swaps Y and Z for DXF and writes one Face3D per triangle.
 * ExportDxfStop sets a flag that the coroutine checks between entities and before saving.
 */
using netDxf;
using netDxf.Collections;
using netDxf.Entities;
using netDxf.Tables;
using LorviZa.View3D;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Vector3 = netDxf.Vector3;

public class DXFExporter : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so Instance returns the last DXFExporter to wake.
    /// </summary>
    private static DXFExporter instance;

    public static DXFExporter Instance => instance;

    public string WorkSpacePath = "";

    /// <summary>
    /// Entities queued for the current export, refilled by ExportDxf from EntityManager.
    /// </summary>
    List<BaseEntity> TaskEntities = new List<BaseEntity>();
    /// <summary>
    /// taskIndex counts entities drawn so far out of taskCount; ExportDxf resets both.
    /// </summary>
    private int taskCount;
    private int taskIndex;
    /// <summary>
    /// Cancellation flag: ExportDxfStop sets it, ExportDxf clears it, and CoroutineTask checks it
    /// between entities and before saving.
    /// </summary>
    private bool cannel;
    private string TaskPath = "";
    private Coroutine exportTask;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Finds the first direct child of entity.model named "ProjectorModel" and draws its direct
    /// children except those named "component"; without that child the list stays empty and nothing
    /// is drawn.
    /// </summary>
    private void DrawProjector(BaseEntity entity, DxfDocument dxf)
    {
        var count = entity.model.transform.childCount;
        GameObject ProjectorModel = null;
        List<GameObject> models = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            var child = entity.model.transform.GetChild(i).gameObject;
            if (child.name == "ProjectorModel")
            {
                ProjectorModel = child;
                break;
            }
        }
        if (ProjectorModel != null)
        {
            count = ProjectorModel.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                var child = ProjectorModel.transform.GetChild(i).gameObject;
                if (child.name != "component")
                {
                    models.Add(child);
                }
            }
        }

        DrawModel(models, dxf);
    }

    /// <summary>
    /// Draws every MeshFilter under each given object as DXF 3D faces on a layer named after the
    /// mesh's GameObject. It skips a mesh with no renderer, no material, a material alpha of about
    /// zero, no shared mesh or no vertices.
    /// </summary>
    private void DrawModel(List<GameObject> models, DxfDocument dxf)
    {
        #region Model
        if (models.Count > 0)
        {
            for (int i = 0; i < models.Count; i++)
            {
                var meshfilters = models[i].GetComponentsInChildren<MeshFilter>();
                if (meshfilters == null || meshfilters.Length == 0)
                {
                    continue;
                }

                for (int j = 0; j < meshfilters.Length; j++)
                {
                    var r = meshfilters[j].gameObject.GetComponent<Renderer>();
                    if (r == null
                        || r.material == null
                        || r.material.color.a <= 0.00001f)
                    {
                        continue;
                    }

                    var _mesh = meshfilters[j].sharedMesh;
                    if (_mesh == null)
                    {
                        continue;
                    }

                    #region 取得Mesh的顶点
                    var verticesList = new List<UnityEngine.Vector3>();
                    _mesh.GetVertices(verticesList);
                    if (verticesList.Count <= 0)
                    {
                        continue;
                    }
                    #endregion

                    var dxfVertices = new List<Vector3>(verticesList.Count);
                    #region 坐标变换
                    // The conversion happens in place, so faces from different objects share one
                    // world coordinate frame in the drawing.
                    TransformVectors(meshfilters[j].transform, verticesList);
                    #endregion

                    #region Triangles
                    var Triangles = new List<int[]>();
                    // A submesh's index list is kept only when it has more than three indices, so
                    // a submesh of exactly one triangle is left out.
                    if (_mesh.subMeshCount == 1)
                    {
                        var subTriangles = new List<int>();
                        _mesh.GetTriangles(subTriangles, 0);
                        if (subTriangles.Count > 3)
                        {
                            Triangles.Add(subTriangles.ToArray());
                        }
                    }
                    else
                    {
                        for (int l = 0; l < _mesh.subMeshCount; l++)
                        {
                            var subTriangles = new List<int>();
                            _mesh.GetTriangles(subTriangles, l);
                            if (subTriangles.Count > 3)
                            {
                                Triangles.Add(subTriangles.ToArray());
                            }
                        }
                    }
                    #endregion

                    #region 转换为Dxf坐标
                    ConvertU2DxfVector(verticesList, dxfVertices);
                    #endregion

                    var layerName = SanitizeLayerName(meshfilters[j].gameObject.name);
                    #region Dxf Layer
                    // An existing layer with this name is reused, so meshes whose GameObject names
                    // sanitize alike share one layer.
                    Layer ModelLayer = dxf.Layers[layerName] ?? new Layer(layerName);
                    if (dxf.Layers[layerName] == null)
                    {
                        dxf.Layers.Add(ModelLayer);
                    }
                    #endregion

                    #region DXF
                    foreach (var triangle in Triangles)
                    {
                        for (int l = 0; l < triangle.Length; l += 3)
                        {
                            // Swapping Y and Z mirrors the geometry and reverses triangle winding;
                            // taking the indices as l+2, l+1, l restores the winding the mesh had.
                            Face3D face3D = new Face3D(
                                dxfVertices[triangle[l + 2]], dxfVertices[triangle[l + 1]], dxfVertices[triangle[l]]);
                            face3D.Layer = ModelLayer;
                            dxf.Entities.Add(face3D);
                        }
                    }
                    #endregion
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Draws each row of the warp grid as a chain of segments on a "&lt;name&gt;_WarpGrid" layer; a
    /// row of 5 points gives 4 lines and a row of 1 point gives none. When GetGrid yields null it
    /// returns before adding a layer.
    /// </summary>
    private void DrawProjectorWarpGrid(ProjectorEntity entity, DxfDocument document)
    {
        entity.GetWarpData();
        var grid = entity.GetGrid();
        if (grid == null)
        {
            return;
        }

        var layerName = SanitizeLayerName(entity.gameObject.name + "_WarpGrid");
        #region Dxf Layer
        Layer WarpLayer = document.Layers[layerName] ?? new Layer(layerName);
        if (document.Layers[layerName] == null)
        {
            document.Layers.Add(WarpLayer);
        }
        #endregion

        foreach (var ver in grid)
        {
            Line line = null;
            for (int i = 0; i < ver.Count - 1; i++)
            {
                line = new Line();
                line.Color = new AciColor(0, 76, 0);
                line.StartPoint = new Vector3(ver[i].x, ver[i].z, ver[i].y);
                line.EndPoint = new Vector3(ver[i + 1].x, ver[i + 1].z, ver[i + 1].y);
                line.Layer = WarpLayer;
                document.Entities.Add(line);
            }
        }
    }

    /// <summary>
    /// Same as the warp-grid drawing, but uses GetNoWarpData and GetNoGrid, a
    /// "&lt;name&gt;_NoWarpGrid" layer and a different line color.
    /// </summary>
    private void DrawProjectorNoWarpGrid(ProjectorEntity entity, DxfDocument document)
    {
        entity.GetNoWarpData();
        var grid = entity.GetNoGrid();
        if (grid == null)
        {
            return;
        }

        var layerName = SanitizeLayerName(entity.gameObject.name + "_NoWarpGrid");

        #region Dxf Layer
        Layer NoWarpLayer = document.Layers[layerName] ?? new Layer(layerName);
        if (document.Layers[layerName] == null)
        {
            document.Layers.Add(NoWarpLayer);
        }
        #endregion
        foreach (var ver in grid)
        {
            Line line = null;
            for (int i = 0; i < ver.Count - 1; i++)
            {
                line = new Line();
                line.Color = new AciColor(165, 82, 165);
                line.StartPoint = new Vector3(ver[i].x, ver[i].z, ver[i].y);
                line.EndPoint = new Vector3(ver[i + 1].x, ver[i + 1].z, ver[i + 1].y);
                line.Layer = NoWarpLayer;
                document.Entities.Add(line);
            }
        }
    }

    /// <summary>
    /// Draws lines on a "&lt;name&gt;_Frustum" layer from the last point of the array to every
    /// other point; with 5 points that is 4 lines, from index 4 to indices 0 through 3. The warp
    /// frustum is used when present.
    /// </summary>
    private void DrawProjectorViewFrustum(ProjectorEntity entity, DxfDocument document)
    {
        UnityEngine.Vector3[] viewFrustum = null;
        entity.GetWarpData();
        //优先绘制变形
        viewFrustum = entity.GetWarpFrustumW();
        if (viewFrustum == null)
        {
            viewFrustum = entity.GetViewFrustumW();
        }

        var layerName = SanitizeLayerName(entity.gameObject.name + "_Frustum");
        #region Dxf Layer
        Layer viewLayer = document.Layers[layerName] ?? new Layer(layerName);
        if (document.Layers[layerName] == null)
        {
            document.Layers.Add(viewLayer);
        }
        #endregion

        for (int i = 0; i < viewFrustum.Length - 1; i++)
        {
            Line line = new Line();
            line.Color = new AciColor(255, 223, 127);
            line.StartPoint = new Vector3(viewFrustum[viewFrustum.Length - 1].x, viewFrustum[viewFrustum.Length - 1].z, viewFrustum[viewFrustum.Length - 1].y);
            line.EndPoint = new Vector3(viewFrustum[i].x, viewFrustum[i].z, viewFrustum[i].y);
            line.Layer = viewLayer;
            document.Entities.Add(line);
        }
    }

    private void DrawLines(List<UnityEngine.Vector3[]> lines, DxfDocument dxf)
    {
        var line = new netDxf.Entities.Line();

    }
    /// <summary>
    /// Keeps ASCII letters, digits, '_', '-' and '.' and turns every other character into '_', so
    /// "Proj 1#" becomes "Proj_1_". Only an empty input gives an empty result, which maps to
    /// "Default".
    /// </summary>
    private static string SanitizeLayerName(string name)
    {
        string result = "";
        foreach (char c in name)
        {
            if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_' || c == '-' || c == '.')
            {
                result += c;
            }
            else
            {
                result += "_";
            }
        }
        return string.IsNullOrEmpty(result) ? "Default" : result;
    }
    private void TransformVectors(Transform transform, List<UnityEngine.Vector3> vertices)
    {
        for (int i = 0; i < vertices.Count; i++)
        {
            vertices[i] = transform.TransformPoint(vertices[i]);
        }
    }

    /// <summary>
    /// Appends one DXF point per vertex with Y and Z exchanged, so Unity (1, 2, 3) becomes DXF (1,
    /// 3, 2).
    /// </summary>
    private void ConvertU2DxfVector(List<UnityEngine.Vector3> vertices, List<Vector3> dxfVertices)
    {
        for (int j = 0; j < vertices.Count; j++)
        {
            Vector3 dxfVertex = default(Vector3);
            dxfVertex.X = vertices[j].x;
            dxfVertex.Y = vertices[j].z;
            dxfVertex.Z = vertices[j].y;
            dxfVertices.Add(dxfVertex);
        }
    }


    /// <summary>
    /// Treats every direct child of the entity's own GameObject as a model; unlike projectors, no
    /// child is filtered by name.
    /// </summary>
    private void DrawStructure(BaseEntity entity, DxfDocument document)
    {
        #region DATA
        var count = entity.gameObject.transform.childCount;
        var CubeModels = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            CubeModels.Add(entity.gameObject.transform.GetChild(i).transform.gameObject);
        }

        DrawModel(CubeModels, document);
        #endregion
    }

    /// <summary>
    /// DXF导出
    /// </summary>
    /// <param name="path">绝对路径</param>
    public bool ExportDxf(string path, bool[] types)
    {
        #region Task
        //1.Data
        TaskPath = path;
        if (exportTask != null)
        {
            StopCoroutine(exportTask);
            exportTask = null;
        }
        TaskEntities.Clear();
        // types[0] to types[3] select the projector parts (model, warp grid, no-warp grid,
        // frustum) and types[4] selects type-0 entities, so the array needs at least five
        // elements. A visible type-1 entity is queued when any of the first four is set; hidden
        // entities are never queued.
        bool isProjectorShow = types[0] || types[1] || types[2] || types[3];
        var entities = EntityManager.Instance.EntityList;
        if (entities != null && entities.Count > 0)
        {
            entities.ForEach(entity =>
            {
                if (isProjectorShow && entity.type == 1
                && entity.data.Hide == false)
                {
                    TaskEntities.Add(entity);
                }
                else if (types[4] && entity.type == 0
                && entity.data.Hide == false)
                {
                    TaskEntities.Add(entity);
                }
            });
        }
        #endregion

        #region Param
        // The method returns true even when nothing was queued; the real outcome arrives later
        // through the callback.
        cannel = false;
        taskCount = TaskEntities.Count;
        taskIndex = 0;
        #endregion

        // TaskEntities is handed over by reference, so any earlier task is stopped above before
        // the list is cleared and refilled.
        exportTask = StartCoroutine(CoroutineTask(TaskEntities, types, path));
        return true;
    }

    /// <summary>
    /// Waits one second, then draws one entity per frame and saves. An empty list at once reports
    /// 100 with failure. Progress after each entity is taskIndex / (taskCount + 1) * 100, so 3
    /// entities report 25, 50 and 75, and only a successful save sends 100 with success.
    /// </summary>
    IEnumerator CoroutineTask(List<BaseEntity> taskEntities, bool[] types, string path)
    {
        yield return new WaitForSeconds(1);
        if (taskEntities.Count == 0)
        {
            ShareMemoryMsgManager.Instance.ToolMsg.ExportDxfCallBackUnity(100, false);
            yield break;
        }

        DxfDocument dxf = new DxfDocument();
        dxf.DrawingVariables.InsUnits = netDxf.Units.DrawingUnits.Meters;

        foreach (var entity in taskEntities)
        {
            #region exit
            // A cancelled export stops here with no callback and no save.
            if (cannel)
            {
                yield break;
            }
            #endregion
            if (entity.type == 1)
            {
                if (types[0])
                {
                    DrawProjector(entity, dxf);
                }

                if (types[1])
                {
                    DrawProjectorWarpGrid((ProjectorEntity)entity, dxf);
                }

                if (types[2])
                {
                    DrawProjectorNoWarpGrid((ProjectorEntity)entity, dxf);
                }

                if (types[3])
                {
                    DrawProjectorViewFrustum((ProjectorEntity)entity, dxf);
                }
            }
            else if (entity.type == 0)
            {
                DrawStructure(entity, dxf);
            }

            taskIndex++;
            ShareMemoryMsgManager.Instance.ToolMsg.ExportDxfCallBackUnity((float)taskIndex / (taskCount + 1) * 100, true);

            // Yielding spreads the work over frames, and only between frames can ExportDxfStop
            // take effect.
            yield return null;
        }

        try
        {
            #region exit
            if (cannel)
            {
                yield break;
            }
            #endregion
            // 加载本程序完整路径
            string fullPath = Path.GetFullPath(Path.Combine(Application.dataPath, "..", path));

            // 创建父目录
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));

            // A relative path resolves against the folder above Application.dataPath; a rooted
            // path overrides the earlier parts in Path.Combine. CreateDirectory does nothing when
            // the folder already exists.
            dxf.Save(fullPath);

            ShareMemoryMsgManager.Instance.ToolMsg.ExportDxfCallBackUnity(100, true);
        }
        catch
        {
            // Any exception from resolving the path, creating the folder or saving ends the export
            // with a failed callback.
            ShareMemoryMsgManager.Instance.ToolMsg.ExportDxfCallBackUnity(100, false);
        }
    }

    /// <summary>
    /// Reports taskIndex / taskCount * 100 every interval seconds until the counters are equal;
    /// unlike CoroutineTask's formula, this reaches 100 at the last entity.
    /// </summary>
    IEnumerator DelayedAction(float interval)
    {
        while (taskIndex != taskCount)
        {
            yield return new WaitForSeconds(interval);
            ShareMemoryMsgManager.Instance.ToolMsg.ExportDxfCallBackUnity((float)taskIndex / taskCount * 100, true);
        }
    }

    /// <summary>
    /// Only sets the flag; the entity being drawn finishes, and CoroutineTask then exits without
    /// saving or reporting.
    /// </summary>
    public bool ExportDxfStop()
    {
        cannel = true;
        return true;
    }
}
