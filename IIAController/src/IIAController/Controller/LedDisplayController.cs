/*
 * Drives a virtual LED display through LedDisplayVirtualControlService. SetupVirtualDevice creates
 * iiAVirtual, and every later call passes that object to the service, so SetupVirtualDevice must
 * run first. A test pattern can be set from a value set, from a plain name (with OFF mapped to
 * Black), or by matching a name against a cached pattern list. Whether the device name is shown is
 * tracked in isShowVirtualDeviceName, so RefreshName can redraw it. Release runs the base release
 * first and then frees the virtual device.
 */
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Collections.Generic;

namespace IIAController.Controller
{
    public class LedDisplayController : LorviZa.Controller.BaseController
    {

        string _ledDisplayId;
        public string LedDisplayId
        {
            get { return this._ledDisplayId; }
            set { this._ledDisplayId = value; }
        }
        public List<string> testPatternList = new List<string>();
        /// <summary>
        /// Cache of the service's pattern list, filled by SetTestPatternByName when it is null or
        /// empty.
        /// </summary>
        public List<IIAPjCmdValueSet> _testPatternList;
        private LedDisplayVirtualControlService _virtualService = new LedDisplayVirtualControlService();

        public IIALedDisplayVirtual iiAVirtual;

        /// <summary>
        /// True after ShowName with a nonzero mode and false after mode 0; RefreshName reads it.
        /// </summary>
        public bool isShowVirtualDeviceName = false;

        public LedDisplayController()
        { }

        public void SetupVirtualDevice(string modelName, IntPtr texureSender)
        {

            iiAVirtual = _virtualService.SetupDevice(modelName, texureSender);
        }

        public void ShowName(int mode, string deviceName, int bgColor)
        {
            _virtualService.ShowName(iiAVirtual, mode, deviceName, bgColor);
        }

        public void SetTestPattern(IIAPjCmdValueSet valueSet)
        {
            _virtualService.SetTestPattern(iiAVirtual, valueSet, false);
        }

        public void SetTestPattern(string valueName)
        {
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
            valueSet.valueName = valueName;
            // The name OFF is sent as the Black pattern; testPatternList is replaced by a one-item
            // list holding the name actually sent.
            if (valueName == "OFF")
            {
                valueSet.valueName = "Black";
            }
            testPatternList = new List<string>();
            testPatternList.Add(valueSet.valueName);
            _virtualService.SetTestPattern(iiAVirtual, valueSet, false);
            // Clears the flag, so RefreshName does not redraw the name after this pattern is set.
            isShowVirtualDeviceName = false;
        }

        public void SetTestPatternByName(string patternName)
        {
            // Fetches the list only when the cache is null or empty, so an empty result is fetched
            // again on the next call.
            if (_testPatternList == null || _testPatternList.Count <= 0)
            {
                _testPatternList = _virtualService.GetTestPatternList(iiAVirtual);
            }
            // Applies the first exact, case-sensitive name match; if nothing matches, no pattern
            // is set.
            for (int i = 0; i < _testPatternList.Count; i++)
            {
                var item = _testPatternList[i];
                if (patternName == item.valueName)
                {
                    _virtualService.SetTestPattern(iiAVirtual, item, false);
                    break;
                }
            }
        }

        public int ImportObjFile(string filePath)
        {
            return _virtualService.ImportObjFile(iiAVirtual, filePath);
        }
        public int RefreshName()
        {
            int ret = 0;
            // Redraws in mode 1 only while the name is shown; the method always returns 0.
            if (isShowVirtualDeviceName)
                ShowName(1);
            return ret;
        }
        public int ShowName(int mode)
        {
            // The name shown is the ObjName of the master-data object for this controller's
            // Objectid, and the background colour is passed as 0.
            LedDisplayObject ledDisplay = (MasterDataManager.Default.GetObject(Objectid) as LedDisplayObject);
            int ret = _virtualService.ShowName(iiAVirtual, mode, ledDisplay.ObjName, 0);
            if (mode != 0)
            {
                isShowVirtualDeviceName = true;
            }
            else
            {
                isShowVirtualDeviceName = false;
            }
            return ret;
        }

        public int StartRendering()
        {
            // Returns 1 when there is no service; otherwise it returns the service's result.
            if (_virtualService != null)
                return _virtualService.StartRendering(iiAVirtual);
            return 1;
        }
        public int StopRendering()
        {
            if (_virtualService != null)
                return _virtualService.StopRendering(iiAVirtual);
            return 1;
        }

        public IntPtr GetRender()
        {
            return iiAVirtual.ImageRender;
        }
        public override void Release()
        {
            // Base cleanup runs before the virtual device is released.
            base.Release();
            _virtualService.ReleasePjDevice(iiAVirtual);
        }
    }
}
