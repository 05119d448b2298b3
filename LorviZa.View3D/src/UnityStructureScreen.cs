/*
 * Builds a two-sided rectangular screen mesh from a StructureScreen's size settings, either flat
 * or bent into circular arcs along either axis, and resizes it from scale-handle drags. Create
 * stores the screen data and calls CreateData, which fills the vertex, UV and triangle arrays that
 * GetUnityMesh hands out. A drag is expected to begin with OnHandleBeforeDrag, which records the
 * width, height and diagonal. Each OnHandleDrag then multiplies those recorded values by the
 * handle's current scale, clamps them, writes them back to the StructureScreen and rebuilds the
 * arrays.
 */
using System.Collections.Generic;
using Battlehub.RTCommon;
using Battlehub.RTHandles;
using GarvoLio.Data;
using LorviZa.Model;
using LorviZa.View3D;
using UnityEngine;

public class UnityStructureScreen : UnityStructurePrefabBase
{
    private StructureTypes _structureTypes;
    public StructureTypes StructureType => _structureTypes;

    public StructureScreen StructureScreen;

    /// <summary>
    /// Front vertices fill the first half and their back-face copies fill the second half; the
    /// arrays are reused between rebuilds while the vertex count stays the same.
    /// </summary>
    private Vector3[] vertices;
    private Vector2[] uvs;
    private int[] triangles;
    private Vector3[] normals;
    /// <summary>
    /// Segment count used along a curved axis; a flat axis always gets a single segment, since its
    /// two edge vertices already describe a straight line.
    /// </summary>
    private int widthSegmentsMax = 50;
    private int heightSegmentsMax = 50;
    //sizeの制限
    private float m_refScreenWidth;
    /// <summary>
    /// Captured by OnHandleBeforeDrag; OnHandleDrag scales from these so one drag does not compound
    /// on its own earlier updates.
    /// </summary>
    private float m_refScreenHeight;
    private float m_refDiagonal; //対角線の長さ(m)をscaleで分解するのは難しい
    /// <summary>
    /// Diagonal in meters, set only when the size comes from an aspect ratio.
    /// </summary>
    private float meterDiagonal;

    /// <summary>
    /// Builds a new dictionary on every read, mapping each editor tool to the handle tool used for
    /// a screen; scaling maps to the two-axis size tool.
    /// </summary>
    public Dictionary<RuntimeTool, EntityHandleTool> usefulToolList
    {
        get
        {
            var resultList = new Dictionary<RuntimeTool, EntityHandleTool>();
            resultList.Add(RuntimeTool.None, EntityHandleTool.None);
            resultList.Add(RuntimeTool.Move, EntityHandleTool.GeneralMove);
            resultList.Add(RuntimeTool.Rotate, EntityHandleTool.GeneraRotate);
            resultList.Add(RuntimeTool.Scale, EntityHandleTool.StructureSizeXY);

            return resultList;
        }
    }

    /// <summary>
    /// 生成
    /// </summary>
    /// <param name="structurePrefab"></param>
    /// <returns></returns>
    public bool Create(StructurePrefabBase structurePrefab)
    {
        // Any other prefab type returns false and leaves the current StructureScreen and mesh
        // untouched.
        if (structurePrefab is StructureScreen)
        {
            StructureScreen = (StructureScreen)structurePrefab;

            //モデリングデータ作成
            CreateData();

            return true;
        }

        return false;
    }

    private void CreateData()
    {
        float width = 0;
        float height = 0;
        // Resolves the flat width and height in meters; an unknown unit leaves both at 0.
        switch (StructureScreen.Unit)
        {
            case ScreenUnit.Width_By_Height:
                width = StructureScreen.Width;
                height = StructureScreen.Height;
                break;
            case ScreenUnit.Aspect_Ratio:
                float AspectRatioDouble = 0;
                switch (StructureScreen.AspectRatio)
                {
                    case ScreenAspectRatio.Sixteen_Ten:
                        AspectRatioDouble = 1.6f;
                        break;
                    case ScreenAspectRatio.Sixteen_Nine:
                        AspectRatioDouble = 16f / 9f;
                        break;
                    case ScreenAspectRatio.Four_Three:
                        AspectRatioDouble = 4f / 3f;
                        break;
                    // An unrecognised ratio leaves the ratio at 0, which gives width 0 and height
                    // equal to the whole diagonal.
                    default:
                        break;
                }
                //対角線の長さからメートルへの変換
                //直角三角形の向きじゃない方（画面の奥行きに対応していないサイズの方）を1とすると  
                // サイズ比は 対角線 : 奥行き : サイズ＝　√(1 + AspectRatioDouble²) : 1 : AspectRatioDoubleで求められる。
                //ここから対角線の長さに合うように換算する
                float widthMultiple = Mathf.Sqrt(1 + Mathf.Pow(AspectRatioDouble, 2));
                meterDiagonal = StructureScreen.Diagonal * 0.0254f;
                width = AspectRatioDouble * meterDiagonal / widthMultiple;
                height = meterDiagonal / widthMultiple;
                break;
            default:
                break;
        }

        //曲面のサイズ
        var divideCount = 1;
        // A flat axis keeps its divideCountX or divideCountY at 0, so it gets one segment below; a
        // curved axis with a radius gets 1, giving it widthSegmentsMax or heightSegmentsMax
        // segments.
        int divideCountX = 0;
        int divideCountY = 0;
        if (StructureScreen.ScreenHorScreenType != ScreenHorVerScreenType.Flat || StructureScreen.ScreenVerScreenType != ScreenHorVerScreenType.Flat)
        {
            // A curved screen with a zero radius on a curved axis gives divideCount 0, so the arrays
            // are empty and the method returns before building.
            if ((StructureScreen.ScreenHorScreenType != ScreenHorVerScreenType.Flat && StructureScreen.HorCircleRadius == 0) || (StructureScreen.ScreenVerScreenType != ScreenHorVerScreenType.Flat && StructureScreen.VerCircleRadius == 0))
            {
                divideCount = 0;
            }
            else
            {
                divideCountX = StructureScreen.ScreenHorScreenType == ScreenHorVerScreenType.Flat ? 0 : 1;
                divideCountY = StructureScreen.ScreenVerScreenType == ScreenHorVerScreenType.Flat ? 0 : 1;
            }
        }
        // Example: horizontally curved and vertically flat gives 50 by 1 segments, so 51 × 2 × 2 =
        // 204 vertices and 50 × 1 × 6 × 2 = 600 triangle indices, the factor 2 being the back
        // face.
        var _widthSegments = Mathf.Max(widthSegmentsMax * divideCountX, 1);
        var _heightSegments = Mathf.Max(heightSegmentsMax * divideCountY, 1);
        var vertsCount = (_widthSegments + 1) * (_heightSegments + 1) * 2 * divideCount;

        //生成済みの座標と異なる場合には再生成
        if (this.vertices == null || this.vertices.Length != vertsCount)
        {
            // Arrays are reallocated only when the count changes; otherwise the loop below
            // overwrites every element of the existing arrays in place.
            this.vertices = new Vector3[(_widthSegments + 1) * (_heightSegments + 1) * 2 * divideCount];
            this.uvs = new Vector2[this.vertices.Length * divideCount];
            this.triangles = new int[_widthSegments * _heightSegments * 6 * 2 * divideCount];
        }

        // Size of one grid step on the flat surface, before any bending.
        float width_unit = width / _widthSegments;
        float height_unit = height / _heightSegments;
        int count = 0;
        int vertexOffset = 0;

        if (this.vertices.Length == 0) return;

        // 簡易的なサンプルなため、法線情報は削除することでシンプルにする
        // NOTE ハンドル操作可能なスタブとして必要最低限のシンプルな実装
        for (int vi = 0; vi <= _heightSegments; ++vi)
        {
            for (int hi = 0; hi <= _widthSegments; ++hi)
            {
                var horUV = (float)hi / _widthSegments;
                var verUV = (float)vi / _heightSegments;
                // Position on the flat screen centred on the origin, running from −width/2 to
                // width/2 and from −height/2 to height/2.
                float normal_x = horUV * width - width / 2.0f;
                float normal_y = verUV * height - height / 2.0f;

                // Hor
                switch (StructureScreen.ScreenHorScreenType)
                {
                    case ScreenHorVerScreenType.Flat:
                        this.vertices[count] = new Vector3(normal_x, normal_y, 0);
                        break;
                    // Treats normal_x as arc length on a circle of HorCircleRadius. The angle is
                    // x/R, the vertex moves to R sin θ and is pushed forward by R(1 − cos θ), so
                    // the edges bend toward +z and the curved width still equals width; an
                    // infinite radius stays flat. Example: R 2 and x 1 give θ 0.5, x ≈ 0.959 and z
                    // ≈ 0.245.
                    case ScreenHorVerScreenType.Concave:
                        if (StructureScreen.HorCircleRadius != float.PositiveInfinity)
                        {
                            var theta = normal_x / StructureScreen.HorCircleRadius;
                            normal_x = StructureScreen.HorCircleRadius * Mathf.Sin(theta);
                            var differenceZ = StructureScreen.HorCircleRadius * (1 - Mathf.Cos(theta));
                            this.vertices[count] = new Vector3(normal_x, normal_y, differenceZ);
                        }
                        else
                        {
                            this.vertices[count] = new Vector3(normal_x, normal_y, 0);
                        }
                        break;
                    // Negating both the angle and the radius keeps the same x but flips the sign
                    // of the z offset, so the edges bend toward −z instead.
                    case ScreenHorVerScreenType.Convex:
                        if (StructureScreen.HorCircleRadius != float.PositiveInfinity)
                        {
                            var theta = normal_x / StructureScreen.HorCircleRadius * (-1);
                            normal_x = StructureScreen.HorCircleRadius * (-1) * Mathf.Sin(theta);
                            var differenceZ = StructureScreen.HorCircleRadius * (-1) * (1 - Mathf.Cos(theta));
                            this.vertices[count] = new Vector3(normal_x, normal_y, differenceZ);
                        }
                        else
                        {
                            this.vertices[count] = new Vector3(normal_x, normal_y, 0);
                        }
                        break;
                }

                // Ver
                switch (StructureScreen.ScreenVerScreenType)
                {
                    case ScreenHorVerScreenType.Concave:
                        if (StructureScreen.VerCircleRadius != float.PositiveInfinity)
                        {
                            var theta = normal_y / StructureScreen.VerCircleRadius;
                            normal_y = StructureScreen.VerCircleRadius * Mathf.Sin(theta);
                            var differenceZ = StructureScreen.VerCircleRadius * (1 - Mathf.Cos(theta));
                            this.vertices[count].y = normal_y;
                            this.vertices[count].z += differenceZ;
                        }
                        break;
                    case ScreenHorVerScreenType.Convex:
                        if (StructureScreen.VerCircleRadius != float.PositiveInfinity)
                        {
                            var theta = normal_y / StructureScreen.VerCircleRadius * (-1);
                            normal_y = StructureScreen.VerCircleRadius * (-1) * Mathf.Sin(theta);
                            var differenceZ = StructureScreen.VerCircleRadius * (-1) * (1 - Mathf.Cos(theta));
                            this.vertices[count].y = normal_y;
                            this.vertices[count].z += differenceZ;
                        }
                        break;
                    case ScreenHorVerScreenType.Flat:
                    default:
                        break;
                }

                // UVs run from (0,0) at the bottom-left vertex to (1,1) at the top-right, and are
                // the same for front and back.
                uvs[count] = new Vector2((float)horUV, (float)verUV);


                //背面部の座標を前面に合わせて作成
                this.vertices[count + (_widthSegments + 1) * (_heightSegments + 1)] = this.vertices[count];
                uvs[count + (_widthSegments + 1) * (_heightSegments + 1)] = uvs[count];

                // The last column and the last row have no quad to their right or above, so only
                // the other corners start a quad of two triangles.
                if (hi < _widthSegments && vi < _heightSegments)
                {
                    // Front quad: (count, above, above-right) and (count, above-right, right).
                    triangles[vertexOffset + 0] = count;
                    triangles[vertexOffset + 1] = count + _widthSegments + 1;
                    triangles[vertexOffset + 2] = count + _widthSegments + 1 + 1;
                    triangles[vertexOffset + 3] = count;
                    triangles[vertexOffset + 4] = count + _widthSegments + 1 + 1;
                    triangles[vertexOffset + 5] = count + 1;

                    //背面部の法線が資格にあるようにするため頂点順を逆にする
                    triangles[vertexOffset + 0 + _widthSegments * _heightSegments * 6] = count + (_widthSegments + 1) * (_heightSegments + 1);
                    triangles[vertexOffset + 1 + _widthSegments * _heightSegments * 6] = count + (_widthSegments + 1) * (_heightSegments + 1) + 1;
                    triangles[vertexOffset + 2 + _widthSegments * _heightSegments * 6] = count + (_widthSegments + 1) * (_heightSegments + 1) + _widthSegments + 1 + 1;
                    triangles[vertexOffset + 3 + _widthSegments * _heightSegments * 6] = count + (_widthSegments + 1) * (_heightSegments + 1);
                    triangles[vertexOffset + 4 + _widthSegments * _heightSegments * 6] = count + (_widthSegments + 1) * (_heightSegments + 1) + _widthSegments + 1 + 1;
                    triangles[vertexOffset + 5 + _widthSegments * _heightSegments * 6] = count + (_widthSegments + 1) * (_heightSegments + 1) + _widthSegments + 1;

                    // vertexOffset indexes the triangle array and advances one quad, six indices,
                    // at a time.
                    vertexOffset += 6;
                }

                ++count;
            }
        }
    }

    /// <summary>
    /// 構造物情報取得
    ///箱と同じ
    /// </summary>
    /// <returns></returns>
    public UnityMesh GetUnityMesh()
    {
        // Returns the arrays from the latest CreateData call; before Create has run they are null.
        var unityMesh = new UnityMesh
        {
            inds = this.triangles,
            uvs = this.uvs,
            verts = this.vertices,
            nors = this.normals
        };

        return unityMesh;
    }

    /// <summary>
    /// ハンドル操作直前
    /// </summary>
    /// <param name="tool"></param>
    /// <param name="handle"></param>
    public void OnHandleBeforeDrag(RuntimeTool tool, BaseHandle handle)
    {
        // Only scale drags with the two-axis size handle record reference sizes; other tools and
        // handles return without any change.
        if (tool != RuntimeTool.Scale)
        {
            return;
        }

        if (handle == null)
        {
            return;
        }

        if (handle is StructureSizeXYHandle)
        {
            // OnHandleDrag multiplies these by the handle's scale, so they must be recorded before
            // the first drag update of each drag.
            this.m_refScreenWidth = this.StructureScreen.Width;
            this.m_refScreenHeight = this.StructureScreen.Height;
            this.m_refDiagonal = this.StructureScreen.Diagonal;
        }
    }

    public void OnHandleEndDrag(RuntimeTool tool, BaseHandle handle)
    {

    }

    /// <summary>
    /// ハンドル操作中
    /// </summary>
    /// <param name="tool"></param>
    /// <param name="handle"></param>
    public void OnHandleDrag(RuntimeTool tool, BaseHandle handle)
    {
        if (tool != RuntimeTool.Scale)
        {
            return;
        }

        if (handle == null)
        {
            return;
        }

        // Sizes are rewritten on the StructureScreen itself, and the mesh arrays are rebuilt on
        // every drag update.
        if (handle is StructureSizeXYHandle)
        {
            StructureSizeXYHandle structureSizeXY = handle as StructureSizeXYHandle;

            float scaleRatio1 = 1f;
            float scaleRatio2 = 1f;

            //数値更新
            switch (StructureScreen.Unit)
            {
                case ScreenUnit.Width_By_Height:
                    // In width-by-height mode an X drag scales only the width, a Y drag only the
                    // height, and a Free drag both; any other axis keeps the ratio at 1, which
                    // restores the reference size.
                    switch (structureSizeXY.SelectedAxis)
                    {
                        case RuntimeHandleAxis.X:
                            scaleRatio1 = structureSizeXY.Scale.x;
                            break;
                        case RuntimeHandleAxis.Y:
                            scaleRatio2 = structureSizeXY.Scale.y;
                            break;
                        case RuntimeHandleAxis.Free:
                            scaleRatio1 = structureSizeXY.Scale.x;
                            scaleRatio2 = structureSizeXY.Scale.y;
                            break;
                        default:
                            break;
                    }
                    // With a reference of 0 the scale is used as the size itself, minus 1 when it
                    // is at least 1: scale 1.5 gives 0.5 and scale 0.8 gives 0.8. With a
                    // reference, width 2 and scale 1.5 give 3.
                    StructureScreen.Width = this.m_refScreenWidth != 0 ? (this.m_refScreenWidth * scaleRatio1) : ((scaleRatio1 >= 1) ? scaleRatio1 - 1 : scaleRatio1);
                    StructureScreen.Height = this.m_refScreenHeight != 0 ? (this.m_refScreenHeight * scaleRatio2) : ((scaleRatio2 >= 1) ? scaleRatio2 - 1 : scaleRatio2);
                    // Clamped to at least 0.001 and at most the stage's X or Y size.
                    StructureScreen.Width = Mathf.Clamp(StructureScreen.Width, 0.001f, StageEntity.StageSize.X);
                    StructureScreen.Height = Mathf.Clamp(StructureScreen.Height, 0.001f, StageEntity.StageSize.Y);
                    break;
                case ScreenUnit.Aspect_Ratio:
                    // In aspect-ratio mode a single ratio drives the diagonal alone, with Free
                    // using the X scale; the aspect ratio then fixes the width and height
                    // proportions.
                    switch (structureSizeXY.SelectedAxis)
                    {
                        case RuntimeHandleAxis.X:
                            scaleRatio1 = structureSizeXY.Scale.x;
                            break;
                        case RuntimeHandleAxis.Y:
                            scaleRatio1 = structureSizeXY.Scale.y;
                            break;
                        case RuntimeHandleAxis.Free:
                            scaleRatio1 = structureSizeXY.Scale.x;
                            break;
                        default:
                            break;
                    }
                    // Example: a reference diagonal of 50 and a scale of 1.2 give 60, which is
                    // then kept between 0.1 and 1000.
                    StructureScreen.Diagonal = this.m_refDiagonal * scaleRatio1;
                    StructureScreen.Diagonal = Mathf.Clamp(StructureScreen.Diagonal, 0.1f, 1000f);
                    break;
                default:
                    break;
            }

            //生成
            CreateData();
        }
    }
}
