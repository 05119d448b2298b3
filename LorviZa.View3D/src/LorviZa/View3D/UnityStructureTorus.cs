/*
 * Builds triangle-mesh data for a torus segment whose ring and tube spans come from the
 * StructureTorus passed to Create. Create stores that object and fills the vertex, UV and index
 * lists in that order. The order matters because CreateUVs measures edge lengths from the vertices
 * just built. GetUnityMesh copies the lists out as arrays. During a scale-handle drag,
 * OnHandleBeforeDrag captures the four radii, and OnHandleDrag scales those captured values,
 * clamps them to the stage size, writes them back and rebuilds all three lists.
 */
using LorviZa.Model;
using System.Collections.Generic;
using UnityEngine;
namespace LorviZa.View3D
{
public class UnityStructureTorus : UnityStructurePrefabBase
{
  private StructureTypes _structureTypes = StructureTypes.Torus;
  public StructureTorus StructureTorus = null;
  private List<Vector3> vertices = new List<Vector3>();
  private List<Vector2> uvs = new List<Vector2>();
  private List<int> triangles = new List<int>();
  private List<Vector3> normals = new List<Vector3>();

  private float m_refPerimeterX = 0.0f;
  private float m_refPerimeterZ = 0.0f;
  private float m_refInnerX = 0.0f;
  private float m_refInnerY = 0.0f;

  public StructureTypes StructureType
  {
    get
    {
      return _structureTypes;
    }
  }

  /// <summary>
  /// Builds a new dictionary on every read. It maps each runtime tool to the handle tool that this
  /// structure uses for it, with Scale mapping to StructureSize.
  /// </summary>
  public Dictionary<Battlehub.RTCommon.RuntimeTool, EntityHandleTool> usefulToolList
  {
    get
    {
      var list = new Dictionary<Battlehub.RTCommon.RuntimeTool, EntityHandleTool>();
      list.Add(Battlehub.RTCommon.RuntimeTool.None, EntityHandleTool.None);
      list.Add(Battlehub.RTCommon.RuntimeTool.Move, EntityHandleTool.GeneralMove);
      list.Add(Battlehub.RTCommon.RuntimeTool.Rotate, EntityHandleTool.GeneraRotate);
      list.Add(Battlehub.RTCommon.RuntimeTool.Scale, EntityHandleTool.StructureSize);
      return list;
    }
  }

  /// <summary>
  /// Any other prefab type returns false and leaves the stored structure and mesh lists untouched.
  /// </summary>
  public bool Create(StructurePrefabBase structurePrefab)
  {
    if (structurePrefab is StructureTorus)
    {
      StructureTorus = (StructureTorus)structurePrefab;
      CreateVertices();
      CreateUVs();
      CreateTriangles();
      return true;
    }
    return false;
  }
  /// <summary>
  /// Emits Division×Division quads, four vertices each, in each of two passes, giving 8·Division²
  /// vertices in total (128 for Division 4). The tube angle covers the vertical span and the ring
  /// angle covers the horizontal span. For example, a 180-degree span with Division 4 steps by π/4.
  /// The tube cosine is added to the ring radii, with X and Z scaled separately so the ring can be
  /// elliptical. The tube sine, times InnerRadiusY, gives the height.
  /// </summary>
  void CreateVertices()
  {
    vertices.Clear();
    // outsA is the vertical start shifted by 90 degrees. intB and outs are phase offsets
    // subtracted from every tube and ring angle below.
    var outsA = StructureTorus.VerticalStartPos + 90f;
    var outsB = StructureTorus.VerticalEndPos + 90f;
    var intB = 2 * Mathf.PI * (360f - outsA / 360f);
    var outs = 2 * Mathf.PI * (360f - StructureTorus.HorizontalStartPos / 360f);
    //outside
    for (int i = 0; i < StructureTorus.Division; i++)
    {

      float inAngle = 2 * Mathf.PI * i / StructureTorus.Division * ((outsB - outsA) / 360);
      float inLastY = Mathf.Cos(inAngle - intB) * StructureTorus.InnerRadiusX;
      float inLastZ = Mathf.Sin(inAngle - intB) * StructureTorus.InnerRadiusY;

      float curInAngle = 2 * Mathf.PI * (i + 1) / StructureTorus.Division * ((outsB - outsA) / 360);
      float inY = Mathf.Cos(curInAngle - intB) * StructureTorus.InnerRadiusX;
      float inZ = Mathf.Sin(curInAngle - intB) * StructureTorus.InnerRadiusY;
      for (int j = 0; j < StructureTorus.Division; j++)
      {
        float outAngle = 2 * Mathf.PI * j / StructureTorus.Division * ((StructureTorus.HorizontalEndPos - StructureTorus.HorizontalStartPos) / 360);
        float curOutAngle = 2 * Mathf.PI * (j + 1) / StructureTorus.Division * ((StructureTorus.HorizontalEndPos - StructureTorus.HorizontalStartPos) / 360);
        var out1X = Mathf.Cos(outAngle - outs) * (StructureTorus.OutsideRadiusX + inY);
        var out1Z = Mathf.Sin(outAngle - outs) * (StructureTorus.OutsideRadiusZ + inY);
        // The quad corners go around as (ring step j, tube step i+1), (j+1, i+1), (j+1, i), (j,
        // i), which is the order that CreateTriangles and CreateUVs index.
        vertices.Add(new Vector3(out1X, inZ, out1Z));

        out1X = Mathf.Cos(curOutAngle - outs) * (StructureTorus.OutsideRadiusX + inY);
        out1Z = Mathf.Sin(curOutAngle - outs) * (StructureTorus.OutsideRadiusZ + inY);
        vertices.Add(new Vector3(out1X, inZ, out1Z));

        out1X = Mathf.Cos(curOutAngle - outs) * (StructureTorus.OutsideRadiusX + inLastY);
        out1Z = Mathf.Sin(curOutAngle - outs) * (StructureTorus.OutsideRadiusZ + inLastY);
        vertices.Add(new Vector3(out1X, inLastZ, out1Z));

        out1X = Mathf.Cos(outAngle - outs) * (StructureTorus.OutsideRadiusX + inLastY);
        out1Z = Mathf.Sin(outAngle - outs) * (StructureTorus.OutsideRadiusZ + inLastY);
        vertices.Add(new Vector3(out1X, inLastZ, out1Z));
      }
    }

    //inner
    for (int i = 0; i < StructureTorus.Division; i++)
    {
      float inAngle = 2 * Mathf.PI * i / StructureTorus.Division * ((outsB - outsA) / 360);
      float inLastY = Mathf.Cos(inAngle - intB) * StructureTorus.InnerRadiusX;
      float inLastZ = Mathf.Sin(inAngle - intB) * StructureTorus.InnerRadiusY;
      float curInAngle = 2 * Mathf.PI * (i + 1) / StructureTorus.Division * ((outsB - outsA) / 360);
      float inY = Mathf.Cos(curInAngle - intB) * StructureTorus.InnerRadiusX;
      float inZ = Mathf.Sin(curInAngle - intB) * StructureTorus.InnerRadiusY;
      for (int j = 0; j < StructureTorus.Division; j++)
      {
        float outAngle = 2 * Mathf.PI * j / StructureTorus.Division * ((StructureTorus.HorizontalEndPos - StructureTorus.HorizontalStartPos) / 360);
        float curOutAngle = 2 * Mathf.PI * (j + 1) / StructureTorus.Division * ((StructureTorus.HorizontalEndPos - StructureTorus.HorizontalStartPos) / 360);

        var out1X = Mathf.Cos(outAngle - outs) * (StructureTorus.OutsideRadiusX + inY);
        var out1Z = Mathf.Sin(outAngle - outs) * (StructureTorus.OutsideRadiusZ + inY);
        vertices.Add(new Vector3(out1X, inZ, out1Z));

        out1X = Mathf.Cos(curOutAngle - outs) * (StructureTorus.OutsideRadiusX + inY);
        out1Z = Mathf.Sin(curOutAngle - outs) * (StructureTorus.OutsideRadiusZ + inY);
        vertices.Add(new Vector3(out1X, inZ, out1Z));

        out1X = Mathf.Cos(curOutAngle - outs) * (StructureTorus.OutsideRadiusX + inLastY);
        out1Z = Mathf.Sin(curOutAngle - outs) * (StructureTorus.OutsideRadiusZ + inLastY);
        vertices.Add(new Vector3(out1X, inLastZ, out1Z));

        out1X = Mathf.Cos(outAngle - outs) * (StructureTorus.OutsideRadiusX + inLastY);
        out1Z = Mathf.Sin(outAngle - outs) * (StructureTorus.OutsideRadiusZ + inLastY);
        vertices.Add(new Vector3(out1X, inLastZ, out1Z));
      }
    }
  }
  /// <summary>
  /// V runs from the vertical start in steps of one tube division. U is centred on each ring
  /// segment, and its half-width is the quad's real edge length relative to fCircleLength. Shorter
  /// edges, as on the inner side of the ring, therefore get a narrower U range. Example: with a
  /// 360-degree span and Division 4, fSegLen is 0.25, and an edge exactly fCircleLength long gets a
  /// half-width of 0.125, filling the whole segment.
  /// </summary>
  void CreateUVs()
  {

    uvs.Clear();
    var outsA = StructureTorus.VerticalStartPos / 360f;
    var intA = StructureTorus.HorizontalStartPos / 360f;
    var outs = (StructureTorus.VerticalEndPos - StructureTorus.VerticalStartPos) / 360 / StructureTorus.Division;
    var ints = (StructureTorus.HorizontalEndPos - StructureTorus.HorizontalStartPos) / 360 / StructureTorus.Division;
    var fSegLen = ints;
    // The chord of one ring segment on a circle of radius OutsideRadius + InnerRadius. For
    // example, radii 2 and 0.5 with a 360-degree span and Division 4 give 5·sin 45° ≈ 3.54.
    var fCircleLength = 2 * (StructureTorus.OutsideRadius + StructureTorus.InnerRadius) * Mathf.Sin((StructureTorus.HorizontalEndPos - StructureTorus.HorizontalStartPos) / StructureTorus.Division * Mathf.Deg2Rad / 2);

    //Außen
    for (int i = 0; i < StructureTorus.Division; i++)
    {
      var curU2 = outsA + outs * (i + 1);
      var curU = outsA + outs * i;
      for (int j = 0; j < StructureTorus.Division; j++)
      {
        int offset = i * StructureTorus.Division * 4 + j * 4;
        var curOutLength = Vector3.Distance(vertices[offset], vertices[offset + 1]) / fCircleLength / StructureTorus.Division / 2.0f * (StructureTorus.HorizontalEndPos - StructureTorus.HorizontalStartPos) / 360;
        var curOutLength2 = Vector3.Distance(vertices[offset + 2], vertices[offset + 3]) / fCircleLength / StructureTorus.Division / 2.0f * (StructureTorus.HorizontalEndPos - StructureTorus.HorizontalStartPos) / 360;

        var point = intA + fSegLen * j + fSegLen / 2;
        uvs.Add(new Vector2(point - curOutLength, curU2));
        uvs.Add(new Vector2(point + curOutLength, curU2));
        uvs.Add(new Vector2(point + curOutLength2, curU));
        uvs.Add(new Vector2(point - curOutLength2, curU));
      }
    }

    //Innen
    for (int i = 0; i < StructureTorus.Division; i++)
    {

      var curU2 = outsA + outs * (i + 1);
      var curU = outsA + outs * i;
      for (int j = 0; j < StructureTorus.Division; j++)
      {

        // The offset restarts at zero, so these UVs are measured on outside-pass vertices. Their
        // positions equal the inner ones, so both passes get matching UVs.
        int offset = i * StructureTorus.Division * 4 + j * 4;
        var curOutLength = Vector3.Distance(vertices[offset], vertices[offset + 1]) / fCircleLength / StructureTorus.Division / 2.0f * (StructureTorus.HorizontalEndPos - StructureTorus.HorizontalStartPos) / 360;
        var curOutLength2 = Vector3.Distance(vertices[offset + 2], vertices[offset + 3]) / fCircleLength / StructureTorus.Division / 2.0f * (StructureTorus.HorizontalEndPos - StructureTorus.HorizontalStartPos) / 360;
        var point = intA + fSegLen * j + fSegLen / 2;
        uvs.Add(new Vector2(point - curOutLength, curU2));
        uvs.Add(new Vector2(point + curOutLength, curU2));
        uvs.Add(new Vector2(point + curOutLength2, curU));
        uvs.Add(new Vector2(point - curOutLength2, curU));
      }
    }
  }

  /// <summary>
  /// Two triangles per quad give 12·Division² indices. baseVertex keeps counting into the second
  /// pass, so its indices start at 4·Division². The second pass's reversed winding makes it face
  /// the opposite way.
  /// </summary>
  void CreateTriangles()
  {
    triangles.Clear();
    //outside
    var baseVertex = 0;
    for (int i = 0; i < StructureTorus.Division; i++)
    {
      for (int j = 0; j < StructureTorus.Division; j++)
      {
        triangles.Add(baseVertex);
        triangles.Add(baseVertex + 2);
        triangles.Add(baseVertex + 3);
        triangles.Add(baseVertex);
        triangles.Add(baseVertex + 1);
        triangles.Add(baseVertex + 2);
        baseVertex += 4;
      }
    }

    //inner
    for (int i = 0; i < StructureTorus.Division; i++)
    {
      for (int j = 0; j < StructureTorus.Division; j++)
      {
        triangles.Add(baseVertex);
        triangles.Add(baseVertex + 3);
        triangles.Add(baseVertex + 2);
        triangles.Add(baseVertex);
        triangles.Add(baseVertex + 2);
        triangles.Add(baseVertex + 1);
        baseVertex += 4;
      }
    }
  }

  /// <summary>
  /// ToArray copies each list, so later rebuilds during a drag do not change a mesh already
  /// returned.
  /// </summary>
  public UnityMesh GetUnityMesh()
  {
    var unityMesh = new UnityMesh();
    unityMesh.inds = triangles.ToArray();
    unityMesh.uvs = uvs.ToArray();
    unityMesh.verts = vertices.ToArray();
    unityMesh.nors = normals.ToArray();
    return unityMesh;
  }

  /// <summary>
  /// Acts only for the Scale tool with a size handle. It records the radii at drag start, so each
  /// drag frame scales from these values rather than compounding on the previous frame.
  /// </summary>
  public void OnHandleBeforeDrag(Battlehub.RTCommon.RuntimeTool tool, BaseHandle handle)
  {
    if (tool != Battlehub.RTCommon.RuntimeTool.Scale)
      return;

    if (handle == null)
      return;
    if (!(handle is StructureSizeHandle))
      return;

    m_refPerimeterX = this.StructureTorus.OutsideRadiusX;
    m_refPerimeterZ = this.StructureTorus.OutsideRadiusZ;
    m_refInnerX = this.StructureTorus.InnerRadiusX;
    m_refInnerY = this.StructureTorus.InnerRadiusY;
  }

  public void OnHandleEndDrag(Battlehub.RTCommon.RuntimeTool tool, BaseHandle handle)
  {
  }

  /// <summary>
  /// Example: a captured OutsideRadiusX of 2 with a handle scale x of 1.5 gives 3. On a 10×4×10
  /// stage the upper bound is 10, so a scale of 6 clamps to 10 rather than 12. InnerRadiusX follows
  /// the handle's x scale, and InnerRadiusY follows its y scale.
  /// </summary>
  public void OnHandleDrag(Battlehub.RTCommon.RuntimeTool tool, BaseHandle handle)
  {
    if (tool != Battlehub.RTCommon.RuntimeTool.Scale)
      return;

    if (handle == null)
      return;
    if (!(handle is StructureSizeHandle))
      return;

    // スケール計算
    var handleScale = (handle as StructureSizeHandle).Scale;
    this.StructureTorus.OutsideRadiusX = m_refPerimeterX * handleScale.x;
    this.StructureTorus.OutsideRadiusZ = m_refPerimeterZ * handleScale.z;
    this.StructureTorus.InnerRadiusX = m_refInnerX * handleScale.x;
    this.StructureTorus.InnerRadiusY = m_refInnerY * handleScale.y;

    // ステージサイズ参照
    var refVal = Mathf.Max(
      StageEntity.StageSize.X,
      StageEntity.StageSize.Y,
      StageEntity.StageSize.Z);

    this.StructureTorus.OutsideRadiusX = Mathf.Clamp(this.StructureTorus.OutsideRadiusX, 0.001f, refVal);
    this.StructureTorus.OutsideRadiusZ = Mathf.Clamp(this.StructureTorus.OutsideRadiusZ, 0.001f, refVal);
    this.StructureTorus.InnerRadiusX = Mathf.Clamp(this.StructureTorus.InnerRadiusX, 0.001f, refVal);
    this.StructureTorus.InnerRadiusY = Mathf.Clamp(this.StructureTorus.InnerRadiusY, 0.001f, refVal);

    // Rebuilds in the same order as Create, so the UVs read the resized vertices.
    CreateVertices();
    CreateUVs();
    CreateTriangles();
  }
}
}
