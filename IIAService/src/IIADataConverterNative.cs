/*
 * Forwards managed calls to exported functions of the native data-converter library through
 * P/Invoke, each public method mapping one-to-one onto one import. The class keeps no state: every
 * call after InitLibrary takes a library handle, and the converter calls also take a converter
 * handle. Both are plain IntPtr values that the caller holds and passes back in, and each native
 * IntPtr result is returned without being interpreted. One call hands the native side a source
 * project directory and a target directory path.
 */
using System;
using System.Runtime.InteropServices;
using LorviZa.Model;

namespace LorviZa.Service
{
    public class IIADataConverterNative
    {
        /// <summary>
        /// Every import uses the Cdecl convention and names its export explicitly, so the C# method
        /// name need not match it. The DLL is located by name and bound on the first call, where a
        /// missing file raises DllNotFoundException and a missing export raises
        /// EntryPointNotFoundException.
        /// </summary>
        [DllImport(@"IIADataConverter.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiaDataConverter_InitLibrary")]
        private static extern IntPtr iiaDataConverter_InitLibrary();

        [DllImport(@"IIADataConverter.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiaDataConverter_FinishLibrary")]
        private static extern IntPtr iiaDataConverter_FinishLibrary(IntPtr phDataConverterLib);

        [DllImport(@"IIADataConverter.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiaDataConverter_CreateMpcdiConverter")]
        private static extern IntPtr iiaDataConverter_CreateMpcdiConverter(IntPtr phDataConverterLib);

        [DllImport(@"IIADataConverter.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiaMpcdiConverter_Initialize")]
        private static extern IntPtr iiaMpcdiConverter_Initialize(IntPtr phDataConverterLib,IntPtr phMpcdiConverter);

        [DllImport(@"IIADataConverter.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiaMpcdiConverter_Finalize")]
        private static extern IntPtr iiaMpcdiConverter_Finalize(IntPtr phDataConverterLib, IntPtr phMpcdiConverter);

        /// <summary>
        /// No CharSet is given, so both path strings are marshalled with the default character set
        /// as null-terminated copies that last only for the call.
        /// </summary>
        [DllImport(@"IIADataConverter.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = @"iiaMpcdiConverter_VssProject2Mpcdi")]
        private static extern IntPtr iiaMpcdiConverter_VssProject2Mpcdi(IntPtr phDataConverterLib, IntPtr phMpcdiConverter,string vssProjectDir,string mpcdiFilesDi);

        public IntPtr InitLibrary()
        {
            return iiaDataConverter_InitLibrary();
        }

        public IntPtr FinishLibrary(IntPtr phDataConverterLib)
        {
            return iiaDataConverter_FinishLibrary(phDataConverterLib);
        }

        public IntPtr CreateMpcdiConverter(IntPtr phDataConverterLib)
        {
            return iiaDataConverter_CreateMpcdiConverter(phDataConverterLib);
        }

        public IntPtr MpcdiConverterInitialize(IntPtr phDataConverterLib, IntPtr phMpcdiConverter)
        {
            return iiaMpcdiConverter_Initialize(phDataConverterLib, phMpcdiConverter);
        }

        public IntPtr MpcdiConverterFinalize(IntPtr phDataConverterLib, IntPtr phMpcdiConverter)
        {
            return iiaMpcdiConverter_Finalize(phDataConverterLib, phMpcdiConverter);
        }

        /// <summary>
        /// Neither handle is compared with IntPtr.Zero before it reaches native code, and the
        /// native result is handed back as-is.
        /// </summary>
        public IntPtr VssProjectToMpcdi(IntPtr phDataConverterLib, IntPtr phMpcdiConverter,string vssProjectDir, string mpcdiFilesDir)
        {
            return iiaMpcdiConverter_VssProject2Mpcdi(phDataConverterLib, phMpcdiConverter, vssProjectDir, mpcdiFilesDir);
        }
    }
}
