/*
 * Drives a Unity spot light as a projector. Each frame, Update picks an aspect ratio from
 * aspectRatioType, and CalculateProjectiveRatioFishEyes turns the lens shift in
 * translationX/translationY into a spot angle and shader vectors. It then blits projectorImage
 * through the material into the cookie texture that the light projects. About every
 * surfaceInterval seconds, GetProjectionMesh casts rays from the transform along the edges of the
 * image rectangle and of a lens-shift octagon, against the Default physics layer, and rebuilds
 * line, fill and grid meshes from the hit points. Init, called from Start, must run first, because
 * later steps use the material, textures, light and mesh objects it creates.
 */
using System.Collections.Generic;
using UnityEngine;
using LorviZa.Model;
using IndieMarc.TriplanarTerrain;
using RenderHeads.Media.AVProMovieCapture;
/// <summary>
/// 投射比、レンズシフトを使って、動的にレンダリングテクスチャを生成する。
/// </summary>
public class Pro1 : MonoBehaviour
{
    /// <summary>
    /// Read only in Update, which maps it to aspectRatio and to which of the three cube objects is
    /// active; a value matching none of the three cases hides all cubes and keeps the previous
    /// aspectRatio.
    /// </summary>
    public AspectRatioType aspectRatioType;

    /// <summary>投射比</summary>
    public float projectiveRatio = 0.77f;
    /// <summary>ズーム</summary>
    public float zoom = 1f;

    /// <summary>
    /// Lens shift as a fraction. It is fed to DrawCalculation1 as LensShiftH, and in
    /// GetProjectionMesh it moves the image rectangle by projHalfH times this value.
    /// </summary>
    public float translationX = default;
    public float translationY = default;

    // プロジェクタ空間の描画範囲
    int cookieWidth = 1920;
    /// <summary>
    /// The cookie is square because a spot light cookie covers the whole cone; the shader places
    /// the rectangular image inside it.
    /// </summary>
    int cookieHeight = 1920;

    // 画像描画範囲
    int imageWidth = 1920;
    /// <summary>
    /// SetProjectorImage resamples any source texture to this fixed size, so callers need not match
    /// it.
    /// </summary>
    int imageHeight = 1080;

    /// <summary>
    /// Stays 1 until Update sets it from aspectRatioType.
    /// </summary>
    float aspectRatio = 1f;
    /// <summary>
    /// Reference ratio: aspects below it fit the image to the 16:10 height, aspects at or above it
    /// fit to the full width.
    /// </summary>
    float defaultAspect = 16.0f / 10.0f;

    /// <summary>画角</summary>
    public float spotAngle = 45f;

    // 動作データ
    private LensShiftVp[] LensShiftVp = new LensShiftVp[8]; //アスペクト比画角からあるとこまでレンダリングしてlensshiftしたときに見切れ（黒い部分）がないか。（あるなら赤表示）

    /// <summary>領域表示</summary>
    public bool dispTriangle;
    /// <summary>エリア表示</summary>
    public bool dispLine;

    /// <summary>
    /// 0 draws no grid, 1 draws a centre cross, 2 draws a 10x10 grid; GetMeshViewMsg and the index
    /// ranges in GetProjectionMesh assume only these values.
    /// </summary>
    public int meshCount;
    /// <summary>
    /// Any non-zero value, together with a non-zero meshCount, places sphere markers at the grid
    /// points.
    /// </summary>
    public int viewType;
    public bool dispLensShiftArea;
    public TriangleMeshType triangleMeshType;

    /// <summary>描画範囲</summary>
    Vector3[] stum = new Vector3[]
{
        Vector3.zero,
        Vector3.zero,
        Vector3.zero,
        Vector3.zero,
        Vector3.zero
};
    /// <summary>
    /// Seconds that must pass between raycast mesh rebuilds; the cookie itself is still redrawn
    /// every frame.
    /// </summary>
    float surfaceInterval = 0.1f;
    float surfaceTickTime;

    /// <summary>
    /// Steps per projected edge. Each DrawProjection3DTriangle call adds detectionCount + 1
    /// vertices, and every index range below is a multiple of that count (81 here).
    /// </summary>
    int detectionCount = 80;

    /// <summary>
    /// Applied to the renderers only when they are created, so later changes have no effect.
    /// </summary>
    public int sortingOrder = 0;
    // 利用マテリアル
    Material shader;
    // プロジェクタ空間描画テクスチャ
    RenderTexture cookie;
    // プロジェクタ描画画像
    public Shader shader1;
    public Shader shader2;
    public Shader shader3;
    /// <summary>
    /// Copied into projectorImage during Init; when left null, SetProjectorImage substitutes a
    /// generated gradient.
    /// </summary>
    public Texture2D testTexture;
    /// <summary>
    /// Fixed-size copy of the source image that is blitted into the cookie each frame.
    /// </summary>
    Texture2D projectorImage;

    // プロジェクトライト
    Light projector;

    // シェーダ用プロジェクタサイズ
    private Vector4 proParms = new Vector4();

    // シェーダ用プロジェクタ扇状パラメータ（新しくセットする）
    private Vector4 proParmsFls = new Vector4();

    /// <summary>スクリーンの辺を描画する3Dオブジェクト</summary>
    GameObject triangleObj;
    /// <summary>スクリーンのエリアを描画する3Dオブジェクト</summary>
    GameObject triangleLineObj;
    /// <summary>プロジェクタ検知を描画する3Dオブジェクト</summary>
    GameObject triangleMeshObj;
    /// <summary>レンズシフトしたエリアを描画する3Dオブジェクト</summary>
    GameObject triangleLensShiftObj;

    // Mesh
    Mesh triangleMesh;
    Mesh triangleLineMesh;
    Mesh triangleMeshMesh;
    Mesh triangleLensShiftMesh;

    // Material
    Material lensShiftMaterial;
    Material triangleLineMaterial;
    Material triangleMaterial;

    // Vector
    List<Vector3> triangleVertices = new List<Vector3>();
    /// <summary>
    /// These vertex and index lists are cleared and refilled on each rebuild and then handed to the
    /// meshes.
    /// </summary>
    List<int> triangleTriangles = new List<int>();
    List<int> triangleLineTriangles = new List<int>();
    List<Vector3> triangleMeshVertices = new List<Vector3>();
    List<int> triangleMeshTriangles = new List<int>();

    /// <summary>
    /// Cleared only while dispLensShiftArea is on, which is also the only time they are read.
    /// </summary>
    List<Vector3> triangleLensShiftVertices = new List<Vector3>();
    List<int> triangleLensShiftTriangles = new List<int>();

    // 2Dスクリーン
    List<Vector2> stums = new List<Vector2>(4);
    /// <summary>
    /// The octagon corners in 2D; the Vector3 values added here lose their z when converted to
    /// Vector2.
    /// </summary>
    List<Vector2> lensShifts = new List<Vector2>();

    /// <summary>
    /// Local-space points where the grid intersections hit the scene, filled by GetMeshViewMsg.
    /// </summary>
    List<Vector3> meshViewMsgs = new List<Vector3>();

    /// <summary>
    /// Pool of sphere markers that grows on demand and is never shrunk; unused spheres are only
    /// deactivated.
    /// </summary>
    List<GameObject> viewMsgTexts = new List<GameObject>();

    /// <summary>表示の高さブレを防止したい場合 ピクセルずれを防止</summary>
    public float minDistance = 0.0f;

    /// <summary>
    /// Update calls SetActive on all three without null checks, so each must be assigned in the
    /// inspector.
    /// </summary>
    public GameObject cube19_9;
    public GameObject cube19_10;
    public GameObject cube4_3;

    /// <summary>Start</summary>
    void Start()
    {
        // レンズシフト可能範囲を表す八角形の頂点
        LensShiftVp[0] = new LensShiftVp(); LensShiftVp[0].x = -0.5f; LensShiftVp[0].y = 0.94f;
        // These eight entries, starting with index 0 just above, run clockwise around a symmetric
        // octagon. GetProjectionMesh scales x by projHalfH and y by softHalfH to get the allowed
        // lens-shift area.
        LensShiftVp[1] = new LensShiftVp(); LensShiftVp[1].x = 0.5f; LensShiftVp[1].y = 0.94f;
        LensShiftVp[2] = new LensShiftVp(); LensShiftVp[2].x = 0.65f; LensShiftVp[2].y = 0.62f;
                                                                                              
        LensShiftVp[3] = new LensShiftVp(); LensShiftVp[3].x = 0.65f; LensShiftVp[3].y = -0.62f;
        LensShiftVp[4] = new LensShiftVp(); LensShiftVp[4].x = 0.5f; LensShiftVp[4].y = -0.94f;
        LensShiftVp[5] = new LensShiftVp(); LensShiftVp[5].x = -0.5f; LensShiftVp[5].y = -0.94f;
                                                                                               
        LensShiftVp[6] = new LensShiftVp(); LensShiftVp[6].x = -0.65f; LensShiftVp[6].y = -0.62f;
        LensShiftVp[7] = new LensShiftVp(); LensShiftVp[7].x = -0.65f; LensShiftVp[7].y = 0.62f;

        // Runs only after the octagon is filled, because GetProjectionMesh reads every entry.
        Init();
    }

    void Update()
    {
        // Each branch also enables exactly one marker cube matching the chosen ratio.
        if (aspectRatioType == AspectRatioType.A16_10)
        {
            aspectRatio = 16.0f / 10.0f;
            cube19_9.SetActive(false);
            cube19_10.SetActive(true);
            cube4_3.SetActive(false);
        }
        else if (aspectRatioType == AspectRatioType.A16_9)
        {
            aspectRatio = 16.0f / 9.0f;
            cube19_9.SetActive(true);
            cube19_10.SetActive(false);
            cube4_3.SetActive(false);
        }
        else if (aspectRatioType == AspectRatioType.A4_3)
        {
            aspectRatio = 4.0f / 3.0f;
            cube19_9.SetActive(false);
            cube19_10.SetActive(false);
            cube4_3.SetActive(true);
        }
        else
        {
            cube19_9.SetActive(false);
            cube19_10.SetActive(false);
            cube4_3.SetActive(false);
        }
        // Runs after aspectRatio is set, so the same frame's rectangle uses the new ratio.
        UpdateTextureImage();
    }

    public void Init()
    {
        // Order matters: SetProjectorImage reads projectorImage, which CreateCookie makes.
        // CreateProjector assigns the cookie to the light. CreateTriangleMeshs reuses the material
        // that CreateTriangleLines builds.
        CreateMaterial();
        CreateCookie();
        CreateProjector();
        SetProjectorImage(testTexture);
        CreateTriangles();
        CreateTriangleLines();
        CreateTriangleMeshs();
        CreateTriangleLensShifts();
    }

    public void UpdateTextureImage()
    {
        // Skips all work until Init has created the image, cookie and material.
        if (projectorImage && cookie && shader)
        {
            // Called before the throttle, so the spot angle and cookie follow lens-shift changes
            // every frame.
            CalculateProjectiveRatioFishEyes();

            // At a steady 60 fps, six frames add up to about 0.1 s and the seventh passes the
            // limit, so the raycast rebuild runs roughly every seventh frame.
            surfaceTickTime += Time.deltaTime;
            if (surfaceTickTime <= surfaceInterval)
            {
                return;
            }
            surfaceTickTime = 0f;

            GetProjectionMesh(transform, minDistance);
        }
    }

    /// <summary>テクスチャの更新</summary>
    public void SetProjectorImage(Texture2D texture)
    {
        // A null texture is replaced with a 32x32 gradient, red rising along x and green along y,
        // so the projection stays visible.
        if (!texture)
        {
            texture = new Texture2D(32, 32);
            for (int x = 0; x < texture.width; x++)
            {
                for (int y = 0; y < texture.height; y++)
                {
                    texture.SetPixel(x, y, new Color(x / 32.0f, y / 32.0f, 0));
                }
            }
            texture.Apply();
        }

        // Blitting through a temporary render texture scales a source of any size or format to
        // projectorImage's resolution. ReadPixels then copies it back, and the previously active
        // render texture is restored afterwards.
        var prev = RenderTexture.active;
        var rt = RenderTexture.GetTemporary(projectorImage.width, projectorImage.height);
        Graphics.Blit(texture, rt);
        RenderTexture.active = rt;
        projectorImage.ReadPixels(new Rect(0, 0, projectorImage.width, projectorImage.height), 0, 0);
        projectorImage.Apply();
        RenderTexture.active = prev;
        RenderTexture.ReleaseTemporary(rt);
    }

    /// <summary>プロジェクタのスクリーンを囲む線の描画クラスを作成する。</summary>
    void CreateTriangleLines()
    {
        // Unlit line material shared by the outline and grid objects. The negative offset values
        // pull the lines toward the camera so they draw over the surfaces they lie on.
        triangleLineMaterial = new Material(Shader.Find("Unlit/LineBillboard2"));
        triangleLineMaterial.SetFloat("_Scale", 1f);
        triangleLineMaterial.SetInt("_HandleZTest", (int)UnityEngine.Rendering.CompareFunction.Less);
        triangleLineMaterial.SetFloat("_Offfactor", -11f);
        triangleLineMaterial.SetFloat("_Offunits", -1f);
        triangleLineObj = new GameObject("Surface_Triangle");
        triangleLineMesh = new Mesh();

        triangleLineObj.layer = LayerMask.NameToLayer("IIASurfaceLayer");
        triangleLineObj.transform.SetParent(transform);
        triangleLineObj.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);

        var meshFilter = triangleLineObj.AddComponent<MeshFilter>();
        var meshRenderer = triangleLineObj.AddComponent<MeshRenderer>();

        meshRenderer.sortingOrder = sortingOrder;
        meshRenderer.receiveShadows = false;
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        meshRenderer.material = triangleLineMaterial;
        meshFilter.sharedMesh = triangleLineMesh;

        // The same colour is set again in CreateTriangleMeshs and GetProjectionMesh, because this
        // material is shared.
        triangleLineMaterial.color = new Color(0, 1.0f, 0.5723f);

    }

    /// <summary>プロジェクタのスクリーンエリアに射影した線の描画クラスを作成する。</summary>
    void CreateTriangleMeshs()
    {
        triangleMeshObj = new GameObject("Surface_Triangle");
        triangleMeshMesh = new Mesh();

        triangleMeshObj.layer = LayerMask.NameToLayer("IIASurfaceLayer");
        triangleMeshObj.transform.SetParent(transform);
        triangleMeshObj.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);

        var meshFilter = triangleMeshObj.AddComponent<MeshFilter>();
        var meshRenderer = triangleMeshObj.AddComponent<MeshRenderer>();

        meshRenderer.sortingOrder = sortingOrder;
        meshRenderer.receiveShadows = false;
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        // Shares the outline material, so a colour change on one applies to both meshes.
        meshRenderer.material = triangleLineMaterial;
        meshFilter.sharedMesh = triangleMeshMesh;
        triangleLineMaterial.color = new Color(0, 1.0f, 0.5723f);

    }

    /// <summary>プロジェクタのスクリーンエリアを塗りつぶす描画クラスを作成する。</summary>
    void CreateTriangles()
    {
        // Fill material for the fan of triangles from the apex to the projected outline.
        triangleMaterial = new Material(Shader.Find("Battlehub/RTHandles/Models/AxisShader"));
        triangleObj = new GameObject("Surface_Triangle");
        triangleMesh = new Mesh();

        triangleObj.layer = LayerMask.NameToLayer("IIASurfaceLayer");
        triangleObj.transform.SetParent(transform);
        triangleObj.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);

        var meshFilter = triangleObj.AddComponent<MeshFilter>();
        var meshRenderer = triangleObj.AddComponent<MeshRenderer>();

        meshRenderer.receiveShadows = false;
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        meshRenderer.material = triangleMaterial;
        meshFilter.sharedMesh = triangleMesh;
        // Depth writes off and culling off, so the translucent fill shows from both sides without
        // hiding what lies behind it.
        triangleMaterial.SetFloat("_ZWrite", 0f);
        triangleMaterial.SetInt("_Cull", 0);
        var color = new Color32(86, 86, 180, 190);
        triangleMaterial.color = color;
    }

    /// <summary>レンズシフトしたときに領域表示をする上で表示するエリアを塗りつぶす描画クラスを作成する。</summary>
    void CreateTriangleLensShifts()
    {
        lensShiftMaterial = new Material(Shader.Find("Unlit/LineBillboard2"));
        lensShiftMaterial.SetFloat("_Scale", 1f);
        lensShiftMaterial.SetInt("_HandleZTest", (int)UnityEngine.Rendering.CompareFunction.Less);

        triangleLensShiftObj = new GameObject("Surface_Triangle");
        triangleLensShiftMesh = new Mesh();

        triangleLensShiftObj.layer = LayerMask.NameToLayer("IIASurfaceLayer");
        triangleLensShiftObj.transform.SetParent(transform);
        triangleLensShiftObj.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);

        var meshFilter = triangleLensShiftObj.AddComponent<MeshFilter>();
        var meshRenderer = triangleLensShiftObj.AddComponent<MeshRenderer>();

        meshRenderer.sortingOrder = sortingOrder;
        meshRenderer.receiveShadows = false;
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        meshRenderer.material = lensShiftMaterial;
        meshFilter.sharedMesh = triangleLensShiftMesh;
        lensShiftMaterial.color = new Color(0, 1.0f, 0.5723f);

    }

    // 利用マテリアルを生成する
    void CreateMaterial()
    {
        shader = new Material(Shader.Find("Projector/Projector0"));
    }

    // プロジェクタ空間描画テクスチャを生成する
    void CreateCookie()
    {
        // Clamp wrapping keeps the image edge from repeating across the cone.
        cookie = new RenderTexture(cookieWidth, cookieHeight, 0, RenderTextureFormat.ARGB32);
        cookie.wrapMode = TextureWrapMode.Clamp;
        cookie.useMipMap = false;
        cookie.filterMode = FilterMode.Bilinear;
        cookie.format = RenderTextureFormat.ARGB32;
        // Direct3D 11 gets a BGRA32 image and other devices get RGBA32; both are 32-bit textures
        // that ReadPixels in SetProjectorImage writes into.
        if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Direct3D11)
        {
            projectorImage = new Texture2D(imageWidth, imageHeight, TextureFormat.BGRA32, false);
        }
        else
        {
            projectorImage = new Texture2D(imageWidth, imageHeight, TextureFormat.RGBA32, false);
        }
        projectorImage.filterMode = FilterMode.Bilinear;
        projectorImage.Apply();
    }

    // プロジェクタを生成する
    void CreateProjector()
    {
        // The light is a child placed at the transform's origin with no rotation, so it shines
        // along local +z, the same axis the mesh rays use.
        var go = new GameObject("component");
        projector = go.AddComponent<Light>();
        projector.type = UnityEngine.LightType.Spot;
        projector.intensity = 20;
        projector.range = 100;
        projector.cookie = cookie;
        projector.shadows = LightShadows.Soft;
        projector.renderMode = LightRenderMode.ForcePixel;

        // Setting parent first and then local values pins the light to the projector origin.
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
    }

    // 投射比から投射の幅と高さを算出する。
    void CalculateProjectiveRatio()
    {
        // Worked example with projectiveRatio 0.77 and 16:9: projHalfH = 1/0.77 ≈ 1.299 and
        // softHalfH ≈ 0.812. Because 16:9 ≥ 16:10, softW = 1.299 and softH ≈ 0.730.
        if (projectiveRatio > 0)
        {
            float w = 1f;
            float projHalfH = w / projectiveRatio;
            float softHalfH = projHalfH / defaultAspect;

            float softW = 0f;
            float softH = 0f;
            if (aspectRatio < defaultAspect)
            {
                // For an aspect narrower than 16:10, such as 4:3, the height is held at the 16:10
                // height (≈0.812) and the width shrinks to ≈1.082.
                softH = w / projectiveRatio / defaultAspect;
                softW = softH * aspectRatio;
            }
            else
            {
                softW = w / projectiveRatio;
                softH = softW / aspectRatio;
            }

            float proW = projHalfH * translationX;
            float proH = softHalfH * translationY;

            proW = -softW * 0.5f + proW;
            proH = softH * 0.5f + proH;

            // The cone must cover the image edge plus the shift; the larger half-extent, doubled,
            // becomes the square cookie width.
            float canvasMoveMaxX = softW * 0.5f + Mathf.Abs(projHalfH * translationX);
            float canvasMoveMaxY = softH * 0.5f + Mathf.Abs(softHalfH * translationY);

            float width = Mathf.Max(canvasMoveMaxX, canvasMoveMaxY) * 2f;

            // 画角
            spotAngle = Mathf.Atan(width * 0.70710678f) * 2f * Mathf.Rad2Deg;
            // 0.70710678 is 1/√2. With width 1.299 at no shift, atan(0.918) ≈ 42.6°, giving a full
            // angle of about 85°.
            projector.innerSpotAngle = projector.spotAngle = spotAngle;

            // With no shift, y = width/softW = 1, so the image fills the cookie horizontally.
            proParms.x = aspectRatio;
            proParms.y = width / softW;
            proParms.z = -translationX * (1f + (projHalfH - softW) / softW);
            proParms.w = -translationY * (1f + (softHalfH - softH) / softH);

            shader.SetVector("_ProParms", proParms);
            Graphics.Blit(projectorImage, cookie, shader);
        }
    }

    /// <summary>スクリーン上の射影点を算出をする。</summary>
    public static Vector3 DrawCalculation1(CalcData data, float cHReso, float cVReso)
    {
        PanelSize panelSize = data.PanelSize;
        float panelD = data.D;
        float panelF = data.f;
        float lensShiftV = data.LensShiftV;
        float lensShiftH = data.LensShiftH;

        int calcGridResolutionH = data.CalcGridResolutionH;
        int calcGridResolutionV = data.CalcGridResolutionV;

        Vector3 vec = Vector3.zero;

        // Grid cell cH = 0 maps to x = −0.5·Width and cH = res−1 maps to +0.5·Width; cV maps
        // likewise to y from −0.5 to +0.5 of Height. The lens shifts move both.
        float cV = cVReso;
        float cH = cHReso;

        //射影位置を求める

        //テクスチャの座標
        float x = (-0.5f + cH / (calcGridResolutionH - 1) + lensShiftH) * panelSize.Width;
        float y = (0.5f - (calcGridResolutionV - 1 - cV) / (calcGridResolutionV - 1) - lensShiftV) * panelSize.Height;//上下反転

        //180度を超えた時の距離補正
        float Rr = Mathf.Sqrt(x * x + y * y) / panelF;
        // img is −1 while the radius angle Rr is below π/2 and +1 beyond it; it flips the sign of
        // the tangent and sets vec.z.
        int img = (Rr > Mathf.PI / 2f) ? 1 : -1;
        float L = Mathf.Tan(Rr) * img;

        // Guards the centre point, where the direction is undefined.
        float rad = (0f == x && 0f == y) ? 0f : Mathf.Atan2(x, y);

        // Since sin(atan2(x,y)) = x/r and cos = y/r, for Rr < π/2 this gives vec.x = (x/r)·tan(Rr)
        // and vec.y = −(y/r)·tan(Rr), which flips the vertical.
        vec.x = (-1 * Mathf.Sin(rad) * L);
        vec.y = (Mathf.Cos(rad) * L);
        // The two steps cancel panelD, leaving vec.z = −img: 1 inside 90° and −1 beyond.
        vec.z = (panelD - img);
        vec.z = vec.z - panelD;
        return vec;
    }

    /// <summary>レンズシフトできる（投射比ではなく）範囲を求める</summary>
    private void CalculateProjectiveRatioFishEyes()
    {
        if (projectiveRatio > 0)
        {
            // With w/h equal to aspect, panel width stays 20.736 and height 12.960; f = 9 sets the
            // fisheye scale.
            float aspect = 16.0f / 10.0f;
            float w = 16;
            float h = 10;
            float projRatio = w / h;//16.0f / 10.0f;
            PanelSize panelSize = new PanelSize();
            panelSize.Diagonal = 24.4529f;
            panelSize.Width = 20.736f * projRatio / aspect;
            panelSize.Height = 12.960f;

            CalcData calcData = new CalcData();
            calcData.CalcGridResolutionH = 120;
            calcData.CalcGridResolutionV = 120;
            calcData.LensShiftH = translationX;
            calcData.LensShiftV = translationY;
            calcData.F = 2.5f;
            calcData.f = 9f;//45度
            calcData.D = 17.53f;

            calcData.PanelSize = panelSize;

            //射影位置を求める
            Vector3 vecTL = DrawCalculation1(calcData, 0, 0);
            // The four calls sample the four panel corners on a 120x120 grid.
            Vector3 vecLT = DrawCalculation1(calcData, 0, calcData.CalcGridResolutionV - 1);
            Vector3 vecTR = DrawCalculation1(calcData, calcData.CalcGridResolutionH - 1, 0);
            Vector3 vecRT = DrawCalculation1(calcData, calcData.CalcGridResolutionH - 1, calcData.CalcGridResolutionV - 1);

            // Example with no shift: corner (−10.368, −6.48) has radius 12.226, so Rr ≈ 1.358 rad
            // and tan ≈ 4.64. That projects to about (−3.93, 2.46); here x and y take the largest
            // magnitudes over all four corners.
            float x = Mathf.Max(Mathf.Max(Mathf.Abs(vecTL.x), Mathf.Abs(vecLT.x)), Mathf.Max(Mathf.Abs(vecTR.x), Mathf.Abs(vecRT.x)));
            float y = Mathf.Max(Mathf.Max(Mathf.Abs(vecTL.y), Mathf.Abs(vecLT.y)), Mathf.Max(Mathf.Abs(vecTR.y), Mathf.Abs(vecRT.y)));


            float canvasW = Mathf.Abs(x * 2);
            float canvasH = Mathf.Abs(y * 2);
            float width = canvasW;
            float r = width * 0.5f;
            // canvasH * 0.5 equals y itself, so ro = √(x² + y²); in the example ro ≈ 4.64.
            float halfH = canvasH * 0.5f;//左右の縦方向は半分にする。
            float ro = Mathf.Sqrt(r * r + halfH * halfH);
            zoom = ro;
            // 画角
            spotAngle = Mathf.Atan(ro) * 2f * Mathf.Rad2Deg;
            // atan(ro) recovers the corner angle: about 77.8°, for a full spot angle of about
            // 155.7°.
            projector.innerSpotAngle = projector.spotAngle = spotAngle;

            // x = f/Height (≈0.694) and y = twice ro (≈9.27); these set the fisheye mapping the
            // shader uses to place the image in the cookie.
            proParmsFls.x = calcData.f * (1.0f / panelSize.Height);
            proParmsFls.y = ro * 2.0f;
            proParmsFls.w = 1;

            // Only the aspect and the negated shifts are written here; proParms.y keeps its
            // previous value.
            proParms.x = w / h;
            proParms.z = -translationX;
            proParms.w = -translationY;

            shader.SetVector("_ProParms", proParms);
            shader.SetVector("_ProParmsFls", proParmsFls);

            // Redraws the cookie every call using the vectors set just above.
            Graphics.Blit(projectorImage, cookie, shader);
        }
    }

    /// <summary>レンダリングしたカメラ処理でプロジェクトの座標を記録</summary>
    void GetProjectionMesh(Transform transform, float minDistance)
    {
        // The rectangle is built on the plane z = 10 in local space; only directions matter, since
        // each point becomes a ray.
        float width = 10.0f;
        float projHalfH = width / projectiveRatio;
        float softHalfH = projHalfH / defaultAspect;

        float softW = 0f;
        float softH = 0f;
        // Same fitting rule as CalculateProjectiveRatio, scaled by 10: at 0.77 and 16:9, softW ≈
        // 12.99 and softH ≈ 7.31.
        if (aspectRatio < defaultAspect)
        {
            softH = width / projectiveRatio / defaultAspect;
            softW = softH * aspectRatio;
        }
        else
        {
            softW = width / projectiveRatio;
            softH = softW / aspectRatio;
        }

        // The horizontal shift scales by projHalfH and the vertical by softHalfH, matching how the
        // octagon is scaled below.
        float proW = projHalfH * translationX;
        float proH = softHalfH * translationY;

        proW = -softW * 0.5f + proW;
        proH = softH * 0.5f + proH;

        // stum[0..3] are top-left, top-right, bottom-right and bottom-left; with no shift,
        // top-left is about (−6.49, 3.65, 10).
        stum[0].x = proW;
        stum[0].y = proH;
        stum[0].z = width;

        stum[1].x = proW + softW;
        stum[1].y = proH;
        stum[1].z = width;

        stum[2].x = proW + softW;
        stum[2].y = proH - softH;
        stum[2].z = width;

        stum[3].x = proW;
        stum[3].y = proH - softH;
        stum[3].z = width;
        // stum[4] is the apex at the origin.
        stum[4].x = 0;
        stum[4].y = 0;
        stum[4].z = 0;

        // The 2D corners tested against the octagon below.
        stums.Clear();
        stums.Add(stum[0]);
        stums.Add(stum[1]);
        stums.Add(stum[2]);
        stums.Add(stum[3]);

        // The lens-shift lists are excluded here; they are cleared in their own branch.
        triangleVertices.Clear();
        triangleTriangles.Clear();
        triangleLineTriangles.Clear();
        triangleMeshVertices.Clear();
        triangleMeshTriangles.Clear();

        // Index 0 is the apex, so the fan triangles in DrawProjection3DTriangle all share it. The
        // four edges then fill indices 1–81, 82–162, 163–243 and 244–324.
        if (dispLine || meshCount != 0 || dispTriangle)
        {
            // Added before any edge so the first call's count (Count − 1) is 0.
            triangleVertices.Add(Vector3.zero);

            DrawProjection3DTriangle(transform, stum[0], stum[1], minDistance, triangleVertices, triangleTriangles);
            DrawProjection3DTriangle(transform, stum[1], stum[2], minDistance, triangleVertices, triangleTriangles);
            DrawProjection3DTriangle(transform, stum[2], stum[3], minDistance, triangleVertices, triangleTriangles);
            DrawProjection3DTriangle(transform, stum[3], stum[0], minDistance, triangleVertices, triangleTriangles);
        }
        // The outline is built whenever the grid is shown, even with dispLine off.
        if (dispLine || meshCount != 0)
        {
            DrawAll3DLines(transform, triangleVertices, triangleLineTriangles);
        }
        if (dispLine)
        {

            // Pairs from the apex to the four corners. Index 1 is stum[0], and 81, 162 and 243 are
            // the last samples of edges 0–2, which land on stum[1], stum[2] and stum[3].
            triangleLineTriangles.Add(0);
            triangleLineTriangles.Add(1);
            triangleLineTriangles.Add(0);
            triangleLineTriangles.Add(detectionCount + 1);
            triangleLineTriangles.Add(0);
            triangleLineTriangles.Add((detectionCount + 1) * 2);
            triangleLineTriangles.Add(0);
            triangleLineTriangles.Add((detectionCount + 1) * 3);
        }

        // Grid lines go into their own vertex list with no triangles. Each projected line occupies
        // the next 81 indices, and Draw3DLines joins consecutive samples within that range.
        if (meshCount != 0)
        {
            if (meshCount == 1)
            {
                // "up" and "down" are the midpoints of the right and left edges, and "left" and
                // "right" are the midpoints of the top and bottom edges, so together they draw a
                // centre cross.
                Vector3 up = (stum[1] + (stum[2] - stum[1]) * 0.5f);
                Vector3 down = (stum[0] + (stum[3] - stum[0]) * 0.5f);
                Vector3 left = (stum[0] + (stum[1] - stum[0]) * 0.5f);
                Vector3 right = (stum[3] + (stum[2] - stum[3]) * 0.5f);

                DrawProjection3DTriangle(transform, up, down, minDistance, triangleMeshVertices, null);
                DrawProjection3DTriangle(transform, left, right, minDistance, triangleMeshVertices, null);

                // Count/2 = 81 splits the vertices between the two lines.
                Draw3DLines(transform, triangleMeshVertices, triangleMeshTriangles, 0, triangleMeshVertices.Count / 2);
                Draw3DLines(transform, triangleMeshVertices, triangleMeshTriangles, triangleMeshVertices.Count / 2, triangleMeshVertices.Count);
            }
            else if (meshCount == 2)
            {
                // Nine interior lines at tenths along the left and right edges; line i−1 occupies
                // indices 81·(i−1) to 81·i−1.
                for (int i = 1; i < 10; i++)
                {

                    Vector3 up = (stum[1] + (stum[2] - stum[1]) / 10.0f * i);
                    Vector3 down = (stum[0] + (stum[3] - stum[0]) / 10.0f * i);
                    DrawProjection3DTriangle(transform, up, down, minDistance, triangleMeshVertices, null);
                    Draw3DLines(transform, triangleMeshVertices, triangleMeshTriangles, (detectionCount + 1) * (i - 1), (detectionCount + 1) * i);
                }
                for (int i = 10; i < 21; i++)
                {
                    Vector3 left = (stum[0] + (stum[1] - stum[0]) / 10.0f * (i - 10));
                    Vector3 right = (stum[3] + (stum[2] - stum[3]) / 10.0f * (i - 10));
                    DrawProjection3DTriangle(transform, left, right, minDistance, triangleMeshVertices, null);
                    Draw3DLines(transform, triangleMeshVertices, triangleMeshTriangles, (detectionCount + 1) * (i - 1), (detectionCount + 1) * i);
                }
            }
        }
        if (dispLensShiftArea)
        {
            // Edge i of the octagon uses indices 81·i to 81·(i+1). The last pass also adds the
            // closing edge from vertex 7 back to vertex 0.
            if (LensShiftVp != null && LensShiftVp.Length != 0)
            {
                triangleLensShiftVertices.Clear();
                triangleLensShiftTriangles.Clear();
                lensShifts.Clear();
                for (int i = 0; i < LensShiftVp.Length - 1; i++)
                {
                    // With 0.77, vertex 0 becomes (−0.5·12.99, 0.94·8.12) ≈ (−6.49, 7.63) on the z
                    // = 10 plane.
                    Vector3 vec1 = new(projHalfH * LensShiftVp[i].x, softHalfH * LensShiftVp[i].y, width);
                    Vector3 vec2 = new(projHalfH * LensShiftVp[i + 1].x, softHalfH * LensShiftVp[i + 1].y, width);
                    lensShifts.Add(vec1);
                    DrawProjection3DTriangle(transform, vec1, vec2, minDistance, triangleLensShiftVertices, null);
                    Draw3DLines(transform, triangleLensShiftVertices, triangleLensShiftTriangles, (detectionCount + 1) * i, (detectionCount + 1) * (i + 1));
                    // Adds the final vertex to lensShifts, so it holds all eight corners in order.
                    if (i == LensShiftVp.Length - 2)
                    {
                        lensShifts.Add(vec2);
                        Vector3 vec3 = new(projHalfH * LensShiftVp[LensShiftVp.Length - 1].x, softHalfH * LensShiftVp[LensShiftVp.Length - 1].y, width);
                        Vector3 vec4 = new(projHalfH * LensShiftVp[0].x, softHalfH * LensShiftVp[0].y, width);
                        DrawProjection3DTriangle(transform, vec3, vec4, minDistance, triangleLensShiftVertices, null);
                        Draw3DLines(transform, triangleLensShiftVertices, triangleLensShiftTriangles, (detectionCount + 1) * (i + 1), (detectionCount + 1) * (i + 2));

                    }
                }
                // Green when all four image corners lie in or on the octagon. Example:
                // translationX = 0.5 moves the right corners to x ≈ 12.99, past the octagon's
                // widest point of ≈8.44, so the area turns red.
                if (IsPolygonInsidePolygon(lensShifts, stums))
                {
                    lensShiftMaterial.color = new Color(0, 1.0f, 0.5723f);
                }
                else
                {
                    lensShiftMaterial.color = Color.red;
                }
            }
        }
        // The fill's index buffer is set only while it is empty. The fan layout depends only on
        // detectionCount and stays at 325 vertices, so later rebuilds only replace the positions.
        triangleObj.SetActive(dispTriangle);
        if (dispTriangle)
        {
            triangleMesh.SetVertices(triangleVertices);
        }
        // Vertices are assigned before the first triangle array so its indices refer to existing
        // vertices.
        if (triangleMesh.triangles.Length == 0 && dispTriangle)
        {
            triangleMesh.triangles = triangleTriangles.ToArray();
        }
        // Line meshes get fresh vertices and indices on every rebuild, since their index count
        // varies with dispLine and meshCount.
        triangleLineObj.SetActive(dispLine || meshCount != 0);
        if (dispLine || meshCount != 0)
        {
            triangleLineMesh.SetVertices(triangleVertices);
            triangleLineMesh.SetIndices(triangleLineTriangles, MeshTopology.Lines, 0, true);// メッシュを描画するのに必要なインデックスバッファを設定します。
            triangleLineMesh.RecalculateBounds();
        }
        triangleMeshObj.SetActive(meshCount != 0);
        if (meshCount != 0)
        {
            triangleMeshMesh.SetVertices(triangleMeshVertices);
            triangleMeshMesh.SetIndices(triangleMeshTriangles, MeshTopology.Lines, 0, true);// メッシュを描画するのに必要なインデックスバッファを設定します。
            triangleMeshMesh.RecalculateBounds();
        }
        // The active state of each object follows the same flags that chose which lists were
        // filled.
        triangleLensShiftObj.SetActive(dispLensShiftArea && LensShiftVp != null && LensShiftVp.Length != 0);
        if (dispLensShiftArea)
        {
            if (LensShiftVp != null && LensShiftVp.Length != 0)
            {
                triangleLensShiftMesh.SetVertices(triangleLensShiftVertices);
                triangleLensShiftMesh.SetIndices(triangleLensShiftTriangles, MeshTopology.Lines, 0, true);// メッシュを描画するのに必要なインデックスバッファを設定します。
                triangleLensShiftMesh.RecalculateBounds();
            }
        }

        // All markers are hidden first; only the ones needed this rebuild are reactivated.
        viewMsgTexts.ForEach(item =>
        {
            item.SetActive(false);
        });
        // Markers appear only when a grid is shown and viewType is non-zero.
        if (meshCount != 0 && viewType != 0)
        {
            GetMeshViewMsg(minDistance);
            for (int i = 0; i < meshViewMsgs.Count; i++)
            {
                if (i >= viewMsgTexts.Count)
                {
                    // New spheres are created lazily when more points are needed than the pool
                    // holds.
                    viewMsgTexts.Add(GameObject.CreatePrimitive(PrimitiveType.Sphere));
                    // Removing the collider keeps later raycasts on the Default layer from hitting
                    // the markers.
                    GameObject.Destroy(viewMsgTexts[i].GetComponent<Collider>());
                    viewMsgTexts[i].transform.SetParent(transform);
                    viewMsgTexts[i].transform.localScale = Vector3.one * 0.1f;
                }
                // Positions are local because the spheres are children of this transform.
                viewMsgTexts[i].transform.localPosition = meshViewMsgs[i];
                viewMsgTexts[i].SetActive(true);
            }
        }
    }

    /// <summary>メッシュの格子点が射影される位置を求める</summary>
    void GetMeshViewMsg(float minDistance)
    {
        // Must stay in step with GetProjectionMesh, which calls this only for meshCount 1 or 2.
        if (meshCount == 0)
        {
            return;
        }
        meshViewMsgs.Clear();
        // Plane at local z = minDistance; rays start where they cross it, so nearby geometry is
        // skipped.
        Plane plane = new Plane(transform.TransformDirection(Vector3.back), transform.TransformPoint(new Vector3(0, 0, minDistance)));
        float distance = 0f;
        int row = 0;
        Ray ray = new Ray();
        if (meshCount == 1)
        {
            row = 2;
        }
        else if (meshCount == 2)
        {
            row = 10;
        }
        // The step is a diagonal fraction of the rectangle, and the loops apply its x and y parts
        // separately. This gives (row+1)² points: 9 for meshCount 1 and 121 for meshCount 2.
        Vector3 row_vector = (stum[2] - stum[0]) / row;
        for (int i = 0; i <= row; i++)
        {
            for (int j = 0; j <= row; j++)
            {
                // The rectangle point is used as a local direction from the origin, not as a
                // position.
                ray.direction =
                    transform.TransformVector(new Vector3(stum[0].x + row_vector.x * i, stum[0].y + row_vector.y * j, stum[0].z));
                ray.origin = transform.position;
                // A zero minDistance keeps the ray at the transform position.
                if (minDistance > 0)
                {
                    if (plane.Raycast(ray, out distance))
                    {
                        ray.origin = ray.GetPoint(distance);
                    }
                }
                RaycastHit hit;
                // A miss within 1000 units falls back to the point 1000 units along the ray, so
                // every grid point gets a position.
                if (Physics.Raycast(ray, out hit, 1000, 1 << LayerMask.NameToLayer("Default")))
                {
                    meshViewMsgs.Add(transform.InverseTransformPoint(hit.point));
                }
                else
                {
                    meshViewMsgs.Add(transform.InverseTransformPoint(ray.GetPoint(1000f)));
                }
            }
        }

    }

    /// <summary>描画（光学系）の三角形をパネルの2dスクリーンに射影変換した際の表示面を求める</summary>
    void DrawProjection3DTriangle(Transform transform, Vector3 p1, Vector3 p2, float minDistance, List<Vector3> vertices, List<int> triangles)
    {
        // Samples the segment p1→p2 on the z = 10 plane in detectionCount equal steps, turns each
        // sample into a ray from the transform, and records where it hits the scene.
        float pos = 0f;
        float distance = 0f;
        int n = 0;
        // count is the index of the last existing vertex, so the first new sample joins straight
        // onto it.
        int count = vertices.Count - 1;
        Vector3 direction = p2 - p1;
        Vector3 location = Vector3.zero;
        Plane plane = new Plane(transform.TransformDirection(Vector3.back), transform.TransformPoint(new Vector3(0, 0, minDistance)));
        Ray ray = new Ray();
        // pos is computed from n and clamped, and the loop ends once pos reaches 1. With 80 steps,
        // this adds 81 samples with both endpoints included; n = 40 gives the midpoint.
        while (pos < 1.0f)
        {
            pos = (float)n / detectionCount;
            pos = pos > 1.0f ? 1.0f : pos;
            location = p1 + direction * pos;

            // TransformVector applies rotation and scale, and Ray normalises the direction, so
            // GetPoint(1000) below is 1000 world units away.
            ray.direction = transform.TransformVector(location);
            ray.origin = transform.position;
            // When minDistance is positive and the ray reaches the near plane, the origin moves
            // onto that plane.
            if (minDistance > 0)
            {
                if (plane.Raycast(ray, out distance))
                {
                    ray.origin = ray.GetPoint(distance);
                }
            }
            RaycastHit hit;
            // Only the Default layer is hit, within 1000 units; a miss uses the far point instead.
            if (Physics.Raycast(ray, out hit, 1000, 1 << LayerMask.NameToLayer("Default")))
            {
                location = transform.InverseTransformPoint(hit.point);
            }
            else
            {
                location = transform.InverseTransformPoint(ray.GetPoint(1000f));
            }
            vertices.Add(location);
            // Passing null stores points only, as the line and grid callers do. Otherwise each
            // sample adds a fan triangle (0, count+n, count+n+1), whose first one is degenerate.
            if (triangles != null)
            {
                triangles.Add(0);
                triangles.Add(count + n);
                triangles.Add(count + n + 1);
            }
            n++;
        }
    }

    /// <summary>描画する三角形の線を得るためのデータを作成</summary>
    void DrawAll3DLines(Transform transform, List<Vector3> points, List<int> triangles)
    {
        // Joins every consecutive pair from index 1 on, so the apex is never linked. The seams
        // between edges join two copies of the same corner.
        for (int i = 1; i < points.Count - 1; i++)
        {
            triangles.Add(i);
            triangles.Add(i + 1);
        }
    }

    void Draw3DLines(Transform transform, List<Vector3> points, List<int> triangles, int startIndex, int count)
    {
        // Adds a segment (i, i+1) for each i from startIndex up to count−2, so the range end is
        // exclusive: 0 to 81 links vertices 0 through 80.
        for (int i = startIndex; i < count - 1; i++)
        {
            triangles.Add(i);
            triangles.Add(i + 1);
        }
    }

    void Draw3DLine(Transform transform, Vector3 p1, Vector3 p2, float minDistance, List<Vector3> vertices, List<int> triangles)
    {
        // Same sampling as DrawProjection3DTriangle but with 50 steps (51 samples), and it always
        // adds fan triangles, so triangles must not be null.
        float allCount = 50.0f;
        float pos = 0f;
        float distance = 0f;
        int n = 0;
        int count = vertices.Count - 1;
        Vector3 direction = p2 - p1;
        Vector3 location = Vector3.zero;
        Plane plane = new Plane(transform.TransformDirection(Vector3.back), transform.TransformPoint(new Vector3(0, 0, minDistance)));
        Ray ray = new Ray();
        // Unlike the other sampler, the origin is set once before the loop rather than for each
        // sample.
        ray.origin = transform.TransformPoint(Vector3.zero);
        while (pos < 1.0f)
        {
            pos = n / allCount;
            pos = pos > 1.0f ? 1.0f : pos;
            location = p1 + direction * pos;

            ray.direction = transform.TransformVector(location);
            if (minDistance > 0)
            {
                if (plane.Raycast(ray, out distance))
                {
                    ray.origin = ray.GetPoint(distance);
                }
            }
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 1000, 1 << LayerMask.NameToLayer("Default")))
            {
                location = transform.InverseTransformPoint(hit.point);
            }
            else
            {
                location = transform.InverseTransformPoint(ray.GetPoint(1000f));
            }
            vertices.Add(location);
            triangles.Add(0);
            triangles.Add(count + n);
            triangles.Add(count + n + 1);
            n++;
        }
    }

    /// <summary>射影して算出した領域表示する四角形（射影パネルスクリーン座標形成面）がレンズシフトの表示面の内部存在するか</summary>
    bool IsPolygonInsidePolygon(List<Vector2> A, List<Vector2> B)
    {
        // Returns false at the first point of B outside polygon A. Points on A's border count as
        // inside.
        for (int i = 0; i < B.Count; i++)
        {
            bool isPointInPolygon = IsPointInPolygon(A, B[i], true);
            if (!isPointInPolygon)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>射影して算出した領域表示する四角形（射影パネルスクリーン座標形成面）がレンズシフトの表示面の内部存在するか２</summary>
    bool IsPointInPolygon(List<Vector2> polygon, Vector2 point, bool includeBoundary)
    {
        // Even-odd ray casting: each edge crossed by a horizontal ray from the point toward +x
        // toggles inside.
        int n = polygon.Count;
        bool inside = false;

        for (int i = 0; i < n; i++)
        {
            // The modulo wraps the last vertex back to the first, closing the polygon.
            Vector2 v1 = polygon[i];
            Vector2 v2 = polygon[(i + 1) % n]; // 循環させるために nで割る

            // 点が線分上にあるか確認する
            if (IsPointOnLineSegment(v1, v2, point, 1e-05f))
            {
                return includeBoundary;
            }

            // 点が線分と交差するか確認する。
            if (((v1.y > point.y) != (v2.y > point.y)) && (point.x < (v2.x - v1.x) * (point.y - v1.y) / (v2.y - v1.y) + v1.x))
            {
                inside = !inside;
            }
        }
        return inside;
    }

    /// <summary>
    /// The first test is the 2D cross product of (point − v1) and (v2 − v1); it is zero when the
    /// three points are collinear. Since it is not normalised, the tolerance effectively tightens
    /// as the segment grows longer.
    /// </summary>
    bool IsPointOnLineSegment(Vector2 v1, Vector2 v2, Vector2 point, float epsilon = 1e-05f)
    {
        // 点が線分を形成する2つの頂点と同一線上にあるかどうかを確認する
        if (Mathf.Abs((point.y - v1.y) * (v2.x - v1.x) - (point.x - v1.x) * (v2.y - v1.y)) > epsilon)
        {
            return false; // 点は直線上にない
        }

        // 点が線分上にあるかどうかを確認する
        if ((point.x - v1.x) * (point.x - v2.x) + (point.y - v1.y) * (point.y - v2.y) > epsilon)
        {
            // The dot product of (point − v1) and (point − v2) is negative between the endpoints.
            // For v1 = (0,0) and v2 = (2,0), point (1,0) gives −1 and is on the segment, while
            // (3,0) gives 3 and is not.
            return false; // 点は線分上にない
        }

        return true; // 点は線分上にある
    }
}
