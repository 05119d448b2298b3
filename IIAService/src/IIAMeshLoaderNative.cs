/*
 * Wraps the native IIAMeshLoader.dll so managed code can build, load, save and read mesh data held
 * in native objects. Every public method passes its arguments unchanged to one cdecl P/Invoke
 * import, except GetMeshName, which also turns a native byte buffer into a string. The handle from
 * InitLibrary is the first argument of every other call. Each native object is an opaque IntPtr:
 * the loader, the info container, meshes, faces, vector and colour records, textures, materials,
 * material properties and material colours. Each is made by a Create call and handed back to a
 * matching Release call. Objects are linked with Add calls and read back through count and index
 * getters.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LorviZa.Service
{
    /// <summary>
    /// Mesh‚ÅŠˆ—‚·‚é‚½‚ß‚ÌDLL
    /// </summary>
    public class IIAMeshLoaderNative
    {
        #region DllImport
        /// <summary>InitLibrary</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderInitLibrary();
        /// <summary>FinishLibrary</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderFinishLibrary(IntPtr phMeshLoaderLib);

        /// <summary>CreateMeshLoader</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderCreateMeshLoader(IntPtr phMeshLoaderLib);
        /// <summary>ReleaseMeshLoader</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderReleaseMeshLoader(IntPtr phMeshLoaderLib, IntPtr phMeshLoader);
        /// <summary>Initialize</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloader_Initialize(IntPtr phMeshLoaderLib, IntPtr phMeshLoader);
        /// <summary>LoadFile</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloader_LoadFile(IntPtr phMeshLoaderLib, IntPtr phMeshLoader, [MarshalAs(UnmanagedType.LPStr)]string meshPath, [MarshalAs(UnmanagedType.LPStr)]string texturePath, IntPtr phMLInfo);
        /// <summary>SaveFile</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloader_SaveFile(IntPtr phMeshLoaderLib, IntPtr phMeshLoader, [MarshalAs(UnmanagedType.LPStr)]string fileName, [MarshalAs(UnmanagedType.LPStr)]string extName, IntPtr phMLInfo);
        /// <summary>Finalize</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloader_Finalize(IntPtr phMeshLoaderLib, IntPtr phMeshLoader);

        /// <summary>CreateMLInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderCreateMLInfo(IntPtr phMeshLoaderLib);
        /// <summary>ReleaseMLInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderReleaseMLInfo(IntPtr phMeshLoaderLib, IntPtr phMLInfo);
        /// <summary>GetMeshName</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderGetMeshName(IntPtr phMeshLoaderLib, IntPtr phMLInfo, byte[] pMeshName);
        /// <summary>SetMeshName</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderSetMeshName(IntPtr phMeshLoaderLib, IntPtr phMLInfo, [MarshalAs(UnmanagedType.LPStr)]string pMeshName);
        /// <summary>AddMeshInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderAddMeshInfo(IntPtr phMeshLoaderLib, IntPtr phMLInfo, IntPtr phMLMesh);
        /// <summary>AddTextureInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderAddTextureInfo(IntPtr phMeshLoaderLib, IntPtr phMLInfo, IntPtr phMLTexture);
        /// <summary>AddMaterialInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderAddMaterialInfo(IntPtr phMeshLoaderLib, IntPtr phMLInfo, IntPtr phMLMaterialInfo);
        /// <summary>GetMeshInfoCount</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiameshloaderGetMeshInfoCount(IntPtr phMeshLoaderLib, IntPtr phMLInfo);
        /// <summary>GetMeshInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderGetMeshInfo(IntPtr phMeshLoaderLib, IntPtr phMLInfo, int dwIdx);
        /// <summary>GetTextureInfoCount</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiameshloaderGetTextureInfoCount(IntPtr phMeshLoaderLib, IntPtr phMLInfo);
        /// <summary>GetTextureInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderGetTextureInfo(IntPtr phMeshLoaderLib, IntPtr phMLInfo, int dwIdx);
        /// <summary>GetMaterialInfoCount</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiameshloaderGetMaterialInfoCount(IntPtr phMeshLoaderLib, IntPtr phMLInfo);
        /// <summary>GetMaterialInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderGetMaterialInfo(IntPtr phMeshLoaderLib, IntPtr phMLInfo, int dwIdx);

        /// <summary>CreateMLMesh</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderCreateMLMesh(IntPtr phMeshLoaderLib);
        /// <summary>ReleaseMLMesh</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderReleaseMLMesh(IntPtr phMeshLoaderLib, IntPtr phMLMesh);
        /// <summary>GetMLMeshInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderGetMLMeshInfo(IntPtr phMeshLoaderLib, IntPtr phMLMesh, ref MLMeshinfo pMeshInfo, [MarshalAs(UnmanagedType.LPArray), Out]uint[] dataArray, ref int datasize);
        /// <summary>SetMLMeshInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderSetMLMeshInfo(IntPtr phMeshLoaderLib, IntPtr phMLMesh, MLMeshinfo pMeshInfo, [MarshalAs(UnmanagedType.LPArray)]uint[] dataArray, int datasize);
        /// <summary>AddFaceInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderAddFaceInfo(IntPtr phMeshLoaderLib, IntPtr phMLMesh, IntPtr phMLFaceInfo);
        /// <summary>GetFaceInfoCount</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiameshloaderGetFaceInfoCount(IntPtr phMeshLoaderLib, IntPtr phMLMesh);
        /// <summary>GetFaceInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderGetFaceInfo(IntPtr phMeshLoaderLib, IntPtr phMLMesh, int dwIdx);
        /// <summary>AddVerticesInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderAddVerticesInfo(IntPtr phMeshLoaderLib, IntPtr phMLMesh, IntPtr phMLStructInfo);
        /// <summary>GetVerticesInfoCount</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiameshloaderGetVerticesInfoCount(IntPtr phMeshLoaderLib, IntPtr phMLMesh);
        /// <summary>GetVerticesInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderGetVerticesInfo(IntPtr phMeshLoaderLib, IntPtr phMLMesh, int dwIdx);
        /// <summary>AddtextureUVCoordsInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderAddtextureUVCoordsInfo(IntPtr phMeshLoaderLib, IntPtr phMLMesh, IntPtr phMLStructInfo);
        /// <summary>GettextureUVCoordsInfoCount</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiameshloaderGettextureUVCoordsInfoCount(IntPtr phMeshLoaderLib, IntPtr phMLMesh);
        /// <summary>GettextureUVCoordsInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderGettextureUVCoordsInfo(IntPtr phMeshLoaderLib, IntPtr phMLMesh, int dwIdx);
        /// <summary>AddNormalsInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderAddNormalsInfo(IntPtr phMeshLoaderLib, IntPtr phMLMesh, IntPtr phMLStructInfo);
        /// <summary>GetNormalsInfoCount</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiameshloaderGetNormalsInfoCount(IntPtr phMeshLoaderLib, IntPtr phMLMesh);
        /// <summary>GetNormalsInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderGetNormalsInfo(IntPtr phMeshLoaderLib, IntPtr phMLMesh, int dwIdx);
        /// <summary>AddColorsInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderAddColorsInfo(IntPtr phMeshLoaderLib, IntPtr phMLMesh, IntPtr phMLStructInfo);
        /// <summary>GetColorsInfoCount</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiameshloaderGetColorsInfoCount(IntPtr phMeshLoaderLib, IntPtr phMLMesh);
        /// <summary>GetColorsInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderGetColorsInfo(IntPtr phMeshLoaderLib, IntPtr phMLMesh, int dwIdx);

        /// <summary>CreateMLFaceInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderCreateMLFaceInfo(IntPtr phMeshLoaderLib);
        /// <summary>ReleaseMLFaceInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderReleaseMLFaceInfo(IntPtr phMeshLoaderLib, IntPtr phMLFaceInfo);
        /// <summary>GetMLFaceInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderGetMLFaceInfo(IntPtr phMeshLoaderLib, IntPtr phMLFaceInfo, [MarshalAs(UnmanagedType.LPArray), Out]uint[] dataArray, ref int datasize);
        /// <summary>SetMLFaceInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderSetMLFaceInfo(IntPtr phMeshLoaderLib, IntPtr phMLFaceInfo, [MarshalAs(UnmanagedType.LPArray)]uint[] dataArray, int datasize);
        
        /// <summary>CreateMLStructInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderCreateMLStructInfo(IntPtr phMeshLoaderLib);
        /// <summary>ReleaseMLStructInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderReleaseMLStructInfo(IntPtr phMeshLoaderLib, IntPtr phMLStructInfo);
        /// <summary>GetMLVec3DInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderGetMLVec3DInfo(IntPtr phMeshLoaderLib, IntPtr phMLStructInfo, ref MLVec3DInfo pVec3DInfo);
        /// <summary>SetMLVec3DInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderSetMLVec3DInfo(IntPtr phMeshLoaderLib, IntPtr phMLStructInfo, MLVec3DInfo pVec3DInfo);
        /// <summary>GetMLColor4DInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderGetMLColor4DInfo(IntPtr phMeshLoaderLib, IntPtr phMLStructInfo, ref MLColor4DInfo pColor4DInfo);
        /// <summary>SetMLColor4DInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderSetMLColor4DInfo(IntPtr phMeshLoaderLib, IntPtr phMLStructInfo, MLColor4DInfo pColor4DInfo);
        /// <summary>CreateMLTexture</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderCreateMLTexture(IntPtr phMeshLoaderLib);
        /// <summary>ReleaseMLTexture</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderReleaseMLTexture(IntPtr phMeshLoaderLib, IntPtr phMLTexture);
        /// <summary>GetMLTextureInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderGetMLTextureInfo(IntPtr phMeshLoaderLib, IntPtr phMLTexture, ref MLTextureInfo pTextureInfo, [MarshalAs(UnmanagedType.LPArray), Out]byte[] dataArray, ref int dataSize);
        /// <summary>SetMLTextureInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderSetMLTextureInfo(IntPtr phMeshLoaderLib, IntPtr phMLTexture, MLTextureInfo pTextureInfo, [MarshalAs(UnmanagedType.LPArray)]byte[] dataArray, int dataSize);

        /// <summary>CreateMLMaterialInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderCreateMLMaterialInfo(IntPtr phMeshLoaderLib);
        /// <summary>ReleaseMLMaterialInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderReleaseMLMaterialInfo(IntPtr phMeshLoaderLib, IntPtr phMLMaterialInfo);
        /// <summary>GetMLMaterialInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderGetMLMaterialInfo(IntPtr phMeshLoaderLib, IntPtr phMLMaterialInfo, ref MLMaterialInfo pMaterialInfo);
        /// <summary>SetMLMaterialInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderSetMLMaterialInfo(IntPtr phMeshLoaderLib, IntPtr phMLMaterialInfo, MLMaterialInfo pMaterialInfo);
        /// <summary>AddMaterialPropertyInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderAddMaterialPropertyInfo(IntPtr phMeshLoaderLib, IntPtr phMLMaterialInfo, IntPtr phMaterialProperty);
        /// <summary>GetMaterialPropertyInfoCount</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiameshloaderGetMaterialPropertyInfoCount(IntPtr phMeshLoaderLib, IntPtr phMLMaterialInfo);
        /// <summary>GetMaterialPropertyInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderGetMaterialPropertyInfo(IntPtr phMeshLoaderLib, IntPtr phMLMaterialInfo, int dwIdx);
        /// <summary>AddMaterialColorInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderAddMaterialColorInfo(IntPtr phMeshLoaderLib, IntPtr phMLMaterialInfo, IntPtr phMaterialColor);
        /// <summary>GetMaterialColorInfoCount</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiameshloaderGetMaterialColorInfoCount(IntPtr phMeshLoaderLib, IntPtr phMLMaterialInfo);
        /// <summary>GetMaterialColorInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderGetMaterialColorInfo(IntPtr phMeshLoaderLib, IntPtr phMLMaterialInfo, int dwIdx);

        /// <summary>CreateMaterialProperty</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderCreateMaterialProperty(IntPtr phMeshLoaderLib);
        /// <summary>ReleaseMaterialProperty</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderReleaseMaterialProperty(IntPtr phMeshLoaderLib, IntPtr phMaterialProperty);
        /// <summary>GetMLMaterialPropertyInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderGetMLMaterialPropertyInfo(IntPtr phMeshLoaderLib, IntPtr phMaterialProperty, ref MaterialPropertyInfo pMaterialPropertyInfo, [MarshalAs(UnmanagedType.LPArray), Out]byte[] data);
        /// <summary>SetMLMaterialPropertyInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderSetMLMaterialPropertyInfo(IntPtr phMeshLoaderLib, IntPtr phMaterialProperty, MaterialPropertyInfo pMaterialPropertyInfo, [MarshalAs(UnmanagedType.LPArray)]byte[] data);

        /// <summary>CreateMaterialColor</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiameshloaderCreateMaterialColor(IntPtr phMeshLoaderLib);
        /// <summary>ReleaseMaterialColor</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderReleaseMaterialColor(IntPtr phMeshLoaderLib, IntPtr phMaterialColor);
        /// <summary>GetMLMaterialColorInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderGetMLMaterialColorInfo(IntPtr phMeshLoaderLib, IntPtr phMaterialColor, [MarshalAs(UnmanagedType.LPArray), Out]MLVec3DInfo[] dataArray, ref int dataSize);
        /// <summary>SetMLMaterialColorInfo</summary>
        [DllImport("IIAMeshLoader.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiameshloaderSetMLMaterialColorInfo(IntPtr phMeshLoaderLib, IntPtr phMaterialColor, [MarshalAs(UnmanagedType.LPArray)]MLVec3DInfo[] dataArray, int dataSize);

        #endregion DllImport

        /// <summary>iiameshloaderInitLibrary</summary>
        public IntPtr InitLibrary()
        {
            // The returned pointer is the library handle that every other wrapper here takes as
            // its first argument. The runtime loads the DLL at the first call into any of its
            // imports, so a missing DLL or export shows up at that call as DllNotFoundException or
            // EntryPointNotFoundException, not when this class is constructed.
            return iiameshloaderInitLibrary();
        }

        /// <summary>iiameshloaderFinishLibrary</summary>
        public void FinishLibrary(IntPtr pMeshLoaderLib)
        {
            // Takes the handle produced by InitLibrary. The wrapper stores no handles of its own,
            // so keeping track of the loaders and data objects made from this library, and
            // releasing them, is left to the caller.
            iiameshloaderFinishLibrary(pMeshLoaderLib);
        }
        #region IIMeshLoader
        /// <summary>iiameshloaderCreateMeshLoader</summary>
        public IntPtr CreateMeshLoader(IntPtr iMeshLoaderLib)
        {
            // Creates a loader object in the library named by the handle. The result is used here
            // only as an opaque pointer, passed back to Initialize, LoadFile, SaveFile, Finalize
            // and ReleaseMeshLoader.
            return iiameshloaderCreateMeshLoader(iMeshLoaderLib);
        }

        /// <summary>iiameshloaderReleaseMeshLoader</summary>
        public void ReleaseMeshLoader(IntPtr iMeshLoaderLib, IntPtr iIMeshLoader)
        {
            // Both handles go to the native side together. The wrapper does not check that the
            // loader was created from this library handle, nor whether it was already released.
            iiameshloaderReleaseMeshLoader(iMeshLoaderLib, iIMeshLoader);
        }

        /// <summary>iiameshloaderInitialize</summary>
        public void Initialize(IntPtr iMeshLoaderLib, IntPtr iIMeshLoader)
        {
            // Binds to the export spelled iiameshloader_Initialize, with an underscore, unlike the
            // create and release exports. The wrapper records no state, so the order of
            // Initialize, LoadFile, SaveFile and Finalize is up to the caller.
            iiameshloader_Initialize(iMeshLoaderLib, iIMeshLoader);
        }

        /// <summary>iiameshloaderLoadFile</summary>
        public void LoadFile(IntPtr iMeshLoaderLib, IntPtr iIMeshLoader, string smeshPath, string stexturePath, IntPtr iIMLInfo)
        {
            // Both path strings are marshalled as LPStr: each is copied into a null-terminated
            // ANSI buffer for the length of the call, and a null string is passed as a null
            // pointer. The info handle travels with the paths. The method returns nothing, so no
            // success or failure reaches the caller through this wrapper.
            iiameshloader_LoadFile(iMeshLoaderLib, iIMeshLoader, smeshPath, stexturePath, iIMLInfo);
        }

        /// <summary>iiameshloaderSaveFile</summary>
        public void SaveFile(IntPtr iMeshLoaderLib, IntPtr iIMeshLoader, string sfileName, string sextName, IntPtr iIMLInfo)
        {
            // The file name and the extension go as two separate LPStr arguments, each converted
            // to its own null-terminated ANSI string. Because the import returns void, no result
            // of the save is visible at this level.
            iiameshloader_SaveFile(iMeshLoaderLib, iIMeshLoader, sfileName, sextName, iIMLInfo);
        }

        /// <summary>iiameshloaderFinalize</summary>
        public void Finalize(IntPtr iMeshLoaderLib, IntPtr iIMeshLoader)
        {
            // This method takes parameters, so it is an ordinary method that only shares its name
            // with Object.Finalize. The garbage collector never calls it, and it runs only when
            // code calls it explicitly with both handles.
            iiameshloader_Finalize(iMeshLoaderLib, iIMeshLoader);
        }
        #endregion IIMeshLoader

        #region IIMLInfo
        /// <summary>iiameshloaderCreateMLInfo</summary>
        public IntPtr CreateMLInfo(IntPtr iMeshLoaderLib)
        {
            // Creates an info object. Its pointer is the container argument that LoadFile,
            // SaveFile, the name calls and the Add and Get info calls below all take.
            return iiameshloaderCreateMLInfo(iMeshLoaderLib);
        }

        /// <summary>iiameshloaderReleaseMLInfo</summary>
        public void ReleaseMLInfo(IntPtr iMeshLoaderLib, IntPtr iIMLInfo)
        {
            // Releases an info object made by CreateMLInfo. The wrapper frees only the one handle
            // it is given and does not walk the meshes, textures or materials linked to it.
            iiameshloaderReleaseMLInfo(iMeshLoaderLib, iIMLInfo);
        }

        /// <summary>iiameshloaderGetMeshName</summary>
        public void GetMeshName(IntPtr iMeshLoaderLib, IntPtr iIMLInfo, out string sMeshName)
        {
            // The allocation zero-fills the buffer, and the native call receives no length, so
            // 1024 bytes is all the room the name has on the managed side.
            byte[] data = new byte[1024];
            // A byte array is blittable, so the marshaller pins it and passes its address. Bytes
            // the native side writes land directly in data, without a separate copy back.
            iiameshloaderGetMeshName(iMeshLoaderLib, iIMLInfo, data);//ŽóŒ¾‚µ‚Ä‚¢‚éÝ’è‚©‚ç•s•KŽ~‚Ì‚½‚ßÅ‘å‚ÌmeshName‚ÌŒ…‚ÉÝ’è
            // Only the bytes before the native terminator are decoded; with no terminator the
            // whole 1024-byte buffer is used.
            int nameLength = Array.IndexOf(data, (byte)0);
            // For example, if the native side writes "cube" followed by a zero, IndexOf returns 4
            // and bytes 0 to 3 decode to "cube". If the first byte is zero, the result is an empty
            // string. Decoding is UTF-8, which gives the same characters as the single-byte
            // strings SetMeshName sends for plain ASCII names.
            sMeshName = System.Text.Encoding.UTF8.GetString(data, 0, nameLength < 0 ? data.Length : nameLength);//ŽóŒ¾‚µ‚Ä‚¢‚éÝ’è‚©‚ç•s•KŽ~‚Ì‚½‚ßÅ‘å‚ÌmeshName‚ÌŒ…‚É‚Ä
        }

        /// <summary>iiameshloaderSetMeshName</summary>
        public void SetMeshName(IntPtr iMeshLoaderLib, IntPtr iIMLInfo, string sMeshName)
        {
            // The name is copied into a null-terminated ANSI buffer for the call, and a null
            // string arrives as a null pointer. GetMeshName later reads back at most 1024 bytes.
            iiameshloaderSetMeshName(iMeshLoaderLib, iIMLInfo, sMeshName);
        }

        /// <summary>iiameshloaderAddMeshInfo</summary>
        public void AddMeshInfo(IntPtr iMeshLoaderLib, IntPtr iIMLInfo, IntPtr iIMLMesh)
        {
            // Links a mesh handle from CreateMLMesh into the info object, where GetMeshInfoCount
            // and GetMeshInfo read meshes back by position. The handle is passed exactly as given,
            // with no test for zero or for a repeat.
            iiameshloaderAddMeshInfo(iMeshLoaderLib, iIMLInfo, iIMLMesh);
        }

        /// <summary>iiameshloaderAddTextureInfo</summary>
        public void AddTextureInfo(IntPtr iMeshLoaderLib, IntPtr iIMLInfo, IntPtr iIMLTexture)
        {
            // Same linking step for a texture handle from CreateMLTexture. Textures are read back
            // through GetTextureInfoCount and GetTextureInfo.
            iiameshloaderAddTextureInfo(iMeshLoaderLib, iIMLInfo, iIMLTexture);
        }

        /// <summary>iiameshloaderAddMaterialInfo</summary>
        public void AddMaterialInfo(IntPtr iMeshLoaderLib, IntPtr iIMLInfo, IntPtr iIMLMaterialInfo)
        {
            // Same linking step for a material handle from CreateMLMaterialInfo. Materials are
            // read back through GetMaterialInfoCount and GetMaterialInfo.
            iiameshloaderAddMaterialInfo(iMeshLoaderLib, iIMLInfo, iIMLMaterialInfo);
        }

        /// <summary>iiameshloaderGetMeshInfoCount</summary>
        public int GetMeshInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLInfo)
        {
            // Returns the native int as it is. GetMeshInfo does not compare its index with this
            // count, so any bounding of indices happens in the caller.
            return iiameshloaderGetMeshInfoCount(iMeshLoaderLib, iIMLInfo);
        }

        /// <summary>iiameshloaderGetMeshInfo</summary>
        public IntPtr GetMeshInfo(IntPtr iMeshLoaderLib, IntPtr iIMLInfo, int iIdx)
        {
            // Returns a pointer to a mesh reached through the info object, usable with the mesh
            // calls below such as GetVerticesInfo or GetFaceInfoCount. The index goes to the
            // native side unchecked.
            return iiameshloaderGetMeshInfo(iMeshLoaderLib, iIMLInfo, iIdx);
        }

        /// <summary>iiameshloaderGetTextureInfoCount</summary>
        public int GetTextureInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLInfo)
        {
            // Native texture count for the info object, returned unchanged. It is the only size
            // this class offers for indexing GetTextureInfo.
            return iiameshloaderGetTextureInfoCount(iMeshLoaderLib, iIMLInfo);
        }

        /// <summary>iiameshloaderGetTextureInfo</summary>
        public IntPtr GetTextureInfo(IntPtr iMeshLoaderLib, IntPtr iIMLInfo, int iIdx)
        {
            // Returns a texture pointer usable with GetMLTextureInfo. As with meshes, the index is
            // not checked against GetTextureInfoCount here.
            return iiameshloaderGetTextureInfo(iMeshLoaderLib, iIMLInfo, iIdx);
        }

        /// <summary>iiameshloaderGetMaterialInfoCount</summary>
        public int GetMaterialInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLInfo)
        {
            // Native material count for the info object, returned unchanged. It is the only size
            // this class offers for indexing GetMaterialInfo.
            return iiameshloaderGetMaterialInfoCount(iMeshLoaderLib, iIMLInfo);
        }

        /// <summary>iiameshloaderGetMaterialInfo</summary>
        public IntPtr GetMaterialInfo(IntPtr iMeshLoaderLib, IntPtr iIMLInfo, int iIdx)
        {
            // Returns a material pointer usable with GetMLMaterialInfo and the property and colour
            // getters. The index is passed through unchecked.
            return iiameshloaderGetMaterialInfo(iMeshLoaderLib, iIMLInfo, iIdx);
        }
        #endregion IIMLInfo

        #region IIMLMesh
        /// <summary>iiameshloaderCreateMLMesh</summary>
        public IntPtr CreateMLMesh(IntPtr iMeshLoaderLib)
        {
            // Creates a mesh object. It can be filled with SetMLMeshInfo and the face, vertex, UV,
            // normal and colour Add calls, and attached to an info object with AddMeshInfo.
            return iiameshloaderCreateMLMesh(iMeshLoaderLib);
        }

        /// <summary>iiameshloaderReleaseMLMesh</summary>
        public void ReleaseMLMesh(IntPtr iMeshLoaderLib, IntPtr iIMLMesh)
        {
            // Releases a mesh created by CreateMLMesh. The wrapper does not track whether the mesh
            // was linked into an info object first.
            iiameshloaderReleaseMLMesh(iMeshLoaderLib, iIMLMesh);
        }

        /// <summary>iiameshloaderGetMLMeshInfo</summary>
        public void GetMLMeshInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, ref MLMeshinfo structMeshInfo, uint[] dataArray, ref int datasize)
        {
            // The MLMeshinfo struct is passed by reference, so the native side fills the caller's
            // copy. The uint array is marked Out so its elements come back, and datasize is by
            // reference so the native side can write a new value that the caller sees afterwards.
            // The wrapper allocates nothing; the caller supplies and sizes the array.
            iiameshloaderGetMLMeshInfo(iMeshLoaderLib, iIMLMesh, ref structMeshInfo, dataArray, ref datasize);
        }

        /// <summary>iiameshloaderSetMLMeshInfo</summary>
        public void SetMLMeshInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, MLMeshinfo structMeshInfo, uint[] dataArray, int datasize)
        {
            // Mirror of GetMLMeshInfo. The struct goes by value, so the native side gets a copy,
            // and datasize is a plain int sent next to the array. The wrapper does not compare
            // datasize with dataArray.Length.
            iiameshloaderSetMLMeshInfo(iMeshLoaderLib, iIMLMesh, structMeshInfo, dataArray, datasize);
        }

        /// <summary>iiameshloaderAddFaceInfo</summary>
        public void AddFaceInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, IntPtr iIMLFaceInfo)
        {
            // Attaches a face object from CreateMLFaceInfo to the mesh. Faces are read back with
            // GetFaceInfoCount and GetFaceInfo.
            iiameshloaderAddFaceInfo(iMeshLoaderLib, iIMLMesh, iIMLFaceInfo);
        }

        /// <summary>iiameshloaderGetFaceInfoCount</summary>
        public int GetFaceInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLMesh)
        {
            // Native face count of the mesh, returned unchanged.
            return iiameshloaderGetFaceInfoCount(iMeshLoaderLib, iIMLMesh);
        }

        /// <summary>iiameshloaderGetFaceInfo</summary>
        public IntPtr GetFaceInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, int iIdx)
        {
            // Returns a face pointer usable with GetMLFaceInfo. The index is not checked against
            // GetFaceInfoCount here.
            return iiameshloaderGetFaceInfo(iMeshLoaderLib, iIMLMesh, iIdx);
        }

        /// <summary>iiameshloaderAddVerticesInfo</summary>
        public void AddVerticesInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, IntPtr iIMLStructInfo)
        {
            // Attaches a struct-info object from CreateMLStructInfo as a vertex entry. The same
            // struct-info type also serves UV coordinates, normals and colours, so the list an
            // object joins is decided only by which Add call receives it.
            iiameshloaderAddVerticesInfo(iMeshLoaderLib, iIMLMesh, iIMLStructInfo);
        }

        /// <summary>iiameshloaderGetVerticesInfoCount</summary>
        public int GetVerticesInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLMesh)
        {
            // Native vertex count of the mesh, returned unchanged.
            return iiameshloaderGetVerticesInfoCount(iMeshLoaderLib, iIMLMesh);
        }

        /// <summary>iiameshloaderGetVerticesInfo</summary>
        public IntPtr GetVerticesInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, int iIdx)
        {
            // Returns a struct-info pointer for the vertex at that position, readable with
            // GetMLVec3DInfo. The index goes through unchecked.
            return iiameshloaderGetVerticesInfo(iMeshLoaderLib, iIMLMesh, iIdx);
        }

        /// <summary>iiameshloaderAddtextureUVCoordsInfo</summary>
        public void AddtextureUVCoordsInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, IntPtr iIMLStructInfo)
        {
            // UV coordinates use the same struct-info object as vertices. The lowercase "texture"
            // in the method name matches the export's spelling, which DllImport binds to by exact
            // name because no EntryPoint is given.
            iiameshloaderAddtextureUVCoordsInfo(iMeshLoaderLib, iIMLMesh, iIMLStructInfo);
        }

        /// <summary>iiameshloaderGettextureUVCoordsInfoCount</summary>
        public int GettextureUVCoordsInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLMesh)
        {
            // Native UV-coordinate count of the mesh, returned unchanged.
            return iiameshloaderGettextureUVCoordsInfoCount(iMeshLoaderLib, iIMLMesh);
        }

        /// <summary>iiameshloaderGettextureUVCoordsInfo</summary>
        public IntPtr GettextureUVCoordsInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, int iIdx)
        {
            // Returns the struct-info pointer for one UV entry. The index is passed to the native
            // side as given.
            return iiameshloaderGettextureUVCoordsInfo(iMeshLoaderLib, iIMLMesh, iIdx);
        }

        /// <summary>iiameshloaderAddNormalsInfo</summary>
        public void AddNormalsInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, IntPtr iIMLStructInfo)
        {
            // Attaches a struct-info object as a normal entry. It can be filled with
            // SetMLVec3DInfo beforehand.
            iiameshloaderAddNormalsInfo(iMeshLoaderLib, iIMLMesh, iIMLStructInfo);
        }

        /// <summary>iiameshloaderGetNormalsInfoCount</summary>
        public int GetNormalsInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLMesh)
        {
            // Native normal count of the mesh, returned unchanged.
            return iiameshloaderGetNormalsInfoCount(iMeshLoaderLib, iIMLMesh);
        }

        /// <summary>iiameshloaderGetNormalsInfo</summary>
        public IntPtr GetNormalsInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, int iIdx)
        {
            // Returns the struct-info pointer for one normal. The index is passed through
            // unchecked.
            return iiameshloaderGetNormalsInfo(iMeshLoaderLib, iIMLMesh, iIdx);
        }

        /// <summary>iiameshloaderAddColorsInfo</summary>
        public void AddColorsInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, IntPtr iIMLStructInfo)
        {
            // Attaches a struct-info object as a colour entry. A struct-info object offers both
            // SetMLColor4DInfo and SetMLVec3DInfo, and nothing here ties this Add call to either
            // setter.
            iiameshloaderAddColorsInfo(iMeshLoaderLib, iIMLMesh, iIMLStructInfo);
        }

        /// <summary>iiameshloaderGetColorsInfoCount</summary>
        public int GetColorsInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLMesh)
        {
            // Native colour count of the mesh, returned unchanged.
            return iiameshloaderGetColorsInfoCount(iMeshLoaderLib, iIMLMesh);
        }

        /// <summary>iiameshloaderGetColorsInfo</summary>
        public IntPtr GetColorsInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMesh, int iIdx)
        {
            // Returns the struct-info pointer for one colour entry, readable with GetMLColor4DInfo
            // or GetMLVec3DInfo. The index goes through unchecked.
            return iiameshloaderGetColorsInfo(iMeshLoaderLib, iIMLMesh, iIdx);
        }
        #endregion IIMLMesh

        #region IIMLFaceInfo
        /// <summary>iiameshloaderCreateMLFaceInfo</summary>
        public IntPtr CreateMLFaceInfo(IntPtr iMeshLoaderLib)
        {
            // Creates a face object, to be filled with SetMLFaceInfo and linked into a mesh with
            // AddFaceInfo.
            return iiameshloaderCreateMLFaceInfo(iMeshLoaderLib);
        }

        /// <summary>iiameshloaderReleaseMLFaceInfo</summary>
        public void ReleaseMLFaceInfo(IntPtr iMeshLoaderLib, IntPtr iIMLFaceInfo)
        {
            // Releases a face object created by CreateMLFaceInfo. Whether it was linked to a mesh
            // is not tracked here.
            iiameshloaderReleaseMLFaceInfo(iMeshLoaderLib, iIMLFaceInfo);
        }

        /// <summary>iiameshloaderGetMLFaceInfo</summary>
        public void GetMLFaceInfo(IntPtr iMeshLoaderLib, IntPtr iIMLFaceInfo, uint[] dataArray, ref int datasize)
        {
            // Reads face data into a caller-supplied uint array marked Out. datasize is passed by
            // reference, so the native side can write back a value that is visible after the call.
            // The wrapper allocates no buffer.
            iiameshloaderGetMLFaceInfo(iMeshLoaderLib, iIMLFaceInfo, dataArray, ref datasize);
        }

        /// <summary>iiameshloaderSetMLFaceInfo</summary>
        public void SetMLFaceInfo(IntPtr iMeshLoaderLib, IntPtr iIMLFaceInfo,  uint[] dataArray, int datasize)
        {
            // Sends the face array together with datasize as a plain int. The wrapper does not
            // compare datasize with the array's real length.
            iiameshloaderSetMLFaceInfo(iMeshLoaderLib, iIMLFaceInfo, dataArray, datasize);
        }
        #endregion IIMLFaceInfo

        #region IIMLStructInfo
        /// <summary>iiameshloaderCreateMLStructInfo</summary>
        public IntPtr CreateMLStructInfo(IntPtr iMeshLoaderLib)
        {
            // Creates the shared struct-info object used for vertex, UV, normal and colour
            // entries.
            return iiameshloaderCreateMLStructInfo(iMeshLoaderLib);
        }

        /// <summary>iiameshloaderReleaseMLStructInfo</summary>
        public void ReleaseMLStructInfo(IntPtr iMeshLoaderLib, IntPtr iIMLStructInfo)
        {
            // Releases a struct-info object made by CreateMLStructInfo. The wrapper frees only
            // that one handle.
            iiameshloaderReleaseMLStructInfo(iMeshLoaderLib, iIMLStructInfo);
        }

        /// <summary>iiameshloaderGetMLVec3DInfo</summary>
        public void GetMLVec3DInfo(IntPtr iMeshLoaderLib, IntPtr iIMLStructInfo, ref MLVec3DInfo structVec3DInfo)
        {
            // Fills the caller's MLVec3DInfo through a ref parameter. The struct's declared layout
            // decides which native bytes land in which field.
            iiameshloaderGetMLVec3DInfo(iMeshLoaderLib, iIMLStructInfo, ref structVec3DInfo);
        }

        /// <summary>iiameshloaderSetMLVec3DInfo</summary>
        public void SetMLVec3DInfo(IntPtr iMeshLoaderLib, IntPtr iIMLStructInfo, MLVec3DInfo structVec3DInfo)
        {
            // Sends a copy of the struct by value. Later changes to the caller's struct do not
            // reach the native object unless this method is called again.
            iiameshloaderSetMLVec3DInfo(iMeshLoaderLib, iIMLStructInfo, structVec3DInfo);
        }

        /// <summary>iiameshloaderGetMLColor4DInfo</summary>
        public void GetMLColor4DInfo(IntPtr iMeshLoaderLib, IntPtr iIMLStructInfo, ref MLColor4DInfo structColor4DInfo)
        {
            // Fills the caller's MLColor4DInfo by reference from the same kind of struct-info
            // object that GetMLVec3DInfo reads.
            iiameshloaderGetMLColor4DInfo(iMeshLoaderLib, iIMLStructInfo, ref structColor4DInfo);
        }

        /// <summary>iiameshloaderSetMLColor4DInfo</summary>
        public void SetMLColor4DInfo(IntPtr iMeshLoaderLib, IntPtr iIMLStructInfo, MLColor4DInfo structColor4DInfo)
        {
            // Sends a by-value copy of the colour struct. As with SetMLVec3DInfo, later edits on
            // the managed side are not seen by the native object.
            iiameshloaderSetMLColor4DInfo(iMeshLoaderLib, iIMLStructInfo, structColor4DInfo);
        }
        #endregion IIMLStructInfo

        #region IIMLTexture
        /// <summary>iiameshloaderCreateMLTexture</summary>
        public IntPtr CreateMLTexture(IntPtr iMeshLoaderLib)
        {
            // Creates a texture object, to be filled with SetMLTextureInfo and linked with
            // AddTextureInfo.
            return iiameshloaderCreateMLTexture(iMeshLoaderLib);
        }

        /// <summary>iiameshloaderReleaseMLTexture</summary>
        public void ReleaseMLTexture(IntPtr iMeshLoaderLib, IntPtr iIMLTexture)
        {
            // Releases a texture object created by CreateMLTexture. Only the given handle is
            // passed on.
            iiameshloaderReleaseMLTexture(iMeshLoaderLib, iIMLTexture);
        }

        /// <summary>iiameshloaderGetMLTextureInfo</summary>
        public void GetMLTextureInfo(IntPtr iMeshLoaderLib, IntPtr iIMLTexture, ref MLTextureInfo structTextureInfo, byte[] dataArray, ref int dataSize)
        {
            // MLTextureInfo is filled by reference, texture bytes come back in a caller-supplied
            // byte array marked Out, and dataSize is by reference so the native side can rewrite
            // it. The caller chooses the array length.
            iiameshloaderGetMLTextureInfo(iMeshLoaderLib, iIMLTexture, ref structTextureInfo, dataArray, ref dataSize);
        }

        /// <summary>iiameshloaderSetMLTextureInfo</summary>
        public void SetMLTextureInfo(IntPtr iMeshLoaderLib, IntPtr iIMLTexture, MLTextureInfo structTextureInfo, byte[] dataArray, int dataSize)
        {
            // Sends a by-value copy of MLTextureInfo, the byte array and dataSize as a plain int.
            // No length check is made against dataArray here.
            iiameshloaderSetMLTextureInfo(iMeshLoaderLib, iIMLTexture, structTextureInfo, dataArray, dataSize);
        }
        #endregion IIMLTexture

        #region IIMLMaterialInfo
        /// <summary>iiameshloaderCreateMLMaterialInfo</summary>
        public IntPtr CreateMLMaterialInfo(IntPtr iMeshLoaderLib)
        {
            // Creates a material object. Properties and colours are linked to it with
            // AddMaterialPropertyInfo and AddMaterialColorInfo.
            return iiameshloaderCreateMLMaterialInfo(iMeshLoaderLib);
        }

        /// <summary>iiameshloaderReleaseMLMaterialInfo</summary>
        public void ReleaseMLMaterialInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMaterialInfo)
        {
            // Releases a material object created by CreateMLMaterialInfo. Property and colour
            // objects linked to it are not released by this wrapper.
            iiameshloaderReleaseMLMaterialInfo(iMeshLoaderLib, iIMLMaterialInfo);
        }

        /// <summary>iiameshloaderGetMLMaterialInfo</summary>
        public void GetMLMaterialInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMaterialInfo, ref MLMaterialInfo structMaterialInfo)
        {
            // Fills the caller's MLMaterialInfo by reference.
            iiameshloaderGetMLMaterialInfo(iMeshLoaderLib, iIMLMaterialInfo, ref structMaterialInfo);
        }

        /// <summary>iiameshloaderSetMLMaterialInfo</summary>
        public void SetMLMaterialInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMaterialInfo, MLMaterialInfo structMaterialInfo)
        {
            // Sends a by-value copy of MLMaterialInfo. Later managed edits need another call to
            // reach the native object.
            iiameshloaderSetMLMaterialInfo(iMeshLoaderLib, iIMLMaterialInfo, structMaterialInfo);
        }

        /// <summary>iiameshloaderAddMaterialPropertyInfo</summary>
        public void AddMaterialPropertyInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMaterialInfo, IntPtr iIMaterialProperty)
        {
            // Links a property object from CreateMaterialProperty to the material. It is read back
            // through GetMaterialPropertyInfoCount and GetMaterialPropertyInfo.
            iiameshloaderAddMaterialPropertyInfo(iMeshLoaderLib, iIMLMaterialInfo, iIMaterialProperty);
        }

        /// <summary>iiameshloaderGetMaterialPropertyInfoCount</summary>
        public int GetMaterialPropertyInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLMaterialInfo)
        {
            // Native property count of the material, returned unchanged.
            return iiameshloaderGetMaterialPropertyInfoCount(iMeshLoaderLib, iIMLMaterialInfo);
        }

        /// <summary>iiameshloaderGetMaterialPropertyInfo</summary>
        public IntPtr GetMaterialPropertyInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMaterialInfo, int iIdx)
        {
            // Returns a property pointer usable with GetMLMaterialPropertyInfo. The index is not
            // checked here.
            return iiameshloaderGetMaterialPropertyInfo(iMeshLoaderLib, iIMLMaterialInfo, iIdx);
        }

        /// <summary>iiameshloaderAddMaterialColorInfo</summary>
        public void AddMaterialColorInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMaterialInfo, IntPtr iIMaterialColor)
        {
            // Links a material-colour object from CreateMaterialColor to the material. It is read
            // back through GetMaterialColorInfoCount and GetMaterialColorInfo.
            iiameshloaderAddMaterialColorInfo(iMeshLoaderLib, iIMLMaterialInfo, iIMaterialColor);
        }

        /// <summary>iiameshloaderGetMaterialColorInfoCount</summary>
        public int GetMaterialColorInfoCount(IntPtr iMeshLoaderLib, IntPtr iIMLMaterialInfo)
        {
            // Native material-colour count, returned unchanged.
            return iiameshloaderGetMaterialColorInfoCount(iMeshLoaderLib, iIMLMaterialInfo);
        }

        /// <summary>iiameshloaderGetMaterialColorInfo</summary>
        public IntPtr GetMaterialColorInfo(IntPtr iMeshLoaderLib, IntPtr iIMLMaterialInfo, int iIdx)
        {
            // Returns a material-colour pointer usable with GetMLMaterialColorInfo. The index goes
            // through unchecked.
            return iiameshloaderGetMaterialColorInfo(iMeshLoaderLib, iIMLMaterialInfo, iIdx);
        }
        #endregion MaterialInfo

        #region IIMaterialProperty
        /// <summary>CreateMaterialProperty</summary>
        public IntPtr CreateMaterialProperty(IntPtr iMeshLoaderLib)
        {
            // Creates a material property object, filled with SetMLMaterialPropertyInfo.
            return iiameshloaderCreateMaterialProperty(iMeshLoaderLib);
        }

        /// <summary>ReleaseMaterialProperty</summary>
        public void ReleaseMaterialProperty(IntPtr iMeshLoaderLib, IntPtr iIMaterialProperty)
        {
            // Releases a property object created by CreateMaterialProperty.
            iiameshloaderReleaseMaterialProperty(iMeshLoaderLib, iIMaterialProperty);
        }

        /// <summary>GetMLMaterialPropertyInfo</summary>
        public void GetMLMaterialPropertyInfo(IntPtr iMeshLoaderLib, IntPtr iIMaterialProperty, ref MaterialPropertyInfo structMaterialPropertyInfo, byte[] data)
        {
            // Unlike the other array getters, this export takes no size argument. The native side
            // receives only the address of the data array, so the array's length is the only bound
            // the caller controls. The struct is filled by reference and the array is marked Out.
            iiameshloaderGetMLMaterialPropertyInfo(iMeshLoaderLib, iIMaterialProperty, ref structMaterialPropertyInfo, data);
        }

        /// <summary>SetMLMaterialPropertyInfo</summary>
        public void SetMLMaterialPropertyInfo(IntPtr iMeshLoaderLib, IntPtr iIMaterialProperty, MaterialPropertyInfo structMaterialPropertyInfo, byte[] data)
        {
            // Sends a by-value copy of MaterialPropertyInfo and the byte array, again with no
            // separate length argument.
            iiameshloaderSetMLMaterialPropertyInfo(iMeshLoaderLib, iIMaterialProperty, structMaterialPropertyInfo, data);
        }
        #endregion IIMaterialProperty

        #region IIMaterialColor
        /// <summary>CreateMaterialColor</summary>
        public IntPtr CreateMaterialColor(IntPtr iMeshLoaderLib)
        {
            // Creates a material-colour object, filled with SetMLMaterialColorInfo.
            return iiameshloaderCreateMaterialColor(iMeshLoaderLib);
        }

        /// <summary>ReleaseMaterialColor</summary>
        public void ReleaseMaterialColor(IntPtr iMeshLoaderLib, IntPtr iIMaterialColor)
        {
            // Releases a material-colour object created by CreateMaterialColor.
            iiameshloaderReleaseMaterialColor(iMeshLoaderLib, iIMaterialColor);
        }

        /// <summary>GetMLMaterialColorInfo</summary>
        public void GetMLMaterialColorInfo(IntPtr iMeshLoaderLib, IntPtr iIMaterialColor, MLVec3DInfo[] dataArray, ref int dataSize)
        {
            // Colour values come back as MLVec3DInfo structs rather than bytes. The array is
            // marked Out so its elements are copied back after the call, and dataSize is by
            // reference.
            iiameshloaderGetMLMaterialColorInfo(iMeshLoaderLib, iIMaterialColor, dataArray, ref dataSize);
        }

        /// <summary>SetMLMaterialColorInfo</summary>
        public void SetMLMaterialColorInfo(IntPtr iMeshLoaderLib, IntPtr iIMaterialColor, MLVec3DInfo[] dataArray, int dataSize)
        {
            // Pairs with GetMLMaterialColorInfo, using the same MLVec3DInfo element type in both
            // directions. dataSize is sent by value next to the array.
            iiameshloaderSetMLMaterialColorInfo(iMeshLoaderLib, iIMaterialColor, dataArray, dataSize);
        }
        #endregion IIMaterialColor
    }
}
