/*
 * Turns a three-level schedule into native objects and starts a content manager with it. The
 * levels are days, the play entries of each day, and the content entries of each play entry.
 * CreateCmsManager creates and configures the manager, builds the schedule from the innermost
 * level outward, starts the manager with it, and returns the manager. GetStatusCmsManager reads
 * the manager's status, and ReleaseCmsManager stops and frees it. One library handle, set up in
 * the constructor and finished in Dispose, is shared by every call.
 */
using System;
using LorviZa.Model;

namespace LorviZa.Service
{
    /// <summary>
    /// Builds a content schedule in native form and starts a content manager with it.
    /// </summary>
    public class ContentCreateService
    {
        private IIAContentNative _contentNative;
        private IntPtr _contentHandle;

        public ContentCreateService()
        {
            _contentNative = new IIAContentNative();
            _contentHandle = _contentNative.InitLibrary();
        }

        /// <summary>
        /// Managers returned by CreateCmsManager are not stopped or released here. That happens
        /// only in ReleaseCmsManager.
        /// </summary>
        public void Dispose()
        {
            _contentNative.FinishLibrary(_contentHandle);
            _contentNative = null;
        }

        public IIACmsManager CreateCmsManager(IIACmsMiddleSchedule middleSchedule, CmsManagerConfig managerConfig)
        {
            IIACmsManager iiaCmsManager = new IIACmsManager();

            // The manager is configured with SetParams before the schedule is built and before
            // Start is called.
            iiaCmsManager.ICmsManager = _contentNative.CreateCmsManeger(_contentHandle);
            _contentNative.SetParams(_contentHandle, iiaCmsManager.ICmsManager, managerConfig);

            // The schedule is assembled innermost first: content entries go into a play info, play
            // infos into a day info, and day infos into this schedule.
            IntPtr iCmsMiddleSchedule = _contentNative.CreateCmsMiddleSchedule(_contentHandle);

            // repeat..daycnt
            foreach(var middleDayInfo in middleSchedule.MiddleDayInfoList)
            {
                IntPtr iCmsMiddleDayInfo = _contentNative.CreateCmsMiddleDayInfo(_contentHandle);
                _contentNative.SetDayInfo(_contentHandle, iCmsMiddleDayInfo, middleDayInfo.MiddleDayInfo);

                // repeat..sirtcnt
                foreach (var middlePlayInfo in middleDayInfo.MiddlePlayInfoList)
                {
                    IntPtr iCmsMiddlePlayInfo = _contentNative.CreateCmsMiddlePlayInfo(_contentHandle);
                    _contentNative.SetPlayInfo(_contentHandle, iCmsMiddlePlayInfo, middlePlayInfo.MiddlePlayInfo);

                    // repeat..mdlcnt
                    foreach(var middleContentInfo in middlePlayInfo.MiddleContentInfoList)
                    {
                        // Each content entry is passed as it is; no native object is created for
                        // it.
                        _contentNative.AddContentInfo(_contentHandle, iCmsMiddlePlayInfo, middleContentInfo);
                    }

                    // The play info already holds all of its content entries when it is added to
                    // the day.
                    _contentNative.AddPlayInfo(_contentHandle, iCmsMiddleDayInfo, iCmsMiddlePlayInfo);
                    // The play info is released right after being added; the day info is handled
                    // the same way below.
                    _contentNative.ReleaseCmsMiddlePlayInfo(_contentHandle, iCmsMiddlePlayInfo);
                }

                _contentNative.AddDayInfo(_contentHandle, iCmsMiddleSchedule, iCmsMiddleDayInfo);
                _contentNative.ReleaseCmsMiddleDayInfo(_contentHandle, iCmsMiddleDayInfo);
            }

            // Start receives the finished schedule, and the local schedule handle is released
            // afterwards.
            _contentNative.Start(_contentHandle, iiaCmsManager.ICmsManager, iCmsMiddleSchedule);
            _contentNative.ReleaseCmsMiddleSchedule(_contentHandle, iCmsMiddleSchedule);

            // The returned object holds the only reference to the native manager. It must be
            // passed to ReleaseCmsManager to stop and free the manager.
            return iiaCmsManager;
        }

        /// <summary>
        /// Returns the native status code unchanged; no meaning is assigned to it here.
        /// </summary>
        public Int32 GetStatusCmsManager(IIACmsManager iiaCmsManager)
        {
            return _contentNative.GetStatus(_contentHandle, iiaCmsManager.ICmsManager);
        }

        public void ReleaseCmsManager(IIACmsManager iiaCmsManager)
        {
            // The manager is stopped before it is released, and its handle is zeroed.
            _contentNative.Stop(_contentHandle, iiaCmsManager.ICmsManager);
            _contentNative.ReleaseCmsManager(_contentHandle, iiaCmsManager.ICmsManager);
            iiaCmsManager.ICmsManager = IntPtr.Zero;
        }
    }
}
