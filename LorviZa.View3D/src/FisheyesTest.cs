/*
 * Maps points on a rectangular panel, offset by lens-shift fractions, to 3D vectors by treating
 * each point's distance from the panel centre, divided by a focal value, as an angle off the z
 * axis, then shows the results in the scene. Update compares the inspector fields with cached
 * copies and, when any differs, calls DrawCalculation2, which moves 400 reused spheres to a 20 by
 * 20 grid of mapped points; DrawCalculation instead rebuilds a 120 by 120 sphere grid flattened
 * into a unit square. The static overloads apply the same mapping to a CalcData, then rotate the
 * result with Calcxyz and offset it by Position. GetProjectorFums casts the panel outline and a 10
 * by 10 line grid as physics rays from this transform and writes the hit points into the meshes
 * created in Start, so Start must run first.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.VisualScripting;
using UnityEngine;
public class FisheyesTest : MonoBehaviour
{
    /// <summary>
    /// Focal value that the panel radius is divided by to get the off-axis angle; larger values
    /// give smaller angles and a tighter spread of points.
    /// </summary>
    public float RR = 17.53f;
    /// <summary>
    /// Base z of each computed point before the ±1 direction term is subtracted.
    /// </summary>
    public float WW;
    /// <summary>
    /// Lens shifts are fractions of the panel height or width added to the normalized grid
    /// coordinate, so 0.1 moves every sample a tenth of the panel; the vertical shift is
    /// subtracted.
    /// </summary>
    public float LensShiftV;
    public float LensShiftH;
    /// <summary>
    /// Cached copies that Update compares against; starting rr at -1 makes it differ from the
    /// default RR, so the first frame draws.
    /// </summary>
    private float rr = -1;
    private float ww = -1;
    private float lensShiftV;
    private float lensShiftH;


    public float Width = 16;
    public float Height = 16;
    private float width;
    private float height;
    /// <summary>
    /// Outline data built by GetProjectorFums: index 0 is the apex at the local origin, followed by
    /// 120 vertices per panel edge; triangleTriangles fans them and triangleLineTriangles joins
    /// them as line pairs.
    /// </summary>
    private List<Vector3> triangleVertices = new List<Vector3>();
    private List<int> triangleTriangles = new List<int>();
    private List<int> triangleLineTriangles = new List<int>();
    /// <summary>
    /// Grid-line vertices, 120 per polyline with the vertical lines first, plus the line-pair
    /// indices that join them.
    /// </summary>
    private List<Vector3> triangleMeshVertices = new List<Vector3>();
    private List<int> triangleMeshTriangles = new List<int>();
    private List<Vector3> triangleLensShiftVertices = new List<Vector3>();
    private List<int> triangleLensShiftTriangles = new List<int>();
    private Mesh triangleMesh;
    private Mesh triangleLineMesh;
    private Mesh triangleMeshMesh;
    private Mesh triangleLensShiftMesh;
    private Material triangleMaterial;
    private Material triangleLineMaterial;
    private Material triangleMeshMaterial;
    private GameObject triangleObj;
    private GameObject triangleLineObj;
    private GameObject triangleMeshObj;
    private GameObject triangleLensShiftObj;
    /// <summary>
    /// Sphere markers shared by DrawCalculation2 and DrawCalculation; index v * columns + h
    /// addresses a grid cell.
    /// </summary>
    private List<GameObject> sps = new List<GameObject>();
    /// <summary>
    /// Steepness of the easing curve; with k = -10, the -k*h inside Exp becomes 10h.
    /// </summary>
    private const float k = -10.0f;
    private const int fisheyeDetectionCount = 120;
    /// <summary>
    /// Normalizes the easing so that 0.5 maps to 0.5: 1 - exp(5) is about -147.41, and 0.5 * (1 -
    /// exp(5)) / denominator = 0.5.
    /// </summary>
    float denominator = 1 - Mathf.Exp(-k / 2);
    /// <summary>
    /// Buffers of 120 samples, reused across calls: 1 to 4 hold the bottom, right, top and left
    /// outline edges in loop order, and 5 and 6 hold one grid line at a time.
    /// </summary>
    private Vector3[] sourceVertices1 = new Vector3[fisheyeDetectionCount];
    private Vector3[] sourceVertices2 = new Vector3[fisheyeDetectionCount];
    private Vector3[] sourceVertices3 = new Vector3[fisheyeDetectionCount];
    private Vector3[] sourceVertices4 = new Vector3[fisheyeDetectionCount];
    private Vector3[] sourceVertices5 = new Vector3[fisheyeDetectionCount];
    private Vector3[] sourceVertices6 = new Vector3[fisheyeDetectionCount];

    /// <summary>
    /// Creates three child objects on layer IIASurfaceLayer at the local origin, each with its own
    /// empty Mesh, so later mesh updates draw in this transform's space: a filled surface with 0.6
    /// alpha, its outline, and the grid lines.
    /// </summary>
    void Start()
    {
        triangleMaterial = new Material(Shader.Find("Battlehub/RTHandles/Models/AxisShader"));
        triangleObj = new GameObject("Surface_Triangle");
        triangleMesh = new Mesh();
        triangleObj.layer = LayerMask.NameToLayer("IIASurfaceLayer");
        triangleObj.transform.SetParent(transform);
        triangleObj.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
        MeshFilter meshFilter = triangleObj.AddComponent<MeshFilter>();
        MeshRenderer meshRenderer = triangleObj.AddComponent<MeshRenderer>();
        meshRenderer.receiveShadows = false;
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        meshRenderer.material = triangleMaterial;
        meshFilter.sharedMesh = triangleMesh;
        triangleMaterial.SetFloat("_ZWrite", 0);
        triangleMaterial.SetInt("_Cull", 0);
        triangleMaterial.color = new Color(0f, 1f, 0.5723f, 0.6f);

        triangleLineMaterial = new Material(Shader.Find("Unlit/LineBillboard2"));
        triangleLineMaterial.SetFloat("_Scale", 1);
        triangleLineMaterial.SetInt("_HandleZTest", (int)UnityEngine.Rendering.CompareFunction.LessEqual);
        triangleLineMaterial.SetFloat("_ZWrite", 0);
        triangleLineObj = new GameObject("Surface_Triangle");
        triangleLineMesh = new Mesh();
        triangleLineObj.layer = LayerMask.NameToLayer("IIASurfaceLayer");
        triangleLineObj.transform.SetParent(transform);
        triangleLineObj.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
        MeshFilter meshFilter2 = triangleLineObj.AddComponent<MeshFilter>();
        MeshRenderer meshRenderer2 = triangleLineObj.AddComponent<MeshRenderer>();
        meshRenderer2.receiveShadows = false;
        meshRenderer2.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        meshRenderer2.material = triangleLineMaterial;
        meshFilter2.sharedMesh = triangleLineMesh;
        triangleLineMaterial.color = new Color(0f, 1f, 0.5723f);

        triangleMeshMaterial = new Material(Shader.Find("Unlit/LineBillboard2"));
        triangleMeshMaterial.SetFloat("_Scale", 1);
        triangleMeshMaterial.SetInt("_HandleZTest", (int)UnityEngine.Rendering.CompareFunction.LessEqual);
        triangleMeshMaterial.SetFloat("_ZWrite", 0);
        triangleMeshObj = new GameObject("Surface_Triangle");
        triangleMeshMesh = new Mesh();
        triangleMeshObj.layer = LayerMask.NameToLayer("IIASurfaceLayer");
        triangleMeshObj.transform.SetParent(transform);
        triangleMeshObj.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
        MeshFilter meshFilter3 = triangleMeshObj.AddComponent<MeshFilter>();
        MeshRenderer meshRenderer3 = triangleMeshObj.AddComponent<MeshRenderer>();
        meshRenderer3.receiveShadows = false;
        meshRenderer3.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        meshRenderer3.material = triangleLineMaterial;
        meshFilter3.sharedMesh = triangleMeshMesh;
        triangleMeshMaterial.color = new Color(0.8723f, 0f, 0f);
    }

    /// <summary>
    /// Polls the inspector fields each frame and recomputes only when one of them changes.
    /// </summary>
    void Update()
    {
        // A single differing field triggers one redraw; all six copies are refreshed before
        // drawing, so the next frame compares against the values just used.
        if (rr != RR || WW != ww || width != Width || height != Height || LensShiftV != lensShiftV || LensShiftH != lensShiftH)
        {
            rr = RR;
            ww = WW;
            width = Width;
            height = Height;
            lensShiftV = LensShiftV;
            lensShiftH = LensShiftH;
            DrawCalculation2();

        }
    }

    /// <summary>
    /// Moves the sphere markers to the mapped positions of a 20 by 20 grid over a fixed 17.28 by
    /// 12.96 panel, using the cached rr, ww and lens shifts.
    /// </summary>
    public void DrawCalculation2()
    {
        // Creates 400 spheres once, matching resCutH * resCutV, and reuses them on later calls; if
        // DrawCalculation filled sps first, that larger list is reused as it is.
        if (sps.Count <= 0)
        {
            for (int i = 0; i < 400; i++)
            {
                GameObject csd = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                csd.transform.localScale = Vector3.one * 0.2f;
                sps.Add(csd);
            }
        }

        int resCutH = 20;
        int resCutV = 20;
        Rect rect = new Rect(0, 0, 17.28f, 12.96f);

        float WW = this.ww;

        float nowV = rr;
        float lensShiftV = this.lensShiftV;
        float lensShiftH = this.lensShiftH;
        Vector3[] vecs = new Vector3[resCutV * resCutH];
        Vector3 sum = Vector3.zero;

        for (int v = 0; v < resCutV; v++)
        {
            for (int h = 0; h < resCutH; h++)
            {

                //                                                                                                 中心に対しての移動距離
                float screenX = (-0.5f + (float)h / (resCutH - 1) + lensShiftH) * rect.width;
                // Row 0 is the bottom: v = 0 gives 0.5 - 19/19 = -0.5, so screenY = -6.48, and v =
                // 19 gives +6.48. Likewise h = 0 with no shift gives screenX = -8.64.
                float screenY = (0.5f - (float)(resCutV - 1 - v) / (resCutV - 1) - lensShiftV) * rect.height;
                // Distance from the panel centre divided by the focal value, used as an angle in
                // radians: a point at radius rr * π/4 gets tr4 = π/4.
                float tr4 = Mathf.Sqrt(screenX * screenX + screenY * screenY) / nowV;
                // -1 below a quarter turn and +1 beyond it; it sets both the sign of tr5 and the z
                // term.
                float angle = tr4 > Mathf.PI / 2 ? 1 : -1;
                // For tr4 below π, tr5 is never positive: it is -tan below π/2 and tan, already
                // negative, above π/2.
                float tr5 = Mathf.Tan(tr4) * angle;
                // Azimuth measured from +y toward +x; the centre point is special-cased to 0.
                float tr6 = 0 == screenX && 0 == screenY ? 0 : Mathf.Atan2(screenX, screenY);
                Vector3 pos;
                // Trace at tr4 = π/4 straight above the centre: tr5 = -1 and tr6 = 0, so x = 0, y
                // = -1 and z = WW + 1. Points above the centre map to negative y, and points right
                // of it to positive x.
                pos.x = -1 * Mathf.Sin(tr6) * tr5;
                pos.y = Mathf.Cos(tr6) * tr5;
                pos.z = WW - angle;
                // Shifts every marker back by 17.53, the same value as the default RR.
                pos.z -= 17.53f;
                // Row-major indexing matches the 400 markers created above.
                sps[v * resCutH + h].transform.position = pos;
            }
        }

    }

    /// <summary>
    /// Rebuilds markers for a 120 by 120 grid over the cached width and height with a fixed
    /// horizontal shift of 0.15, then flattens the points into the unit square at z = 0 for
    /// display.
    /// </summary>
    public void DrawCalculation()
    {

        #region

        // Destroys each existing marker and creates a fresh sphere per point, 14,400 in all, so
        // repeated calls don't accumulate markers.
        foreach (GameObject item in sps)
        {
            Destroy(item);
        }
        sps.Clear();

        int resCutH = fisheyeDetectionCount;
        int resCutV = fisheyeDetectionCount;
        Rect rect = new Rect(0, 0, width, height);

        float WW = this.ww;

        float nowV = rr;
        float lensShiftV = this.lensShiftV;
        float lensShiftH = 0.15f;
        Vector3[] vecs = new Vector3[resCutV * resCutH];
        Vector3 max = Vector3.zero;

        for (int v = 0; v < resCutV; v++)
        {
            for (int h = 0; h < resCutH; h++)
            {

                //                                                                                                 中心に対しての移動距離
                float screenX = (-0.5f + (float)h / (resCutH - 1) + lensShiftH) * rect.width;
                float screenY = (0.5f - (float)(resCutV - 1 - v) / (resCutV - 1) - lensShiftV) * rect.height;
                float tr4 = Mathf.Sqrt(screenX * screenX + screenY * screenY) / nowV;
                float angle = tr4 > Mathf.PI / 2 ? 1 : -1;
                float tr5 = Mathf.Tan(tr4) * angle;
                float tr6 = 0 == screenX && 0 == screenY ? 0 : Mathf.Atan2(screenX, screenY);
                int puls = v * resCutH + h;
                Vector3 CC4;
                CC4.x = -1 * Mathf.Sin(tr6) * tr5;
                CC4.y = Mathf.Cos(tr6) * tr5;
                CC4.z = WW - angle;
                vecs[puls] = CC4;

                // Component-wise largest magnitude over all points, used as the symmetric range
                // [-max, max] for normalization.
                max = Vector3.Max(vecs[puls].Abs(), max);
            }
        }

        // Equals 2 * max; if every point has a zero component, the division below for that axis is
        // 0/0.
        Vector3 deltaMax = max - -max;

        // Maps x and y from [-max, max] to [0, 1]: with max.x = 4, x = -4 gives 0, x = 0 gives 0.5
        // and x = 4 gives 1; z is dropped.
        foreach (var item in vecs.Select(x =>
        {
            Vector3 k = x - -max;
            x.x = k.x / deltaMax.x; // -> (0,1)
            x.y = k.y / deltaMax.y;
            x.z = 0;
            return x;
        }).ToList())
        {
            GameObject sp = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            sp.transform.localScale = Vector3.one * 0.05f;
            sp.transform.position = item;
            sps.Add(sp);
        }
        #endregion

    }

    /// <summary>
    /// Fills a resCutH * resCutV array with points: the same lens mapping with D as the z base and
    /// f as the focal value, rotated through Calcxyz by Rotation in degrees, then offset by
    /// Position.
    /// </summary>
    public static void DrawCalculation(CalcData calcData)
    {
        float xd = calcData.Position.x;
        float yd = calcData.Position.y;
        float zd = calcData.Position.z;
        float pangle = calcData.Rotation.x;
        float yangle = calcData.Rotation.y;
        float rangle = calcData.Rotation.z;

        int resCutH = calcData.CalcGridResolutionH;
        int resCutV = calcData.CalcGridResolutionV;

        PanelSize panelSize = calcData.PanelSize;
        float WW = calcData.D;
        float nowV = calcData.f;
        float lensShiftV = calcData.LensShiftV;
        float lensShiftH = calcData.LensShiftH;
        Vector3[] vecs = new Vector3[resCutV * resCutH];
        // The array is stored in calcData.g before it is filled, so g refers to the array the loop
        // writes into. A resolution of 1 makes the (res - 1) divisor zero and yields infinite or
        // NaN coordinates.
        calcData.g = vecs;
        for (int v = 0; v < resCutV; v++)
        {
            for (int h = 0; h < resCutH; h++)
            {
                float screenX = (-0.5f + (float)h / (resCutH - 1) + lensShiftH) * panelSize.Width;
                float screenY = (0.5f - (float)(resCutV - 1 - v) / (resCutV - 1) - lensShiftV) * panelSize.Height;
                float tr4 = Mathf.Sqrt(screenX * screenX + screenY * screenY) / nowV;
                float angle = tr4 > Mathf.PI / 2 ? 1 : -1;
                float tr5 = Mathf.Tan(tr4) * angle;
                float tr6 = 0 == screenX && 0 == screenY ? 0 : Mathf.Atan2(screenX, screenY);
                int puls = v * resCutH + h;
                // Rotation is applied to the lens vector before translation, so Position moves the
                // result without changing its direction.
                Vector3 CC4 = Calcxyz(-1 * Mathf.Sin(tr6) * tr5, Mathf.Cos(tr6) * tr5, WW - angle, pangle, yangle, rangle);
                CC4.x += xd;
                CC4.y += yd;
                CC4.z += zd;
                vecs[puls] = CC4;
            }
        }
    }

    /// <summary>
    /// Single-point form of the overload above; h and v are grid coordinates and may be fractional,
    /// so h = 59.5 with 120 columns and no shift lands on the horizontal centre.
    /// </summary>
    public static Vector3 DrawCalculation(CalcData calcData, float h, float v)
    {
        float xd = calcData.Position.x;
        float yd = calcData.Position.y;
        float zd = calcData.Position.z;
        float pangle = calcData.Rotation.x;
        float yangle = calcData.Rotation.y;
        float rangle = calcData.Rotation.z;

        int resCutH = calcData.CalcGridResolutionH;
        int resCutV = calcData.CalcGridResolutionV;

        PanelSize panelSize = calcData.PanelSize;
        float WW = calcData.D;
        float nowV = calcData.f;
        float lensShiftV = calcData.LensShiftV;
        float lensShiftH = calcData.LensShiftH;
        Vector3 vec = Vector3.zero;

        float screenX = (-0.5f + (float)h / (resCutH - 1) + lensShiftH) * panelSize.Width;
        float screenY = (0.5f - (float)(resCutV - 1 - v) / (resCutV - 1) - lensShiftV) * panelSize.Height;
        float tr4 = Mathf.Sqrt(screenX * screenX + screenY * screenY) / nowV;
        float angle = tr4 > Mathf.PI / 2 ? 1 : -1;
        float tr5 = Mathf.Tan(tr4) * angle;
        float tr6 = 0 == screenX && 0 == screenY ? 0 : Mathf.Atan2(screenX, screenY);
        vec = Calcxyz(-1 * Mathf.Sin(tr6) * tr5, Mathf.Cos(tr6) * tr5, WW - angle, pangle, yangle, rangle);
        vec.x += xd;
        vec.y += yd;
        vec.z += zd;

        return vec;

    }

    /// <summary>
    /// Rotates (x, y, z) by three angles in degrees: first by -zRotation in the xy plane, then by
    /// xRotation in the yz plane, then by yRotation in the xz plane. The order matters because the
    /// rotations don't commute.
    /// </summary>
    private static Vector3 Calcxyz(float x, float y, float z, float xRotation, float yRotation, float zRotation)
    {
        xRotation *= Mathf.Deg2Rad;
        yRotation *= Mathf.Deg2Rad;
        zRotation *= Mathf.Deg2Rad;
        // Example: zRotation = 90 turns (1, 0, 0) into (0, -1, 0), because the angle is negated.
        Vector3 forward = new Vector3
        {
            x = Mathf.Cos(-1.0f * zRotation) * x - Mathf.Sin(-1.0f * zRotation) * y,
            y = Mathf.Sin(-1.0f * zRotation) * x + Mathf.Cos(-1.0f * zRotation) * y,
            z = z
        };
        // The parameters are reused as scratch: y and z take the rotated values for the next step.
        y = forward.y;
        z = forward.z;
        forward = new Vector3
        {
            x = forward.x,
            y = Mathf.Cos(xRotation) * y - Mathf.Sin(xRotation) * z,
            z = Mathf.Sin(xRotation) * y + Mathf.Cos(xRotation) * z
        };
        // xRotation has already been applied, so it is reused to hold the rotated x.
        xRotation = forward.x;
        z = forward.z;
        forward = new Vector3
        {
            x = Mathf.Cos(yRotation) * xRotation - Mathf.Sin(yRotation) * z,
            y = forward.y,
            z = Mathf.Sin(yRotation) * xRotation + Mathf.Cos(yRotation) * z
        };

        return new Vector3
        {
            x = forward.x,
            y = forward.y,
            z = forward.z
        };
    }

    /// <summary>
    /// Returns its position arguments unchanged; the three angles are not used.
    /// </summary>
    private static Vector3 Calcxyz1(float x, float y, float z, float xRotation, float yRotation, float zRotation)
    {


        return new Vector3
        {
            x = x,
            y = y,
            z = z
        };
    }

    /// <summary>
    /// Lens mapping of one grid coordinate with no rotation or translation. D is added and then
    /// subtracted, so z is just -angle: +1 within a quarter turn of the axis and -1 beyond.
    /// </summary>
    private Vector3 DrawCalculation1(CalcData calcData, float x, float y)
    {
        int resCutH = calcData.CalcGridResolutionH;
        int resCutV = calcData.CalcGridResolutionV;
        Vector3 vec = Vector3.zero;

        float screenX = (-0.5f + (float)x / (resCutH - 1) + calcData.LensShiftH) * calcData.PanelSize.Width;
        float screenY = (0.5f - (float)(resCutV - 1 - y) / (resCutV - 1) - calcData.LensShiftV) * calcData.PanelSize.Height;
        float tr4 = Mathf.Sqrt(screenX * screenX + screenY * screenY) / calcData.f;
        float angle = tr4 > Mathf.PI / 2 ? 1 : -1;
        float tr5 = Mathf.Tan(tr4) * angle;
        float tr6 = 0 == screenX && 0 == screenY ? 0 : Mathf.Atan2(screenX, screenY);
        vec.x = -1 * Mathf.Sin(tr6) * tr5;
        vec.y = Mathf.Cos(tr6) * tr5;
        vec.z = calcData.D - angle;
        vec.z -= calcData.D;
        return vec;
    }

    /// <summary>
    /// Calcxyz1 ignores the angles, so the result is Position + (0, 0, D) whatever the Rotation.
    /// </summary>
    public static Vector3 CalcProjectionAreaCenterPos(CalcData calcData)
    {
        return Calcxyz1(0, 0, calcData.D, calcData.Rotation.x, calcData.Rotation.y, calcData.Rotation.z) + calcData.Position;
    }
    /// <summary>
    /// Builds the three meshes from physics raycasts: the outline of a 20.736 by 12.96 panel at
    /// focal value 9 with the current lens shifts, and 10 lines in each direction across it, eased
    /// so samples cluster near the panel edges.
    /// </summary>
    private void GetProjectorFums()
    {
        triangleVertices.Clear();
        // Vertex 0 is the apex at the local origin; the outline triangles and the four corner
        // lines below all start from it.
        triangleVertices.Add(Vector3.zero);
        triangleTriangles.Clear();
        triangleLineTriangles.Clear();
        triangleMeshVertices.Clear();
        triangleMeshTriangles.Clear();

        float projector_ratio = 1.6f;
        float blend_width = 16f;
        float blend_height = 10f;
        float blend_ratio = blend_width / blend_height;
        // blend_ratio and projector_ratio are both 1.6, so Width stays 20.736.
        PanelSize panelSize = new PanelSize()
        {
            Diagonal = 24.4529f,
            Width = 20.736f * blend_ratio / projector_ratio,
            Height = 12.96f,
        };

        CalcData calcData = new CalcData()
        {
            CalcGridResolutionH = fisheyeDetectionCount,
            CalcGridResolutionV = fisheyeDetectionCount,
            LensShiftH = LensShiftH,
            LensShiftV = LensShiftV,
            F = 2.5f,
            f = 9f,
            D = 17.53f,
            PanelSize = panelSize,
        };

        for (int i = 0; i < fisheyeDetectionCount; i++)
        {
            // Eases i/119 so values stay near 0 and 1 and pass quickly through the middle: 0.25
            // maps to about 0.038 and 0.75 to about 0.962, which puts more samples near the panel
            // edges.
            float h = i / 119f;
            if (h < 0.5)
            {
                h = 0.5f * (1 - Mathf.Exp(-k * h)) / denominator;
            }
            else
            {
                h = 1f - 0.5f * (1 - Mathf.Exp(-k * (1 - h))) / denominator;
            }

            // Rescales to grid coordinates 0 to 119, matching the grid resolution of 120.
            h *= 119f;

            // The edges are stored so that, appended in order 1 to 4, they walk the outline as one
            // loop: bottom left to right, right bottom to top, top right to left, then left top to
            // bottom. Reversing 3 and 4 keeps the walk continuous.
            Vector3 xyz = DrawCalculation1(calcData, 0, h);
            sourceVertices4[fisheyeDetectionCount - 1 - i] = xyz;

            xyz = DrawCalculation1(calcData, 119, h);
            sourceVertices2[i] = xyz;

            xyz = DrawCalculation1(calcData, h, 0);
            sourceVertices1[i] = xyz;

            xyz = DrawCalculation1(calcData, h, 119);
            sourceVertices3[fisheyeDetectionCount - 1 - i] = xyz;


        }


        // First pass: 10 vertical lines at evenly spaced x (0, about 13.2, up to 119), each
        // sampled along eased y into a 120-vertex polyline.
        int num = 10;
        for (int n = 0; n < num; n++)
        {
            float VVV = (float)n / (num - 1);
            VVV *= 119;
            for (int i = 0; i < fisheyeDetectionCount; i++)
            {
                float hv = i / 119f;
                if (hv < 0.5)
                {
                    hv = 0.5f * (1 - Mathf.Exp(-k * hv)) / denominator;
                }
                else
                {
                    hv = 1f - 0.5f * (1 - Mathf.Exp(-k * (1 - hv))) / denominator;
                }

                hv *= 119f;

                Vector3 xyz = DrawCalculation1(calcData, VVV, hv);
                sourceVertices5[i] = xyz;
            }
            DrawProjection3DTriangle(transform, sourceVertices5, 0, triangleMeshVertices, null);
            // Line n owns vertex indices 120n to 120n + 119; Draw3DLines joins only neighbours
            // inside that range, so separate lines stay unconnected.
            Draw3DLines(transform, triangleMeshVertices, triangleMeshTriangles, fisheyeDetectionCount * n, fisheyeDetectionCount * (n + 1));
        }
        // Second pass: 10 horizontal lines at evenly spaced y, indexed after the vertical ones by
        // offsetting n by num.
        for (int n = 0; n < num; n++)
        {
            float VV = (float)n / (num - 1);
            VV *= 119;
            for (int i = 0; i < fisheyeDetectionCount; i++)
            {
                float hv = i / 119f;
                if (hv < 0.5)
                {
                    hv = 0.5f * (1 - Mathf.Exp(-k * hv)) / denominator;
                }
                else
                {
                    hv = 1f - 0.5f * (1 - Mathf.Exp(-k * (1 - hv))) / denominator;
                }

                hv *= 119f;

                Vector3 xyz = DrawCalculation1(calcData, hv, VV);
                sourceVertices6[i] = xyz;
            }
            DrawProjection3DTriangle(transform, sourceVertices6, 0, triangleMeshVertices, null);
            Draw3DLines(transform, triangleMeshVertices, triangleMeshTriangles, fisheyeDetectionCount * (n + num), fisheyeDetectionCount * (n + num + 1));
        }
        // Outline vertices take indices 1-120, 121-240, 241-360 and 361-480, with fan triangles
        // built from apex 0.
        DrawProjection3DTriangle(transform, sourceVertices1, 0, triangleVertices, triangleTriangles);
        DrawProjection3DTriangle(transform, sourceVertices2, 0, triangleVertices, triangleTriangles);
        DrawProjection3DTriangle(transform, sourceVertices3, 0, triangleVertices, triangleTriangles);
        DrawProjection3DTriangle(transform, sourceVertices4, 0, triangleVertices, triangleTriangles);
        // Chains the outline vertices from index 1 onward in pairs, skipping the apex.
        DrawAll3DLines(transform, triangleVertices, triangleLineTriangles);
        // Lines from the apex to the four corners: index 1 is bottom-left, 120 bottom-right, 240
        // top-right and 360 top-left.
        triangleLineTriangles.Add(0);
        triangleLineTriangles.Add(1);
        triangleLineTriangles.Add(0);
        triangleLineTriangles.Add(fisheyeDetectionCount);

        triangleLineTriangles.Add(0);
        triangleLineTriangles.Add(fisheyeDetectionCount * 2);
        triangleLineTriangles.Add(0);
        triangleLineTriangles.Add(fisheyeDetectionCount * 3);
        // The surface and outline meshes take the same vertex list, so their indices refer to the
        // same points.
        triangleMesh.SetVertices(triangleVertices);
        triangleMesh.SetIndices(triangleTriangles, MeshTopology.Triangles, 0);
        triangleLineMesh.SetVertices(triangleVertices);
        triangleLineMesh.SetIndices(triangleLineTriangles, MeshTopology.Lines, 0);
        triangleLineMesh.RecalculateBounds();

        triangleMeshMesh.SetVertices(triangleMeshVertices);
        triangleMeshMesh.SetIndices(triangleMeshTriangles, MeshTopology.Lines, 0);
        triangleMeshMesh.RecalculateBounds();
    }

    /// <summary>
    /// Casts one ray per source vector, from this transform's position along that vector converted
    /// to world space. It appends the first hit on layer IIAScene, or the point 1000 units along
    /// the ray if nothing is hit, as a local-space vertex. When triangles is given, each new vertex
    /// gets a fan triangle with vertex 0 and the vertex before it.
    /// </summary>
    private void DrawProjection3DTriangle(Transform transform, Vector3[] sourceVertices,
        float minDistance, List<Vector3> vertices, List<int> triangles)
    {
        // Plane through local (0, 0, minDistance) facing local -z; it is used only when
        // minDistance is positive, to start rays on the plane instead of at the origin.
        Plane plane = new Plane(transform.TransformDirection(Vector3.back),
            transform.TransformPoint(new Vector3(0, 0, minDistance)));
        int startIndex = 0 + 0;
        // New vertex i lands at index endIndex + i + 1. With only the apex present, i = 1 gives
        // the triangle (0, 1, 2). For i = 0, the previous vertex is the last one already in the
        // list, which stitches consecutive edges together.
        int endIndex = vertices.Count - 1;
        Vector3 c3 = Vector3.zero;
        Ray ray = new Ray();
        RaycastHit hit;
        float distance = 0;
        for (int i = 0; i < sourceVertices.Length; i++)
        {
            ray.direction = transform.TransformVector(sourceVertices[i]);
            ray.origin = transform.position;
            // Every call in this class passes 0, so this step is skipped for them.
            if (minDistance > 0)
            {
                if (plane.Raycast(ray, out distance))
                {
                    ray.origin = ray.GetPoint(distance);
                }
            }

            if (Physics.Raycast(ray, out hit, 1000, 1 << LayerMask.NameToLayer("IIAScene")))
            {
                c3 = transform.InverseTransformPoint(hit.point);
            }
            else
            {
                // Unity normalizes Ray.direction, so this point is 1000 world units out, the same
                // as the raycast's maximum distance.
                c3 = transform.InverseTransformPoint(ray.GetPoint(1000));
            }

            vertices.Add(c3);

            // Pass null to collect vertices only, as the grid-line passes do.
            if (triangles != null)
            {
                triangles.Add(0);
                triangles.Add(endIndex + startIndex);
                triangles.Add(endIndex + startIndex + 1);
            }

            startIndex++;
        }
    }

    /// <summary>
    /// Emits line pairs (i, i+1) from index 1 to the last point, forming one open polyline over
    /// every point except index 0.
    /// </summary>
    private void DrawAll3DLines(Transform transform, List<Vector3> points, List<int> triangles)
    {
        for (int i = 1; i < points.Count - 1; i++)
        {
            triangles.Add(i);
            triangles.Add(i + 1);
        }
    }
    /// <summary>
    /// count is the exclusive end index, not a length: pairs run from startIndex to count - 2, so
    /// the last point of the range is joined but the next range is not.
    /// </summary>
    private void Draw3DLines(Transform transform, List<Vector3> points, List<int> triangles, int startIndex, int count)
    {
        for (int i = startIndex; i < count - 1; i++)
        {
            triangles.Add(i);
            triangles.Add(i + 1);
        }
    }
}
