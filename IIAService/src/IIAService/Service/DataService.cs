/*
 * Wraps the data converter library: the constructor initializes it, creates an MPCDI converter and
 * initializes that converter, keeping both handles for VssProjectToMpcdi. That method converts a
 * project directory into MPCDI output and returns the native pointer unchanged. Dispose finishes
 * the library and clears both handles, so later conversions throw.
 */
using LorviZa.Service;
using System;

namespace IIAService.Service
{
    public class DataService : IDisposable
    {
        IIADataConverterNative _dataConNative;

        private IntPtr _dataConHandle;
        private IntPtr _phMpcdiConverter;

        public DataService()
        {
            _dataConNative = new IIADataConverterNative();
            _dataConHandle = _dataConNative.InitLibrary();
            _phMpcdiConverter = _dataConNative.CreateMpcdiConverter(_dataConHandle);

            _dataConNative.MpcdiConverterInitialize(_dataConHandle, _phMpcdiConverter);
        }

        public void Dispose()
        {
            // 環境の開放
            _dataConNative.FinishLibrary(_dataConHandle);

            _dataConHandle = IntPtr.Zero;
            _phMpcdiConverter = IntPtr.Zero;
            _dataConNative = null;
        }

        public IntPtr VssProjectToMpcdi(string vssProjectDir, string mpcdiFilesDir)
        {
            return _dataConNative.VssProjectToMpcdi(_dataConHandle, _phMpcdiConverter, vssProjectDir, mpcdiFilesDir);
        }
    }
}
