/*
 * Wraps one native blend-gamma calculator from BlendGammaCalculator.dll, reached through the
 * handle in _pCalculator. OverlapDetectorSettings creates that handle from FilePath, so set
 * FilePath and call it before the other methods. The gamma setters and LoadGammaValuesFromJson
 * pass the handle and their arguments straight to the native entry points and return the native
 * int result unchanged. BlendGammaReleaseInstance frees the native instance and clears the handle,
 * so a new one can then be created.
 */
using System.Runtime.InteropServices;
using LorviZa.Controller;
using LorviZa.Service;
using System;

namespace IIAController.Controller
{
    public class BlendGammaCalculatorContoller : BaseController
    {
        string _filePath;
        /// <summary>
        /// IntPtr.Zero means no native instance is held; OverlapDetectorSettings sets it and
        /// BlendGammaReleaseInstance clears it.
        /// </summary>
        IntPtr _pCalculator;

        /// <summary>
        /// The path is marshalled as a UTF-16 wide string; a zero return is treated as creation
        /// failure.
        /// </summary>
        [DllImport("BlendGammaCalculator.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = "CreateBlendGammaCalculator")]
        static extern IntPtr CreateBlendGammaCalculator([MarshalAs(UnmanagedType.LPWStr)] string filePath);

        [DllImport("BlendGammaCalculator.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "BlendGammaAll")]
        static extern int BlendGammaAll(IntPtr handle, double gamma);

        [DllImport("BlendGammaCalculator.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "BlendGammaAt")]
        static extern int BlendGammaAt(IntPtr handle, int areaID, int pjID, double gamma);

        [DllImport("BlendGammaCalculator.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "BlendGammaArea")]
        static extern int BlendGammaArea(IntPtr handle, int areaID, double gamma);

        [DllImport("BlendGammaCalculator.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ReleaseBlendGammaCalculator")]
        static extern int ReleaseBlendGammaCalculator(IntPtr handle);

        [DllImport("BlendGammaCalculator.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LoadGammaValuesFromJson")]
        static extern int LoadGammaValuesFromJson(IntPtr handle);
        public string FilePath { get => _filePath; set => _filePath = value; }

        public int BlendGammAllSettings(double gamma)
        {
            return BlendGammaAll(_pCalculator,gamma);
        }
        public int OverlapDetectorSettings()
        {
            // Returns -1 while an instance already exists rather than creating a second one and
            // losing the first handle.
            if (_pCalculator != IntPtr.Zero)
            {
                return -1;
            }
            // Reads FilePath at this moment, so a path set later has no effect until the instance
            // is released and recreated.
            _pCalculator = CreateBlendGammaCalculator(_filePath);
            if (_pCalculator == IntPtr.Zero)
            {
                return -1;
            }
            return 0;
        }

        public int BlendGammaAtSettings(int AreaID, int PjID, double gamma)
        {
            return BlendGammaAt(_pCalculator, AreaID, PjID, gamma);
        }
        public int BlendGammaAreaSettings(int AreaID, double gamma)
        {
            return BlendGammaArea(_pCalculator, AreaID, gamma);
        }
        public int BlendGammaReleaseInstance()
        {
            int result= ReleaseBlendGammaCalculator(_pCalculator);
            // The handle is cleared whatever the native result is, so a later
            // OverlapDetectorSettings call can always create a new instance.
            _pCalculator = IntPtr.Zero;
            return result;
        }
        /// <summary>
        /// This public method overloads the extern of the same name; the parameter count selects
        /// which one runs.
        /// </summary>
        public int LoadGammaValuesFromJson()
        {
            return LoadGammaValuesFromJson(_pCalculator);
        }
    }
}
