/*
 * Moves mesh data between a native mesh library, reached through IIAMeshLoaderNative, and managed
 * MLInfo objects, and adds two static image helpers. The constructor opens the library once, and
 * that handle is passed to every native call. LoadFile and SaveFile each replace the loader and
 * info handles kept in fields, work through them, and end with Finalize. LoadFile reads counts and
 * per-index child handles from the native side into managed lists, while SaveFile builds child
 * handles from managed lists and attaches them before the native save. Dispose ends the library.
 * LoadBMP and GetImageType read files directly and use no native state.
 */
using UnityEngine;
using System;
using System.Linq;
using System.IO;
using LorviZa.Service;


/***********************************************
 * NOTES: This script is used to call all fuction from native MeshLoader DLL
 ***********************************************/
public class MeshLoadService
{
    
    /// <summary>
    /// Wrapper through which every native call goes. Dispose sets it to null, so any later call on
    /// this instance throws NullReferenceException.
    /// </summary>
    private IIAMeshLoaderNative _meshLoaderNative;
    
    /// <summary>
    /// Library handle from InitLibrary. It is the first argument of every native call and lives
    /// until Dispose passes it to FinishLibrary.
    /// </summary>
    private IntPtr _meshLoaderLibHandle = IntPtr.Zero;
    
    /// <summary>
    /// Loader handle of the current load or save. It starts as IntPtr.Zero, so the first LoadFile
    /// or SaveFile passes zero to ReleaseMeshLoader before creating a real one.
    /// </summary>
    private IntPtr _meshLoaderHandle = IntPtr.Zero;
    
    /// <summary>
    /// Info handle that holds the mesh, material and texture tree of the current operation. Each
    /// LoadFile and SaveFile overwrites it with a new handle from CreateMLInfo.
    /// </summary>
    private IntPtr _mlinfoHandle = IntPtr.Zero;

    /// <summary>
    /// Opens the native library once per instance. The loader and info handles are created later,
    /// by each LoadFile or SaveFile.
    /// </summary>
    public MeshLoadService()
    {
        _meshLoaderNative = new IIAMeshLoaderNative();
        _meshLoaderLibHandle = _meshLoaderNative.InitLibrary();
    }


    /// <summary>
    /// Releases the current loader before finishing the library, because the release call still
    /// needs the library handle. The wrapper is then dropped, so this instance cannot be used
    /// afterwards.
    /// </summary>
    public void Dispose()
    {
        _meshLoaderNative.ReleaseMeshLoader(_meshLoaderLibHandle, _meshLoaderHandle);
        _meshLoaderHandle = IntPtr.Zero;
        
        _meshLoaderNative.FinishLibrary(_meshLoaderLibHandle);
        _meshLoaderNative = null;
    }

    /// <summary>
    /// Loads a mesh file through the native loader and copies its meshes,
    /// materials and textures into an MLInfo object.
    /// </summary>
    /// <param name="meshPath"></param>
    /// <param name="texturePath"></param>
    /// <returns></returns>
    public MLInfo LoadFile(string meshPath, string texturePath)
    {
        // Managed result that is filled in the same order the native tree is walked: the name,
        // then meshes, then materials, then textures.
        MLInfo meshLoaderInfo = new MLInfo();
        
        // The loader of a previous load or save is released, and a new loader and info handle are
        // created and stored in fields.
        _meshLoaderNative.ReleaseMeshLoader(_meshLoaderLibHandle, _meshLoaderHandle);
        _meshLoaderHandle = _meshLoaderNative.CreateMeshLoader(_meshLoaderLibHandle);
        
        _mlinfoHandle = _meshLoaderNative.CreateMLInfo(_meshLoaderLibHandle);
        
        //Initialize Loader
        _meshLoaderNative.Initialize(_meshLoaderLibHandle, _meshLoaderHandle);

        //Call LoadFile function
        _meshLoaderNative.LoadFile(_meshLoaderLibHandle, _meshLoaderHandle, meshPath, texturePath, _mlinfoHandle);

        // MLInfo object
        string name;
        // The native call returns the name through an out string, which is then copied into the
        // result.
        _meshLoaderNative.GetMeshName(_meshLoaderLibHandle, _mlinfoHandle, out name);
        meshLoaderInfo.name = name.ToString();
        
        //Get Number of Meshes
        int meshCount = _meshLoaderNative.GetMeshInfoCount(_meshLoaderLibHandle, _mlinfoHandle);
        
        // For each mesh index, a child handle is fetched from the info handle, and every
        // sub-collection is read from that mesh handle by count and index.
        for (int i = 0; i < meshCount; i++)
        {

            IntPtr meshInfoHandle = _meshLoaderNative.GetMeshInfo(_meshLoaderLibHandle, _mlinfoHandle, i);
            MLMeshinfo meshInfo = new MLMeshinfo();
            // Fixed buffer of eight UV component counts that the native call fills.
            // numUVComponentsCount is filled too but is not used below.
            uint[] numUVComponents = new uint[8];
            int numUVComponentsCount = 0;
            
            _meshLoaderNative.GetMLMeshInfo(_meshLoaderLibHandle, meshInfoHandle, ref meshInfo, numUVComponents, ref numUVComponentsCount);

            MLMesh mLMesh = new MLMesh();
            mLMesh.name = meshInfo.name;
            mLMesh.materialIndex = meshInfo.MaterialIndex;
            mLMesh.primitiveTypes = meshInfo.PrimitiveTypes;

            // All eight slots are appended whatever count the native side reports. Every loaded
            // mesh therefore carries exactly eight new entries, which is what SaveFile indexes (0
            // to 7).
            for (int j = 0; j < 8; j++)
            {
                uint numUVComponent = numUVComponents[j];
                mLMesh.numUVComponents.Add(numUVComponent);
            }
            
            // Faces
            int faceCount = _meshLoaderNative.GetFaceInfoCount(_meshLoaderLibHandle, meshInfoHandle);
            for (int j = 0; j < faceCount; j++)
            {
                IntPtr faceInfoHandle = _meshLoaderNative.GetFaceInfo(_meshLoaderLibHandle, meshInfoHandle, j);
                MLFace mLFace = new MLFace();
                // Each face is read into a buffer with room for eight indices. The native call
                // reports how many it wrote in indicesCount.
                uint[] indices = new uint[8];
                int indicesCount = 0;
                
                _meshLoaderNative.GetMLFaceInfo(_meshLoaderLibHandle, faceInfoHandle, indices, ref indicesCount);

                // Clamps the reported count into the buffer. For example, a count of -1 copies
                // nothing, 3 copies three indices, and 12 copies only the first eight.
                int indicesAvailable = Math.Min(Math.Max(indicesCount, 0), indices.Length);
                for (int k = 0; k < indicesAvailable; k++)
                {
                    uint indice = indices[k];
                    mLFace.indices.Add(indice);
                }
                
                mLMesh.faces.Add(mLFace);
            }

            // Vertices
            int vertexCount = _meshLoaderNative.GetVerticesInfoCount(_meshLoaderLibHandle, meshInfoHandle);
            for (int j = 0; j < vertexCount; j++)
            {
                // Vertices, UV coordinates and normals are all read as three-component values
                // through the same GetMLVec3DInfo call. They differ only in which getter supplies
                // the handle.
                IntPtr verticeHandle =_meshLoaderNative.GetVerticesInfo(_meshLoaderLibHandle, meshInfoHandle, j);
                MLVec3D mLVertice = new MLVec3D();
                MLVec3DInfo vertice = new MLVec3DInfo();
                
                _meshLoaderNative.GetMLVec3DInfo(_meshLoaderLibHandle, verticeHandle, ref vertice);

                mLVertice.x = vertice.x;
                mLVertice.y = vertice.y;
                mLVertice.z = vertice.z;
                
                mLMesh.vertices.Add(mLVertice);
            }

            //UV
            int textureCoordCount = _meshLoaderNative.GettextureUVCoordsInfoCount(_meshLoaderLibHandle, meshInfoHandle);
            for (int j = 0; j < textureCoordCount; j++)
            {
                // UV coordinates are kept with x, y and z, so a third component is carried through
                // even for two-component UVs.
                IntPtr textcoordHandle = _meshLoaderNative.GettextureUVCoordsInfo(_meshLoaderLibHandle, meshInfoHandle, j);
                MLVec3D mLTextCoord = new MLVec3D();
                MLVec3DInfo textCoord = new MLVec3DInfo();
                
                _meshLoaderNative.GetMLVec3DInfo(_meshLoaderLibHandle, textcoordHandle, ref textCoord);
                
                mLTextCoord.x = textCoord.x;
                mLTextCoord.y = textCoord.y;
                mLTextCoord.z = textCoord.z;
                
                mLMesh.textureUVCoords.Add(mLTextCoord);
            }

            // Normal
            int normalCount = _meshLoaderNative.GetNormalsInfoCount(_meshLoaderLibHandle, meshInfoHandle);
            
            for (int j = 0; j < normalCount; j++)
            {
                IntPtr normalHandle = _meshLoaderNative.GetNormalsInfo(_meshLoaderLibHandle, meshInfoHandle, j);
                MLVec3D mLNormal = new MLVec3D();
                MLVec3DInfo normalInfo = new MLVec3DInfo();

                _meshLoaderNative.GetMLVec3DInfo(_meshLoaderLibHandle, normalHandle, ref normalInfo);
                
                mLNormal.x = normalInfo.x;
                mLNormal.y = normalInfo.y;
                mLNormal.z = normalInfo.z;
                
                mLMesh.normals.Add(mLNormal);
            }
            
            //Color Info
            int colorCount = _meshLoaderNative.GetColorsInfoCount(_meshLoaderLibHandle, meshInfoHandle);
            for (int j = 0; j < colorCount; j++)
            {
                // Vertex colors use a four-component struct read by GetMLColor4DInfo and copied
                // channel by channel.
                IntPtr vertexcolorHandle =_meshLoaderNative.GetColorsInfo(_meshLoaderLibHandle, meshInfoHandle, j);
                MLColor4D mLColor = new MLColor4D();
                MLColor4DInfo color = new MLColor4DInfo();
                
                _meshLoaderNative.GetMLColor4DInfo(_meshLoaderLibHandle, vertexcolorHandle, ref color);
                
                mLColor.r = color.r;
                mLColor.g = color.g;
                mLColor.b = color.b;
                mLColor.a = color.a;
                
                mLMesh.colors.Add(mLColor);
            }
            
            //Add the Mesh Information
            meshLoaderInfo.mesh.Add(mLMesh);
            
        } 

        //MaterialInfo
        int materialCount = _meshLoaderNative.GetMaterialInfoCount(_meshLoaderLibHandle, _mlinfoHandle);
        for (int i = 0; i < materialCount; i++)
        {
            
            // Materials hang off the info handle, not off a mesh. Each mesh only stores
            // materialIndex, which refers into this list by position.
            IntPtr materialHandle = _meshLoaderNative.GetMaterialInfo(_meshLoaderLibHandle, _mlinfoHandle, i);
            MLMaterial mLMaterial = new MLMaterial();
            MLMaterialInfo material = new MLMaterialInfo();

            _meshLoaderNative.GetMLMaterialInfo(_meshLoaderLibHandle, materialHandle, ref material);
            mLMaterial.numProperties = material.NumProperties;
            mLMaterial.numAllocated = material.NumAllocated;
            mLMaterial.texturePath = material.TexturePath; 

            // Material Properties
            int materialPropertiesCount = _meshLoaderNative.GetMaterialPropertyInfoCount(_meshLoaderLibHandle, materialHandle);
            for (int j = 0; j < materialPropertiesCount; j++)
            {
                IntPtr materialPropertyHandle = _meshLoaderNative.GetMaterialPropertyInfo(_meshLoaderLibHandle, materialHandle, j);
                MaterialPropertyInfo materialProperty = new MaterialPropertyInfo();

                MaterialProperty mLProperty = new MaterialProperty();
                // Each property's raw bytes are read into a 1024-byte buffer. The whole buffer is
                // stored in data, so every loaded property holds 1024 bytes, and dataLength is
                // kept separately from the native value.
                byte[] data = new byte[1024];  
                
                _meshLoaderNative.GetMLMaterialPropertyInfo(_meshLoaderLibHandle, materialPropertyHandle, ref materialProperty, data);

                mLProperty.key = materialProperty.Key;
                mLProperty.semantic = materialProperty.Semantic;
                mLProperty.index = materialProperty.Index;
                mLProperty.mType = materialProperty.mType;
                mLProperty.dataLength = materialProperty.DataLength;
                mLProperty.data = data.ToList();

                mLMaterial.property.Add(mLProperty);
            }


            // Material Color
            int materialColorCount = _meshLoaderNative.GetMaterialColorInfoCount(_meshLoaderLibHandle, materialHandle);
            for (int j = 0; j < materialColorCount; j++)
            {
                IntPtr materialColorHandle = _meshLoaderNative.GetMaterialColorInfo(_meshLoaderLibHandle, materialHandle, j);
                // A material color is read into a buffer of three 3D values. The count written
                // back is clamped below, so each entry holds zero to three values (a reported 5
                // becomes 3).
                MLVec3DInfo[] vec3dInfo = new MLVec3DInfo[3];
                int vec3dInfoCount = 0;
                MaterialColor mLMaterialColor = new MaterialColor();
                
                _meshLoaderNative.GetMLMaterialColorInfo(_meshLoaderLibHandle, materialColorHandle, vec3dInfo, ref vec3dInfoCount);

                int vec3dInfoAvailable = Math.Min(Math.Max(vec3dInfoCount, 0), vec3dInfo.Length);
                for (int jj = 0; jj < vec3dInfoAvailable; jj++)
                {
                    MLVec3D mLVec3D = new MLVec3D();
                    mLVec3D.x = vec3dInfo[jj].x;
                    mLVec3D.y = vec3dInfo[jj].y;
                    mLVec3D.z = vec3dInfo[jj].z;
                    
                    mLMaterialColor.color.Add(mLVec3D);
                }
                
                mLMaterial.colors.Add(mLMaterialColor);
            }
            
            //Add Material Information
            meshLoaderInfo.material.Add(mLMaterial);
            
        }
        
        //Texture Information
        int textureCount = _meshLoaderNative.GetTextureInfoCount(_meshLoaderLibHandle, _mlinfoHandle);
        for (int i = 0; i < textureCount; i++)
        {
            IntPtr textureHandle = _meshLoaderNative.GetTextureInfo(_meshLoaderLibHandle, _mlinfoHandle, i);
            MLTexture mLTexture = new MLTexture();
            MLTextureInfo textureInfo = new MLTextureInfo();
            // The native call fills at most 128 texture bytes, and dataCount tells how many are
            // meaningful.
            byte[] data = new byte[128]; // Assuming a fixed length
            
            int dataCount = 0;
            
            // The native call fills the texture info and up to 128 data bytes, which are copied
            // into the managed MLTexture that is added.
            _meshLoaderNative.GetMLTextureInfo(_meshLoaderLibHandle, textureHandle, ref textureInfo, data, ref dataCount);

            mLTexture.filename = textureInfo.filename;
            mLTexture.format = textureInfo.format;
            mLTexture.heigth = textureInfo.height;
            mLTexture.width = textureInfo.width;
            // Take copies only dataCount bytes. A zero or negative count adds nothing, and a count
            // above 128 stops at the end of the buffer.
            mLTexture.data.AddRange(data.Take(dataCount));

            meshLoaderInfo.texture.Add(mLTexture);
        }


        // Ends the loader's work. Both handles remain in the fields, and the next LoadFile or
        // SaveFile releases the loader before making a new one.
        _meshLoaderNative.Finalize(_meshLoaderLibHandle, _meshLoaderHandle);
        
        return meshLoaderInfo;
    }
    
    
    /// <summary>
    /// Builds a native tree from info and writes it through the native SaveFile with fileName and
    /// extName. The loader is recreated exactly as in LoadFile, and the same Finalize closes the
    /// operation.
    /// </summary>
    public void SaveFile(string fileName, string extName, MLInfo info)
    {
        _meshLoaderNative.ReleaseMeshLoader(_meshLoaderLibHandle, _meshLoaderHandle);
        _meshLoaderHandle = _meshLoaderNative.CreateMeshLoader(_meshLoaderLibHandle);
        //Initialize Loader
        _meshLoaderNative.Initialize(_meshLoaderLibHandle, _meshLoaderHandle);
        
        _mlinfoHandle = IntPtr.Zero;
        
        // A fresh info handle replaces the one from any earlier load. All meshes, materials and
        // textures below are attached to it.
        _mlinfoHandle = _meshLoaderNative.CreateMLInfo(_meshLoaderLibHandle);
        _meshLoaderNative.SetMeshName(_meshLoaderLibHandle, _mlinfoHandle, info.name);
        
        //Mesh Information
        foreach (MLMesh mesh in info.mesh)
        {
            // Create a handle for mesh info
            IntPtr meshInfoHandle = _meshLoaderNative.CreateMLMesh(_meshLoaderLibHandle);
            // Each mesh gets its own native handle. Faces, vertices, UVs, normals and colors are
            // created as separate handles and added to it one by one before the mesh itself is
            // added.
            MLMeshinfo meshInfo = new MLMeshinfo();
            
            // UV Components Specific- 0 to 7
            uint[] numUVComponents = new uint[8];
            for (int i = 0; i < 8; i++)
            {
                // Reads indexes 0 to 7, so a mesh with fewer than eight UV component entries fails
                // here. Meshes produced by LoadFile always carry eight.
                numUVComponents[i] = mesh.numUVComponents[i];
            }
            //set values
            meshInfo.name = mesh.name;
            meshInfo.MaterialIndex = mesh.materialIndex;
            meshInfo.PrimitiveTypes = mesh.primitiveTypes;
            
            // The count passed is the list's own length, while the buffer holds the first eight
            // entries.
            _meshLoaderNative.SetMLMeshInfo(_meshLoaderLibHandle, meshInfoHandle, meshInfo, numUVComponents, 
                mesh.numUVComponents.Count());


            //Faces
            int faceCount = mesh.faces.Count(); ;
            for (int i = 0; i < faceCount; i++)
            {
                IntPtr faceInfoHandle = _meshLoaderNative.CreateMLFaceInfo(_meshLoaderLibHandle);
                // Each face is sent to the native side as a buffer of at least three indices,
                // large enough for all of the face's indices.
                int indicesCount = mesh.faces[i].indices.Count();
                // Face buffer size for two sample faces: a face with 2 indices gets a buffer of 3,
                // with the third slot left 0 and a count of 2. A face with 5 indices gets a buffer
                // of 5.
                uint[] indices = new uint[Math.Max(3, indicesCount)];
                for (int j = 0; j < mesh.faces[i].indices.Count(); j++)
                {
                    indices[j] = mesh.faces[i].indices[j];
                }
                
                _meshLoaderNative.SetMLFaceInfo(_meshLoaderLibHandle, faceInfoHandle, indices, indicesCount);
                _meshLoaderNative.AddFaceInfo(_meshLoaderLibHandle, meshInfoHandle, faceInfoHandle);
            }
            
            //Vertices
            int vertexCount = mesh.vertices.Count();
            for (int i = 0; i < vertexCount; i++)
            {
                // CreateMLStructInfo supplies the handle type used for vertices, UV coordinates,
                // normals and vertex colors alike. Only the setter and the Add call differ.
                IntPtr vertexHandle = _meshLoaderNative.CreateMLStructInfo(_meshLoaderLibHandle);
                MLVec3DInfo vertexInfo = new MLVec3DInfo();
                
                //set values
                vertexInfo.x = mesh.vertices[i].x;
                vertexInfo.y = mesh.vertices[i].y;
                vertexInfo.z = mesh.vertices[i].z;
                
                _meshLoaderNative.SetMLVec3DInfo(_meshLoaderLibHandle, vertexHandle, vertexInfo);
                _meshLoaderNative.AddVerticesInfo(_meshLoaderLibHandle, meshInfoHandle, vertexHandle);
            }

            //texture coordinates
            int textCoordCount = mesh.textureUVCoords.Count();
            for (int i = 0; i < textCoordCount; i++)
            {
                IntPtr textCoordHandle = _meshLoaderNative.CreateMLStructInfo(_meshLoaderLibHandle);
                MLVec3DInfo textCoordInfo = new MLVec3DInfo();
                
                //set values
                textCoordInfo.x = mesh.textureUVCoords[i].x;
                textCoordInfo.y = mesh.textureUVCoords[i].y;
                textCoordInfo.z = mesh.textureUVCoords[i].z;
                
                _meshLoaderNative.SetMLVec3DInfo(_meshLoaderLibHandle, textCoordHandle, textCoordInfo);
                _meshLoaderNative.AddtextureUVCoordsInfo(_meshLoaderLibHandle, meshInfoHandle, textCoordHandle);
            }

            //normals
            int normalCount = mesh.normals.Count();
            for (int i = 0; i < normalCount; i++)
            {
                IntPtr normalHandle = _meshLoaderNative.CreateMLStructInfo(_meshLoaderLibHandle);
                MLVec3DInfo normalInfo = new MLVec3DInfo();
                
                //set values
                normalInfo.x = mesh.normals[i].x;
                normalInfo.y = mesh.normals[i].y;
                normalInfo.z = mesh.normals[i].z;
                
                _meshLoaderNative.SetMLVec3DInfo(_meshLoaderLibHandle, normalHandle, normalInfo);
                _meshLoaderNative.AddNormalsInfo(_meshLoaderLibHandle, meshInfoHandle, normalHandle);
            }

            //vertex colors
            int vertexColorCount = mesh.colors.Count();
            for (int i = 0; i < vertexColorCount; i++)
            {
                IntPtr vertexColorHandle = _meshLoaderNative.CreateMLStructInfo(_meshLoaderLibHandle);
                MLColor4DInfo vertexColorInfo = new MLColor4DInfo();
                
                //set values
                vertexColorInfo.r = mesh.colors[i].r;
                vertexColorInfo.g = mesh.colors[i].g;
                vertexColorInfo.b = mesh.colors[i].b;
                vertexColorInfo.a = mesh.colors[i].a;
                
                _meshLoaderNative.SetMLColor4DInfo(_meshLoaderLibHandle, vertexColorHandle, vertexColorInfo);
                _meshLoaderNative.AddColorsInfo(_meshLoaderLibHandle, meshInfoHandle, vertexColorHandle);
            }
            //Add Mesh Info
            _meshLoaderNative.AddMeshInfo(_meshLoaderLibHandle, _mlinfoHandle, meshInfoHandle);
        }
        
        //Material information
        foreach (MLMaterial material in info.material)
        {
            // Materials are written in list order, so a mesh's materialIndex keeps pointing at the
            // same material after a load and save round trip.
            IntPtr materialInfoHandle = _meshLoaderNative.CreateMLMaterialInfo(_meshLoaderLibHandle);
            MLMaterialInfo materialInfo = new MLMaterialInfo();
            
            //set values
            materialInfo.NumProperties = material.numProperties;
            materialInfo.NumAllocated = material.numAllocated;
            materialInfo.TexturePath = material.texturePath;
            
            _meshLoaderNative.SetMLMaterialInfo(_meshLoaderLibHandle, materialInfoHandle, materialInfo);

            // Properties             
            int propertyCount = material.property.Count();
            for (int i = 0; i < propertyCount; i++)
            {
                IntPtr propertyInfoHandle = _meshLoaderNative.CreateMaterialProperty(_meshLoaderLibHandle);
                MaterialPropertyInfo propertyInfo = new MaterialPropertyInfo();
                
                //set values
                propertyInfo.Key = material.property[i].key;
                propertyInfo.Semantic = material.property[i].semantic;
                propertyInfo.Index = material.property[i].index;
                propertyInfo.mType = material.property[i].mType;
                propertyInfo.DataLength = material.property[i].dataLength;
                
                // The whole data list is sent, which after LoadFile is 1024 bytes, together with
                // the separate dataLength value.
                byte[] data = material.property[i].data.ToArray();
               
                _meshLoaderNative.SetMLMaterialPropertyInfo(_meshLoaderLibHandle, propertyInfoHandle, propertyInfo, data);
                _meshLoaderNative.AddMaterialPropertyInfo(_meshLoaderLibHandle, materialInfoHandle, propertyInfoHandle);
            }

            // Add Material Color
            int colorCount = material.colors.Count();
            for (int i = 0; i < colorCount; i++)
            {
                IntPtr colorInfoHandle = _meshLoaderNative.CreateMaterialColor(_meshLoaderLibHandle);
                // Three-slot buffer for each material color entry. An entry with more than three
                // values would index past it, and entries read by LoadFile hold at most three.
                // Unused slots keep their default values while colorInfoCount gives the real
                // number.
                MLVec3DInfo[] colorInfo= new MLVec3DInfo[3];
                
                int colorInfoCount = material.colors[i].color.Count();
                for (int j = 0; j < material.colors[i].color.Count(); j++)
                {
                    colorInfo[j].x = material.colors[i].color[j].x;
                    colorInfo[j].y = material.colors[i].color[j].y;
                    colorInfo[j].z = material.colors[i].color[j].z;
                }
                
                _meshLoaderNative.SetMLMaterialColorInfo(_meshLoaderLibHandle, colorInfoHandle, colorInfo, colorInfoCount);
                _meshLoaderNative.AddMaterialColorInfo(_meshLoaderLibHandle, materialInfoHandle, colorInfoHandle);
            }
            //add material info
            _meshLoaderNative.AddMaterialInfo(_meshLoaderLibHandle, _mlinfoHandle, materialInfoHandle);
        }
        
        //Texture Information
        foreach (MLTexture texture in info.texture)
        {
            IntPtr textureInfoHandle = _meshLoaderNative.CreateMLTexture(_meshLoaderLibHandle);
            MLTextureInfo textureInfo = new MLTextureInfo();

            // Texture data goes to the native side through a buffer of at least 128 bytes,
            // together with the real element count.
            int dataCount = texture.data.Count();
            // Texture buffer size for two sample lengths: 40 data bytes give a 128-byte buffer
            // with 88 trailing zeros and a count of 40, while 300 bytes give a 300-byte buffer.
            byte[] data = new byte[Math.Max(128, dataCount)];
            
            //set values
            textureInfo.filename = texture.filename;
            textureInfo.format = texture.format;
            textureInfo.height = texture.heigth;
            textureInfo.width = texture.width;
            for (int i = 0; i < dataCount; i++)
            {
                data[i] = texture.data[i];
            }
            
            _meshLoaderNative.SetMLTextureInfo(_meshLoaderLibHandle, textureInfoHandle, textureInfo, data, dataCount);
            _meshLoaderNative.AddTextureInfo(_meshLoaderLibHandle, _mlinfoHandle, textureInfoHandle);

        }
        
        // Only here does the native side write the file. Everything before it builds the tree
        // under _mlinfoHandle.
        _meshLoaderNative.SaveFile(_meshLoaderLibHandle, _meshLoaderHandle, 
            fileName, extName,
            _mlinfoHandle);
        
        // Closes the loader used for the save, matching the end of LoadFile.
        _meshLoaderNative.Finalize(_meshLoaderLibHandle, _meshLoaderHandle);
    }
    
    /// <summary>
    /// Loads BMP Files.
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static Texture2D LoadBMP(string filePath)
    {
        // The whole file is read into memory, and every header field below is taken from fixed
        // byte positions in it.
        byte[] bmpBytes = File.ReadAllBytes(filePath);

        // Thirty bytes are the least needed to reach the bits-per-pixel byte at offset 28. Shorter
        // files are rejected before any index is read.
        if (bmpBytes.Length < 30)
        {
            throw new InvalidDataException("BMP header is incomplete.");
        }

        // Header Information
        int dataOffset = bmpBytes[10];
        int width = bmpBytes[18] + (bmpBytes[19] << 8);
        int height = bmpBytes[22] + (bmpBytes[23] << 8);
        int bitsPerPixel = bmpBytes[28];

        // Each pixel is read as three bytes (blue, green, red)
        if (width <= 0 || height <= 0 || bitsPerPixel < 24)
        {
            // Fewer than 24 bits per pixel cannot supply the three color bytes read per pixel.
            // Wider formats such as 32-bit are accepted, and their extra byte per pixel is skipped
            // by the stride.
            throw new InvalidDataException("BMP header describes an unsupported image.");
        }

        // Pixel Data 
        int rowSize = width * bitsPerPixel / 8;
        // Row size with padding, worked for width 3 at 24 bits: 9 bytes leave remainder 1, so 3
        // bytes are added and each row takes 12.
        int padding = rowSize % 4; // Rows are padded to a multiple of 4 bytes

        // Adjust row size 
        if (padding != 0)
        {
            rowSize += (4 - padding);
        }

        // Offset just past the last byte read, the red byte of the final pixel. For width 2,
        // height 2, 24 bits and offset 54: rowSize 8 gives 54 + 8 + 3 + 3 = 68. The value is
        // computed in long so large sizes cannot wrap around.
        long lastPixelEnd = dataOffset + (long)(height - 1) * rowSize + (long)(width - 1) * bitsPerPixel / 8 + 3;
        if (lastPixelEnd > bmpBytes.Length)
        {
            throw new InvalidDataException("BMP pixel data is shorter than the header describes.");
        }

        // Create a Texture2D
        Texture2D texture = new Texture2D(width, height);
        
        Color32[] pixels = new Color32[width * height];

        // Read pixel data 
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // The stride is bitsPerPixel / 8 bytes per pixel, and the first three bytes of
                // each pixel are taken as blue, green and red.
                int bmpOffset = dataOffset + (y * rowSize) + (x * bitsPerPixel / 8);
        
                byte blue = bmpBytes[bmpOffset];
                byte green = bmpBytes[bmpOffset + 1];
                byte red = bmpBytes[bmpOffset + 2];
        
                // File row y is stored at row height - y - 1 of this first array, and alpha is
                // always fully opaque.
                pixels[(height - y - 1) * width + x] = new Color32(red, green, blue, 255); // No alpha channel in BMP
            }
        }
        
        // Flip the pixel data 
        Color32[] flippedPixels = new Color32[width * height];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // This second flip undoes the first. With height 2, file row 0 goes to pixels row
                // 1 and back to flippedPixels row 0, so the texture rows follow the file's row
                // order. SetPixels32 fills from the bottom row upwards.
                flippedPixels[(height - y - 1) * width + x] = pixels[y * width + x];
            }
        }

        //Set pixel data to new Texture2D 
        texture.SetPixels32(flippedPixels);
        // Apply uploads the pixels, so the returned texture can be used at once.
        texture.Apply(); //Apply pixel data

        return texture;
    }
    
    /// <summary>
    /// Gets the Image Type from the Imported Texture
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static string GetImageType(string filePath)
    {
        if (!System.IO.File.Exists(filePath))
        {
            // A missing file is reported as a result string rather than an exception, so callers
            // must tell it apart from type names.
            return "File not found";
        }
        
        //get first 8 bytes
        const int numBytesToRead = 8;
        byte[] headerBytes = new byte[numBytesToRead];
        using (System.IO.FileStream fileStream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
        {
            // Short files leave the unread positions of headerBytes at zero. A file of only two
            // bytes can still match the two-byte check below.
            fileStream.Read(headerBytes, 0, numBytesToRead);
        }
        
        // Check Image Type

        //JPG
        if (headerBytes[0] == 0xFF && 
            headerBytes[1] == 0xD8 && 
            headerBytes[2] == 0xFF)
        {
            // Checks run in this order and the first match wins. JPEG is tested on three bytes,
            // PNG on eight, GIF on six with two accepted values at the fifth byte, and BMP on two.
            return "JPEG";
        }

        //PNG
        if (headerBytes[0] == 0x89 && 
            headerBytes[1] == 0x50 && 
            headerBytes[2] == 0x4E && 
            headerBytes[3] == 0x47 && 
            headerBytes[4] == 0x0D && 
            headerBytes[5] == 0x0A && 
            headerBytes[6] == 0x1A && 
            headerBytes[7] == 0x0A)
        {
            return "PNG";
        }

        //GIF
        if (headerBytes[0] == 0x47 && 
            headerBytes[1] == 0x49 && 
            headerBytes[2] == 0x46 && 
            headerBytes[3] == 0x38 && 
            (headerBytes[4] == 0x37 || headerBytes[4] == 0x39) && 
            headerBytes[5] == 0x61)
        {
            return "GIF";
        }

        //BMP
        if (headerBytes[0] == 0x42 && 
            headerBytes[1] == 0x4D)
        {
            return "BMP";
        }

        // Any header that matches none of the checks, including an empty file, gives "Unknown".
        return "Unknown";
    }
}
