/*
 * Builds and edits the mesh data of a cone or truncated cone from a StructureCone model; the shape
 * can be elliptical and can cover only part of a turn. Create stores the model and fills three
 * parallel lists: vertices, UVs and triangle indices. All three use the same section order: top
 * cap, then bottom cap (each only when enabled and each twice with opposite winding), then the
 * side wall twice with opposite winding. Every vertex and UV section holds four entries per
 * segment, so the lists stay aligned only when all three are rebuilt together from the same model
 * state. During a scale drag, the radii and height are captured when the drag starts, scaled from
 * that capture on each drag step, clamped to the stage size, and the lists are rebuilt;
 * GetUnityMesh copies the lists out as arrays.
 */
using Battlehub.RTCommon;
using Battlehub.RTHandles;
using LorviZa.Model;
using LorviZa.View3D;
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Holds the StructureCone it was created from, the mesh lists generated from it, and the reference
/// values used while a size handle is dragged.
/// </summary>
public class UnityStructureCone : UnityStructurePrefabBase
{
    /// <summary>
    /// Fixed to Cone and exposed only read-only through StructureType.
    /// </summary>
    private StructureTypes _structureTypes = StructureTypes.Cone;

    /// <summary>
    /// Set by Create, then read by every mesh builder and changed in place by OnHandleDrag; the
    /// builders dereference it without checks, so Create must have succeeded first.
    /// </summary>
    public StructureCone StructureCone;

    /// <summary>
    /// Local-space positions centered on the origin; entry i here pairs with uvs[i].
    /// </summary>
    private List<Vector3> vertices = new List<Vector3>();

    /// <summary>
    /// One UV per vertex, appended in the same section order as vertices.
    /// </summary>
    private List<Vector2> uvs = new List<Vector2>();

    /// <summary>
    /// Indices into vertices, three per triangle; their offsets assume the same section order and
    /// cap flags that CreateVertices used.
    /// </summary>
    private List<int> triangles = new List<int>();

    private List<Vector3> normals = new List<Vector3>();

    /// <summary>
    /// Set by CreateVertices to the bottom rim point at the start angle.
    /// </summary>
    private Vector3 startPos = Vector3.zero;

    /// <summary>
    /// Set by CreateVertices to the bottom rim point at the end angle.
    /// </summary>
    private Vector3 endPos = Vector3.zero;

    /// <summary>
    /// These five fields hold the top and bottom radii and the height captured by
    /// OnHandleBeforeDrag. OnHandleDrag multiplies these values, not the current ones, so repeated
    /// drag events do not compound.
    /// </summary>
    private float m_refTopSurfaceRadiusX;

    private float m_refTopSurfaceRadiusZ;

    private float m_refBaseSurfaceRadiusX;

    private float m_refBaseSurfaceRadiusZ;

    private float m_refBaseSurfaceHeight;

    public StructureTypes StructureType
    {
        get { return _structureTypes; }
    }

    /// <summary>
    /// Builds a new dictionary on every read, mapping each runtime tool to the handle tool used for
    /// this structure; Scale maps to StructureSize, the handle that OnHandleDrag reacts to.
    /// </summary>
    public Dictionary<RuntimeTool, EntityHandleTool> usefulToolList
    {
        get
        {
            Dictionary<RuntimeTool, EntityHandleTool> useful_tool_list = new Dictionary<RuntimeTool, EntityHandleTool>();
            useful_tool_list.Add(RuntimeTool.None, EntityHandleTool.None);
            useful_tool_list.Add(RuntimeTool.Move, EntityHandleTool.GeneralMove);
            useful_tool_list.Add(RuntimeTool.Rotate, EntityHandleTool.GeneraRotate);
            useful_tool_list.Add(RuntimeTool.Scale, EntityHandleTool.StructureSize);
            return useful_tool_list;
        }
    }

    /// <summary>
    /// Returns true after storing the model and generating all three lists; on a false return,
    /// neither StructureCone nor the lists are touched.
    /// </summary>
    public bool Create(StructurePrefabBase structurePrefab)
    {
        // StructureConeに以外に、処理を行わない。
        if (!(structurePrefab is StructureCone))
        {
            return false;
        }
        StructureCone = (StructureCone)structurePrefab;
        // The three builders read only the model, so their order does not matter, but all three
        // must run so the lists keep matching lengths.
        CreateVertices();
        CreateUVs();
        CreateTriangles();
        return true;
    }

    /// <summary>
    /// Emits indices in the same section order as CreateVertices, advancing ind by four per segment
    /// so each segment's indices line up with its four vertices. Caps give one triangle per segment
    /// and sides give two. Example with Division 4 and both caps: four cap rings of 4 triangles
    /// plus two side rings of 8 give 32 triangles and 96 indices over 96 vertices.
    /// </summary>
    private void CreateTriangles()
    {
        int ind = 0;

        this.triangles.Clear();
        List<int> topFaceRingA = new List<int>();
        List<int> topFaceRingB = new List<int>();
        // A skipped cap must not advance ind, because CreateVertices also leaves its vertices out.
        if (StructureCone.IsTopFace)
        {
            for (int i = 0; i < StructureCone.Division; ++i)
            {
                // Uses slots 0, 2 and 3 of the segment (center, next rim point, current rim
                // point); slot 1 is a duplicate center that no triangle references.
                topFaceRingA.Add(ind);
                topFaceRingA.Add(ind + 2);
                topFaceRingA.Add(ind + 3);
                ind = ind + 4;
            }
            this.triangles.AddRange(topFaceRingA);

            // Same index pattern over ring B, whose vertices list the two rim points in reverse
            // order, so these triangles face the other way and the cap is visible from both sides.
            for (int i = 0; i < StructureCone.Division; ++i)
            {
                topFaceRingB.Add(ind);
                topFaceRingB.Add(ind + 2);
                topFaceRingB.Add(ind + 3);
                ind = ind + 4;
            }
            this.triangles.AddRange(topFaceRingB);
        }

        List<int> bottomFaceRingA = new List<int>();
        List<int> bottomFaceRintB = new List<int>();
        // The bottom cap uses the same A/B layout, but its rim points are listed in the opposite
        // order to the top's, which flips its winding relative to the top cap.
        if (StructureCone.IsBottomFace)
        {
            for (int i = 0; i < StructureCone.Division; ++i)
            {
                bottomFaceRingA.Add(ind);
                bottomFaceRingA.Add(ind + 2);
                bottomFaceRingA.Add(ind + 3);
                ind = ind + 4;
            }
            this.triangles.AddRange(bottomFaceRingA);

            for (int i = 0; i < StructureCone.Division; ++i)
            {
                bottomFaceRintB.Add(ind);
                bottomFaceRintB.Add(ind + 2);
                bottomFaceRintB.Add(ind + 3);
                ind = ind + 4;
            }
            this.triangles.AddRange(bottomFaceRintB);
        }

        // Each side segment is a quad split into triangles (0,2,3) and (0,1,2); with side A's
        // vertex order these are top i, bottom i+1, bottom i and top i, top i+1, bottom i+1.
        List<int> sideFaceA = new List<int>();
        for (int i = 0; i < StructureCone.Division; ++i)
        {
            sideFaceA.Add(ind);
            sideFaceA.Add(ind + 2);
            sideFaceA.Add(ind + 3);

            sideFaceA.Add(ind);
            sideFaceA.Add(ind + 1);
            sideFaceA.Add(ind + 2);

            ind = ind + 4;
        }
        this.triangles.AddRange(sideFaceA);

        // Side B repeats the same index pattern, but its vertices are ordered top i, bottom i,
        // bottom i+1, top i+1, so both triangles wind the other way and the wall is visible from
        // inside too.
        List<int> sideFaceB = new List<int>();
        for (int i = 0; i < StructureCone.Division; ++i)
        {
            sideFaceB.Add(ind);
            sideFaceB.Add(ind + 2);
            sideFaceB.Add(ind + 3);

            sideFaceB.Add(ind);
            sideFaceB.Add(ind + 1);
            sideFaceB.Add(ind + 2);
            ind = ind + 4;
        }
        this.triangles.AddRange(sideFaceB);

    }

    /// <summary>
    /// Produces one UV per vertex in the exact order of CreateVertices and splits the texture
    /// vertically into three bands: the top cap as a circle in v 2/3 to 1, the side wall in v 1/3
    /// to 2/3, and the bottom cap as a circle in v 0 to 1/3.
    /// </summary>
    private void CreateUVs()
    {
        uvs.Clear();

        // Degrees per segment; for example, start 0, end 360 and Division 4 give 90.
        float division = (StructureCone.CircleAngleEndPos - StructureCone.CircleAngleStartPos) / StructureCone.Division;

        if (StructureCone.IsTopFace)
        {
            // Circle radius in UV space; with the center at v 5/6, the circle fills the top third
            // of the texture and spans u 1/3 to 2/3.
            float distanceFromUVce = 1.0f / 6.0f;
            Vector2 topUVCenter = new Vector2(0.5f, 1.0f - distanceFromUVce);

            List<Vector2> topRingA = new List<Vector2>();
            for (int i = 0; i < StructureCone.Division; i++)
            {
                // Both center slots get the center UV, so the unreferenced duplicate still has a
                // UV and the list keeps four entries per segment.
                topRingA.Add(topUVCenter);  //A0
                topRingA.Add(topUVCenter);  //A1

                float angleA2 = 0;
                if (i != StructureCone.Division - 1)
                {
                    // Converts degrees to radians; the cap UV is always a circle, whatever the
                    // ratio of TopRadiusX to TopRadiusZ.
                    angleA2 = (float)(2 * Math.PI) * (StructureCone.CircleAngleStartPos + division * (i + 1)) / 360;
                    topRingA.Add(new Vector2(topUVCenter.x + UnityEngine.Mathf.Cos(angleA2) * distanceFromUVce, topUVCenter.y + UnityEngine.Mathf.Sin(angleA2) * distanceFromUVce));
                }
                else
                {
                    // The last rim point uses the end angle directly instead of start plus
                    // Division steps, so it lands exactly on CircleAngleEndPos despite float
                    // rounding; CreateVertices does the same, keeping UVs and positions matched.
                    angleA2 = (float)(2 * Math.PI) * (StructureCone.CircleAngleEndPos) / 360;
                    topRingA.Add(new Vector2(topUVCenter.x + UnityEngine.Mathf.Cos(angleA2) * distanceFromUVce, topUVCenter.y + UnityEngine.Mathf.Sin(angleA2) * distanceFromUVce));
                }

                angleA2 = (float)(2 * Math.PI) * (StructureCone.CircleAngleStartPos + division * i) / 360;
                topRingA.Add(new Vector2(topUVCenter.x + UnityEngine.Mathf.Cos(angleA2) * distanceFromUVce, topUVCenter.y + UnityEngine.Mathf.Sin(angleA2) * distanceFromUVce));
            }
            uvs.AddRange(topRingA);

            // Ring B lists the current and next rim UVs in reverse, matching the reversed vertex
            // order of top ring B.
            List<Vector2> topRingB = new List<Vector2>();
            for (int i = 0; i < StructureCone.Division; i++)
            {
                topRingB.Add(topUVCenter);  //B0
                topRingB.Add(topUVCenter);  //B1

                float angleB3 = 0;

                angleB3 = (float)(2 * Math.PI) * (StructureCone.CircleAngleStartPos + division * i) / 360;
                topRingB.Add(new Vector2(topUVCenter.x + UnityEngine.Mathf.Cos(angleB3) * distanceFromUVce, topUVCenter.y + UnityEngine.Mathf.Sin(angleB3) * distanceFromUVce));

                if (i != StructureCone.Division - 1)
                {
                    angleB3 = (float)(2 * Math.PI) * (StructureCone.CircleAngleStartPos + division * (i + 1)) / 360;
                    topRingB.Add(new Vector2(topUVCenter.x + UnityEngine.Mathf.Cos(angleB3) * distanceFromUVce, topUVCenter.y + UnityEngine.Mathf.Sin(angleB3) * distanceFromUVce));
                }
                else
                {
                    angleB3 = (float)(2 * Math.PI) * (StructureCone.CircleAngleEndPos) / 360;
                    topRingB.Add(new Vector2(topUVCenter.x + UnityEngine.Mathf.Cos(angleB3) * distanceFromUVce, topUVCenter.y + UnityEngine.Mathf.Sin(angleB3) * distanceFromUVce));
                }
            }
            uvs.AddRange(topRingB);
        }

        // 底面
        if (StructureCone.IsBottomFace)
        {
            float distanceFromUVce = 1.0f / 6.0f;
            // Bottom cap circle centered at v 1/6; v subtracts the sine, so this circle runs
            // vertically mirrored compared with the top cap.
            Vector2 bottomUVCenter = new Vector3(0.5f, distanceFromUVce);

            List<Vector2> bottomRingA = new List<Vector2>();
            for (int i = 0; i < StructureCone.Division; i++)
            {
                bottomRingA.Add(bottomUVCenter);  //A0
                bottomRingA.Add(bottomUVCenter);  //A1

                float angleA2 = (float)(2 * Math.PI) * (StructureCone.CircleAngleStartPos + division * i) / 360;
                bottomRingA.Add(new Vector2(bottomUVCenter.x + UnityEngine.Mathf.Cos(angleA2) * distanceFromUVce, bottomUVCenter.y - UnityEngine.Mathf.Sin(angleA2) * distanceFromUVce));

                if (i != StructureCone.Division - 1)
                {
                    angleA2 = (float)(2 * Math.PI) * (StructureCone.CircleAngleStartPos + division * (i + 1)) / 360;
                    bottomRingA.Add(new Vector2(bottomUVCenter.x + UnityEngine.Mathf.Cos(angleA2) * distanceFromUVce, bottomUVCenter.y - UnityEngine.Mathf.Sin(angleA2) * distanceFromUVce));
                }
                else
                {
                    angleA2 = (float)(2 * Math.PI) * (StructureCone.CircleAngleEndPos) / 360;
                    bottomRingA.Add(new Vector2(bottomUVCenter.x + UnityEngine.Mathf.Cos(angleA2) * distanceFromUVce, bottomUVCenter.y - UnityEngine.Mathf.Sin(angleA2) * distanceFromUVce));
                }
            }
            uvs.AddRange(bottomRingA);


            List<Vector2> bottomRingB = new List<Vector2>();
            for (int i = 0; i < StructureCone.Division; i++)
            {
                bottomRingB.Add(bottomUVCenter);  //B0
                bottomRingB.Add(bottomUVCenter);  //B1

                float angleB3 = 0;

                if (i != StructureCone.Division - 1)
                {
                    angleB3 = (float)(2 * Math.PI) * (StructureCone.CircleAngleStartPos + division * (i + 1)) / 360;
                    bottomRingB.Add(new Vector2(bottomUVCenter.x + UnityEngine.Mathf.Cos(angleB3) * distanceFromUVce, bottomUVCenter.y - UnityEngine.Mathf.Sin(angleB3) * distanceFromUVce));
                }
                else
                {
                    angleB3 = (float)(2 * Math.PI) * (StructureCone.CircleAngleEndPos) / 360;
                    bottomRingB.Add(new Vector2(bottomUVCenter.x + UnityEngine.Mathf.Cos(angleB3) * distanceFromUVce, bottomUVCenter.y - UnityEngine.Mathf.Sin(angleB3) * distanceFromUVce));
                }
                angleB3 = (float)(2 * Math.PI) * (StructureCone.CircleAngleStartPos + division * i) / 360;
                bottomRingB.Add(new Vector2(bottomUVCenter.x + UnityEngine.Mathf.Cos(angleB3) * distanceFromUVce, bottomUVCenter.y - UnityEngine.Mathf.Sin(angleB3) * distanceFromUVce));
            }
            uvs.AddRange(bottomRingB);
        }

        // Side wall UVs: each segment covers a strip whose width is the segment's share of a full
        // turn, scaled by rim size so the narrower rim maps to a narrower span.
        List<Vector2> sideUvFrontList = new List<Vector2>();
        List<Vector2> sideUvBackList = new List<Vector2>();

        // Set to 1 when the top rim is at least as wide in X as the bottom; this chooses which
        // rim's strip width sets the spacing of segment centers.
        int structeMaxHeight = StructureCone.TopRadiusX >= StructureCone.BottomRadiusX ? 1 : 0;
        float structureMaxRadius = StructureCone.TopRadiusX >= StructureCone.BottomRadiusX ? StructureCone.TopRadiusX : StructureCone.BottomRadiusX;

        // Fraction of a full turn per segment; for example, 90 degrees gives 0.25.
        float roundDivisionAmount = division / 360f;

        // Worked example: start 0, end 360, Division 4, TopRadiusX 1 and BottomRadiusX 2 give
        // 0.125 for the top and 0.25 for the bottom. Only the X radii take part, so the Z radii
        // never change the side UVs.
        float ratioTopUVWidth = roundDivisionAmount * StructureCone.TopRadiusX / structureMaxRadius;
        float ratioBottomUVWidth = roundDivisionAmount * StructureCone.BottomRadiusX / structureMaxRadius;
        // Shifts the strip by the start angle, so a partial cone keeps the u positions it would
        // have in a full turn; for example, start 90 gives 0.25.
        float offsetUVDivide = StructureCone.CircleAngleStartPos / 360f;

        // v for the bottom edge of the wall; the other value, about 2/3, is used for the top edge.
        float topUvHorizontalPos = 2.0f / 6.0f;
        float bottomUvHorizontalPos = 0.6666666f;

        for (int i = 0; i < StructureCone.Division; i++)
        {
            if (structeMaxHeight == 1)
            {
                // Entries follow side A's vertex order (top i, top i+1, bottom i+1, bottom i). The
                // top edge gets v of about 2/3 and half-widths of the top rim; the bottom edge
                // gets v 1/3 and half-widths of the bottom rim, around a shared center.
                float currentTopUvHorizontalPos = offsetUVDivide + ratioTopUVWidth * i + ratioTopUVWidth / 2;
                sideUvFrontList.Add(new Vector2(currentTopUvHorizontalPos - ratioTopUVWidth / 2, bottomUvHorizontalPos));
                sideUvFrontList.Add(new Vector2(currentTopUvHorizontalPos + ratioTopUVWidth / 2, bottomUvHorizontalPos));

                sideUvFrontList.Add(new Vector2(currentTopUvHorizontalPos + ratioBottomUVWidth / 2, topUvHorizontalPos));
                sideUvFrontList.Add(new Vector2(currentTopUvHorizontalPos - ratioBottomUVWidth / 2, topUvHorizontalPos));
            }
            else
            {
                // In the example above, where the bottom is wider, segment 1 has center 0.25 +
                // 0.125 = 0.375, so its top edge spans u 0.3125 to 0.4375 and its bottom edge 0.25
                // to 0.5.
                float currentBottomUvHorizontalPos = offsetUVDivide + ratioBottomUVWidth * i + ratioBottomUVWidth / 2;
                sideUvFrontList.Add(new Vector2(currentBottomUvHorizontalPos - ratioTopUVWidth / 2, bottomUvHorizontalPos));
                sideUvFrontList.Add(new Vector2(currentBottomUvHorizontalPos + ratioTopUVWidth / 2, bottomUvHorizontalPos));

                sideUvFrontList.Add(new Vector2(currentBottomUvHorizontalPos + ratioBottomUVWidth / 2, topUvHorizontalPos));
                sideUvFrontList.Add(new Vector2(currentBottomUvHorizontalPos - ratioBottomUVWidth / 2, topUvHorizontalPos));
            }
        }
        uvs.AddRange(sideUvFrontList);

        // The back wall mirrors u as 1 minus the front center, and entries follow side B's vertex
        // order (top i, bottom i, bottom i+1, top i+1). Each back vertex therefore gets the u
        // mirror of its front twin; for example, a front top i at u 0.3125 becomes 0.6875.
        for (int i = 0; i < StructureCone.Division; i++)
        {
            if (structeMaxHeight == 1)
            {
                float currentTopUvDivisionPos = 1 - (offsetUVDivide + ratioTopUVWidth * i + ratioTopUVWidth / 2);

                sideUvBackList.Add(new Vector2(currentTopUvDivisionPos + ratioTopUVWidth / 2, bottomUvHorizontalPos));

                sideUvBackList.Add(new Vector2(currentTopUvDivisionPos + ratioBottomUVWidth / 2, topUvHorizontalPos));
                sideUvBackList.Add(new Vector2(currentTopUvDivisionPos - ratioBottomUVWidth / 2, topUvHorizontalPos));
                sideUvBackList.Add(new Vector2(currentTopUvDivisionPos - ratioTopUVWidth / 2, bottomUvHorizontalPos));

            }
            else
            {
                float currentBottomUvDivisionPos = 1 - (offsetUVDivide + ratioBottomUVWidth * i + ratioBottomUVWidth / 2);

                sideUvBackList.Add(new Vector2(currentBottomUvDivisionPos + ratioTopUVWidth / 2, bottomUvHorizontalPos));
                sideUvBackList.Add(new Vector2(currentBottomUvDivisionPos + ratioBottomUVWidth / 2, topUvHorizontalPos));
                sideUvBackList.Add(new Vector2(currentBottomUvDivisionPos - ratioBottomUVWidth / 2, topUvHorizontalPos));
                sideUvBackList.Add(new Vector2(currentBottomUvDivisionPos - ratioTopUVWidth / 2, bottomUvHorizontalPos));
            }
        }

        uvs.AddRange(sideUvBackList);
    }



    /// <summary>
    /// Every ring holds four vertices per segment: two copies of the center plus two rim points at
    /// (cos*RadiusX, ±ConeHeight/2, sin*RadiusZ), so unequal X and Z radii give an elliptical
    /// section. Both A cap rings are computed even when a cap is left out, because the side walls
    /// copy their rim points.
    /// </summary>
    private void CreateVertices()
    {
        this.vertices.Clear();


        // Division must be at least 1; with no segments the rings stay empty, and reading
        // bottomPanelRingA[2] at the end throws.
        float division = (StructureCone.CircleAngleEndPos - StructureCone.CircleAngleStartPos) / StructureCone.Division;

        List<Vector3> topPanelRingA = new List<Vector3>();
        // The solid is centered on the origin, with the top plane at y = ConeHeight/2 and the
        // bottom plane at -ConeHeight/2.
        Vector3 topCenterA = new Vector3(0, StructureCone.ConeHeight / 2, 0);
        for (int i = 0; i < StructureCone.Division; i++)
        {
            topPanelRingA.Add(topCenterA);  //(0)天Leftの点を二つ
            topPanelRingA.Add(topCenterA);

            float angleTopA2 = 0;
            if (i != StructureCone.Division - 1)
            {
                // Angle of the segment's next edge, converted from degrees to radians; for
                // example, start 0, a 90-degree step and i 1 give 180 degrees, or π radians.
                angleTopA2 = (float)(2 * Math.PI) * (StructureCone.CircleAngleStartPos + division * (i + 1)) / 360;
                topPanelRingA.Add(new Vector3(Mathf.Cos(angleTopA2) * StructureCone.TopRadiusX, StructureCone.ConeHeight / 2, Mathf.Sin(angleTopA2) * StructureCone.TopRadiusZ));
            }
            else
            {
                angleTopA2 = (float)(2 * Math.PI) * StructureCone.CircleAngleEndPos / 360;
                topPanelRingA.Add(new Vector3(Mathf.Cos(angleTopA2) * StructureCone.TopRadiusX, StructureCone.ConeHeight / 2, Mathf.Sin(angleTopA2) * StructureCone.TopRadiusZ));
            }

            angleTopA2 = (float)(2 * Math.PI) * (StructureCone.CircleAngleStartPos + division * i) / 360;
            topPanelRingA.Add(new Vector3(Mathf.Cos(angleTopA2) * StructureCone.TopRadiusX, StructureCone.ConeHeight / 2, Mathf.Sin(angleTopA2) * StructureCone.TopRadiusZ));
        }

        // Ring B holds the same points with the two rim entries swapped, giving CreateTriangles
        // the opposite winding.
        List<Vector3> topPanelRingB = new List<Vector3>();
        Vector3 topCenterB = new Vector3(0, StructureCone.ConeHeight / 2, 0);
        for (int i = 0; i < StructureCone.Division; i++)
        {
            topPanelRingB.Add(topCenterB);  //B0

            topPanelRingB.Add(topCenterB);  //B1

            float angleTopB3 = 0;

            angleTopB3 = (float)(2 * Math.PI) * (StructureCone.CircleAngleStartPos + division * i) / 360;
            topPanelRingB.Add(new Vector3(Mathf.Cos(angleTopB3) * StructureCone.TopRadiusX, StructureCone.ConeHeight / 2, Mathf.Sin(angleTopB3) * StructureCone.TopRadiusZ));


            if (i != StructureCone.Division - 1)
            {
                angleTopB3 = (float)(2 * Math.PI) * (StructureCone.CircleAngleStartPos + division * (i + 1)) / 360;
                topPanelRingB.Add(new Vector3(Mathf.Cos(angleTopB3) * StructureCone.TopRadiusX, StructureCone.ConeHeight / 2, Mathf.Sin(angleTopB3) * StructureCone.TopRadiusZ));
            }
            else
            {
                angleTopB3 = (float)(2 * Math.PI) * StructureCone.CircleAngleEndPos / 360;
                topPanelRingB.Add(new Vector3(Mathf.Cos(angleTopB3) * StructureCone.TopRadiusX, StructureCone.ConeHeight / 2, Mathf.Sin(angleTopB3) * StructureCone.TopRadiusZ));
            }
        }

        List<Vector3> bottomPanelRingA = new List<Vector3>();
        Vector3 bottomCenterA = new Vector3(0, -1 * StructureCone.ConeHeight / 2, 0);
        endPos = bottomCenterA;
        for (int i = 0; i < StructureCone.Division; i++)
        {
            bottomPanelRingA.Add(bottomCenterA);  //(0)天Leftの点を二つ
            bottomPanelRingA.Add(bottomCenterA);  //(0)天Leftの点を二つ

            float angleTopA2 = (float)(2 * Math.PI) * (StructureCone.CircleAngleStartPos + division * i) / 360;
            bottomPanelRingA.Add(new Vector3(Mathf.Cos(angleTopA2) * StructureCone.BottomRadiusX, -1f * StructureCone.ConeHeight / 2, Mathf.Sin(angleTopA2) * StructureCone.BottomRadiusZ));

            if (i != StructureCone.Division - 1)
            {
                angleTopA2 = (float)(2 * Math.PI) * (StructureCone.CircleAngleStartPos + division * (i + 1)) / 360;
                bottomPanelRingA.Add(new Vector3(Mathf.Cos(angleTopA2) * StructureCone.BottomRadiusX, -1f * StructureCone.ConeHeight / 2, Mathf.Sin(angleTopA2) * StructureCone.BottomRadiusZ));
            }
            else
            {
                angleTopA2 = (float)(2 * Math.PI) * StructureCone.CircleAngleEndPos / 360;
                bottomPanelRingA.Add(new Vector3(Mathf.Cos(angleTopA2) * StructureCone.BottomRadiusX, -1f * StructureCone.ConeHeight / 2, Mathf.Sin(angleTopA2) * StructureCone.BottomRadiusZ));
            }
        }

        List<Vector3> bottomPanelRingB = new List<Vector3>();
        Vector3 bottomCenterB = new Vector3(0, -1f * StructureCone.ConeHeight / 2, 0);
        endPos = bottomCenterB;
        for (int i = 0; i < StructureCone.Division; i++)
        {
            bottomPanelRingB.Add(bottomCenterB);  //B0

            bottomPanelRingB.Add(bottomCenterB);  //B1

            float angleBottomB3 = 0;

            if (i != StructureCone.Division - 1)
            {
                angleBottomB3 = (float)(2 * Math.PI) * (StructureCone.CircleAngleStartPos + division * (i + 1)) / 360;
                bottomPanelRingB.Add(new Vector3(Mathf.Cos(angleBottomB3) * StructureCone.BottomRadiusX, -1f * StructureCone.ConeHeight / 2, Mathf.Sin(angleBottomB3) * StructureCone.BottomRadiusZ));
            }
            else
            {
                angleBottomB3 = (float)(2 * Math.PI) * StructureCone.CircleAngleEndPos / 360;
                bottomPanelRingB.Add(new Vector3(Mathf.Cos(angleBottomB3) * StructureCone.BottomRadiusX, -1f * StructureCone.ConeHeight / 2, Mathf.Sin(angleBottomB3) * StructureCone.BottomRadiusZ));
            }
            angleBottomB3 = (float)(2 * Math.PI) * (StructureCone.CircleAngleStartPos + division * i) / 360;
            bottomPanelRingB.Add(new Vector3(Mathf.Cos(angleBottomB3) * StructureCone.BottomRadiusX, -1f * StructureCone.ConeHeight / 2, Mathf.Sin(angleBottomB3) * StructureCone.BottomRadiusZ));
        }

        // Side A takes top i and top i+1 from top ring A (slots 3 and 2), then bottom i+1 and
        // bottom i from bottom ring A (slots 3 and 2), forming the quad that CreateTriangles
        // splits.
        List<Vector3> outerSideRingA = new List<Vector3>();
        for (int i = 0; i < topPanelRingA.Count; i += 4)
        {
            outerSideRingA.Add(topPanelRingA[i + 3]);
            outerSideRingA.Add(topPanelRingA[i + 2]);

            outerSideRingA.Add(bottomPanelRingA[i + 3]);
            outerSideRingA.Add(bottomPanelRingA[i + 2]);
        }

        // Side B uses the same four points ordered top i, bottom i, bottom i+1, top i+1, which
        // reverses the winding for the inside of the wall.
        List<Vector3> outerSideRingB = new List<Vector3>();
        for (int i = 0; i < topPanelRingA.Count; i += 4)
        {
            outerSideRingB.Add(topPanelRingA[i + 3]);
            outerSideRingB.Add(bottomPanelRingA[i + 2]);
            outerSideRingB.Add(bottomPanelRingA[i + 3]);
            outerSideRingB.Add(topPanelRingA[i + 2]);
        }

        // Cap sections are appended only when enabled, in the same order that CreateUVs and
        // CreateTriangles use.
        if (StructureCone.IsTopFace)
        {
            vertices.AddRange(topPanelRingA);
            vertices.AddRange(topPanelRingB);
        }
        if (StructureCone.IsBottomFace)
        {
            vertices.AddRange(bottomPanelRingA);
            vertices.AddRange(bottomPanelRingB);
        }

        vertices.AddRange(outerSideRingA);
        vertices.AddRange(outerSideRingB);

        // Slot 2 of the first bottom segment is the rim point at the start angle; the list's last
        // entry is the rim point at the end angle.
        startPos = bottomPanelRingA[2];
        endPos = bottomPanelRingA[bottomPanelRingA.Count - 1];
    }

    /// <summary>
    /// Copies the current lists into a new UnityMesh; call this after Create or a drag so the
    /// arrays reflect the latest rebuild.
    /// </summary>
    public UnityMesh GetUnityMesh()
    {
        return new UnityMesh()
        {
            inds = this.triangles.ToArray(),
            uvs = this.uvs.ToArray(),
            verts = this.vertices.ToArray(),
            nors = this.normals.ToArray()
        };
    }

    /// <summary>
    /// Only the Scale tool with a StructureSizeHandle captures the model; OnHandleDrag scales from
    /// these values, so without this call it would use zeros or the previous drag's values.
    /// </summary>
    public void OnHandleBeforeDrag(RuntimeTool tool, BaseHandle handle)
    {
        if (tool == RuntimeTool.Scale && handle != null)
        {
            if ((handle is StructureSizeHandle))
            {
                m_refTopSurfaceRadiusX = this.StructureCone.TopRadiusX;
                m_refTopSurfaceRadiusZ = this.StructureCone.TopRadiusZ;
                m_refBaseSurfaceRadiusX = this.StructureCone.BottomRadiusX;
                m_refBaseSurfaceRadiusZ = this.StructureCone.BottomRadiusZ;
                m_refBaseSurfaceHeight = this.StructureCone.ConeHeight;
            }
        }
    }

    public void OnHandleEndDrag(RuntimeTool tool, BaseHandle handle)
    {
    }

    /// <summary>
    /// Applies the handle's scale factor to the captured values, clamps the result to the stage and
    /// rebuilds the mesh lists; any other tool or handle type leaves the model unchanged.
    /// </summary>
    public void OnHandleDrag(RuntimeTool tool, BaseHandle handle)
    {
        if (tool == RuntimeTool.Scale)
        {
            if (handle == null || !(handle is StructureSizeHandle))
                return;

            StructureSizeHandle handleItem = handle as StructureSizeHandle;

            // 幅、奥行き、高さを計算する。
            float modifiedWidth = 1.0f;
            float modifiedDepth = 1.0f;
            float modifiedTopWidth = 1.0f;
            float modifiedTopDepth = 1.0f;
            float modifiedHeight = 1.0f;

            // A factor left at 1 keeps that dimension at its captured value. X and Z each drive
            // the top and bottom radii together, since each pair of factors is set to the same
            // value in every case; Free drives all five.
            switch (handleItem.SelectedAxis)
            {
                case RuntimeHandleAxis.X:
                    modifiedWidth = handleItem.Scale.x;
                    modifiedTopWidth = handleItem.Scale.x;
                    break;

                case RuntimeHandleAxis.Y:
                    modifiedHeight = handleItem.Scale.y;
                    break;

                case RuntimeHandleAxis.Z:
                    modifiedDepth = handleItem.Scale.z;
                    modifiedTopDepth = handleItem.Scale.z;
                    break;

                case RuntimeHandleAxis.Free:
                    modifiedWidth = handleItem.Scale.x;
                    modifiedDepth = handleItem.Scale.z;
                    modifiedTopWidth = handleItem.Scale.x;
                    modifiedTopDepth = handleItem.Scale.z;
                    modifiedHeight = handleItem.Scale.y;
                    break;

                // XY leaves every factor at 1, so the drag just restores the captured values.
                case RuntimeHandleAxis.XY:
                    break;
            }

            // A non-zero captured value is multiplied by the factor (2 with factor 1.5 gives 3). A
            // zero value cannot grow by multiplying, so the factor itself is used, minus 1 when it
            // is at least 1: 1.5 gives 0.5, 1 gives 0 so an untouched axis stays at zero, and 0.4
            // gives 0.4.
            this.StructureCone.TopRadiusX = (m_refTopSurfaceRadiusX != 0) ? (m_refTopSurfaceRadiusX * modifiedWidth) : ((modifiedWidth >= 1f) ? (modifiedWidth - 1) : modifiedWidth);
            this.StructureCone.TopRadiusZ = (m_refTopSurfaceRadiusZ != 0) ? (m_refTopSurfaceRadiusZ * modifiedDepth) : ((modifiedDepth >= 1f) ? (modifiedDepth - 1) : modifiedDepth);
            this.StructureCone.BottomRadiusX = (m_refBaseSurfaceRadiusX != 0) ? (m_refBaseSurfaceRadiusX * modifiedTopWidth) : ((modifiedTopWidth >= 1f) ? (modifiedTopWidth - 1) : modifiedTopWidth);
            this.StructureCone.BottomRadiusZ = (m_refBaseSurfaceRadiusZ != 0) ? (m_refBaseSurfaceRadiusZ * modifiedTopDepth) : ((modifiedTopDepth >= 1f) ? (modifiedTopDepth - 1) : modifiedTopDepth);
            this.StructureCone.ConeHeight = (m_refBaseSurfaceHeight != 0) ? (m_refBaseSurfaceHeight * modifiedHeight) : ((modifiedHeight >= 1f) ? (modifiedHeight - 1) : modifiedHeight);

            //ステージ範囲外の制御
            var stageMaxValue = Mathf.Max(StageEntity.StageSize.X, StageEntity.StageSize.Y, StageEntity.StageSize.Z);
            // Radii are limited to half of the largest stage dimension; for example, a 10 by 4 by
            // 6 stage allows radii up to 5.
            this.StructureCone.TopRadiusX = Mathf.Clamp(this.StructureCone.TopRadiusX, 0, stageMaxValue * 0.5f);
            this.StructureCone.TopRadiusZ = Mathf.Clamp(this.StructureCone.TopRadiusZ, 0, stageMaxValue * 0.5f);
            this.StructureCone.BottomRadiusX = Mathf.Clamp(this.StructureCone.BottomRadiusX, 0, stageMaxValue * 0.5f);
            this.StructureCone.BottomRadiusZ = Mathf.Clamp(this.StructureCone.BottomRadiusZ, 0, stageMaxValue * 0.5f);
            // Height is kept at least 0.001 and may reach the full largest stage dimension.
            this.StructureCone.ConeHeight = Mathf.Clamp(this.StructureCone.ConeHeight, 0.001f, stageMaxValue); 

            // The model was changed in place, so the lists are rebuilt here; GetUnityMesh must
            // still be called to get the new arrays.
            CreateVertices();
            CreateUVs();
            CreateTriangles();
        }
    }
}
