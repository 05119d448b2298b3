/*
 * Lays out a grid of display areas and places projector and camera entities in front of them.
 * CalcLayout splits an orthographic view of 10 units by 10 × aspect into overlapping cell rects,
 * which are stored as centers in the shared rects field. GetProjectorLayouAreaTexture draws those
 * rects with pooled quads and text labels, then renders them once into a caller's texture through
 * an offscreen camera. GetProjectorFlatLayoutRect returns the same rects as fractions of the view.
 * The public Layout methods turn caller-supplied rects or model faces into world-space quads and
 * hand each quad to CalceyePosition, which sets an entity's position and rotation.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using GarvoLio.Data;
using LorviZa.Model;
using LorviZa.View3D;
using UnityEngine;
using UnityEngine.Rendering.Universal;


/// <summary>
/// Awake builds the offscreen camera and the object pool, so every public call relies on that setup
/// having run first.
/// </summary>
public class ContentAreaLayoutManager : MonoBehaviour
{
	#region Fields ---------------------------------------------------------

	/// <summary>オブジェクトプール数</summary>
	private const int objectPoolCount = 100;

	/// <summary>初期配置位置</summary>
	private Vector3 center = new Vector3(10000f, 0f, 0f);

	/// <summary>初期回転角</summary>
	private Vector3 resetRot = new Vector3(0, 0, 0);

	/// <summary>オブジェクトリスト, プールされたオブジェクトのリスト</summary>
	private List<GameObject> objectPool = new List<GameObject>();

	/// <summary>色のリスト</summary>
	private List<Color> colors = new List<Color>();

	/// <summary>色アルファ値</summary>
	private float colorAlpha = 0.7f;

	/// <summary>カメラの正投影サイズ</summary>
	private float orthographicSize = 5f;

	// カメラの幅と高さ
	private float width = 1280;
	/// <summary>
	/// Overwritten on each layout call: height becomes 2 × orthographicSize = 10, and width becomes
	/// height × the texture aspect. For example, 10 × 640/360 ≈ 17.78. CalcLayout divides these
	/// between the cells.
	/// </summary>
	private float height = 720;

	// テクスチャの幅と高さ
	private int textuewWidth = 640;
	/// <summary>
	/// These set the size of the RenderTexture built in CreateCamera. It is only the camera's first
	/// target, because GetProjectorLayouAreaTexture assigns the caller's texture before rendering.
	/// </summary>
	private int textuewHeight = 360;

	// レイアウトの幅と高さ
	private int layoutWidth = 2;
	/// <summary>
	/// These are the grid column and row counts read by CalcLayout. Each public layout call
	/// overwrites them, and CalcLayout raises values of zero or less to 1.
	/// </summary>
	private int layoutHeight = 1;

	// オブジェクト管理フラグ
	private HideFlags objHideFlags = HideFlags.HideInHierarchy;

	// レイアウトオブジェクトのリスト
	private List<GameObject> layoutObjs = new List<GameObject>();
	/// <summary>
	/// The four pools are parallel lists: index i in each belongs to the same grid cell. They must
	/// keep the same length (objectPoolCount) and the same order.
	/// </summary>
	private List<GameObject> numberObjs = new List<GameObject>();
	private List<GameObject> startPointObjs = new List<GameObject>();
	/// <summary>
	/// Each entry is an empty parent with four quad children, created in the order top, left,
	/// bottom, right. The drawing loop fetches them by child index, so that order must not change.
	/// </summary>
	private List<GameObject> borderObjs = new List<GameObject>();

	// レイアウトエリアのリスト
	private List<Rect> rects = new List<Rect>();
	#endregion Fields ------------------------------------------------------

	#region Properties -----------------------------------------------------

	/// <summary>
	/// The manager is created on first access. AddComponent runs Awake at once, so the camera and
	/// the pool exist before the getter returns. The static field is assigned only here.
	/// </summary>
	public static ContentAreaLayoutManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("ContentAreaLayoutManager").AddComponent<ContentAreaLayoutManager>();
			}
			return instance;
		}
	}
	#endregion Properties --------------------------------------------------

	#region Private Field --------------------------------------------------

	/// <summary>本クラスのインスタンス</summary>
	private static ContentAreaLayoutManager instance;

	/// <summary>使用するカメラ</summary>
	private Camera m_Camera;

	/// <summary>
	/// 取得されたマージン
	/// </summary>
	private float margin;

	/// <summary>アスペクト値</summary>
	private float aspect;

	// プロジェクターの横方向ブレンド値
	private float blendingH;
	// プロジェクターの縦方向ブレンド値
	private float blendingV;

	// レンダリング用テクスチャー
	private RenderTexture cookie;

	/// <summary>開始点用マテリアル</summary>
	private Material startPointMat;

	/// <summary>枠線用マテリアル</summary>
	private Material borderMat;

	/// <summary>アウトライン用マテリアル</summary>
	private Material outlineMaterial;

	#endregion

	#region Unity Lifecycle ------------------------------------------------

	private void Awake()
	{
		// Initialized reads ResourceManager.Instance, so that manager must be usable whenever this
		// component is first created.
		Initialized();
	}


	void Start()
	{

	}
	void Update()
	{

	}

	#endregion Unity Lifecycle ---------------------------------------------

	#region Private Methods ------------------------------------------------

	/// <summary>
	/// 初期化メソッド。
	/// </summary>
	private void Initialized()
	{
		// アウトライン用マテリアルの初期化
		outlineMaterial = ResourceManager.Instance.fontOutLineMat;

		// キャメラの作成
		CreateCamera();

		// オブジェクトプールの初期化
		InitializeObjectPool();
	}

	/// <summary>
	/// ランダムな色を作成
	/// </summary>
	private Color RandomColor()
	{
		var hue = UnityEngine.Random.Range(0f, 1f);
		var saturation = 1f;
		Color color = Color.HSVToRGB(hue, saturation, 1f);
		color.a = 0.7f;
		return color;
	}

	/// <summary>
	/// 色リストを事前作成
	/// </summary>
	private void CreateColors()
	{
		if (colors.Count <= 0)
		{
			for (int i = 0; i < objectPoolCount; i++)
			{
				Color color = Color.HSVToRGB((i % 20) / (float)20, 1f, 1f);
				color.a = colorAlpha;
				colors.Add(color);
			}
		}
	}

	/// <summary>
	/// 開始点オブジェクトを作成
	/// </summary>
	private GameObject CreateStartPointObjsObj()
	{
		GameObject obj = GameObject.CreatePrimitive(PrimitiveType.Quad);
		// The collider is removed so the display-only quad takes no part in physics. Unity's
		// Destroy takes effect at the end of the frame.
		Destroy(obj.GetComponent<Collider>());

		if (startPointMat == null)
		{
			// This material is created once and shared by every start-point quad, so changing its
			// color changes all of them together.
			startPointMat = new Material(Shader.Find("Unlit/LayoutRect1"));
			startPointMat.SetColor("_BaseColor", Color.white);
		}

		MeshRenderer renderer = obj.GetComponent<MeshRenderer>();
		renderer.material = startPointMat;
		renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		renderer.receiveShadows = false;
		obj.transform.rotation = Quaternion.Euler(resetRot);
		// Depth in front of the camera sets what covers what: numbers at 9.0, borders at 9.2,
		// start points at 9.5 and cells at 10.0. The camera looks down +z from center, so smaller
		// offsets are nearer to it.
		obj.transform.position = center + new Vector3(0, 0, 9.5f);
		// The camera's culling mask is built from the same layer name, so this layer must exist in
		// the project settings for anything to be rendered.
		obj.layer = LayerMask.NameToLayer("contentlayout");

		obj.SetActive(false);
		// HideInHierarchy keeps the pooled objects out of the Hierarchy window, although they
		// still live in the scene.
		obj.hideFlags = objHideFlags;
		return obj;
	}

	// 枠線のGameObjectを作成する
	private GameObject CreateBorderObj()
	{
		// This empty parent groups the four edge quads. When the children are placed in world
		// space, they take their z from its position.
		GameObject obj = new GameObject();
		obj.layer = LayerMask.NameToLayer("contentlayout");

		obj.transform.localScale = Vector3.one;
		obj.transform.position = center + new Vector3(0, 0, 9.2f);
		GameObject borderTop = GameObject.CreatePrimitive(PrimitiveType.Quad);
		borderTop.layer = LayerMask.NameToLayer("contentlayout");

		borderTop.transform.rotation = Quaternion.Euler(resetRot);
		borderTop.transform.parent = obj.transform;
		Destroy(borderTop.GetComponent<Collider>());

		GameObject borderLeft = GameObject.CreatePrimitive(PrimitiveType.Quad);
		borderLeft.layer = LayerMask.NameToLayer("contentlayout");
		borderLeft.transform.rotation = Quaternion.Euler(resetRot);
		borderLeft.transform.parent = obj.transform;
		Destroy(borderLeft.GetComponent<Collider>());

		GameObject borderBottom = GameObject.CreatePrimitive(PrimitiveType.Quad);
		borderBottom.layer = LayerMask.NameToLayer("contentlayout");
		borderBottom.transform.rotation = Quaternion.Euler(resetRot);
		borderBottom.transform.parent = obj.transform;
		Destroy(borderBottom.GetComponent<Collider>());

		GameObject borderRight = GameObject.CreatePrimitive(PrimitiveType.Quad);
		borderRight.layer = LayerMask.NameToLayer("contentlayout");
		borderRight.transform.parent = obj.transform;
		borderRight.transform.rotation = Quaternion.Euler(resetRot);
		Destroy(borderRight.GetComponent<Collider>());

		if (borderMat == null)
		{
			borderMat = new Material(Shader.Find("Unlit/LayoutRect1"));
			borderMat.SetColor("_BaseColor", Color.white);
		}

		// The empty parent has no renderer, so this finds exactly the four edge quads, and all of
		// them share borderMat.
		var renderers = obj.GetComponentsInChildren<MeshRenderer>();
		foreach (var renderer in renderers)
		{
			renderer.material = borderMat;
			renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			renderer.receiveShadows = false;
		}
		obj.SetActive(false);
		obj.hideFlags = objHideFlags;
		return obj;
	}

	// 番号を表示するGameObjectを作成する
	private GameObject CreateNumberObj()
	{
		GameObject obj = new GameObject();
		// The next line reads a MeshRenderer from this object, which is present once the
		// TextMeshPro component has been added.
		TextMeshPro text3D = obj.AddComponent<TextMeshPro>();
		MeshRenderer renderer = obj.GetComponent<MeshRenderer>();
		renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		renderer.receiveShadows = false;

		// This is placeholder text. In NORMAL mode GetProjectorLayouAreaTexture replaces it with a
		// row-column label.
		text3D.text = "--";
		text3D.horizontalAlignment = HorizontalAlignmentOptions.Center;
		text3D.verticalAlignment = VerticalAlignmentOptions.Middle;
		text3D.fontSize = 10;
		text3D.color = Color.white;

		obj.transform.position = center + new Vector3(0, 0, 9.0f);
		obj.transform.rotation = Quaternion.Euler(Vector3.zero);
		obj.layer = LayerMask.NameToLayer("contentlayout");
		obj.SetActive(false);
		obj.hideFlags = objHideFlags;
		return obj;
	}

	// レイアウトのGameObjectを作成する
	private GameObject CreateLayoutObj()
	{

		GameObject obj = GameObject.CreatePrimitive(PrimitiveType.Quad);
		Destroy(obj.GetComponent<Collider>());
		Renderer rendererQuad = obj.GetComponent<Renderer>();
		rendererQuad.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		rendererQuad.receiveShadows = false;
		// Each cell quad gets its own material instance, unlike the borders and start points, so
		// every cell can take a different color.
		rendererQuad.material = new Material(Shader.Find("Unlit/LayoutRect"));
		rendererQuad.material.SetColor("_BaseColor", Color.gray);
		// 3000 is Unity's Transparent render queue value.
		rendererQuad.material.renderQueue = 3000;
		obj.transform.position = center + new Vector3(0, 0, 10.0f);
		obj.transform.rotation = Quaternion.Euler(resetRot);
		obj.layer = LayerMask.NameToLayer("contentlayout");
		obj.SetActive(false);
		obj.hideFlags = objHideFlags;
		return obj;
	}

	// レイアウトのGameObjectプールの初期化を行う
	private void InitializeObjectPool()
	{
		// All objectPoolCount sets are built here, and none are created later. A grid with more
		// cells is cut to the pool size by the Mathf.Min in the drawing and rect methods.
		for (int i = 0; i < objectPoolCount; i++)
		{
			GameObject obj = CreateLayoutObj();
			layoutObjs.Add(obj);
			GameObject startobj = CreateStartPointObjsObj();
			startPointObjs.Add(startobj);
			GameObject number = CreateNumberObj();
			numberObjs.Add(number);
			GameObject border = CreateBorderObj();
			borderObjs.Add(border);
		}
	}
	/// <summary>
	/// オブジェクトプール有効化
	/// </summary>
	/// <param name="isActive"></param>
	private void EnableObjectLayoutPool(bool isActive)
	{
		// The same i indexes all four lists, relying on InitializeObjectPool having filled each
		// list to objectPoolCount.
		for (int i = 0; i < objectPoolCount; i++)
		{
			layoutObjs[i].SetActive(isActive);
			numberObjs[i].SetActive(isActive);
			startPointObjs[i].SetActive(isActive);
			borderObjs[i].SetActive(isActive);
		}
	}
	/// <summary>
	/// カメラを作成し、レンダリングターゲットを設定する
	/// </summary>
	private void CreateCamera()
	{
		GameObject obj = new GameObject("ContentAreaLayoutManagerCamera");
		m_Camera = obj.AddComponent<Camera>();
		Destroy(m_Camera.GetComponent<AudioListener>());

		// The camera sits at center, far from the origin, so only the pooled objects lie in its
		// view. The culling mask set below also limits it to the contentlayout layer.
		obj.transform.localPosition = center;
		obj.transform.localRotation = Quaternion.identity;
		m_Camera.orthographic = true;
		// orthographicSize is half the view height, so the view spans 10 world units vertically.
		// The layout calls derive width and height from this value.
		m_Camera.orthographicSize = orthographicSize;
		m_Camera.clearFlags = CameraClearFlags.SolidColor;
		m_Camera.backgroundColor = Color.black;

		var cameradata = m_Camera.GetUniversalAdditionalCameraData();
		cameradata.renderShadows = false;
		cameradata.requiresDepthTexture = false;

		// レンダリング用テクスチャーの初期化
		cookie = new RenderTexture(textuewWidth, textuewHeight, 0, RenderTextureFormat.ARGB32);
		cookie.wrapMode = TextureWrapMode.Clamp;
		cookie.useMipMap = false;
		cookie.filterMode = FilterMode.Bilinear;
		cookie.format = RenderTextureFormat.ARGB32;

		m_Camera.targetDisplay = 7;
		m_Camera.targetTexture = cookie;
		m_Camera.cullingMask = 1 << LayerMask.NameToLayer("contentlayout");

		// The camera is disabled so it never renders each frame on its own. Output comes only from
		// the explicit Render call in GetProjectorLayouAreaTexture.
		m_Camera.enabled = false;
	}

	#region  レイアウト描画

	/// <summary>
	/// プロジェクターのレイアウトエリアを生成し、カメラにレンダリングを行う
	/// </summary>
	/// <param name="layoutWidth">レイアウトエリアの横方向の数</param>
	/// <param name="layoutHeight">レイアウトエリアの縦方向の数</param>
	/// <param name="colors">レイアウトエリアの各色</param>
	/// <param name="ImageDir">開始点の方向</param>
	/// <param name="texture">レンダリングターゲットのテクスチャー</param>
	/// <param name="editModeType">編集モード</param>
	/// <param name="layoutTypes">レイアウトのタイプ</param>
	public void GetProjectorLayouAreaTexture(int layoutWidth, int layoutHeight, Color[] colors,
		ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode ImageDir,
		RenderTexture texture, EditModeType editModeType, PjLayoutTypes layoutTypes)
	{
		// These assignments write the shared fields that CalcLayout reads. The parameter
		// layoutWidth is still used further down for the number labels.
		this.layoutWidth = layoutWidth;
		this.layoutHeight = layoutHeight;

		// With no layout type, the grid collapses to a single cell that fills the whole view.
		if (layoutTypes == PjLayoutTypes.NONE)
		{
			this.layoutWidth = 1;
			this.layoutHeight = 1;
		}

		// ブレンディングは適用しない
		blendingH = 0f;
		blendingV = 0f;

		// テクスチャーのアスペクト値を取得する
		aspect = (float)texture.width / texture.height;

		// オブジェクトを再配置・回転させてレンダリングを行う
		height = orthographicSize * 2;
		width = height * aspect;

		// レイアウトを計算
		CalcLayout();

		// オブジェクトを無効化
		EnableObjectLayoutPool(false);

		// レイアウトを描画する
		int objCount = Mathf.Min(rects.Count, layoutObjs.Count);
		for (int i = 0; i < objCount; i++)
		{
			Rect rect = rects[i];

			GameObject layoutObj = layoutObjs[i];
			// Rect x and y from CalcLayout are cell centers relative to the middle of the view. x
			// is shifted by center.x to reach the camera's position; y needs no shift because
			// center.y is 0. z keeps the object's pool depth.
			layoutObj.transform.position = new Vector3(center.x + rect.x, rect.y, layoutObj.transform.position.z);
			// The Unity Quad is 1 unit and lies in XY facing the camera, so a scale of
			// rect.width spans rect.width in the view.
			layoutObj.transform.localScale = new Vector3(rect.width, rect.height, 1);
			layoutObj.SetActive(true);
			layoutObj.GetComponent<Renderer>().material.SetColor("_BaseColor", colors[i]);

			GameObject numberObj = numberObjs[i];
			numberObj.transform.position = new Vector3(center.x + rect.x, rect.y, numberObj.transform.position.z);

			// Outside NORMAL mode the label is neither updated nor activated, so it stays hidden
			// after the reset above.
			if (editModeType == EditModeType.NORMAL)
			{
				// レイアウト数に応じて表示する
				if (layoutTypes != PjLayoutTypes.NONE)
				{
					numberObj.SetActive(true);
				}

				// The label is row-column, both counted from 1, and uses the parameter
				// layoutWidth. With 3 columns, i = 4 gives 4/3 + 1 = 2 and 4 % 3 + 1 = 2, so the
				// label reads "2-2".
				numberObj.GetComponent<TextMeshPro>().text = (i / layoutWidth + 1).ToString() + "-" + (i % layoutWidth + 1).ToString();
			}

			GameObject startObj = startPointObjs[i];
			startObj.SetActive(true);

			float scale = 0.5f;
			startObj.transform.localScale = new Vector3(scale, scale, 1);

			// recrPos is a cell corner, and posOffset moves the 0.5-unit marker half its size
			// inward so it lies fully inside the cell. These first values make the top-left corner
			// the default for any direction not matched below.
			Vector3 recrPos = new Vector3(center.x + rect.x - rect.width * 0.5f, rect.y + rect.height * 0.5f, startObj.transform.position.z);
			Vector3 posOffset = new Vector3(scale * 0.5f, -scale * 0.5f, 0f);
			startObj.SetActive(true);

			// Each direction picks one corner: LandScape top-left, Portrait_Clockwise top-right,
			// LandScape_Flipped bottom-right, Portrait_CounterClockwise bottom-left. In every case
			// the offset signs point toward the inside of the cell.
			if (ImageDir == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape)
			{
				recrPos = new Vector3(center.x + rect.x - rect.width * 0.5f, rect.y + rect.height * 0.5f, startObj.transform.position.z);
				posOffset = new Vector3(scale * 0.5f, -scale * 0.5f, 0f);
			}
			else if (ImageDir == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.Portrait_Clockwise)
			{
				recrPos = new Vector3(center.x + rect.x + rect.width * 0.5f, rect.y + rect.height * 0.5f, startObj.transform.position.z);
				posOffset = new Vector3(-scale * 0.5f, -scale * 0.5f, 0f);
			}
			else if (ImageDir == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape_Flipped)
			{
				recrPos = new Vector3(center.x + rect.x + rect.width * 0.5f, rect.y - rect.height * 0.5f, startObj.transform.position.z);
				posOffset = new Vector3(-scale * 0.5f, scale * 0.5f, 0f);
			}
			else if (ImageDir == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.Portrait_CounterClockwise)
			{
				recrPos = new Vector3(center.x + rect.x - rect.width * 0.5f, rect.y - rect.height * 0.5f, startObj.transform.position.z);
				posOffset = new Vector3(scale * 0.5f, scale * 0.5f, 0f);
			}

			startObj.transform.position = recrPos + posOffset;

			// This is the edge thickness in world units. Each edge is centered half a thickness
			// inside the cell boundary so its outer side lines up with that boundary: for a cell
			// of height 10 at y = 0, the top edge centers at 5 − 0.05 = 4.95.
			float borderScale = 0.1f;

			GameObject borderObj = borderObjs[i];
			borderObj.SetActive(true);

			// The child indexes follow the creation order in CreateBorderObj: 0 top, 1 left, 2
			// bottom, 3 right.
			GameObject borderTop = borderObj.transform.GetChild(0).gameObject;
			GameObject borderLeft = borderObj.transform.GetChild(1).gameObject;
			GameObject borderBottom = borderObj.transform.GetChild(2).gameObject;
			GameObject borderRight = borderObj.transform.GetChild(3).gameObject;

			borderTop.transform.localScale = new Vector3(rect.width, borderScale, 1);
			borderLeft.transform.localScale = new Vector3(borderScale, rect.height, 1);
			borderBottom.transform.localScale = new Vector3(rect.width, borderScale, 1);
			borderRight.transform.localScale = new Vector3(borderScale, rect.height, 1);

			borderTop.transform.position = new Vector3(center.x + rect.x, rect.y + rect.height * 0.5f - borderScale * 0.5f, borderObj.transform.position.z);
			borderRight.transform.position = new Vector3(center.x + rect.x + rect.width * 0.5f - borderScale * 0.5f, rect.y, borderObj.transform.position.z);
			borderBottom.transform.position = new Vector3(center.x + rect.x, rect.y - rect.height * 0.5f + borderScale * 0.5f, borderObj.transform.position.z);
			borderLeft.transform.position = new Vector3(center.x + rect.x - rect.width * 0.5f + borderScale * 0.5f, rect.y, borderObj.transform.position.z);

		}

		// The image goes into the caller's texture, and the camera keeps that target after the
		// call. The aspect used above comes from the same texture, so the cells fill it exactly.
		m_Camera.targetTexture = texture;
		m_Camera.Render();
	}

	/// <summary>
	/// フラットディスプレイで表示した時の縦横比でレイアウトを計算を行った値
	/// </summary>
	/// <param name="layoutWidth"></param>
	/// <param name="layoutHeight"></param>
	/// <param name="blendingH"></param>
	/// <param name="blendingV"></param>
	/// <param name="texture"></param>
	/// <returns></returns>
	public List<Rect> GetProjectorFlatLayoutRect(int layoutWidth, int layoutHeight,
		float blendingH, float blendingV, RenderTexture texture)
	{

		// This runs the same layout pipeline as GetProjectorLayouAreaTexture but draws nothing. It
		// leaves its results in the shared rects and blending fields.
		this.layoutWidth = layoutWidth;
		this.layoutHeight = layoutHeight;

		// Blending arrives as a percentage, so 10 becomes 0.1. CalcLayout clamps the result to
		// 0..1, so values above 100 act like 100.
		this.blendingH = blendingH / 100;
		this.blendingV = blendingV / 100;


		// テクスチャーのアスペクト値を取得する
		aspect = (float)texture.width / texture.height;

		// オブジェクトを再配置・回転させてレンダリングを行う
		height = orthographicSize * 2;
		width = height * aspect;

		// レイアウトを計算
		CalcLayout();

		List<Rect> returnRects = new List<Rect>();
		int objCount = Mathf.Min(rects.Count, layoutObjs.Count);
		for (int i = 0; i < objCount; i++)
		{
			Rect rect = rects[i];
			// Dividing by the view size puts the centers in −0.5..0.5 and makes the sizes
			// fractions of the view. With 2 columns and no blending on a 17.78 × 10 view, cell 0
			// gets x = −4.44/17.78 = −0.25 and width 0.5.
			var copyRect = new Rect(rect.x / width, rect.y / height, rect.width / width, rect.height / height);
			returnRects.Add(copyRect);
		}
		return returnRects;



	}

	/// <summary>
	/// レイアウトを計算
	/// </summary>
	private void CalcLayout()
	{
		rects.Clear();

		// These guards write back to the shared fields, so later readers of layoutWidth and
		// layoutHeight see the corrected values.
		if (layoutWidth <= 0)
		{
			layoutWidth = 1;
		}
		if (layoutHeight <= 0)
		{
			layoutHeight = 1;
		}

		// 変数を0～1の範囲内に収める
		blendingH = Mathf.Clamp01(blendingH);
		blendingV = Mathf.Clamp01(blendingV);

		// プロジェクターレイアウトサイズ
		float objWidth = (width / (layoutWidth * (1 - blendingH) + blendingH));
		// The cells must cover n widths minus the n − 1 overlaps, which gives the denominator n(1
		// − b) + b. For example, width 17.78 with 2 columns and b = 0.1 gives 17.78 / 1.9 ≈ 9.36
		// per cell.
		float objHeight = (height / (layoutHeight * (1 - blendingV) + blendingV));
		float offsetWidth = -width / 2;
		float offsetHeight = height / 2;

		// 横縦の計算を行う
		for (int y = 0; y < layoutHeight; y++)
		{
			for (int x = 0; x < layoutWidth; x++)
			{
				// Unlike Unity's usual minimum-corner Rect, x and y store the cell center. Each
				// step to the right advances one cell width less the overlap, and rows go downward
				// from the top edge. With the numbers above, the second cell's center is −8.89 +
				// 14.04 − 0.94 = 4.21, so its right edge is at 8.89.
				Rect rect = new Rect(offsetWidth + objWidth * (x + 0.5f) - (x * objWidth * blendingH),
					offsetHeight - (objHeight * (y + 0.5f) - y * objHeight * blendingV), objWidth, objHeight);
				rects.Add(rect);
			}
		}
	}

	#endregion レイアウト画描画

	private Vector3[] ConverterPointArray(Rect rect)
	{
		// The corners come out in the order top-left, bottom-left, bottom-right, top-right, on the
		// local plane z = −0.5. calculateNormal and RectFormPoint depend on this order.
		return new Vector3[]{
			new Vector3(rect.x - rect.width * 0.5f, rect.y + rect.height * 0.5f, -0.5f),
			new Vector3(rect.x - rect.width * 0.5f, rect.y - rect.height * 0.5f, -0.5f),
			new Vector3(rect.x + rect.width * 0.5f, rect.y - rect.height * 0.5f, -0.5f),
			new Vector3(rect.x + rect.width * 0.5f, rect.y + rect.height * 0.5f, -0.5f),
		};
	}

	private Vector3[] ConverterPointArrayCircle(GameObject model, bool isInner)
	{
		Vector3[] vectors = new Vector3[4];

		if (isInner)
		{
			// These are the unit-square corners, in the same order as ConverterPointArray, on the
			// model's local +0.5 face when isInner is set and on the −0.5 face otherwise.
			vectors[0] = new Vector3(-0.5f, 0.5f, 0.5f);
			vectors[1] = new Vector3(-0.5f, -0.5f, 0.5f);
			vectors[2] = new Vector3(0.5f, -0.5f, 0.5f);
			vectors[3] = new Vector3(0.5f, 0.5f, 0.5f);
		}
		else
		{
			vectors[0] = new Vector3(-0.5f, 0.5f, -0.5f);
			vectors[1] = new Vector3(-0.5f, -0.5f, -0.5f);
			vectors[2] = new Vector3(0.5f, -0.5f, -0.5f);
			vectors[3] = new Vector3(0.5f, 0.5f, -0.5f);
		}


		return vectors;

	}

	/// <summary>
	/// レイアウトのインデックスによって投影機を配置
	/// </summary>
	/// <param name="rects"></param>
	/// <param name="contentTransform"></param>
	/// <param name="projector"></param>
	/// <param name="layoutIndex"></param>
	public void LayoutProjectorByLayoutIndex(List<Rect> rects, Transform contentTransform, BaseEntity projector, int layoutIndex)
	{
		if (rects == null || projector == null)
		{
			return;
		}

		if (rects.Count == 0)
		{
			return;
		}

		// layoutIndex must be a valid index into rects.
		Vector3[] pointvalue = ConverterPointArray(rects[layoutIndex]);

		Vector3[] rectPoints = GetLayoutPoints(pointvalue, contentTransform);

		if (rectPoints == null)
		{
			return;
		}
		if (rectPoints.Length == 4)
		{
			Vector3[] worldPoints = rectPoints;

			// The members of ent are read below, so projector must be a ProjectorEntity; the
			// as-cast gives null for anything else.
			ProjectorEntity ent = projector as ProjectorEntity;
			Vector2 size = RectFormPoint(worldPoints);
			var displayRatio = size.x / size.y;
			float distance1 = size.x * 0.5f / 0.70710677f;
			if (ent.AspectRatio > displayRatio)
			{
				distance1 = size.y * 0.5f / 0.70710677f * ent.AspectRatio;
			}
			float distance = distance1 / Mathf.Tan(ent.projector.spotAngle * 0.5f * Mathf.Deg2Rad);
			distance = 3f;
			// The up vector is the content's local +y expressed in world space, so the entity's
			// roll follows the content's orientation.
			CalceyePosition(ent, worldPoints, distance, contentTransform.TransformDirection(Vector3.up));
		}
	}

	public List<TransformEntity> LayoutSubFMPByPjLayoutInfoFlat(List<Rect> rects, Transform contentTransform, List<string> fmpObjectIdList)
	{
		// The corners come only from the first and last rect: the top edge of rects[0] and the
		// bottom edge of the last one. rects must hold at least one entry.
		Rect topleft = rects[0];
		Rect topRight = rects[0];
		Rect bottomleft = rects[(rects.Count - 1)];
		Rect bottomRight = rects[(rects.Count - 1)];



		Vector3 topLeftPoint = new Vector3(topleft.x - topleft.width * 0.5f, topleft.y + topleft.height * 0.5f, -0.5f);
		Vector3 bottomLeftPoint = new Vector3(bottomRight.x - bottomRight.width * 0.5f, bottomRight.y - bottomRight.height * 0.5f, -0.5f);
		Vector3 bottomRightPoint = new Vector3(bottomleft.x + bottomleft.width * 0.5f, bottomleft.y - bottomleft.height * 0.5f, -0.5f);
		Vector3 topRightPoint = new Vector3(topRight.x + topRight.width * 0.5f, topRight.y + topRight.height * 0.5f, -0.5f);

		Vector3[] rectPoints1 = new Vector3[] { topLeftPoint, bottomLeftPoint, bottomRightPoint, topRightPoint };

		Vector3[] rectPoints = GetLayoutPoints(rectPoints1, contentTransform);

		if (rectPoints == null)
		{
			return null;
		}
		if (rectPoints.Length == 4)
		{
			Vector3[] worldPoints = rectPoints;

			Vector2 size = RectFormPoint(worldPoints);

			float distance = 5f;

			// Each result is cast to TransformEntity, so every id must resolve to an entity of
			// that type.
			BaseEntity[] fmpEntitys = EntityManager.Instance.Get(fmpObjectIdList.ToArray());

			if (fmpEntitys == null || fmpEntitys.Length == 0)
			{
				return null;
			}
			List<TransformEntity> entitys = new List<TransformEntity>();
			for (int i = 0; i < fmpEntitys.Length; i++)
			{
				// Every entity gets the same pose, 5 units in front of the combined area.
				CalceyePosition((TransformEntity)fmpEntitys[i], worldPoints, distance, contentTransform.TransformDirection(Vector3.up));
				entitys.Add((TransformEntity)fmpEntitys[i]);
			}

			return entitys;


		}

		return null;
	}
	/// <summary>
	/// レイアウトされたプロジェクターの位置を返す
	/// </summary>
	/// <param name="rects"></param>
	/// <param name="contentTransform"></param>
	/// <param name="layoutByProjectorIDs"></param>
	/// <returns></returns>
	public List<TransformEntity> LayoutSubProjectorByPjLayoutInfoFlat(List<Rect> rects, Transform contentTransform, List<string> layoutByProjectorIDs)
	{
		Rect topleft = rects[0];
		Rect topRight = rects[0];
		Rect bottomleft = rects[(rects.Count - 1)];
		Rect bottomRight = rects[(rects.Count - 1)];



		Vector3 topLeftPoint = new Vector3(topleft.x - topleft.width * 0.5f, topleft.y + topleft.height * 0.5f, -0.5f);
		Vector3 bottomLeftPoint = new Vector3(bottomRight.x - bottomRight.width * 0.5f, bottomRight.y - bottomRight.height * 0.5f, -0.5f);
		Vector3 bottomRightPoint = new Vector3(bottomleft.x + bottomleft.width * 0.5f, bottomleft.y - bottomleft.height * 0.5f, -0.5f);
		Vector3 topRightPoint = new Vector3(topRight.x + topRight.width * 0.5f, topRight.y + topRight.height * 0.5f, -0.5f);

		Vector3[] rectPoints1 = new Vector3[] { topLeftPoint, bottomLeftPoint, bottomRightPoint, topRightPoint };

		Vector3[] rectPoints = GetLayoutPoints(rectPoints1, contentTransform);

		if (rectPoints == null)
		{
			return null;
		}
		if (rectPoints.Length == 4)
		{
			Vector3[] worldPoints = rectPoints;

			Vector2 size = RectFormPoint(worldPoints);

			// This does the same as LayoutSubFMPByPjLayoutInfoFlat, except that the entities are
			// placed 3 units in front.
			float distance = 3f;

			BaseEntity[] projectorEntitys = EntityManager.Instance.Get(layoutByProjectorIDs.ToArray());

			if (projectorEntitys == null || projectorEntitys.Length == 0)
			{
				return null;
			}
			List<TransformEntity> entitys = new List<TransformEntity>();
			for (int i = 0; i < projectorEntitys.Length; i++)
			{
				CalceyePosition((TransformEntity)projectorEntitys[i], worldPoints, distance, contentTransform.TransformDirection(Vector3.up));
				entitys.Add((TransformEntity)projectorEntitys[i]);
			}

			return entitys;


		}

		return null;
	}

	public List<ProjectorEntity> LayoutProjectorByPjLayoutInfoFlat(List<Rect> rects, Transform contentTransform, Dictionary<int, List<string>> layoutByProjectorIDs)
	{
		if (rects == null || layoutByProjectorIDs == null)
		{
			return null;
		}

		if (rects.Count == 0)
		{
			return null;
		}

		List<ProjectorEntity> returnEnts = new List<ProjectorEntity>();

		// Each key is a rect index, and each value lists the projector ids to place in front of
		// that rect. The projectors are returned in dictionary order.
		foreach (KeyValuePair<int, List<string>> layout in layoutByProjectorIDs)
		{
			Vector3[] pointvalue = ConverterPointArray(rects[layout.Key]);

			Vector3[] rectPoints = GetLayoutPoints(pointvalue, contentTransform);

			if (rectPoints != null)
			{
				if (rectPoints.Length == 4)
				{
					Vector3[] worldPoints = rectPoints;

					Vector2 size = RectFormPoint(worldPoints);

					foreach (string projectorId in layout.Value)
					{
						// Ids that resolve to no entity are skipped. The direct cast requires any
						// entity that is found to be a ProjectorEntity.
						ProjectorEntity ent = (ProjectorEntity)EntityManager.Instance.Get(projectorId);

						if (ent != null)
						{
							var displayRatio = size.x / size.y;
							float distance1 = size.x * 0.5f / 0.70710677f;
							if (ent.AspectRatio > displayRatio)
							{
								distance1 = size.y * 0.5f / 0.70710677f * ent.AspectRatio;
							}
							float distance = distance1 / Mathf.Tan(ent.projector.spotAngle * 0.5f * Mathf.Deg2Rad);
							distance = 3f;
							CalceyePosition(ent, worldPoints, distance, contentTransform.TransformDirection(Vector3.up));
							returnEnts.Add(ent);
						}

					}
				}
			}

		}

		return returnEnts;
	}


	public List<ProjectorEntity> LayoutProjectorByPjLayoutInfoCircle(List<GameObject> models, Transform contentTransform, Dictionary<int, List<string>> layoutByProjectorIDs, bool isInner)
	{
		if (models == null || layoutByProjectorIDs == null || models.Count == 0 || layoutByProjectorIDs.Count == 0)
		{
			return null;
		}

		// Every key indexes models, so this equal-count check is required before the loop.
		if (models.Count != layoutByProjectorIDs.Count)
		{
			return null;
		}

		List<ProjectorEntity> returnEnts = new List<ProjectorEntity>();

		foreach (KeyValuePair<int, List<string>> layout in layoutByProjectorIDs)
		{
			Vector3[] pointvalue = ConverterPointArrayCircle(models[layout.Key], isInner);

			Vector3[] rectPoints = GetLayoutPoints(pointvalue, models[layout.Key].transform);

			if (rectPoints != null)
			{
				if (rectPoints.Length == 4)
				{
					// The same corner winding is used for both faces, so in the model's local
					// terms the normal points along −z whichever face is chosen.
					Vector3 normal = calculateNormal(rectPoints);

					// The midpoint here is the plain average of the four corners. No surface
					// raycast is made, unlike in CalceyePosition.
					Vector3 midPoint = rectPoints[0] + rectPoints[1] + rectPoints[2] + rectPoints[3];
					midPoint = midPoint / 4;

					foreach (string projectorId in layout.Value)
					{
						ProjectorEntity ent = (ProjectorEntity)EntityManager.Instance.Get(projectorId);

						if (ent != null)
						{
							float distance = 3f;

							Vector3 pointFarNormal;
							Quaternion dirRot;
							// 是否内侧
							if (!isInner)
							{
								// The entity is placed 3 units along the normal from the face
								// center and turned to look back along −normal toward the face.
								pointFarNormal = GetPointInDirection(normal, midPoint, distance);
								dirRot = GetDirRotaion(-normal, contentTransform.TransformDirection(Vector3.up));
							}
							else
							{
								pointFarNormal = GetPointInDirection(normal, midPoint, distance);
								dirRot = GetDirRotaion(-normal, contentTransform.TransformDirection(Vector3.up));
							}

							// The world point is converted into the parent's local space, so the
							// entity must have a parent transform.
							pointFarNormal = ent.gameObject.transform.parent.InverseTransformPoint(pointFarNormal);
							ent.RefreshCenter(new LorviZa.Model.IIAVector3(pointFarNormal.x, pointFarNormal.y, pointFarNormal.z), true);

							ent.RefreshRotation(dirRot.iiaEularAngles(), true);


							returnEnts.Add(ent);

						}

					}
				}
			}

		}

		return returnEnts;
	}

	public List<TransformEntity> LayoutSubCameraByCamLayoutInfoFlat(List<Rect> rects, Transform contentTransform, Dictionary<string, List<int>> layoutByCameraRects)
	{
		if (rects == null || layoutByCameraRects == null)
		{
			return null;
		}

		List<TransformEntity> returnEnts = new List<TransformEntity>();

		// Each value must hold at least four rect indexes. The key is the camera entity id.
		foreach (KeyValuePair<string, List<int>> layout in layoutByCameraRects)
		{
			Rect topleft = rects[layout.Value[0]];
			Rect topRight = rects[layout.Value[1]];
			Rect bottomleft = rects[layout.Value[2]];
			Rect bottomRight = rects[layout.Value[3]];

			Vector3 topLeftPoint = new Vector3(topleft.x - topleft.width * 0.5f, topleft.y + topleft.height * 0.5f, -0.5f);
			// The quad takes the top-left corner of rect value[0], the bottom-left corner of
			// value[3], the bottom-right corner of value[2] and the top-right corner of value[1].
			Vector3 bottomLeftPoint = new Vector3(bottomRight.x - bottomRight.width * 0.5f, bottomRight.y - bottomRight.height * 0.5f, -0.5f);
			Vector3 bottomRightPoint = new Vector3(bottomleft.x + bottomleft.width * 0.5f, bottomleft.y - bottomleft.height * 0.5f, -0.5f);
			Vector3 topRightPoint = new Vector3(topRight.x + topRight.width * 0.5f, topRight.y + topRight.height * 0.5f, -0.5f);

			Vector3[] rectPoints1 = new Vector3[] { topLeftPoint, bottomLeftPoint, bottomRightPoint, topRightPoint };

			Vector3[] rectPoints = GetLayoutPoints(rectPoints1, contentTransform);
			if (rectPoints != null)
			{
				if (rectPoints.Length == 4)
				{
					Vector3[] worldPoints = rectPoints;

					CameraEntity ent = (CameraEntity)EntityManager.Instance.Get(layout.Key);

					if (ent != null)
					{
						Vector2 size = RectFormPoint(worldPoints);
						float distance1 = 0f;

						// Cameras are placed 4 units in front of the quad.
						distance1 = 4f;

						CalceyePosition(ent, worldPoints, distance1, contentTransform.TransformDirection(Vector3.up));
						returnEnts.Add(ent);

					}
				}
			}
		}

		return returnEnts;
	}

	// レイアウト情報によってカメラを配置する
	public List<TransformEntity> LayoutCameraByCamLayoutInfoFlat(List<Rect> rects, Transform contentTransform, Dictionary<string, List<int>> layoutByCameraRects)
	{
		if (rects == null || layoutByCameraRects == null)
		{
			return null;
		}

		List<TransformEntity> returnEnts = new List<TransformEntity>();

		// This does the same as LayoutSubCameraByCamLayoutInfoFlat: the four indexes pick the
		// corner rects, and each camera found is placed 4 units in front.
		foreach (KeyValuePair<string, List<int>> layout in layoutByCameraRects)
		{
			Rect topleft = rects[layout.Value[0]];
			Rect topRight = rects[layout.Value[1]];
			Rect bottomleft = rects[layout.Value[2]];
			Rect bottomRight = rects[layout.Value[3]];

			Vector3 topLeftPoint = new Vector3(topleft.x - topleft.width * 0.5f, topleft.y + topleft.height * 0.5f, -0.5f);
			Vector3 bottomLeftPoint = new Vector3(bottomRight.x - bottomRight.width * 0.5f, bottomRight.y - bottomRight.height * 0.5f, -0.5f);
			Vector3 bottomRightPoint = new Vector3(bottomleft.x + bottomleft.width * 0.5f, bottomleft.y - bottomleft.height * 0.5f, -0.5f);
			Vector3 topRightPoint = new Vector3(topRight.x + topRight.width * 0.5f, topRight.y + topRight.height * 0.5f, -0.5f);

			Vector3[] rectPoints1 = new Vector3[] { topLeftPoint, bottomLeftPoint, bottomRightPoint, topRightPoint };

			Vector3[] rectPoints = GetLayoutPoints(rectPoints1, contentTransform);
			if (rectPoints != null)
			{
				if (rectPoints.Length == 4)
				{
					Vector3[] worldPoints = rectPoints;

					CameraEntity ent = (CameraEntity)EntityManager.Instance.Get(layout.Key);
					if (ent != null)
					{
						Vector2 size = RectFormPoint(worldPoints);
						float distance1 = 0f;

						distance1 = 4f;

						CalceyePosition(ent, worldPoints, distance1,contentTransform.TransformDirection(Vector3.up));
						returnEnts.Add(ent);

					}
				}
			}
		}

		return returnEnts;
	}

	public List<TransformEntity> LayoutCameraByCamLayoutInfoCircle(List<GameObject> models, Transform contentTransform, Dictionary<string, List<int>> layoutByCameraIDs, bool isInner)
	{
		if (models == null || layoutByCameraIDs == null || models.Count == 0 || layoutByCameraIDs.Count == 0)
		{
			return null;
		}
		List<TransformEntity> returnEnts = new List<TransformEntity>();

		foreach (KeyValuePair<string, List<int>> layout in layoutByCameraIDs)
		{

			CameraEntity camera = (CameraEntity)EntityManager.Instance.Get(layout.Key);
			// The lookup result is added before the null check, so the returned list holds one
			// entry per key, and an entry may be null.
			returnEnts.Add(camera);

			if (camera != null)
			{
				// Each value lists four model indexes. The face corners of each model are computed
				// in that model's own transform.
				var topLeft = ConverterPointArrayCircle(models[layout.Value[0]], isInner);
				var bottomRight = ConverterPointArrayCircle(models[layout.Value[1]], isInner);
				var bottomLeft = ConverterPointArrayCircle(models[layout.Value[2]], isInner);
				var topRight = ConverterPointArrayCircle(models[layout.Value[3]], isInner);

				Vector3[] topLeftPoint = GetLayoutPoints(topLeft, models[layout.Value[0]].transform);
				Vector3[] bottomLeftPoint = GetLayoutPoints(bottomRight, models[layout.Value[1]].transform);
				Vector3[] bottomRightPoint = GetLayoutPoints(bottomLeft, models[layout.Value[2]].transform);
				Vector3[] topRightPoint = GetLayoutPoints(topRight, models[layout.Value[3]].transform);

				// The quad takes corner 0 (upper-left) of model value[0], corner 1 (lower-left) of
				// value[3], corner 2 (lower-right) of value[2] and corner 3 (upper-right) of
				// value[1].
				Vector3[] rectPoints = new Vector3[]
				{
						topLeftPoint[0],
						topRightPoint[1],
						bottomRightPoint[2] ,
						bottomLeftPoint[3]
				};


				if (rectPoints.Length == 4)
				{
					Vector3 normal = calculateNormal(rectPoints);

					Vector3 midPoint = rectPoints[0] + rectPoints[1] + rectPoints[2] + rectPoints[3];
					midPoint = midPoint / 4;


					Ray ray;

					// The ray is cast toward the model surface: along −normal for the inner face
					// and along +normal for the outer face.
					if (isInner)
					{
						ray = new Ray(midPoint, -normal);
					}
					else
					{
						ray = new Ray(midPoint, normal);
					}


					RaycastHit hit;
					// If the ray hits geometry on either scene layer within 100000 units, the hit
					// point replaces the midpoint, so the camera is measured from the visible
					// surface.
					if (Physics.Raycast(ray, out hit, 100000, 1 << LayerMask.NameToLayer("IIAScene") | 1 << LayerMask.NameToLayer("IIASceneIgore")))
					{
						midPoint = hit.point;
					}

					float distance = 4f;

					Vector3 pointFarNormal;
					Quaternion dirRot;
					if (!isInner)
					{
						pointFarNormal = GetPointInDirection(normal, midPoint, distance);
						dirRot = GetDirRotaion(-normal, contentTransform.TransformDirection(Vector3.up));
					}
					else
					{
						pointFarNormal = GetPointInDirection(normal, midPoint, distance);
						dirRot = GetDirRotaion(-normal, contentTransform.TransformDirection(Vector3.up));
					}

					pointFarNormal = camera.gameObject.transform.parent.InverseTransformPoint(pointFarNormal);
					camera.RefreshCenter(new LorviZa.Model.IIAVector3(pointFarNormal.x, pointFarNormal.y, pointFarNormal.z), true);

					camera.RefreshRotation(dirRot.iiaEularAngles(), true);
				}



			}

		}

		return returnEnts;
	}
	/// <summary>
	/// レイアウトに合わせてプロジェクターを配置する
	/// </summary>
	/// <param name="rects"></param>
	/// <param name="contentTransform"></param>
	/// <param name="projectors"></param>
	/// <param name="stackNum"></param>
	public void LayoutProjectors(List<Rect> rects, Transform contentTransform, List<BaseEntity> projectors, int stackNum)
	{
		if (rects == null || projectors == null)
		{
			return;
		}

		if (rects.Count == 0 || stackNum <= 0)
		{
			return;
		}

		// Each rect needs exactly stackNum projectors. Otherwise nothing is placed.
		if (rects.Count * stackNum != projectors.Count)
		{
			return;
		}

		// Each rect takes stackNum projectors in a row, as a layout entry lists its stacked
		// devices together. The count check requires rects.Count*stackNum entries.
		for (int i = 0; i < stackNum; i++)
		{
			for (int j = 0; j < rects.Count; j++)
			{
				Vector3[] pointvalue = ConverterPointArray(rects[j]);

				Vector3[] rectPoints = GetLayoutPoints(pointvalue, contentTransform);

				if (rectPoints == null)
				{
					return;
				}
				if (rectPoints.Length == 4)
				{
					Vector3[] worldPoints = rectPoints;

					// With stackNum = 2 and 3 rects, rect j = 1 takes projectors 2 (i = 0) and 3
					// (i = 1).
					ProjectorEntity ent = projectors[j * stackNum + i] as ProjectorEntity;
					Vector2 size = RectFormPoint(worldPoints);
					var displayRatio = size.x / size.y;
					// The half width is divided by 0.70710677 and then by tan(half spot angle).
					// For a quad 4 wide with spotAngle 60, this gives 2 / 0.7071 ≈ 2.83 and 2.83 /
					// 0.577 ≈ 4.9. When the projector's aspect exceeds the quad's, half the height
					// times that aspect is used instead.
					float distance1 = size.x * 0.5f / 0.70710677f;
					if (ent.AspectRatio > displayRatio)
					{
						distance1 = size.y * 0.5f / 0.70710677f * ent.AspectRatio;
					}
					float distance = distance1 / Mathf.Tan(ent.projector.spotAngle * 0.5f * Mathf.Deg2Rad);

					CalceyePosition(ent, worldPoints, distance, contentTransform.TransformDirection(Vector3.up));
				}
			}
		}
	}

	/// <summary>
	/// レイアウト情報によってカメラを配置
	/// </summary>
	/// <param name="rects"></param>
	/// <param name="contentEntity"></param>
	/// <param name="camera"></param>
	/// <param name="contentTransform"></param>
	public void LayoutCamerasByLayoutIndex(List<Rect> rects, BaseEntity contentEntity, BaseEntity camera, Transform contentTransform)
	{
		if (rects == null || camera == null || contentEntity == null)
		{
			return;
		}

		// contentEntity.data must be a ContentsOutlineSimObject; the direct cast throws otherwise.
		var contentobj = (ContentsOutlineSimObject)contentEntity.data;
		CamLayoutInformation camLayout = contentobj.CamLayoutInfo;
		PjLayoutInformation pjLayoutInformation = contentobj.PjLayoutInfo;

		if (camLayout == null || camLayout.CamLayoutList.Count <= 0)
		{
			return;
		}
		CamLayout layout = null;

		for (int i = 0; i < camLayout.CamLayoutList.Count; i++)
		{
			// The first cam layout whose ObjId equals the camera's parent id is used.
			if (camera.data.ParentId == camLayout.CamLayoutList[i].ObjId)
			{
				layout = camLayout.CamLayoutList[i];
				break;
			}
		}

		// IDが見つからないことによって、処理は行わない
		if (layout == null)
		{
			return;
		}


		List<Rect> selectRects = new List<Rect>();
		List<int> selectRectsIndex = new List<int>();

		// Rect index i is assumed to match entry i of PjLayoutList. The selected indexes stay in
		// ascending, row-major order.
		for (int i = 0; i < contentobj.PjLayoutInfo.PjLayoutList.Count; i++)
		{
			if (layout.PjObjIdList.Contains(contentobj.PjLayoutInfo.PjLayoutList[i].ObjId))
			{
				selectRects.Add(rects[i]);
				selectRectsIndex.Add(i);
			}
		}

		// The result is (rows, columns) of the block that bounds the selected cells. For a 3 × 3
		// grid with cells 1, 2, 4, 5 it is (2, 2), so the rect at position 1 ends the first row
		// and the one at position 2 starts the last row.
		var minMaxRowCol = FindSubmatrixDimensions(pjLayoutInformation.PjLayoutNumV, pjLayoutInformation.PjLayoutNumH, selectRectsIndex.ToArray());
		Rect topleft = selectRects.First();
		Rect topRight = selectRects[minMaxRowCol.Item2 - 1];
		Rect bottomleft = selectRects.Last();
		Rect bottomRight = selectRects[minMaxRowCol.Item2 * (minMaxRowCol.Item1 - 1)];

		Vector3 topLeftPoint = new Vector3(topleft.x - topleft.width * 0.5f, topleft.y + topleft.height * 0.5f, -0.5f);
		Vector3 bottomLeftPoint = new Vector3(bottomRight.x - bottomRight.width * 0.5f, bottomRight.y - bottomRight.height * 0.5f, -0.5f);
		Vector3 bottomRightPoint = new Vector3(bottomleft.x + bottomleft.width * 0.5f, bottomleft.y - bottomleft.height * 0.5f, -0.5f);
		Vector3 topRightPoint = new Vector3(topRight.x + topRight.width * 0.5f, topRight.y + topRight.height * 0.5f, -0.5f);

		Vector3[] rectPoints1 = new Vector3[] { topLeftPoint, bottomLeftPoint, bottomRightPoint, topRightPoint };

		// The corners are converted with the content entity's own transform, while the up vector
		// below comes from contentTransform.
		Vector3[] rectPoints = GetLayoutPoints(rectPoints1, contentEntity.gameObject.transform);

		if (rectPoints == null)
		{
			return;
		}
		if (rectPoints.Length == 4)
		{
			Vector3[] worldPoints = rectPoints;

			CameraEntity ent = camera as CameraEntity;
			Vector2 size = RectFormPoint(worldPoints);

			var camcamera = ent.cameraDisplay;
		
			// This converts the camera's vertical field of view into its horizontal one for the
			// current aspect.
			var verticalDegree = Camera.VerticalToHorizontalFieldOfView(camcamera.fieldOfView, camcamera.aspect);

			float distance1 = 0f;
			float screenRatio = size.x / size.y;

			float part = size.x * 0.5f;
			if (camcamera.aspect > screenRatio)
			{
				part = size.y * 0.5f * camcamera.aspect;
			}

			// Example: a quad measuring (4, 2) and a camera aspect of 1.78, which is less than 2,
			// keep part = 2. With a 60° vertical FOV the horizontal FOV is ≈ 91.5°, and tan 45.75°
			// ≈ 1.03, so the distance is 2 × 1.4 / 1.03 ≈ 2.73.
			distance1 = part * 1.4f / Mathf.Tan(verticalDegree * 0.5f * Mathf.Deg2Rad);

			CalceyePosition(ent, worldPoints, distance1, contentTransform.TransformDirection(Vector3.up));

		}
	}

	/// <summary>
	/// ローカル座標をワールド座標に変換する
	/// </summary>
	/// <param name="rayPoint"></param>
	/// <param name="contentTransform"></param>
	/// <returns></returns>
	private Vector3[] GetLayoutPoints(Vector3[] rayPoint, Transform contentTransform)
	{

		Dictionary<int, RaycastHit> keyValuePairs = new Dictionary<int, RaycastHit>();
		Dictionary<int, Vector3> points = new Dictionary<int, Vector3>();

		// The output always holds four entries, so rayPoint may hold at most four points. Any
		// entries beyond those given stay at Vector3.zero.
		Vector3[] hitPoint = new Vector3[4];

		for (int j = 0; j < rayPoint.Length; j++)
		{

			// TransformPoint applies the content's position, rotation and scale, so rect units are
			// local to the content.
			Vector3 worldPoint = contentTransform.TransformPoint(rayPoint[j]);
			hitPoint[j] = worldPoint;
		}



		return hitPoint;
	}
	/// <summary>
	/// This returns the row and column counts of the smallest block containing every given
	/// row-major index. With an empty array it returns (2 − rows, 2 − cols).
	/// </summary>
	private (int, int) FindSubmatrixDimensions(int rows, int cols, int[] subarray)
	{
		int minRow = rows - 1, maxRow = 0;
		int minCol = cols - 1, maxCol = 0;

		foreach (int index in subarray)
		{
			int row = index / cols;
			int col = index % cols;

			minRow = Mathf.Min(minRow, row);
			maxRow = Mathf.Max(maxRow, row);
			minCol = Mathf.Min(minCol, col);
			maxCol = Mathf.Max(maxCol, col);
		}

		int m = maxRow - minRow + 1;
		int n = maxCol - minCol + 1;

		return (m, n);
	}

	/// <summary>
	/// オブジェクトを削除する
	/// </summary>
	private void DestoryObjList(List<GameObject> objects)
	{
		if (objects == null)
		{
			return;
		}

		foreach (GameObject item in objects)
		{
			GameObject.Destroy(item);
		}
		objects.Clear();


	}

	private bool isOnSamePlane(Vector3[] points)
	{
		if (points == null)
		{
			return false;
		}
		if (points.Length != 4)
		{
			return false;
		}

		Vector3 vectorAB = points[1] - points[0]; // Vector from point A to point B
		Vector3 vectorAC = points[2] - points[0]; // Vector from point A to point C

		Vector3 planeNormal = Vector3.Cross(vectorAB, vectorAC); // Normal of the plane

		// All points are collinear, can't form a plane
		if (planeNormal == Vector3.zero)
		{
			return false;
		}

		for (int i = 3; i < points.Length; i++)
		{
			// Check if the vector from any point to A is orthogonal to the plane's normal
			if (Mathf.Abs(Vector3.Dot(planeNormal, points[i] - points[0])) / planeNormal.magnitude > 0.001f)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// 指定した4つの座標から面の法線ベクトルを求める
	/// </summary>
	/// <param name="points">４座標</param>
	/// <returns>面の法線</returns>
	private Vector3 calculateNormal(Vector3[] points)
	{

		// For the order top-left, bottom-left, bottom-right on z = −0.5, a = (1,0,0) and b =
		// (0,−1,0), so the cross product is (0,0,−1), pointing away from that face of a unit cube.
		Vector3 aVector = points[2] - points[1];
		Vector3 bVector = points[1] - points[0];

		Vector3 returnVector = Vector3.Cross(aVector, bVector);
		return returnVector.normalized;
	}

	private Vector3 GetPointInDirection(Vector3 dir, Vector3 point, float distance)
	{
		// Normalizing makes distance a length in world units whatever the magnitude of dir. A zero
		// dir leaves the point unchanged.
		Vector3 normalize = dir.normalized;
		Vector3 addNormal = normalize * distance;

		return point + (addNormal);
	}

	private Quaternion GetDirRotaion(Vector3 inverseDir, Vector3 wards)
	{
		// The result faces along inverseDir, with wards used as the up hint for roll.
		return Quaternion.LookRotation(inverseDir, wards);
	}

	/// <summary>
	/// 指定した座標グループの中点を返す
	/// </summary>
	/// <param name="points"></param>
	/// <returns></returns>
	private Vector3 GetMidpoint(Vector3[] points)
	{
		// This is the arithmetic mean of the points. An empty array divides by zero, and every
		// component comes out NaN.
		Vector3 sum = Vector3.zero;
		points.ToList().ForEach(point =>
		{
			sum = sum + point;
		});
		return sum / points.Length;
	}

	/// <summary>
	/// コンテンツの四隅座標を返す（常に null）
	/// </summary>
	/// <param name="entity"></param>
	/// <returns></returns>
	private Vector3[] ContentToVectorArray(ContentsOutlineSimEntity entity)
	{
		return null;
	}

	/// <summary>
	/// 座標リストから位置計算を行い、エンティティを配置する
	/// </summary>
	/// <param name="baseEntity"></param>
	/// <param name="points"></param>
	/// <param name="distance"></param>
	/// <param name="wards"></param>
	public void CalceyePosition(TransformEntity baseEntity, Vector3[] points, float distance, Vector3 wards)
	{
		// The normal and midpoint come from the quad's corner order. The result is a pose standing
		// off the surface along the normal and facing back toward it.
		Vector3 normal = calculateNormal(points);

		Vector3 midPoint = GetMidpoint(points);

		// The ray points into the surface along −normal, so the distance is measured from any
		// scene geometry found behind the quad's center.
		Ray ray = new Ray(midPoint, -normal);

		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 100000, 1 << LayerMask.NameToLayer("IIAScene") | 1 << LayerMask.NameToLayer("IIASceneIgore")))
		{
			midPoint = hit.point;
		}

		// For a midpoint at (0, 0, −0.5) with normal (0, 0, −1) and distance 3, the entity goes to
		// (0, 0, −3.5) and looks toward +z.
		Vector3 pointFarNormal = GetPointInDirection(normal, midPoint, distance);

		Quaternion dirRot = GetDirRotaion(-normal, wards);

		// The position is stored in the parent's local space, so the entity must have a parent
		// transform.
		pointFarNormal = baseEntity.gameObject.transform.parent.InverseTransformPoint(pointFarNormal);
		baseEntity.RefreshCenter(new LorviZa.Model.IIAVector3(pointFarNormal.x, pointFarNormal.y, pointFarNormal.z), true);

		baseEntity.RefreshRotation(dirRot.iiaEularAngles(), true);
	}

	public Vector2 RectFormPoint(Vector3[] points)
	{
		// x of the result is the distance from corner 1 to corner 2 and y is the distance from
		// corner 0 to corner 1. For the top-left, bottom-left, bottom-right order, x is the bottom
		// edge and y is the left edge.
		float width = Vector3.Distance(points[0], points[1]);

		float height = Vector3.Distance(points[1], points[2]);

		return new Vector2(height, width);
	}

	#endregion Private Methods ---------------------------------------------
}
