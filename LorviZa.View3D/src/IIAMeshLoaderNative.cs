/*
 * Wraps a native mesh library so C# code can load and save mesh files and read or build the mesh
 * data those files contain. All methods but GetMeshName forward their arguments unchanged to a
 * matching private Cdecl import. Everything the library creates comes back as an opaque IntPtr
 * handle: a library handle from InitLibrary, then loader, info, mesh, face, struct, texture,
 * material, property and colour handles, each with a Create and a Release call. Data is reached
 * through Count/index pairs, from the info down to meshes and from a mesh down to face index
 * arrays and per-element structs. The class has no fields, so all state lives behind the handles
 * and call order is up to the caller.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;


/// <summary>
/// Thin instance wrapper over the native library; every method takes the library handle returned by
/// InitLibrary as its first argument, and all other handles belong to that library instance.
/// </summary>
public class IIAMeshLoaderNative
{
    /// <summary>
    /// Every import uses Cdecl and a path relative to the process working directory, three levels
    /// up, so the DLL is only found when the process is started from the expected folder.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderInitLibrary();

    /// <summary>
    /// Returns void, so the wrapper has nothing to report from teardown. Every other handle should
    /// be released through the paired Release imports before this runs.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderFinishLibrary(System.IntPtr phMeshLoaderLib);

    /// <summary>
    /// Takes only the library handle. Each loader is created inside that library instance and is
    /// later passed back alongside it.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderCreateMeshLoader(System.IntPtr phMeshLoaderLib);

    /// <summary>
    /// Both the library handle and the loader handle are passed, as in every release import here.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderReleaseMeshLoader(System.IntPtr phMeshLoaderLib, System.IntPtr phMeshLoader);

    /// <summary>
    /// With no EntryPoint set, DllImport looks up the export by the C# method name, so the
    /// underscored spelling must match the DLL export exactly.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloader_Initialize(System.IntPtr phMeshLoaderLib, System.IntPtr phMeshLoader);

    /// <summary>
    /// The two path strings use the default CharSet, which for DllImport is Ansi. Each is converted
    /// to a null-terminated ANSI copy for the call, so characters outside the system code page may
    /// not survive. The MLInfo handle is the only way results come back, since the import returns
    /// void.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloader_LoadFile(System.IntPtr phMeshLoaderLib, System.IntPtr phMeshLoader, string meshPath, string texturePath, System.IntPtr phMLInfo);

    /// <summary>
    /// Same string marshalling as the load import: file name and extension each become a separate
    /// ANSI C string.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloader_SaveFile(System.IntPtr phMeshLoaderLib, System.IntPtr phMeshLoader, string fileName, string extName, System.IntPtr phMLInfo);

    /// <summary>
    /// This ends a loader session that the Initialize import began. Releasing the loader is a
    /// separate call.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloader_Finalize(System.IntPtr phMeshLoaderLib, System.IntPtr phMeshLoader);

    // Mesh Info
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderCreateMLInfo(System.IntPtr phMeshLoaderLib);

    /// <summary>
    /// Paired with the create import just above it. The info handle must not be used after this
    /// call.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderReleaseMLInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLInfo);

    /// <summary>
    /// No length parameter travels with the byte array. Because byte is blittable, the marshaller
    /// pins the array and passes its address, so native writes land directly in the managed buffer
    /// even without an Out attribute.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderGetMeshName(System.IntPtr phMeshLoaderLib, System.IntPtr phMLInfo, byte[] pMeshName);

    /// <summary>
    /// The name goes out as an ANSI string under the default CharSet.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderSetMeshName(System.IntPtr phMeshLoaderLib, System.IntPtr phMLInfo, string pMeshName);

    /// <summary>
    /// Links a mesh handle into an info handle. The same Add/Count/Get pattern repeats below for
    /// textures, materials, faces, vertices, UV coordinates, normals, colours, material properties
    /// and material colours.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderAddMeshInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLInfo, System.IntPtr phMLMesh);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderAddTextureInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLInfo, System.IntPtr phMLTexture);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderAddMaterialInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLInfo, System.IntPtr phMLMaterialInfo);

    /// <summary>
    /// The count comes back as a 32-bit int. Valid indices for the matching Get import are 0 to
    /// count minus one.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int iiameshloaderGetMeshInfoCount(System.IntPtr phMeshLoaderLib, System.IntPtr phMLInfo);

    /// <summary>
    /// Returns a handle to an element held inside the info rather than creating one. dwIdx is
    /// passed as a plain 32-bit int.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderGetMeshInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLInfo, int dwIdx);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int iiameshloaderGetTextureInfoCount(System.IntPtr phMeshLoaderLib, System.IntPtr phMLInfo);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderGetTextureInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLInfo, int dwIdx);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int iiameshloaderGetMaterialInfoCount(System.IntPtr phMeshLoaderLib, System.IntPtr phMLInfo);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderGetMaterialInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLInfo, int dwIdx);

    // Mesh Data
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderCreateMLMesh(System.IntPtr phMeshLoaderLib);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderReleaseMLMesh(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMesh);

    /// <summary>
    /// The struct goes by reference, so the native side can fill the caller's copy. The uint array
    /// is marshalled as a C pointer and datasize as a pointer to an int, which lets the native code
    /// read the capacity and write back a new value.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderGetMLMeshInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMesh, ref MLMeshinfo pMeshInfo, [Out,MarshalAs(UnmanagedType.LPArray)]uint [] dataArray, ref int datasize);

    /// <summary>
    /// Unlike the get import, the struct is passed by value here and datasize by value. The native
    /// side receives the array pointer plus the count the caller states.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderSetMLMeshInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMesh, MLMeshinfo pMeshInfo, [MarshalAs(UnmanagedType.LPArray)]uint [] dataArray, int datasize);

    /// <summary>
    /// Faces are their own handle type. Each is created with the face create import, filled through
    /// the face set import, and then attached to a mesh.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderAddFaceInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMesh, System.IntPtr phMLFaceInfo);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int iiameshloaderGetFaceInfoCount(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMesh);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderGetFaceInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMesh, int dwIdx);

    /// <summary>
    /// Vertices, UV coordinates, normals and colours all attach MLStructInfo handles, so one struct
    /// handle type backs four separate per-mesh lists.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderAddVerticesInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMesh, System.IntPtr phMLStructInfo);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int iiameshloaderGetVerticesInfoCount(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMesh);

    /// <summary>
    /// The returned handle is read with the Vec3D get import.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderGetVerticesInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMesh, int dwIdx);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderAddtextureUVCoordsInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMesh, System.IntPtr phMLStructInfo);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int iiameshloaderGettextureUVCoordsInfoCount(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMesh);

    /// <summary>
    /// Returns an MLStructInfo handle for the UV coordinate list, stored separately from the vertex
    /// list.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderGettextureUVCoordsInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMesh, int dwIdx);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderAddNormalsInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMesh, System.IntPtr phMLStructInfo);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int iiameshloaderGetNormalsInfoCount(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMesh);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderGetNormalsInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMesh, int dwIdx);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderAddColorsInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMesh, System.IntPtr phMLStructInfo);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int iiameshloaderGetColorsInfoCount(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMesh);

    /// <summary>
    /// Colour handles share the MLStructInfo type with vertices but are read through the Color4D
    /// get/set pair.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderGetColorsInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMesh, int dwIdx);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderCreateMLFaceInfo(System.IntPtr phMeshLoaderLib);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderReleaseMLFaceInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLFaceInfo);

    /// <summary>
    /// The face data is a uint array with an in/out count, matching the mesh-level index array
    /// layout.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderGetMLFaceInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLFaceInfo, [Out,MarshalAs(UnmanagedType.LPArray)]uint [] dataArray, ref int datasize);

    /// <summary>
    /// The face set import takes the count by value. Only the first datasize elements are meant to
    /// be read by the native side.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderSetMLFaceInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLFaceInfo, [MarshalAs(UnmanagedType.LPArray)]uint [] dataArray, int datasize);

    // Create / Delete MLStructInfo
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderCreateMLStructInfo(System.IntPtr phMeshLoaderLib);

    /// <summary>
    /// The release call for MLStructInfo handles that the caller created itself.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderReleaseMLStructInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLStructInfo);

    /// <summary>
    /// A pointer to the caller's struct is passed, so the native fill writes into the struct the
    /// caller holds.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderGetMLVec3DInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLStructInfo, ref MLVec3DInfo pVec3DInfo);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderSetMLVec3DInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLStructInfo, MLVec3DInfo pVec3DInfo);

    /// <summary>
    /// This accessor has the same shape as the Vec3D get import but takes an MLColor4DInfo, so it
    /// is used for the colour entries.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderGetMLColor4DInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLStructInfo, ref MLColor4DInfo pColor4DInfo);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderSetMLColor4DInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLStructInfo, MLColor4DInfo pColor4DInfo);

    // Mesh Texture
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderCreateMLTexture(System.IntPtr phMeshLoaderLib);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderReleaseMLTexture(System.IntPtr phMeshLoaderLib, System.IntPtr phMLTexture);

    /// <summary>
    /// This mirrors the mesh get import but carries raw bytes: a struct by reference, a byte array
    /// pointer, and an in/out size.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderGetMLTextureInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLTexture, ref MLTextureInfo pTextureInfo, [Out,MarshalAs(UnmanagedType.LPArray)]byte [] dataArray, ref int dataSize);

    /// <summary>
    /// The bytes are pinned and passed by pointer together with the stated dataSize.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderSetMLTextureInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLTexture, MLTextureInfo pTextureInfo, [MarshalAs(UnmanagedType.LPArray)]byte [] dataArray, int dataSize);

    // Material Info
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderCreateMLMaterialInfo(System.IntPtr phMeshLoaderLib);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderReleaseMLMaterialInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMaterialInfo);

    /// <summary>
    /// There is no buffer here; the whole material description travels in the struct passed by
    /// reference.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderGetMLMaterialInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMaterialInfo, ref MLMaterialInfo pMaterialInfo);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderSetMLMaterialInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMaterialInfo, MLMaterialInfo pMaterialInfo);

    /// <summary>
    /// Properties and colours are separate child lists of a material, each with its own
    /// Add/Count/Get imports.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderAddMaterialPropertyInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMaterialInfo, System.IntPtr phMaterialProperty);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int iiameshloaderGetMaterialPropertyInfoCount(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMaterialInfo);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderGetMaterialPropertyInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMaterialInfo, int dwIdx);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderAddMaterialColorInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMaterialInfo, System.IntPtr phMaterialColor);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int iiameshloaderGetMaterialColorInfoCount(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMaterialInfo);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderGetMaterialColorInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMLMaterialInfo, int dwIdx);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderCreateMaterialProperty(System.IntPtr phMeshLoaderLib);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderReleaseMaterialProperty(System.IntPtr phMeshLoaderLib, System.IntPtr phMaterialProperty);

    /// <summary>
    /// Unlike the texture, face and colour buffers, no size argument accompanies this byte array.
    /// The native side sees only its address, so the length is implied by the property struct.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderGetMLMaterialPropertyInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMaterialProperty, ref MaterialPropertyInfo pMaterialPropertyInfo, [Out,MarshalAs(UnmanagedType.LPArray)]byte [] data);

    /// <summary>
    /// The set direction also omits a length. The native side reads as many bytes as the property
    /// struct describes.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderSetMLMaterialPropertyInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMaterialProperty, MaterialPropertyInfo pMaterialPropertyInfo, [MarshalAs(UnmanagedType.LPArray)]byte [] data);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern System.IntPtr iiameshloaderCreateMaterialColor(System.IntPtr phMeshLoaderLib);

    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderReleaseMaterialColor(System.IntPtr phMeshLoaderLib, System.IntPtr phMaterialColor);

    /// <summary>
    /// Marshalled as a C array of MLVec3DInfo with an in/out element count. The colour values reuse
    /// the Vec3D struct layout rather than the Color4D one.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderGetMLMaterialColorInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMaterialColor, [Out,MarshalAs(UnmanagedType.LPArray)]MLVec3DInfo [] dataArray, ref int dataSize);

    /// <summary>
    /// The count passed by value should not exceed the array length, since the native side reads
    /// that many structs from the array pointer.
    /// </summary>
    [DllImport(@"..\..\..\IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void iiameshloaderSetMLMaterialColorInfo(System.IntPtr phMeshLoaderLib, System.IntPtr phMaterialColor, [MarshalAs(UnmanagedType.LPArray)]MLVec3DInfo [] dataArray, int dataSize);


    /// <summary>
    /// Must be called before any other method; the returned handle is passed to every later call
    /// and is released by FinishLibrary.
    /// </summary>
    public IntPtr InitLibrary()
    {
        // The pointer is handed back exactly as the native call returns it, with no check against
        // IntPtr.Zero. A caller that must detect a failed start has to test the value itself.
        return iiameshloaderInitLibrary();
    }

    /// <summary>
    /// Call last, after every loader, info, mesh, texture and material handle created from this
    /// library has been released.
    /// </summary>
    public void FinishLibrary(IntPtr pMeshLoaderLib)
    {
        // The wrapper keeps no copy of the handle and does not clear anything. Nothing here stops
        // later calls from passing the finished handle, so keeping the order is up to the caller.
        iiameshloaderFinishLibrary(pMeshLoaderLib);
    }

    /// <summary>
    /// The loader handle is released with ReleaseMeshLoader against the same library handle.
    /// </summary>
    public IntPtr CreateMeshLoader(IntPtr iMeshLoaderLib)
    {
        // Each loader belongs to the library handle it was created from, and that same library
        // handle goes with it on every later call.
        return iiameshloaderCreateMeshLoader(iMeshLoaderLib);
    }

    public void ReleaseMeshLoader(IntPtr iMeshLoaderLib, IntPtr iIMeshLoader)
    {
        // Finalize and ReleaseMeshLoader are separate steps. The first closes the session the
        // loader runs, and the second frees the loader handle.
        iiameshloaderReleaseMeshLoader(iMeshLoaderLib, iIMeshLoader);
    }

    /// <summary>
    /// Call on a fresh loader before LoadFile or SaveFile; Finalize ends that session.
    /// </summary>
    public void Initialize(IntPtr iMeshLoaderLib, IntPtr iIMeshLoader)
    {
        // Initialize and Finalize bracket a session on one loader; see LoadFile and SaveFile for
        // the work done in between.
        iiameshloader_Initialize(iMeshLoaderLib, iIMeshLoader);
    }

    /// <summary>
    /// Results are written into the MLInfo handle, which must come from CreateMLInfo on the same
    /// library.
    /// </summary>
    public void LoadFile(IntPtr iMeshLoaderLib, IntPtr iIMeshLoader, string smeshPath, string stexturePath, IntPtr iIMLInfo)
    {
        // Nothing is returned and no exception is raised here on failure. The caller checks the
        // result by reading the counts on the MLInfo handle afterwards, for example
        // GetMeshInfoCount.
        iiameshloader_LoadFile(iMeshLoaderLib, iIMeshLoader, smeshPath, stexturePath, iIMLInfo);
    }

    /// <summary>
    /// The extension is passed separately from the file name and selects the output format on the
    /// native side.
    /// </summary>
    public void SaveFile(IntPtr iMeshLoaderLib, IntPtr iIMeshLoader, string sfileName, string sextName, IntPtr iIMLInfo)
    {
        // The same MLInfo handle shape is used for both load and save. A handle filled by
        // LoadFile, or one built with the Add calls, can be passed here.
        iiameshloader_SaveFile(iMeshLoaderLib, iIMeshLoader, sfileName, sextName, iIMLInfo);
    }

    /// <summary>
    /// This instance method hides Object.Finalize by name only; it is not a destructor and runs
    /// only when called.
    /// </summary>
    public void Finalize(IntPtr iMeshLoaderLib, IntPtr iIMeshLoader)
    {
        // The name only matches Object.Finalize; parameters differ, so this is an ordinary
        // overload called explicitly with the library and loader handles.
        iiameshloader_Finalize(iMeshLoaderLib, iIMeshLoader);
    }

    // Mesh Info
    public IntPtr CreateMLInfo(IntPtr iMeshLoaderLib)
    {
        // The new info handle starts with whatever contents the native side gives it. It is
        // released with ReleaseMLInfo once its meshes, textures and materials are no longer
        // needed.
        return iiameshloaderCreateMLInfo(iMeshLoaderLib);
    }

    public void ReleaseMLInfo(IntPtr iMeshLoaderLib, IntPtr iIMLInfo)
    {
        // Handles fetched earlier through GetMeshInfo, GetTextureInfo or GetMaterialInfo come from
        // inside this info and should not be used after it is released.
        iiameshloaderReleaseMLInfo(iMeshLoaderLib, iIMLInfo);
    }

    /// <summary>
    /// This is the only wrapper that does managed work. It supplies a scratch buffer, lets the
    /// native side fill it, then turns the bytes up to the first zero into a string.
    /// </summary>
    public void GetMeshName(IntPtr iMeshLoaderLib, IntPtr iIMLInfo, out string sMeshName)
    {
        // The buffer size is fixed at 1024 bytes and its length is not passed to the native call,
        // so the native side must never write a name longer than that, terminator included.
        byte[] tempArray = new byte[1024];
        // The call returns void. If the native side writes nothing, the buffer stays all zeros and
        // the method yields an empty string.
        iiameshloaderGetMeshName(iMeshLoaderLib, iIMLInfo, tempArray);
        // Only the bytes before the native terminator are decoded; with no terminator the whole
        // 1024-byte buffer is used.
        int nameLength = Array.IndexOf(tempArray, (byte)0);
        // For a name of five ASCII letters, the native side writes five bytes and then a zero, so
        // IndexOf returns 5 and bytes 0 to 4 are decoded.
        if (nameLength < 0) nameLength = tempArray.Length;
        // Decoding is UTF-8. An empty name, with a zero at index 0, gives String.Empty rather than
        // null, so sMeshName is never null on return.
        sMeshName = Encoding.UTF8.GetString(tempArray, 0, nameLength);
    }

    public void SetMeshName(IntPtr iMeshLoaderLib, IntPtr iIMLInfo, string sMeshName)
    {
        // The name is converted to ANSI by the default marshalling, whereas GetMeshName decodes
        // the bytes it receives as UTF-8.
        iiameshloaderSetMeshName(iMeshLoaderLib, iIMLInfo, sMeshName);
    }

    /// <summary>
    /// Adds the mesh handle to the info container; whether the container then owns it is decided by
    /// the native library.
    /// </summary>
    public void AddMeshInfo(IntPtr iMeshLoaderLib, IntPtr iIMLInfo, IntPtr iIMLMesh)
    {
        // The mesh handle usually comes from CreateMLMesh and has been filled through
        // SetMLMeshInfo and the mesh's own Add calls.
        iiameshloaderAddMeshInfo(iMeshLoaderLib, iIMLInfo, iIMLMesh);
    }

    public void AddTextureInfo(IntPtr iMeshLoaderLib, IntPtr iIMLInfo, IntPtr iIMLTexture)
    {
        // The texture handle is typically built with CreateMLTexture and SetMLTextureInfo before
        // being added.
        iiameshloaderAddTextureInfo(iMeshLoaderLib, iIMLInfo, iIMLTexture);
    }

    public void AddMaterialInfo(IntPtr iMeshLoaderLib, IntPtr iIMLInfo, IntPtr iIMLMaterialInfo)
    {
        // Material handles are built with CreateMLMaterialInfo, SetMLMaterialInfo and their own
        // property and colour children before being added.
        iiameshloaderAddMaterialInfo(iMeshLoaderLib, iIMLInfo, iIMLMaterialInfo);
    }

    public int GetMeshInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLInfo)
    {
        // After LoadFile, this count bounds the index passed to GetMeshInfo. For a count of 3,
        // valid indices are 0, 1 and 2.
        return iiameshloaderGetMeshInfoCount(iMeshLoaderLib, iIMLInfo);
    }

    /// <summary>
    /// Index is expected in the range 0 to GetMeshInfoCount minus one; no bounds check is done
    /// here.
    /// </summary>
    public IntPtr GetMeshInfo(IntPtr iMeshLoaderLib, IntPtr iIMLInfo, int iIdx)
    {
        return iiameshloaderGetMeshInfo(iMeshLoaderLib, iIMLInfo, iIdx);
    }

    public int GetTextureInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLInfo)
    {
        return iiameshloaderGetTextureInfoCount(iMeshLoaderLib, iIMLInfo);
    }

    public IntPtr GetTextureInfo(IntPtr iMeshLoaderLib, IntPtr iIMLInfo, int iIdx)
    {
        // Index range follows GetTextureInfoCount, which uses the same 0 to count minus one rule
        // as meshes.
        return iiameshloaderGetTextureInfo(iMeshLoaderLib, iIMLInfo, iIdx);
    }

    public int GetMaterialInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLInfo)
    {
        return iiameshloaderGetMaterialInfoCount(iMeshLoaderLib, iIMLInfo);
    }

    public IntPtr GetMaterialInfo(IntPtr iMeshLoaderLib, IntPtr iIMLInfo, int iIdx)
    {
        // Index range follows GetMaterialInfoCount.
        return iiameshloaderGetMaterialInfo(iMeshLoaderLib, iIMLInfo, iIdx);
    }


    public IntPtr CreateMLMesh(IntPtr iMeshLoaderLib)
    {
        // A fresh mesh handle is empty until SetMLMeshInfo and the per-element Add calls fill it.
        return iiameshloaderCreateMLMesh(iMeshLoaderLib);
    }

    public void ReleaseMLMesh(IntPtr iMeshLoaderLib, IntPtr iIMLMesh)
    {
        // Face and struct handles obtained through this mesh's Get calls belong to it and should
        // not be used once it is released.
        iiameshloaderReleaseMLMesh(iMeshLoaderLib, iIMLMesh);
    }

    /// <summary>
    /// Call with a buffer sized for the data and datasize set to its length; after the call
    /// datasize holds the element count written.
    /// </summary>
    public void GetMLMeshInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, ref MLMeshinfo structMeshInfo, uint[] dataArray, ref int datasize)
    {
        // Both ref parameters are updated in place, so the caller reads the struct and the
        // returned size from its own variables. Only the first datasize elements of dataArray are
        // meaningful.
        iiameshloaderGetMLMeshInfo(iMeshLoaderLib, iIMLMesh, ref structMeshInfo, dataArray, ref datasize);
    }

    /// <summary>
    /// Pass the element count of dataArray actually in use, never more than its length.
    /// </summary>
    public void SetMLMeshInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, MLMeshinfo structMeshInfo, uint[] dataArray, int datasize)
    {
        // The struct is passed by value, so the native side works with its own copy of the fields
        // passed in.
        iiameshloaderSetMLMeshInfo(iMeshLoaderLib, iIMLMesh, structMeshInfo, dataArray, datasize);
    }

    public void AddFaceInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, IntPtr iIMLFaceInfo)
    {
        // Faces are usually created with CreateMLFaceInfo and filled through SetMLFaceInfo before
        // being added here.
        iiameshloaderAddFaceInfo(iMeshLoaderLib, iIMLMesh, iIMLFaceInfo);
    }

    public int GetFaceInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLMesh)
    {
        // This count bounds the index passed to GetFaceInfo.
        return iiameshloaderGetFaceInfoCount(iMeshLoaderLib, iIMLMesh);
    }

    /// <summary>
    /// Index must stay below GetFaceInfoCount; the returned handle refers to a face held by the
    /// mesh.
    /// </summary>
    public IntPtr GetFaceInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, int iIdx)
    {
        return iiameshloaderGetFaceInfo(iMeshLoaderLib, iIMLMesh, iIdx);
    }

    public void AddVerticesInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, IntPtr iIMLStructInfo)
    {
        // The struct handle is usually created with CreateMLStructInfo and filled with
        // SetMLVec3DInfo before being added as a vertex.
        iiameshloaderAddVerticesInfo(iMeshLoaderLib, iIMLMesh, iIMLStructInfo);
    }

    public int GetVerticesInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLMesh)
    {
        // This count bounds the index passed to GetVerticesInfo.
        return iiameshloaderGetVerticesInfoCount(iMeshLoaderLib, iIMLMesh);
    }

    /// <summary>
    /// Index must stay below GetVerticesInfoCount; read the returned struct handle with
    /// GetMLVec3DInfo.
    /// </summary>
    public IntPtr GetVerticesInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, int iIdx)
    {
        return iiameshloaderGetVerticesInfo(iMeshLoaderLib, iIMLMesh, iIdx);
    }

    public void AddtextureUVCoordsInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, IntPtr iIMLStructInfo)
    {
        // UV coordinates form their own list per mesh, separate from vertices, and use the same
        // struct handle type.
        iiameshloaderAddtextureUVCoordsInfo(iMeshLoaderLib, iIMLMesh, iIMLStructInfo);
    }

    public int GettextureUVCoordsInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLMesh)
    {
        // This count bounds the index passed to GettextureUVCoordsInfo.
        return iiameshloaderGettextureUVCoordsInfoCount(iMeshLoaderLib, iIMLMesh);
    }

    /// <summary>
    /// Index must stay below GettextureUVCoordsInfoCount.
    /// </summary>
    public IntPtr GettextureUVCoordsInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, int iIdx)
    {
        return iiameshloaderGettextureUVCoordsInfo(iMeshLoaderLib, iIMLMesh, iIdx);
    }

    public void AddNormalsInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, IntPtr iIMLStructInfo)
    {
        // Normal entries are struct handles filled through SetMLVec3DInfo, like vertices.
        iiameshloaderAddNormalsInfo(iMeshLoaderLib, iIMLMesh, iIMLStructInfo);
    }

    public int GetNormalsInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLMesh)
    {
        return iiameshloaderGetNormalsInfoCount(iMeshLoaderLib, iIMLMesh);
    }

    /// <summary>
    /// Index must stay below GetNormalsInfoCount; normals are read through GetMLVec3DInfo.
    /// </summary>
    public IntPtr GetNormalsInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, int iIdx)
    {
        return iiameshloaderGetNormalsInfo(iMeshLoaderLib, iIMLMesh, iIdx);
    }

    public void AddColorsInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, IntPtr iIMLStructInfo)
    {
        // Colour entries are struct handles filled through SetMLColor4DInfo rather than the Vec3D
        // setter.
        iiameshloaderAddColorsInfo(iMeshLoaderLib, iIMLMesh, iIMLStructInfo);
    }

    public int GetColorsInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLMesh)
    {
        return iiameshloaderGetColorsInfoCount(iMeshLoaderLib, iIMLMesh);
    }

    /// <summary>
    /// Index must stay below GetColorsInfoCount; colour entries are read with GetMLColor4DInfo, not
    /// the Vec3D accessor.
    /// </summary>
    public IntPtr GetColorsInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, int iIdx)
    {
        return iiameshloaderGetColorsInfo(iMeshLoaderLib, iIMLMesh, iIdx);
    }

    public IntPtr CreateMLFaceInfo(IntPtr iMeshLoaderLib)
    {
        // A new face handle holds no indices until SetMLFaceInfo is called.
        return iiameshloaderCreateMLFaceInfo(iMeshLoaderLib);
    }

    public void ReleaseMLFaceInfo(IntPtr iMeshLoaderLib, IntPtr iIMLFaceInfo)
    {
        iiameshloaderReleaseMLFaceInfo(iMeshLoaderLib, iIMLFaceInfo);
    }

    /// <summary>
    /// The caller allocates dataArray; datasize goes in as its capacity and comes back as the
    /// number of indices written.
    /// </summary>
    public void GetMLFaceInfo(IntPtr iMeshLoaderLib, IntPtr iIMLFaceInfo, uint[] dataArray, ref int datasize)
    {
        // If dataArray is too small for the face, the call depends on datasize to limit native
        // writes, so pass the real array length.
        iiameshloaderGetMLFaceInfo(iMeshLoaderLib, iIMLFaceInfo, dataArray, ref datasize);
    }

    public void SetMLFaceInfo(IntPtr iMeshLoaderLib, IntPtr iIMLFaceInfo, uint[] dataArray, int datasize)
    {
        // A face holds a uint index array. For a triangle the caller passes three indices with
        // datasize set to 3.
        iiameshloaderSetMLFaceInfo(iMeshLoaderLib, iIMLFaceInfo, dataArray, datasize);
    }

    // Create / Delete MLStructInfo
    public IntPtr CreateMLStructInfo(IntPtr iMeshLoaderLib)
    {
        // One struct handle type serves vertices, normals, UV coordinates and colours. Which
        // accessor is used depends on the list the handle goes into.
        return iiameshloaderCreateMLStructInfo(iMeshLoaderLib);
    }

    public void ReleaseMLStructInfo(IntPtr iMeshLoaderLib, IntPtr iIMLStructInfo)
    {
        iiameshloaderReleaseMLStructInfo(iMeshLoaderLib, iIMLStructInfo);
    }

    /// <summary>
    /// The struct is filled in place through the ref; initial field values are overwritten.
    /// </summary>
    public void GetMLVec3DInfo(IntPtr iMeshLoaderLib, IntPtr iIMLStructInfo, ref MLVec3DInfo structVec3DInfo)
    {
        // The struct is passed by reference, so only the caller's variable is updated.
        iiameshloaderGetMLVec3DInfo(iMeshLoaderLib, iIMLStructInfo, ref structVec3DInfo);
    }

    public void SetMLVec3DInfo(IntPtr iMeshLoaderLib, IntPtr iIMLStructInfo, MLVec3DInfo structVec3DInfo)
    {
        // The struct is passed by value. Later changes to the caller's struct do not reach the
        // handle unless this is called again.
        iiameshloaderSetMLVec3DInfo(iMeshLoaderLib, iIMLStructInfo, structVec3DInfo);
    }

    public void GetMLColor4DInfo(IntPtr iMeshLoaderLib, IntPtr iIMLStructInfo, ref MLColor4DInfo structColor4DInfo)
    {
        // Used for colour entries fetched with GetColorsInfo.
        iiameshloaderGetMLColor4DInfo(iMeshLoaderLib, iIMLStructInfo, ref structColor4DInfo);
    }

    public void SetMLColor4DInfo(IntPtr iMeshLoaderLib, IntPtr iIMLStructInfo, MLColor4DInfo structColor4DInfo)
    {
        iiameshloaderSetMLColor4DInfo(iMeshLoaderLib, iIMLStructInfo, structColor4DInfo);
    }

    // Create / Delete MLTexture
    public IntPtr CreateMLTexture(IntPtr iMeshLoaderLib)
    {
        // A new texture stays empty until SetMLTextureInfo supplies its header struct and byte
        // data.
        return iiameshloaderCreateMLTexture(iMeshLoaderLib);
    }

    public void ReleaseMLTexture(IntPtr iMeshLoaderLib, IntPtr iIMLTexture)
    {
        iiameshloaderReleaseMLTexture(iMeshLoaderLib, iIMLTexture);
    }

    /// <summary>
    /// The texture byte buffer must be allocated before the call, with dataSize set to its length.
    /// </summary>
    public void GetMLTextureInfo(IntPtr iMeshLoaderLib, IntPtr iIMLTexture, ref MLTextureInfo structTextureInfo, byte[] dataArray, ref int dataSize)
    {
        // dataSize is sent as a pointer, so the native side can both read the buffer capacity and
        // report a different length through it.
        iiameshloaderGetMLTextureInfo(iMeshLoaderLib, iIMLTexture, ref structTextureInfo, dataArray, ref dataSize);
    }   

    public void SetMLTextureInfo(IntPtr iMeshLoaderLib, IntPtr iIMLTexture, MLTextureInfo structTextureInfo, byte[] dataArray, int dataSize)
    {
        // dataSize gives how many bytes of dataArray the native side should take. It should not
        // exceed dataArray.Length.
        iiameshloaderSetMLTextureInfo(iMeshLoaderLib, iIMLTexture, structTextureInfo, dataArray, dataSize);
    }

    // Create / Delete MLMaterialInfo
    public IntPtr CreateMLMaterialInfo(IntPtr iMeshLoaderLib)
    {
        // A material is filled through SetMLMaterialInfo and then gets property and colour
        // children through its Add calls.
        return iiameshloaderCreateMLMaterialInfo(iMeshLoaderLib);
    }

    public void ReleaseMLMaterialInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMaterialInfo)
    {
        iiameshloaderReleaseMLMaterialInfo(iMeshLoaderLib, iIMLMaterialInfo);
    }

    public void GetMLMaterialInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMaterialInfo, ref MLMaterialInfo structMaterialInfo)
    {
        // The whole material header comes back in the struct; properties and colours are fetched
        // separately by index.
        iiameshloaderGetMLMaterialInfo(iMeshLoaderLib, iIMLMaterialInfo, ref structMaterialInfo);
    }

    public void SetMLMaterialInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMaterialInfo, MLMaterialInfo structMaterialInfo)
    {
        iiameshloaderSetMLMaterialInfo(iMeshLoaderLib, iIMLMaterialInfo, structMaterialInfo);
    }

    public void AddMaterialPropertyInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMaterialInfo, IntPtr iIMaterialProperty)
    {
        // The property handle is usually created with CreateMaterialProperty and filled by
        // SetMLMaterialPropertyInfo.
        iiameshloaderAddMaterialPropertyInfo(iMeshLoaderLib, iIMLMaterialInfo, iIMaterialProperty);
    }

    public int GetMaterialPropertyInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLMaterialInfo)
    {
        return iiameshloaderGetMaterialPropertyInfoCount(iMeshLoaderLib, iIMLMaterialInfo);
    }

    public IntPtr GetMaterialPropertyInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMaterialInfo, int iIdx)
    {
        // The index must stay below GetMaterialPropertyInfoCount.
        return iiameshloaderGetMaterialPropertyInfo(iMeshLoaderLib, iIMLMaterialInfo, iIdx);
    }

    public void AddMaterialColorInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMaterialInfo, IntPtr iIMaterialColor)
    {
        // The colour handle is usually created with CreateMaterialColor and filled by
        // SetMLMaterialColorInfo.
        iiameshloaderAddMaterialColorInfo(iMeshLoaderLib, iIMLMaterialInfo, iIMaterialColor);
    }

    public int GetMaterialColorInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLMaterialInfo)
    {
        return iiameshloaderGetMaterialColorInfoCount(iMeshLoaderLib, iIMLMaterialInfo);
    }

    public IntPtr GetMaterialColorInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMaterialInfo, int iIdx)
    {
        // The index must stay below GetMaterialColorInfoCount.
        return iiameshloaderGetMaterialColorInfo(iMeshLoaderLib, iIMLMaterialInfo, iIdx);
    }

    // Create / Delete MaterialProperty
    public IntPtr CreateMaterialProperty(IntPtr iMeshLoaderLib)
    {
        // A new property handle holds nothing until SetMLMaterialPropertyInfo gives it a header
        // struct and its data bytes.
        return iiameshloaderCreateMaterialProperty(iMeshLoaderLib);
    }

    public void ReleaseMaterialProperty(IntPtr iMeshLoaderLib, IntPtr iIMaterialProperty)
    {
        iiameshloaderReleaseMaterialProperty(iMeshLoaderLib, iIMaterialProperty);
    }

    /// <summary>
    /// The data buffer must be large enough for the value described by the property info.
    /// </summary>
    public void GetMLMaterialPropertyInfo(IntPtr iMeshLoaderLib, IntPtr iIMaterialProperty, ref MaterialPropertyInfo structMaterialPropertyInfo, byte[] data)
    {
        // No length is passed along with data, so size the array from the information in the
        // property struct before reading the value.
        iiameshloaderGetMLMaterialPropertyInfo(iMeshLoaderLib, iIMaterialProperty, ref structMaterialPropertyInfo, data);
    }

    public void SetMLMaterialPropertyInfo(IntPtr iMeshLoaderLib, IntPtr iIMaterialProperty, MaterialPropertyInfo structMaterialPropertyInfo, byte[] data)
    {
        // data is passed by address only. The native side reads as many bytes as the property
        // struct describes.
        iiameshloaderSetMLMaterialPropertyInfo(iMeshLoaderLib, iIMaterialProperty, structMaterialPropertyInfo, data);
    }

    // Create / Delete MaterialColor
    public IntPtr CreateMaterialColor(IntPtr iMeshLoaderLib)
    {
        // A new colour handle stays empty until SetMLMaterialColorInfo stores its array of Vec3D
        // entries.
        return iiameshloaderCreateMaterialColor(iMeshLoaderLib);
    }

    public void ReleaseMaterialColor(IntPtr iMeshLoaderLib, IntPtr iIMaterialColor)
    {
        iiameshloaderReleaseMaterialColor(iMeshLoaderLib, iIMaterialColor);
    }

    /// <summary>
    /// dataSize passes in the array capacity and returns the number of colour entries written.
    /// </summary>
    public void GetMLMaterialColorInfo(IntPtr iMeshLoaderLib, IntPtr iIMaterialColor, MLVec3DInfo[] dataArray, ref int dataSize)
    {
        // Each colour entry is one MLVec3DInfo. For two entries, pass an array of at least two
        // elements with dataSize set to that length.
        iiameshloaderGetMLMaterialColorInfo(iMeshLoaderLib, iIMaterialColor, dataArray, ref dataSize);
    }

    public void SetMLMaterialColorInfo(IntPtr iMeshLoaderLib, IntPtr iIMaterialColor, MLVec3DInfo[] dataArray, int dataSize)
    {
        // dataSize is the number of MLVec3DInfo elements to send. It counts structs, not bytes.
        iiameshloaderSetMLMaterialColorInfo(iMeshLoaderLib, iIMaterialColor, dataArray, dataSize);
    }
}
