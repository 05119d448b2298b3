/*
 * Wraps a native AV timeline item pointer for adding to a story; Dispose does nothing, so no
 * native call happens here.
 */
using IIAService.Native;
using IIAService.Service;
using LorviZa.Service;
using System;

namespace IIAService.ServiceModel
{
    public class IIATimelineAVItem : IIATimelineBase
    {
        public IIATimelineAVItem(IIATimelineNative iIATimelineNative, IntPtr cIntPtr) :
            base(iIATimelineNative, cIntPtr)
        {

        }

        public void Dispose()
        {
            
        }
    }
}
