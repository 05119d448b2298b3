/*
 * Turns structure descriptions and imported mesh data into Unity objects, and writes edited meshes
 * back out as FBX. CreateStructurePrefab picks a Unity wrapper class by the structure's type and
 * lets that wrapper build itself. CreateStructurePrefabImport turns each source mesh into a child
 * GameObject, emptying the source lists as it goes. It can also record per-mesh metadata keyed by
 * the MeshFilter's instance ID and fill the caller's material list. SaveFBX needs that same
 * dictionary and material list: it looks each filter up by instance ID, rebuilds an MLInfo from
 * the Unity meshes with z mirrored and winding reversed, and hands it to MeshLoadService.
 */
using UnityEngine;
using LorviZa.Model;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Rendering;
using Battlehub.Utils;
using System;
using LorviZa.Service;

namespace LorviZa.View3D
{
    public class StructurePrefabManager
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the getter first runs, and every later
        /// read returns that same object.
        /// </summary>
        private static StructurePrefabManager instance;
        public static StructurePrefabManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StructurePrefabManager();
                }
                return instance;
            }
        }

        public StructurePrefabManager()
        {

        }

        public UnityStructurePrefabBase CreateStructurePrefab(StructureObject structureObject)
        {
            // Forwards the structure's StructurePrefab, so the result is null whenever that
            // prefab's type has no match or its Create fails.
            return CreateStructurePrefab(structureObject.StructurePrefab);
        }
        /// <summary>
        ///  create structurePrefab
        /// </summary>
        /// <param name="prefabBase"></param>
        /// <returns></returns>
        public UnityStructurePrefabBase CreateStructurePrefab(StructurePrefabBase prefabBase)
        {
            UnityStructurePrefabBase structurePrefab = null;
            // Each check compares against one distinct type, so at most one branch assigns; a type
            // outside these nine leaves structurePrefab null.
            if (prefabBase.StructureType == StructureTypes.Torus)
            {
                structurePrefab = new UnityStructureTorus();
            }
            if (prefabBase.StructureType == StructureTypes.Cylinder)
            {
                structurePrefab = new UnityStructureCylinder();
            }
            if (prefabBase.StructureType == StructureTypes.Cone)
            {
                structurePrefab = new UnityStructureCone();
            }
            if (prefabBase.StructureType == StructureTypes.Sphere)
            {
                structurePrefab = new UnityStructureSphere();
            }
            if (prefabBase.StructureType == StructureTypes.Cube)
            {
                structurePrefab = new UnityStructureCube();
            }
            if (prefabBase.StructureType == StructureTypes.Pyramid)
            {
                structurePrefab = new UnityStructurePyramid();
            }
            if (prefabBase.StructureType == StructureTypes.Diagram)
            {
                structurePrefab = new UnityStructureDiagram();
            }
            if (prefabBase.StructureType == StructureTypes.Screen)
            {
                structurePrefab = new UnityStructureScreen();
            }
            if (prefabBase.StructureType == StructureTypes.Plane)
            {
                structurePrefab = new UnityStructurePlane();
            }

            // Create returns false when the prefab does not fit the wrapper, for example a
            // UnityStructureCylinder given something other than a StructureCylinder. That wrapper
            // is then dropped, so callers get either a built object or null.
            if (structurePrefab != null && structurePrefab.Create(prefabBase))
                return structurePrefab;

            return null;
        }
        /// <summary>
        ///  create model
        /// </summary>
        /// <param name="mlInfo"></param>
        public GameObject CreateStructurePrefabImport(MLInfo mlInfo, bool isFBX, Dictionary<int, MLMesh> mLInfoMetaDataDic, List<MLMaterial> mLMaterials)
        {
            GameObject modelObj = new GameObject(mlInfo.name);
            if (mlInfo == null)
            {
                return modelObj;
            }

            // A model without meshes still yields an empty root object named after the model.
            if (mlInfo.mesh == null || mlInfo.mesh.Count == 0)
            {
                return modelObj;
            }

            // The caller's list is cleared and refilled with the model's materials so SaveFBX can
            // later write the same material table back; passing null skips this.
            if (mLMaterials != null)
            {
                mLMaterials.Clear();
                foreach (MLMaterial material in mlInfo.material)
                {
                    mLMaterials.Add(material);
                }
            }

            // Each mesh with vertex data becomes one child GameObject; a mesh whose vertices list
            // is null is skipped and produces no child.
            for (int i = 0; i < mlInfo.mesh.Count; i++)
            {
                if (mlInfo.mesh[i].vertices != null)
                {
                    //convert to Vector3
                    Vector3[] v = new Vector3[mlInfo.mesh[i].vertices.Count];
                    Vector3[] n = new Vector3[mlInfo.mesh[i].normals.Count];
                    Vector2[] uv = new Vector2[mlInfo.mesh[i].textureUVCoords.Count];
                    Color[] c = new Color[mlInfo.mesh[i].colors.Count];
                    // Each face is expected to hold three indices: f has three slots per face, and
                    // face j fills slots 3j to 3j+2.
                    int[] f = new int[mlInfo.mesh[i].faces.Count * 3];


                    //vertices
                    if (mLInfoMetaDataDic == null)
                    {
                        // Without a metadata dictionary the x axis is mirrored, e.g. (1, 2, 3)
                        // becomes (-1, 2, 3); with one, positions are copied unchanged.
                        for (int j = 0; j < mlInfo.mesh[i].vertices.Count; j++)
                        {
                            v[j] = new Vector3(-mlInfo.mesh[i].vertices[j].x, mlInfo.mesh[i].vertices[j].y, mlInfo.mesh[i].vertices[j].z);
                        }
                    }
                    else
                    {
                        for (int j = 0; j < mlInfo.mesh[i].vertices.Count; j++)
                        {
                            v[j] = new Vector3(mlInfo.mesh[i].vertices[j].x, mlInfo.mesh[i].vertices[j].y, mlInfo.mesh[i].vertices[j].z);
                        }
                    }
                    // The source list is emptied once copied, so mlInfo no longer holds the vertex
                    // data after this call; normals, UVs, colors and faces below are emptied the
                    // same way.
                    mlInfo.mesh[i].vertices.Clear();

                    //normals
                    if (isFBX)
                    {
                        // FBX normals are copied unchanged.
                        for (int j = 0; j < mlInfo.mesh[i].normals.Count; j++)
                        {
                            n[j] = new Vector3(mlInfo.mesh[i].normals[j].x, mlInfo.mesh[i].normals[j].y, mlInfo.mesh[i].normals[j].z);
                        }
                    }
                    else
                    {
                        // For other formats without a metadata dictionary, y and z are negated,
                        // e.g. (0, 1, 0) becomes (0, -1, 0); with a dictionary the normal is
                        // copied as is.
                        if (mLInfoMetaDataDic == null)
                        {
                            for (int j = 0; j < mlInfo.mesh[i].normals.Count; j++)
                            {
                                n[j] = new Vector3(mlInfo.mesh[i].normals[j].x, -mlInfo.mesh[i].normals[j].y, -mlInfo.mesh[i].normals[j].z);
                            }
                        }
                        else
                        {
                            for (int j = 0; j < mlInfo.mesh[i].normals.Count; j++)
                            {
                                n[j] = new Vector3(mlInfo.mesh[i].normals[j].x, mlInfo.mesh[i].normals[j].y, mlInfo.mesh[i].normals[j].z);
                            }
                        }
                    }

                    mlInfo.mesh[i].normals.Clear();

                    //uv
                    for (int j = 0; j < mlInfo.mesh[i].textureUVCoords.Count; j++)
                    {
                        uv[j] = new Vector2(mlInfo.mesh[i].textureUVCoords[j].x, mlInfo.mesh[i].textureUVCoords[j].y);
                    }
                    mlInfo.mesh[i].textureUVCoords.Clear();

                    //color
                    for (int j = 0; j < mlInfo.mesh[i].colors.Count; j++)
                    {
                        c[j] = new Color(mlInfo.mesh[i].colors[j].r, mlInfo.mesh[i].colors[j].g, mlInfo.mesh[i].colors[j].b, mlInfo.mesh[i].colors[j].a);
                    }
                    mlInfo.mesh[i].colors.Clear();

                    //triangle index
                    if (isFBX)
                    {
                        // Indices are copied in source order in both branches, with no change of
                        // winding.
                        for (int j = 0; j < mlInfo.mesh[i].faces.Count; j++)
                        {
                            for (int k = 0; k < mlInfo.mesh[i].faces[j].indices.Count; k++)
                            {
                                f[j * 3 + k] = (int)mlInfo.mesh[i].faces[j].indices[k];
                            }
                        }
                    }
                    else
                    {
                        for (int j = 0; j < mlInfo.mesh[i].faces.Count; j++)
                        {
                            for (int k = 0; k < mlInfo.mesh[i].faces[j].indices.Count; k++)
                            {
                                f[j * 3 + k] = (int)mlInfo.mesh[i].faces[j].indices[k];
                            }
                        }
                    }
                    mlInfo.mesh[i].faces.Clear();
                    #region UnityMesh
                    // The child is named after the source mesh and parented under the model root
                    // so the whole model moves as one.
                    GameObject go = new GameObject(mlInfo.mesh[i].name);
                    go.transform.parent = modelObj.transform;
                    MeshFilter meshFilter = go.AddComponent<MeshFilter>();
                    go.AddComponent<MeshRenderer>();
                    Mesh meshObj = new Mesh();
                    meshFilter.sharedMesh = meshObj;
                    meshObj.name = mlInfo.mesh[i].name;
                    // 32-bit indices are set before vertices and triangles are assigned so meshes
                    // beyond the 65535-vertex limit of Unity's default 16-bit format can be
                    // stored.
                    meshObj.indexFormat = IndexFormat.UInt32;
                    // Vertices go in before triangles because Unity checks triangle indices
                    // against the current vertex count; colors, normals and UVs must be empty or
                    // match that count.
                    meshObj.vertices = v;
                    meshObj.colors = c;
                    meshObj.triangles = f;
                    meshObj.normals = n;
                    meshObj.uv = uv;

                    // Data the Unity mesh cannot carry (primitive types, material index, UV
                    // component counts) is kept under the MeshFilter's instance ID, the key
                    // SaveFBX looks up; Dictionary.Add throws if that key is already present.
                    if (mLInfoMetaDataDic != null)
                    {
                        MLMesh mLMesh = new MLMesh();
                        mLMesh.name = mlInfo.mesh[i].name;
                        mLMesh.primitiveTypes = mlInfo.mesh[i].primitiveTypes;
                        mLMesh.materialIndex = mlInfo.mesh[i].materialIndex;

                        foreach (uint num in mlInfo.mesh[i].numUVComponents)
                        {
                            mLMesh.numUVComponents.Add(num);
                        }
                        mLInfoMetaDataDic.Add(meshFilter.GetInstanceID(), mLMesh);
                    }
                    
                    #endregion

                }
            }
            return modelObj;

        }

        public bool SaveFBX(string objid, MeshFilter[] meshFilters, string rootPath, string mlInfoName, Dictionary<int, MLMesh> mLInfoMetaDataDic, List<MLMaterial> mLMaterials, string modelFilePath)
        {
            // With nothing to export, the method returns false and writes no file.
            if (meshFilters == null || meshFilters.Length == 0)
            {
                return false;
            }

            MLInfo mLInfo = new MLInfo
            {
                name = mlInfoName
            };

            // Materials are copied as given, normally the list CreateStructurePrefabImport filled,
            // so the export keeps the imported material table.
            if (mLMaterials != null)
            {
                foreach (MLMaterial material in mLMaterials)
                {
                    mLInfo.material.Add(material);
                }
            }

            for (int i = 0; i < meshFilters.Length; i++)
            {
                Mesh mesh = meshFilters[i].sharedMesh;
                MLMesh mLMesh = new MLMesh
                {
                    name = mesh.name
                };
                mLInfo.mesh.Add(mLMesh);

                // Each filter must have an entry made by CreateStructurePrefabImport with a
                // dictionary; the indexer throws KeyNotFoundException for a filter without one.
                int lastinstanceID = meshFilters[i].GetInstanceID();
                //BasicData
                mLMesh.primitiveTypes = mLInfoMetaDataDic[lastinstanceID].primitiveTypes;
                mLMesh.materialIndex = mLInfoMetaDataDic[lastinstanceID].materialIndex;
                foreach (var num in mLInfoMetaDataDic[lastinstanceID].numUVComponents)
                {
                    mLMesh.numUVComponents.Add(num);
                }

                //Vertex  
                List<Vector3> v = new List<Vector3>(mesh.vertices.Length);
                mesh.GetVertices(v);

                List<Vector3> uv = new List<Vector3>(mesh.uv.Length);
                mesh.GetUVs(0, uv);

                List<Vector3> n = new List<Vector3>(mesh.normals.Length);
                mesh.GetNormals(n);

                // Positions are mirrored on z, e.g. (1, 2, 3) is written as (1, 2, -3). UVs and
                // normals are written only for indices those lists actually have, so shorter lists
                // cause no out-of-range access.
                for (int j = 0; j < v.Count; j++)
                {
                    MLVec3D mLVertex = new MLVec3D
                    {
                        x = v[j].x,
                        y = v[j].y,
                        z = -v[j].z
                    };
                    mLMesh.vertices.Add(mLVertex);

                    if (j < uv.Count)
                    {
                        // V is flipped, e.g. a UV of (0.2, 0.25) is stored as (0.2, 0.75); z is
                        // left unset.
                        MLVec3D mLNormals = new MLVec3D
                        {
                            x = uv[j].x,
                            y = 1 - uv[j].y
                        };
                        mLMesh.textureUVCoords.Add(mLNormals);
                    }

                    if (j < n.Count)
                    {
                        // Normals are mirrored on z like the positions.
                        MLVec3D mLNormals = new MLVec3D
                        {
                            x = n[j].x,
                            y = n[j].y,
                            z = -n[j].z
                        };
                        mLMesh.normals.Add(mLNormals);
                    }
                }

                
                //color
                List<Color> color = new List<Color>(mesh.colors.Length);
                // Colors are copied channel for channel; a mesh without colors yields an empty
                // list.
                mesh.GetColors(color);

                for (int j = 0; j < color.Count; j++)
                {
                    MLColor4D mLColor = new MLColor4D
                    {
                        r = color[j].r,
                        g = color[j].g,
                        b = color[j].b,
                        a = color[j].a
                    };
                    mLMesh.colors.Add(mLColor);
                }

                //faces
                if (mesh.subMeshCount == 1)
                {
                    // Winding is reversed, so triangle (0, 1, 2) becomes face [2, 1, 0]. This
                    // offsets the handedness flip caused by mirroring z, so faces keep their
                    // orientation relative to the surface.
                    List<int> index = new List<int>();
                    mesh.GetTriangles(index, 0);

                    for (int k = 0; k < index.Count; k += 3)
                    {
                        MLFace mLFace = new MLFace();
                        mLFace.indices.Add((uint)index[k + 2]);
                        mLFace.indices.Add((uint)index[k + 1]);
                        mLFace.indices.Add((uint)index[k + 0]);
                        mLMesh.faces.Add(mLFace);
                    }

                }
                else
                {
                    // With several submeshes, the triangles of all of them are appended to one
                    // face list in submesh order, so submesh boundaries are not kept in the
                    // output.
                    for (int j = 0; j < mesh.subMeshCount; j++)
                    {
                        List<int> index = new List<int>();
                        mesh.GetTriangles(index, j);

                        for (int k = 0; k < index.Count; k += 3)
                        {
                            MLFace mLFace = new MLFace();
                            mLFace.indices.Add((uint)index[k + 2]);
                            mLFace.indices.Add((uint)index[k + 1]);
                            mLFace.indices.Add((uint)index[k + 0]);
                            mLMesh.faces.Add(mLFace);
                        }
                    }

                }
            }

            // The output path is rootPath/objid/<model file name>.fbx; for example, modelFilePath
            // "in/chair.obj" with objid "A1" gives rootPath/A1/chair.fbx. The folder is created if
            // it is missing.
            string objFileName = Path.GetFileNameWithoutExtension(modelFilePath);

            MeshLoadService meshLoadService = new MeshLoadService();

            string filePath = Path.Combine(rootPath, objid);
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
            filePath = Path.Combine(filePath, objFileName + ".fbx");
            meshLoadService.SaveFile(filePath, "fbx", mLInfo);

            // True is returned once SaveFile returns.
            return true;
        }

    }
}
