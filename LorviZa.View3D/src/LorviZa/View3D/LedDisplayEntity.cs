/*
 * Builds and drives the 3D model of an LED wall. CreateObj puts a black cube body, a textured
 * screen quad and a black cover quad under one model object, sizes them from strings in the
 * LedDisplayObject's model data, reads weights and viewing angles, and creates a native texture
 * sender for a black-filled texture bound to the screen material. Init starts a coroutine that
 * asks that sender to render a frame whenever its status query returns 0. Each Tick throttles a
 * weight label shown in Edit mode for the 2D view type, and in Play mode dims the screen as the
 * scene camera moves outside the viewing angles. EditModeChange swaps which quad is visible, and
 * Destroy stops the coroutine and releases the label, objects, sender and texture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Battlehub.RTCommon;
using Battlehub.RTHandles;
using LorviZa.Model;
using TMPro;
using Unity.VisualScripting;
using UnityEngine;

namespace LorviZa.View3D {
    //LED WALL
    public class LedDisplayEntity : TransformEntity {
        public string prevBaseMapPath = "";

        /// <summary>
        /// 表示物パネル
        /// </summary>
        public GameObject screen;

        /// <summary>
        /// 黒画面
        /// </summary>
        public GameObject screenBlack;

        /// <summary>
        /// 表示ｒエリア
        /// </summary>
        public GameObject display;

        // 画面更新間隔_10fps
        private float surfaceInterval = 0.1f;

        // 面更新経過時間
        private float surfaceTickTime = 0;

        // 重量表⽰
        private TextMeshProUGUI weightText;
        /// <summary>
        /// Created lazily by SurfaceTick on its first qualifying pass; null means no label exists
        /// yet, and Destroy destroys its GameObject.
        /// </summary>
        private RectTransform weightTextRect;

        // 重量【表示パネル】
        private float displayWeight = 0.0f;

        //　重量【映像制御機器収納ボックス】
        private float controlBoxWeight = 0.0f;

        //　重量【電源供給ボックス】
        private float powerBoxWeight = 0.0f;

        // 水平・垂直視野角
        private Vector2 fov;

        // レンダラー
        public nint Sender
        {
            // Native handle of the texture sender; it stays zero until CreateImageSender runs and
            // is zeroed again in Destroy.
            get { return sender; }
        }

        // 転写先
        private nint sender = System.IntPtr.Zero;

        // 現在のデバイスタイプ
        private UnityEngine.Rendering.GraphicsDeviceType deviceType = UnityEngine.SystemInfo.graphicsDeviceType;

        // 表示物表⽰⽤の画像サイズ
        private int imageWidth = 1920;
        /// <summary>
        /// CreateImageSender allocates a 1920x1080 texture, filling 2,073,600 black pixels each
        /// time it runs.
        /// </summary>
        private int imageHeight = 1080;
        /// <summary>
        /// Recreated by every CreateImageSender call, and the previous one is destroyed first.
        /// </summary>
        private Texture2D ledDisplayImage;

        // tex生成コルーチン
        NewCoroutine renderTask;

        /// <summary>
        /// A wrong data type is only logged; construction still completes, and m_data then yields
        /// null.
        /// </summary>
        public LedDisplayEntity(BaseObject data) : base(data) {
            if (!(data is LedDisplayObject)) {
                Debug.LogError("data type is not type of LedDisplayObject");
            }
        }

        /// <summary>
        /// Cast with "as", so it is null when data is not a LedDisplayObject.
        /// </summary>
        private LedDisplayObject m_data {
            get { return data as LedDisplayObject; }
        }

        /// <summary>
        /// A new dictionary is built on every read, and only the None, Move and Rotate tools have
        /// entries here.
        /// </summary>
        protected override Dictionary<RuntimeTool, EntityHandleTool> usefulToolList {
            get {
                Dictionary<RuntimeTool, EntityHandleTool> temp = new();
                temp.Add(RuntimeTool.None, EntityHandleTool.None);
                temp.Add(RuntimeTool.Move, EntityHandleTool.GeneralMove);
                temp.Add(RuntimeTool.Rotate, EntityHandleTool.GeneraRotate);
                return temp;
            }
        }

        /// <summary>
        /// The coroutine is started through Tools.Instance for this entity, and its handle is kept
        /// so Destroy can stop it.
        /// </summary>
        public override void Init() {
            base.Init();
            // 定期的なテクスチャ生成スタート
            renderTask = Tools.Instance.StartCoroutine(this, RenderTextureTask());
        }

        /// <summary>定周期で映像をテクスチャに書き込むコルーチン</summary>
        private IEnumerator RenderTextureTask() {
            // Loops until stopped through renderTask in Destroy; each pass waits for the end of
            // the frame first, so the skip checks below run at most once per frame.
            while (true) {
                yield return new WaitForEndOfFrame();
                if (!runState) {
                    continue;
                }

                if (data.Hide) {
                    continue;
                }

                // Before CreateObj has made a sender the handle is zero and nothing is sent; a
                // frame is pushed only when the status query returns 0, and a sending pass takes
                // two end-of-frame waits plus the 0.05 s pause.
                if (sender != System.IntPtr.Zero && UnityCommunicationNativeManager.Instance.GetTextureSenderRenderStatus(sender) == 0) {
                    // 映像データの更新
                    UpdateProjectorImage();
                    // Waiting one more end of frame puts TextureSenderRenderFrame a frame after
                    // UpdateProjectorImage.
                    yield return new WaitForEndOfFrame();
                    UnityCommunicationNativeManager.Instance.TextureSenderRenderFrame(sender);
                }

                // 定周期
                yield return new WaitForSeconds(0.05f);
            }
        }

        // テクスチャ更新
        public void UpdateProjectorImage() {
        }

        /// <summary>
        /// 　表示部３D作成
        /// </summary>
        /// <param name="callback"></param>
        public override void CreateObj(Action<object> callback) {
            // The base call creates _gameObject; if it is still null nothing is built and the
            // callback is never invoked.
            base.CreateObj(callback);
            if (_gameObject == null) {
                return;
            }
            // The model sits at identity under the entity, so every part below is placed relative
            // to the entity's own transform.
            _model = new GameObject();
            _model.transform.localScale = Vector3.one;
            _model.transform.SetParent(_gameObject.transform);
            _model.transform.localPosition = Vector3.zero;
            _model.transform.localRotation = Quaternion.identity;

            // Both sizes fall back to defaults when the model data strings are missing or
            // malformed.
            Vector3 screenSizeVec = GetScreenSize();
            Vector3 displaySizeVec = GetDisplaySize();

            // 表示面初期化
            screen = GameObject.CreatePrimitive(PrimitiveType.Quad);
            screen.name = "screen";
            screen.transform.localScale = screenSizeVec;
            // The cover quad below gets the same scale and rotation, so the two quads coincide and
            // only the active one is seen.
            screen.transform.localRotation = Quaternion.Euler(90, 90, -90);

            // シュリン初期化
            screenBlack = GameObject.CreatePrimitive(PrimitiveType.Quad);
            screenBlack.name = "screenBlack";
            screenBlack.transform.localScale = screenSizeVec;
            screenBlack.transform.localRotation = Quaternion.Euler(90, 90, -90);

            // 表示部初期化
            display = GameObject.CreatePrimitive(PrimitiveType.Cube);
            display.name = "display";
            display.transform.localScale = displaySizeVec;

            // 表示物を親に追加
            screen.transform.SetParent(_model.transform);
            screenBlack.transform.SetParent(_model.transform);
            display.transform.SetParent(_model.transform);
            screen.transform.localPosition = Vector3.zero;
            screenBlack.transform.localPosition = Vector3.zero;
            // The cube is pushed along local z by half its depth plus 0.001, so it spans z 0.001
            // to depth+0.001 and never shares a plane with the quads at z 0; for depth 0.0755 its
            // centre sits at 0.03875.
            display.transform.localPosition = new Vector3(0, 0, displaySizeVec.z * 0.5f + 0.001f);

            // マテリアル初期化
            Material emissionMateria = Resources.Load<Material>("OpaqueMaterial");
            // Copies of the loaded material are made so the property changes below do not alter
            // the shared asset.
            var lampMat = new Material(emissionMateria);
            lampMat.SetFloat("_Rear", 0);
            lampMat.SetFloat("_Luminous", 1.1f);

            screen.gameObject.GetComponent<Renderer>().material = lampMat;
            screenBlack.gameObject.GetComponent<Renderer>().material = lampMat;
            // Reading Renderer.material gives this renderer its own instance, so turning it black
            // leaves the screen quad's copy of lampMat unchanged.
            screenBlack.GetComponent<Renderer>().material.color = Color.black;

            var displayMat = new Material(emissionMateria);
            displayMat.SetFloat("_Rear", 0);
            display.gameObject.GetComponent<Renderer>().material = displayMat;
            display.gameObject.GetComponent<Renderer>().material.color = Color.black;

            _model.name = "LedDisplay";

            //親を追加
            if (Parent != null) {
                _gameObject.transform.SetParent(Parent.gameObject.transform);
            }

            //レイヤーを変更
            SetLayer(LayerMask.NameToLayer("IIAScene"));

            // Weights are read here once, before SurfaceTick ever shows the label.
            UpdateDisPlayWeight();

            // サンダーを準備
            CreateImageSender();

            // The screen material is set to white and bound to the texture that CreateImageSender
            // just made.
            screen.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f);
            screen.GetComponent<Renderer>().material.SetTexture("_BaseMap", ledDisplayImage);
            // Stored as half angles, which UpdateDisPlayViewAng compares against angles measured
            // from the screen's axis.
            fov = GetDisplayFov();

            // Starting visibility follows the same rule as EditModeChange: the black cover in Edit
            // mode, the textured screen otherwise.
            if (editModeType == EditModeType.Edit) {
                screen.SetActive(false);
                screenBlack.SetActive(true);
            }
            else {
                screen.SetActive(true);
                screenBlack.SetActive(false);
            }

            if (callback != null) {
                callback.Invoke(_gameObject);
            }
        }

        /// <summary>
        /// Tears down any previous sender and texture before making new ones; the old sender is
        /// deleted before the texture whose native pointer it was created from is destroyed.
        /// </summary>
        private void CreateImageSender() {
            // 先に既存のサンダーを破棄
            if (sender != System.IntPtr.Zero) {
                UnityCommunicationNativeManager.Instance.DeleteTextureSender(sender);
                sender = System.IntPtr.Zero;
            }

            if (ledDisplayImage) {
                UnityEngine.Object.Destroy(ledDisplayImage);
            }

            // 透過をありにしたTexture2Dを作成
            if (deviceType == UnityEngine.Rendering.GraphicsDeviceType.Direct3D11) {
                // Direct3D11 gets a BGRA32 texture and every other device type gets RGBA32.
                ledDisplayImage = new Texture2D(imageWidth, imageHeight, TextureFormat.BGRA32, false);
            }
            else {
                ledDisplayImage = new Texture2D(imageWidth, imageHeight, TextureFormat.RGBA32, false);
            }

            // 塗りつぶしておく
            Color[] fillColor = new Color[imageWidth * imageHeight];
            System.Array.Fill(fillColor, Color.black);
            ledDisplayImage.SetPixels(fillColor);
            ledDisplayImage.filterMode = FilterMode.Bilinear;
            // Apply uploads the black pixels to the GPU before the native pointer is handed to the
            // sender.
            ledDisplayImage.Apply();

            // サンダーを準備
            sender = UnityCommunicationNativeManager.Instance.CreateTextureSender(ledDisplayImage.GetNativeTexturePtr());
        }

        /// <summary>
        /// The label throttle runs in every mode, while the viewing-angle dimming runs only in Play
        /// mode with the display visible.
        /// </summary>
        public override void Tick() {
            base.Tick();
            // 面更新
            SurfaceTick(surfaceInterval);
            if (data.Hide || editModeType != EditModeType.Play) {
                return;
            }
            UpdateDisPlayViewAng();
        }

        /// <summary>
        /// Time accumulates until it exceeds the interval; at 0.03 s per frame the fourth frame
        /// reaches 0.12 and triggers, and the reset to 0 drops the overshoot.
        /// </summary>
        private void SurfaceTick(float interval) {
            surfaceTickTime += Time.deltaTime;

            if (surfaceTickTime <= interval) {
                return;
            }

            surfaceTickTime = 0f;

            // The label appears only for a visible display in Edit mode with the 2D view type;
            // every other case falls to the final branch, which hides it.
            if (!m_data.Hide && editModeType == EditModeType.Edit && m_data.LedDisplayViewType == LedDisplayViewType.Wiew2D) {
                if (weightTextRect == null) {
                    // 重量表示コンポーネントを作成
                    weightTextRect = CameraEntityWidget.Instance.CreateViewInfo();
                    weightText = weightTextRect.GetComponentInChildren<TextMeshProUGUI>();
                    weightTextRect.gameObject.SetActive(false);
                }

                // カメラ
                Camera mainCamera = m_editor.GetWindow(RuntimeWindowType.Scene).Camera;
                var targetWorldPos = this.gameObject.transform.position;

                // カメラ方向
                if (Vector3.Angle(mainCamera.transform.forward, this.gameObject.transform.TransformDirection(Vector3.forward)) < 90) {
                    weightTextRect.gameObject.SetActive(true);
                    float weight = displayWeight;
                    if (m_data.IsControlBox) {
                        weight += controlBoxWeight;
                    }
                    if (m_data.IsPowerBox) {
                        weight += powerBoxWeight;
                    }
                    // Box weights are added only when their flags are set; a panel weight of 30.2
                    // plus a control box of 5.1 displays "35.3kg".
                    weightText.text = $"{weight.ToString("f1")}kg";
                    // The rect is resized to the text's preferred size within 500 by 27.
                    weightTextRect.sizeDelta = weightText.GetPreferredValues(500, 27);
                    // The label sits at the screen position of the entity's origin as seen by the
                    // scene camera.
                    weightTextRect.gameObject.transform.position = RectTransformUtility.WorldToScreenPoint(mainCamera, targetWorldPos);
                }
                else if (weightTextRect) {
                    weightTextRect.gameObject.SetActive(false);
                }
            }
            else if (weightTextRect) {
                weightTextRect.gameObject.SetActive(false);
            }
        }

        protected override void RefreshObject(BaseObject data = null) {
            base.RefreshObject(data);
            RefreshLedDisplayObject();
        }

        private void RefreshLedDisplayObject() {
        }

        /// <summary>
        /// 編集モードの変更
        /// </summary>
        public override void EditModeChange(EditModeType editMode) {
            base.EditModeChange(editMode);

            // The switch reads editModeType after the base call, and modes other than Edit and
            // Play leave both quads as they were.
            switch (editModeType) {
                case EditModeType.Edit:
                    screen.SetActive(false); // 表示パネル
                    screenBlack.SetActive(true); // シュリン
                    break;
                case EditModeType.Play:
                    screen.SetActive(true);
                    screenBlack.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// グリッドマテリアル生成
        /// </summary>
        private Material CreateDrawMaterial() {
            // Builds a translucent orange material with depth writing turned off.
            var mat = new Material(Shader.Find("Battlehub/RTHandles/Models/AxisShader"));
            mat.color = new Color32(255, 128, 0, 120);
            
            mat.SetFloat("_ZWrite", 0);
            return mat;
        }

        /// <summary>
        /// Parses a "WxHxD" string and divides each part by 1000, so "3600x2000x75.5" gives (3.6,
        /// 2, 0.0755); a missing string or a part count other than three returns the defaults.
        /// </summary>
        private Vector3 GetDisplaySize() {
            Vector3 resultVec = new Vector3(3.6f, 2f, 0.0755f);
            if (m_data.LedDisplayModelData == null) {
                return resultVec;
            }
            if (m_data.LedDisplayModelData.Size == null || m_data.LedDisplayModelData.Size == "") {
                return resultVec;
            }
            string[] ledDisplaySizeArray = m_data.LedDisplayModelData.Size.Split('x');
            
            if (ledDisplaySizeArray == null || ledDisplaySizeArray.Length != 3) {
                return resultVec;
            }
            try {
                // Parts are assigned one by one, so a parse failure on a later part returns the
                // earlier parsed values with defaults for the rest.
                resultVec.x = Convert.ToSingle(ledDisplaySizeArray[0]) / 1000f;
                resultVec.y = Convert.ToSingle(ledDisplaySizeArray[1]) / 1000f;
                resultVec.z = Convert.ToSingle(ledDisplaySizeArray[2]) / 1000f;
                return resultVec;
            }
            catch (System.Exception) {
                return resultVec;
            }
        }

        /// <summary>
        /// Parses a two-part "AxB" string, divides each part by 10000 into x and z and fixes y at
        /// 1, so "3600x2000" gives (0.36, 1, 0.2), which equals the defaults.
        /// </summary>
        private Vector3 GetScreenSize() {
            Vector3 resultVec = new Vector3(0.36f, 1f, 0.2f);
            if (m_data.LedDisplayModelData == null) {
                return resultVec;
            }
            if (m_data.LedDisplayModelData.ScreenSize == null || m_data.LedDisplayModelData.ScreenSize == "") {
                return resultVec;
            }
            string[] ledDisplaySizeArray = m_data.LedDisplayModelData.ScreenSize.Split('x');

            if (ledDisplaySizeArray == null || ledDisplaySizeArray.Length != 2) {
                return resultVec;
            }
            try {
                resultVec.y = 1.0f;
                resultVec.x = Convert.ToSingle(ledDisplaySizeArray[0]) / 10000f;
                resultVec.z = Convert.ToSingle(ledDisplaySizeArray[1]) / 10000f;
            
                return resultVec;
            }
            catch (System.Exception) {
                return resultVec;
            }
        }

        /// <summary>
        /// Parses "H/V" and halves each part, so "160/140" gives (80, 70); a missing string or a
        /// part count other than two leaves 90 on both axes.
        /// </summary>
        private Vector2 GetDisplayFov() {
            Vector2 resultVec = new Vector2(90f, 90f);
            if (m_data.LedDisplayModelData == null || m_data.LedDisplayModelData.Fov == null || m_data.LedDisplayModelData.Fov == "") {
                return resultVec;
            }
            string[] _fov = m_data.LedDisplayModelData.Fov.Split('/');

            if (_fov == null || _fov.Length != 2) {
                return resultVec;
            }
            try {
                resultVec.x = Convert.ToSingle(_fov[0]) * 0.5f;
                resultVec.y = Convert.ToSingle(_fov[1]) * 0.5f;
            
                return resultVec;
            }
            catch (System.Exception) {
                return resultVec;
            }
        }

        /// <summary>
        /// All three weights are reset first, so a parse failure, or null model data, which also
        /// throws inside the try, leaves that weight and every later one at 0.
        /// </summary>
        private void UpdateDisPlayWeight() {
            displayWeight = 0.0f;
            controlBoxWeight = 0.0f;
            powerBoxWeight = 0.0f;

            try {
                displayWeight = Convert.ToSingle(m_data.LedDisplayModelData.DisplayPanelWeight);
                controlBoxWeight = Convert.ToSingle(m_data.LedDisplayModelData.ControlBoxWeight);
                powerBoxWeight = Convert.ToSingle(m_data.LedDisplayModelData.PowerBoxWeight);
            }
            catch {

            }

        }

        /// <summary>
        /// The coroutine is stopped first so it cannot touch the sender while the sender and
        /// texture are being released.
        /// </summary>
        public override void Destroy() {
            // 定期的なテクスチャ生成の終了
            if (Tools.Instance != null && renderTask != null) {
                Tools.Instance.StopCoroutine(this, renderTask);
            }
            UnityEngine.Object.Destroy(screen);
            UnityEngine.Object.Destroy(screenBlack);
            UnityEngine.Object.Destroy(display);
            
            if (weightTextRect) {
                weightTextRect.gameObject.SetActive(false);
                UnityEngine.Object.Destroy(weightTextRect.gameObject);
            }

            // サンダー廃棄
            if (sender != System.IntPtr.Zero) {
                UnityCommunicationNativeManager.Instance.DeleteTextureSender(sender);
            }
            // Zeroed in every case so Sender reports no handle after destruction.
            sender = System.IntPtr.Zero;

            if (ledDisplayImage) {
                UnityEngine.Object.Destroy(ledDisplayImage);
            }
            base.Destroy();
        }

        // カメラから見るLEDディスプレイ表示面の視野角を更新
        private void UpdateDisPlayViewAng() {
            // 面からカメラへのベクトル
            Vector3 displayToCamVec = (m_editor.GetWindow(RuntimeWindowType.Scene).Camera.transform.position - screen.transform.position).normalized;

            // カメラ方向
            float verticalAngle = CalculateVerticalAngle(displayToCamVec, screen.transform.up);

            // Both angles are measured against the screen quad's local up axis.
            float horizontalAngle = CalculateHorizontalAngle(displayToCamVec, screen.transform.up);

            // The vertical check runs first and wins when both angles exceed their limits; with
            // fov.y 70 and 80 degrees vertical, brightness is (1-(80-70)/20)*0.1 = 0.05, so it
            // falls to 0.1 just past the limit and fades to 0 at 90.
            if (Mathf.Abs(verticalAngle) > fov.y || Mathf.Abs(horizontalAngle) > fov.x) {
                float colorVal = 0;
                if (Mathf.Abs(verticalAngle) > fov.y) {
                    colorVal = ((1f - (Mathf.Clamp(Mathf.Abs(verticalAngle), 0, 90) - fov.y) / (90 - fov.y)) * 0.1f);
                }
                else if (Mathf.Abs(horizontalAngle) > fov.x) {
                    colorVal = ((1f - (Mathf.Clamp(Mathf.Abs(horizontalAngle), 0, 90) - fov.x) / (90 - fov.x)) * 0.1f);
                }

                screen.gameObject.GetComponent<Renderer>().material.color = new Color(colorVal, colorVal, colorVal, 1);
            }
            else {
                // Inside both limits the screen shows at full white.
                screen.gameObject.GetComponent<Renderer>().material.color = Color.white;
            }
        }


        // 垂直角度の計算
        private float CalculateVerticalAngle(Vector3 viewVec, Vector3 normalVec) {
            // 垂直方向
            float viewVecY = viewVec.y;
            // Each vector becomes (horizontal length, height); the horizontal length is never
            // negative, so the result compares elevations only, e.g. a view straight up (0,1)
            // against a level axis (1,0) gives 90.
            float viewVecXZLength = new Vector2(viewVec.x, viewVec.z).magnitude;
            var viewVec2D = new Vector2(viewVecXZLength, viewVecY);
        
            // 垂直方向
            float normalVecY = normalVec.y;
            float normalVecXZLength = new Vector2(normalVec.x, normalVec.z).magnitude;
            var normalVec2D = new Vector2(normalVecXZLength, normalVecY);

            //どちらかのベクトルが(0, 0)の場合、角度計算で例外が発生するため0をリターンしておく
            if (viewVec2D.sqrMagnitude < 0.0001f || normalVec2D.sqrMagnitude < 0.0001f) return 0;
                
            // Angleメソッドは符号を返してくれない為、SignedAngleメッドを使用
            return Mathf.Abs((Vector2.SignedAngle(normalVec2D, viewVec2D)));
        }

        // 水平角度の計算
        private float CalculateHorizontalAngle(Vector3 viewVec, Vector3 normalVec) {
            // A vector with no horizontal part normalizes to zero, and the guard below then
            // returns 0.
            Vector3 viewVec2D = new Vector3(viewVec.x, 0, viewVec.z).normalized;
            Vector3 normalVec2D = new Vector3(normalVec.x, 0, normalVec.z).normalized;

            // どちらかのベクトルが(0, 0)の場合、角度計算で例外が発生するため0をリターンしておく
            if (viewVec2D.sqrMagnitude < 0.0001f || normalVec2D.sqrMagnitude < 0.0001f) return 0;
            
            // The clamp keeps rounding from pushing the dot product outside Acos's domain; (1,0,1)
            // against (1,0,0) gives 45, and results range from 0 to 180.
            return Mathf.Acos(Mathf.Clamp(Vector3.Dot(viewVec2D, normalVec2D), -1, 1)) * Mathf.Rad2Deg;
        }
    }
}
