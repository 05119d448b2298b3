/*
 * Draws three thin lines along world X, Y and Z through the handle's position and lets the user
 * drag that position along one of them. Start hooks CommandBuffer onto an RTECamera added to the
 * window camera, and UpdateOverride refreshes it every frame so the lines follow the handle.
 * OnEnable builds the line meshes, per-axis materials and child mesh colliders that HitTest
 * raycasts against. HitTest also stores m_matrix and m_inverse, which OnBeginDrag and OnDrag read,
 * so a drag relies on a hit test having run first. OnDrag keeps the position inside the stage
 * bounds, honours per-axis locks, steps by the grid unit and undoes moves beyond the camera's far
 * clip range.
 */
using Battlehub.RTCommon;
using Battlehub.RTHandles;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace LorviZa.View3D
{
    /// <summary>
    /// 原点表示を生成する
    /// </summary>
    [DefaultExecutionOrder(1)]
    public class OriginHandle : BaseHandle
    {
        /// <summary>
        /// グリッドの大きさ
        /// </summary>
        public float GridSize = 1f;

        //選択部分
        private IRTECamera rteCamera;

        //スナップポイントの算出に使用
        private Vector3 m_cursorPosition;

        //ハンドルの位置取り
        private Vector3 m_currentPosition;

        //ハンドルの位置取り
        private Vector3 m_prevPoint;

        //オフセット用
        private Matrix4x4 m_matrix;

        //オフセット用
        private Matrix4x4 m_inverse;

        //ドラッグ前のマウスの位置
        private Vector2 m_prevMousePosition;

        /// <summary>
        /// グリッドの表示が更新されない不具合対応
        /// </summary>
        private RuntimeHandleAxis oldAxis = RuntimeHandleAxis.None;

        //グリッド表示用
        private Mesh m_xline;

        //グリッド表示用
        private Mesh m_yline;

        //グリッド表示用
        private Mesh m_zline;

        //x方向
        private Material m_lineMaterialX;

        //y方向
        private Material m_lineMaterialY;

        //z方向
        private Material m_lineMaterialZ;

        //xの当たり判定
        private MeshCollider m_colliderX;

        //yの当たり判定
        private MeshCollider m_colliderY;

        //zの当たり判定
        private MeshCollider m_colliderZ;

        /// <summary>
        /// The grid size lives in the public GridSize field so it can be set on the component;
        /// SizeOfGrid and CurrentGridUnitSize both read and write through to it.
        /// </summary>
        public override float SizeOfGrid
        {
            get { return GridSize; }
            set { GridSize = value; }
        }

        protected override float CurrentGridUnitSize
        {
            get { return SizeOfGrid; }
        }

        /// <summary>
        /// 配置
        /// </summary>
        public override Vector3 Position
        {
            // Position maps straight to transform.position, so setting it also moves the child
            // collider objects.
            get => transform.position;
            set { transform.position = value; }
        }

        /// <summary>
        /// RefreshCommandBuffer is called once here and then again every frame from UpdateOverride.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            // This RTECamera component belongs to the handle: OnDestroy unsubscribes from it and
            // destroys it.
            rteCamera = Window.Camera.gameObject.AddComponent<RTECamera>();
            rteCamera.Event = CameraEvent.AfterForwardAlpha;
            rteCamera.CommandBufferRefresh += CommandBuffer;
            rteCamera.RefreshCommandBuffer();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            // Materials and meshes are rebuilt on every enable because OnDisable destroys them
            // through Cleanup; the collider objects survive and are reused.
            RebuildMesh();
            
            // A new OriginHandleInput is added when there is no input component, or when the
            // existing one drives a different handle.
            BaseHandleInput input = GetComponent<BaseHandleInput>();
            if (input == null || input.Handle != this)
            {
                input = gameObject.AddComponent<OriginHandleInput>();
                input.Handle = this;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Only materials and meshes go here; the colliders and the RTECamera stay until
            // OnDestroy.
            Cleanup();
        }

        protected override void UpdateOverride()
        {
            base.UpdateOverride();
            // OnMouseHandle fires only when the selected axis changes, with true while any axis is
            // selected and false for None.
            if (oldAxis != SelectedAxis)
            {
                OnMouseHandle?.Invoke(this, SelectedAxis == RuntimeHandleAxis.None ? false : true);
                oldAxis = SelectedAxis;
            }
            rteCamera?.RefreshCommandBuffer();

            // While the view tool is active the selection is cleared and nothing else runs this
            // frame.
            if (Editor.Tools.IsViewing)
            {
                SelectedAxis = RuntimeHandleAxis.None;
                return;
            }
            if (IsWindowActive)
            {
                bool isPointerOver = Window.IsPointerOver;
            }
        }

        /// <summary>
        /// ドロップ時
        /// </summary>
        protected override void OnDrop()
        {
            base.OnDrop();
        }

        /// <summary>
        /// ドラッグ開始処理
        /// </summary>
        public override void BeginDrag()
        {
            base.BeginDrag();
        }

        /// <summary>
        /// ドラッグ終了処理
        /// </summary>
        public override void EndDrag()
        {
            base.EndDrag();
        }

        /// <summary>
        /// ドラッグ開始時の処理
        /// </summary>
        /// <returns></returns>
        protected override bool OnBeginDrag()
        {
            // Both the snapped position and the free cursor start at the current position, so grid
            // stepping restarts from the handle on each new drag.
            if(!base.OnBeginDrag())
            {
                return false;
            }

            //===原点の共有
            m_currentPosition = Position;

            //===カーソルの位置
            m_cursorPosition = Position;

            // The plane-pair branches build the drag plane from m_matrix, which the last HitTest
            // call set.
            if (SelectedAxis == RuntimeHandleAxis.XZ)
            {
                DragPlane = GetDragPlane(m_matrix, Vector3.up);
                return GetPointOnDragPlane((Ray)Window.Pointer, out m_prevPoint);
            }
            else if (SelectedAxis == RuntimeHandleAxis.YZ)
            {
                DragPlane = GetDragPlane(m_matrix, Vector3.right);
                return GetPointOnDragPlane((Ray)Window.Pointer, out m_prevPoint);
            }
            else if (SelectedAxis == RuntimeHandleAxis.XY)
            {
                DragPlane = GetDragPlane(m_matrix, Vector3.forward);
                return GetPointOnDragPlane((Ray)Window.Pointer, out m_prevPoint);
            }
            else if (SelectedAxis != RuntimeHandleAxis.None)
            {
                // For a single axis the axis itself is passed to GetDragPlane; if the pointer ray
                // does not meet that plane, the axis is deselected and the drag does not start.
                Vector3 planeNormal = Vector3.zero;
                switch (SelectedAxis)
                {
                    case RuntimeHandleAxis.X:
                        planeNormal = Vector3.right;
                        break;
                    case RuntimeHandleAxis.Y:
                        planeNormal = Vector3.up;
                        break;
                    case RuntimeHandleAxis.Z:
                        planeNormal = Vector3.forward;
                        break;

                }

                //===DragPlaneをポインタの位置で更新
                DragPlane = GetDragPlane(planeNormal);

                //===プレーンに関して、最初のポイントの取得
                bool hasIntersection = GetPointOnDragPlane((Ray)Window.Pointer, out m_prevPoint);
                if (!hasIntersection)
                {
                    SelectedAxis = RuntimeHandleAxis.None;
                }
                return hasIntersection;
            }

            // With no axis selected there is nothing to drag.
            return false;
        }

        /// <summary>
        /// ドラッグ中の処理
        /// </summary>
        protected override void OnDrag()
        {
            //カーソルのポイントを取得
            Vector3 point;
            // In a frame where the pointer ray misses the drag plane nothing moves and m_prevPoint
            // is kept.
            if (GetPointOnDragPlane((Ray)Window.Pointer, out point))
            {
                //ベクトルをプレーンの座標系に変える
                Vector3 direction = m_inverse.MultiplyVector(point - m_prevPoint);

                //移動量を計算
                float magnitude = direction.magnitude;

                //移動方向を１方向に制限
                switch (SelectedAxis)
                {
                    case RuntimeHandleAxis.X:
                        direction.y = direction.z = 0;
                        break;
                    case RuntimeHandleAxis.Y:
                        direction.x = direction.z = 0;
                        break;
                    case RuntimeHandleAxis.Z:
                        direction.x = direction.y = 0;
                        break;
                }

                // The length is taken before the other components are zeroed, so the handle moves
                // by the full pointer travel and not just its projection: handle-space (3, 4, 0)
                // on X becomes (3, 0, 0), normalised to (1, 0, 0) and scaled by 5. If the kept
                // component is zero, the normalised vector is zero and nothing moves.
                Vector3 pos = m_matrix.MultiplyVector(direction).normalized * magnitude;
                // oldDirection starts as the current position and becomes the clamped position
                // that is written back when a stage bound is crossed.
                Vector3 oldDirection = transform.position;
                pos += transform.position;

                //===モデルの上をでた場合
                if (Mathf.Abs(pos.x) > StageEntity.StageSize.X * 0.5f)
                {
                    // X and Z are bounded at half the stage size either side of zero, and Y runs
                    // from 0 to the full stage height. With StageSize.X = 10 and a proposed x of
                    // 6, the handle is put at x = 5 and direction.x is zeroed, so the move below
                    // adds nothing on X.
                    if (direction.x > 0)
                    {
                        oldDirection.x = StageEntity.StageSize.X * 0.5f;
                    }
                    else
                    {
                        oldDirection.x = -StageEntity.StageSize.X * 0.5f;
                    }
                    direction.x = 0;
                    transform.position = oldDirection;
                }
                
                if (pos.y < 0 || pos.y > StageEntity.StageSize.Y)
                {
                    if (pos.y < 0)
                    {
                        oldDirection.y = 0;
                    }
                    if (pos.y > StageEntity.StageSize.Y)
                    {
                        oldDirection.y = StageEntity.StageSize.Y;
                    }
                    direction.y = 0;
                    transform.position = oldDirection;
                }

                if (Mathf.Abs(pos.z) > StageEntity.StageSize.Z * 0.5f)
                {
                    if (pos.z > 0)
                    {
                        oldDirection.z = StageEntity.StageSize.Z * 0.5f;
                    }
                    else
                    {
                        oldDirection.z = -StageEntity.StageSize.Z * 0.5f;
                    }
                    direction.z = 0;
                    transform.position = oldDirection;
                }

                // Lock flags zero the matching handle-space component, so a locked axis stays
                // still even while it is selected.
                if (SharedLockObject != null)
                {
                    if (SharedLockObject.PositionX)
                    {
                        direction.x = 0;
                    }
                    if (SharedLockObject.PositionY)
                    {
                        direction.y = 0;
                    }
                    if (SharedLockObject.PositionZ)
                    {
                        direction.z = 0;
                    }
                }


                //===移動させる位置座標
                Vector3 backup = transform.position;

                //===移動量
                Vector3 backupCurrent = m_currentPosition;

                // With no grid unit the handle follows the pointer freely, and both tracked
                // positions are kept equal to it.
                if (EffectiveGridUnitSize == 0)
                {
                    //移動方向
                    direction = m_matrix.MultiplyVector(direction).normalized * magnitude;
                    
                    //カーソルの位置を動かしてハンドルを移動させる
                    transform.position += direction;
                    
                    //===グリッド地点の表示、グリッド目測の座標と現在地を更新
                    m_currentPosition = Position;
                    m_cursorPosition = Position;
                }
                else
                {
                    //移動方向
                    direction = m_matrix.MultiplyVector(direction).normalized * magnitude;
                    
                    //カーソルのポイントを動かす
                    m_cursorPosition += direction;

                    //グリッドベースに変換するベクトル
                    Vector3 diff = m_cursorPosition - m_currentPosition;
                    // Each component steps one grid unit toward the cursor once the cursor is at
                    // least two-thirds of a unit away, which is what the 1.5 factor gives. With a
                    // unit of 1, diff.x = 0.7 gives 1.05 and a step of +1, while diff.x = 0.6
                    // gives 0.9 and no step. At most one unit per axis is taken per call; the rest
                    // stays in m_cursorPosition for later frames.
                    Vector3 snapDir = Vector3.zero;
                    if (Mathf.Abs(diff.x * 1.5f) >= EffectiveGridUnitSize)
                    {
                        snapDir.x = EffectiveGridUnitSize * Mathf.Sign(diff.x);
                    }
                    if (Mathf.Abs(diff.y * 1.5f) >= EffectiveGridUnitSize)
                    {
                        snapDir.y = EffectiveGridUnitSize * Mathf.Sign(diff.y);
                    }
                    if (Mathf.Abs(diff.z * 1.5f) >= EffectiveGridUnitSize)
                    {
                        snapDir.z = EffectiveGridUnitSize * Mathf.Sign(diff.z);
                    }

                    //カーソルの位置をグリッドで移動して現在地を更新
                    m_currentPosition += snapDir;
                    Position = m_currentPosition;


                    // When SnapToGrid is on, the offset from GetGridOffset for SizeOfGrid is added
                    // as well; this is skipped when the grid size is about zero.
                    if (SnapToGrid)
                    {
                        float sizeOfGrid = SizeOfGrid;

                        if (!Mathf.Approximately(sizeOfGrid, 0))
                        {
                            diff = GetGridOffset(sizeOfGrid, Position);
                            m_currentPosition += diff;
                            Position = m_currentPosition;
                        }
                    }
                }

                // A move that puts the handle beyond 95% of the camera's far clip distance is
                // undone from the values saved before the move. Returning here also leaves
                // m_prevPoint unchanged, so the next frame measures from the same point.
                float cameraClipFrame = Window.Camera.farClipPlane * 0.95f;
                Vector3 dt = Position - Window.Camera.transform.position;
                if (dt.magnitude > cameraClipFrame)
                {
                    //===カメラの最遠のフレームを超えた場合は、移動前の場所に戻す
                    Position = backup;
                    m_currentPosition = backupCurrent;
                    return;
                }

                // Movement is incremental: the next OnDrag call measures from this point.
                m_prevPoint = point;
            }
        }
        /// <summary>
        /// スナップするグリッドを表示
        /// </summary>
        /// <param name="camera">カメラ</param>
        protected void CommandBuffer(IRTECamera camera)
        {
            CommandBuffer commandBuffer = camera.CommandBuffer;
            // Called when the RTECamera refreshes its buffer. Distances are measured from the
            // world origin to the camera, and an orthographic camera uses Vector3.one in place of
            // its position.
            Vector3 distanceVector = camera.Camera.orthographic ? Vector3.one : camera.Camera.transform.position;

            float distanceFromILocationOnY_Z = Mathf.Sqrt(Mathf.Pow(Mathf.Abs(distanceVector.y), 2) + Mathf.Pow(Mathf.Abs(distanceVector.z), 2));
            float distanceFromILocationOnX_Z = Mathf.Sqrt(Mathf.Pow(Mathf.Abs(distanceVector.x), 2) + Mathf.Pow(Mathf.Abs(distanceVector.z), 2));
            float distanceFromILocationOnX_Y = Mathf.Sqrt(Mathf.Pow(Mathf.Abs(distanceVector.x), 2) + Mathf.Pow(Mathf.Abs(distanceVector.y), 2));

            // The smallest of the three in-plane distances, at least 1, sets the x and y scale of
            // the lines, and the largest, times 10, sets the z scale and the fade distance. A
            // camera at (3, 4, 0) gives 4, 3 and 5, so the cross scale is 3 and the z scale is 50.
            float minDistanceFromILocation = Mathf.Min(distanceFromILocationOnY_Z, distanceFromILocationOnX_Z, distanceFromILocationOnX_Y);
            minDistanceFromILocation = Mathf.Max(1, minDistanceFromILocation);

            float maxDistanceFromILocation = Mathf.Max(distanceFromILocationOnY_Z, distanceFromILocationOnX_Z, distanceFromILocationOnX_Y);

            // SetColor must come first: it writes whole colours, and SetGridAlpha then overwrites
            // their alpha with 1.
            SetColor();
            SetGridAlpha(camera.Camera, m_lineMaterialX, 1, maxDistanceFromILocation * 10);
            SetGridAlpha(camera.Camera, m_lineMaterialY, 1, maxDistanceFromILocation * 10);
            SetGridAlpha(camera.Camera, m_lineMaterialZ, 1, maxDistanceFromILocation * 10);

            //原点を通るメッシュを生成
            commandBuffer.DrawMesh(m_xline, Matrix4x4.TRS(Position, Quaternion.Euler(0f, 90, 0f), new Vector3(minDistanceFromILocation, minDistanceFromILocation, maxDistanceFromILocation * 10)), m_lineMaterialX);
            // Each mesh is stretched along its local Z; Euler(0, 90, 0) turns that onto world X,
            // identity leaves it on Z, and Euler(90, 0, 0) turns it onto the Y line.
            commandBuffer.DrawMesh(m_zline, Matrix4x4.TRS(Position, Quaternion.identity, new Vector3(minDistanceFromILocation, minDistanceFromILocation, maxDistanceFromILocation * 10)), m_lineMaterialZ);
            commandBuffer.DrawMesh(m_yline, Matrix4x4.TRS(Position, Quaternion.Euler(90, 0f, 0f), new Vector3(minDistanceFromILocation, minDistanceFromILocation, maxDistanceFromILocation * 10)), m_lineMaterialY);

            //グリッド表示用に形状を取得、角度を変更
            m_colliderX.transform.rotation = Quaternion.Euler(0f, 90, 0f);
            // The colliders get the same rotations and scales as the drawn meshes so hit tests
            // match what is shown; their position comes from being children of this transform.
            m_colliderZ.transform.rotation = Quaternion.identity;
            m_colliderY.transform.rotation = Quaternion.Euler(90, 0f, 0f);

            m_colliderX.transform.localScale = new Vector3(minDistanceFromILocation, minDistanceFromILocation, maxDistanceFromILocation * 10);
            m_colliderZ.transform.localScale = new Vector3(minDistanceFromILocation, minDistanceFromILocation, maxDistanceFromILocation * 10);
            m_colliderY.transform.localScale = new Vector3(minDistanceFromILocation, minDistanceFromILocation, maxDistanceFromILocation * 10);
        }

        /// <summary>
        /// 選択できるか
        /// </summary>
        /// <param name="distance"></param>
        /// <returns></returns>
        public override RuntimeHandleAxis HitTest(out float distance)
        {
            // Besides hit testing, this caches the handle matrix and its inverse for OnBeginDrag
            // and OnDrag.
            m_matrix = Matrix4x4.TRS(Position, Rotation, Appearance.InvertZAxis ? new Vector3(1, 1, -1) : Vector3.one);
            m_inverse = m_matrix.inverse;

            return HitTest((Ray)Window.Pointer, out distance);
        }

        /// <summary>
        /// Only the first collider the ray hits counts: if any other collider lies in front, the
        /// result is None with infinite distance, even when an axis line is behind it.
        /// </summary>
        public RuntimeHandleAxis HitTest(Ray ray, out float distance)
        {
            //現在位置
            Collider nearestCollider = null;
            float nearestDistance = float.MaxValue;
            Collider[] colliders = new Collider[] { m_colliderX, m_colliderY, m_colliderZ };

            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo))
            {
                if (colliders.Contains(hitInfo.collider))
                {
                    nearestCollider = hitInfo.collider;
                    nearestDistance = hitInfo.distance;
                }
            }
            
            distance = nearestDistance;
            if (nearestCollider == m_colliderX)
            {
                return RuntimeHandleAxis.X;
            }
            if (nearestCollider == m_colliderY)
            {
                return RuntimeHandleAxis.Y;
            }
            if (nearestCollider == m_colliderZ)
            {
                return RuntimeHandleAxis.Z;
            }
            distance = float.PositiveInfinity;
            return RuntimeHandleAxis.None;
        }

        /// <summary>
        /// グリッド表示用
        /// </summary>
        private void RebuildMesh()
        {

            // Cleanup first destroys the previous materials and meshes, so repeated rebuilds do
            // not pile them up.
            Cleanup();

            //色の取得
            m_lineMaterialX = new Material(Shader.Find("Battlehub/RTHandles/Grid"));
            m_lineMaterialY = new Material(Shader.Find("Battlehub/RTHandles/Grid"));
            m_lineMaterialZ = new Material(Shader.Find("Battlehub/RTHandles/Grid"));
            // Each axis has its own material so SetColor can colour and highlight it separately.
            m_xline = Appearance.CreateCylinderLine(1f, 0.005f);
            m_zline = Appearance.CreateCylinderLine(1f, 0.005f);
            m_yline = Appearance.CreateCylinderLine(1f, 0.005f);
            //===線グリッドの形状を生成（当たり判定）
            if (m_colliderX == null)
            {
                // Collider objects are created once as children of this handle and reused on later
                // rebuilds, where only the new mesh is swapped in.
                GameObject cgo = new GameObject("ColliderX");
                m_colliderX = cgo.AddComponent<MeshCollider>();
                m_colliderX.sharedMesh = m_xline;
                cgo.transform.SetParent(this.transform, false);
                cgo.layer = Editor.CameraLayerSettings.RuntimeGraphicsLayer + Window.Index;
            }
            else
            {
                m_colliderX.sharedMesh = m_xline;
            }
            if (m_colliderY == null)
            {
                GameObject cgo = new GameObject("ColliderY");
                m_colliderY = cgo.AddComponent<MeshCollider>();
                m_colliderY.sharedMesh = m_yline;
                cgo.transform.SetParent(this.transform, false);
                cgo.layer = Editor.CameraLayerSettings.RuntimeGraphicsLayer + Window.Index;
            }
            else
            {
                m_colliderY.sharedMesh = m_yline;
            }
            if (m_colliderZ == null)
            {
                GameObject cgo = new GameObject("ColliderZ");
                m_colliderZ = cgo.AddComponent<MeshCollider>();
                m_colliderZ.sharedMesh = m_zline;
                cgo.transform.SetParent(this.transform, false);
                cgo.layer = Editor.CameraLayerSettings.RuntimeGraphicsLayer + Window.Index;
            }
            else
            {
                m_colliderZ.sharedMesh = m_zline;
            }
        }

        /// <summary>
        /// グリッドの透過
        /// </summary>
        /// <param name="camera"></param>
        /// <param name="gridMaterial"></param>
        /// <param name="alpha"></param>
        /// <param name="fadeDistance"></param>
        private void SetGridAlpha(Camera camera, Material gridMaterial, float alpha, float fadeDistance)
        {
            // Reads the colour SetColor just wrote, keeps its RGB and replaces the alpha; the
            // orthographic size is passed only for orthographic cameras.
            Color gridColor = gridMaterial.GetColor("_GridColor");
            gridColor.a = alpha;
            gridMaterial.SetColor("_GridColor", gridColor);
            gridMaterial.SetFloat("_FadeDistance", fadeDistance);
            if (camera.orthographic)
            {
                gridMaterial.SetFloat("_CameraSize", camera.orthographicSize);
            }
        }

        /// <summary>
        /// 色決め
        /// </summary>
        private void SetColor()
        {
            //=====基本の色状態
            if (m_lineMaterialX != null)
            {
                // Every call first restores all three axis colours, which clears any earlier
                // highlight; while lockHandle is set no axis is highlighted.
                m_lineMaterialX.SetColor("_GridColor", Appearance.Colors.XColor);
            }
            if (m_lineMaterialY != null)
            {
                m_lineMaterialY.SetColor("_GridColor", Appearance.Colors.YColor);
            }
            if (m_lineMaterialZ != null)
            {
                m_lineMaterialZ.SetColor("_GridColor", Appearance.Colors.ZColor);
            }
            if(lockHandle)
            {
                return;
            }
            //====選択された時点の表示
            switch (SelectedAxis)
            {
                // The selected axis is drawn in the selection colour; None and the plane-pair
                // values leave the base colours.
                case RuntimeHandleAxis.X:
                    if (m_lineMaterialX != null)
                    {
                        m_lineMaterialX.SetColor("_GridColor", Appearance.Colors.SelectionColor);
                    }
                    break;
                case RuntimeHandleAxis.Y:
                    if (m_lineMaterialY != null)
                    {
                        m_lineMaterialY.SetColor("_GridColor", Appearance.Colors.SelectionColor);
                    }
                    break;
                case RuntimeHandleAxis.Z:
                    if (m_lineMaterialZ != null)
                    {
                        m_lineMaterialZ.SetColor("_GridColor", Appearance.Colors.SelectionColor);
                    }
                    break;
            }
        }

        /// <summary>
        /// グリッドの表示削除
        /// </summary>
        private void Cleanup()
        {
            if (m_lineMaterialX != null)
            {
                Destroy(m_lineMaterialX);
            }
            if (m_lineMaterialY != null)
            {
                Destroy(m_lineMaterialY);
            }
            if (m_lineMaterialZ != null)
            {
                Destroy(m_lineMaterialZ);
            }
            if (m_xline != null)
            {
                Destroy(m_xline);
            }
            if (m_yline != null)
            {
                Destroy(m_yline);
            }
            if (m_zline != null)
            {
                Destroy(m_zline);
            }
        }

        /// <summary>
        /// 削除時に呼ばれる
        /// </summary>
        protected override void OnDestroy()
        {
            // The handler is removed before the RTECamera is destroyed, so it no longer calls
            // CommandBuffer.
            base.OnDestroy();
            if (rteCamera != null)
            {
                rteCamera.CommandBufferRefresh -= CommandBuffer;
                Destroy((RTECamera)rteCamera);
            }

            // Both the collider component and its child GameObject are destroyed for each axis.
            if (m_colliderX != null)
            {
                Destroy(m_colliderX);
                Destroy(m_colliderX.gameObject);
            }
            if (m_colliderY != null)
            {
                Destroy(m_colliderY);
                Destroy(m_colliderY.gameObject);
            }
            if (m_colliderZ != null)
            {
                Destroy(m_colliderZ);
                Destroy(m_colliderZ.gameObject);
            }

            Cleanup();
        }

        public override void Refresh()
        {
            base.Refresh();
            // Raises OnMouseHandle with the current selection state even when it has not changed.
            OnMouseHandle?.Invoke(this, SelectedAxis == RuntimeHandleAxis.None ? false : true);
        }
    }
}
