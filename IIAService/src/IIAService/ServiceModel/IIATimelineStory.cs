/*
 * Wraps a native story. Clear and FixTimelineItem repeat the setup TimelineService performs at
 * creation, AddAVLayerItem attaches an AV item by its pointer, and Dispose deletes the native
 * story when a wrapper is present. AddAVLayerItem throws on a null item because it reads that
 * item's pointer first.
 */
using IIAService.Native;
using IIAService.Service;
using LorviZa.Service;
using System;

namespace IIAService.ServiceModel
{
    public class IIATimelineStory : IIATimelineBase
    {
        public IIATimelineStory(IIATimelineNative iIATimelineNative, IntPtr cIntPtr)
            : base(iIATimelineNative, cIntPtr) { }

        public void Dispose()
        {
            if (this.TimelineNative != null)
            {
                this.TimelineNative.TimelineDeleteStory(this.CIntPtr);
            }
        }

        public void Clear()
        {
            this.TimelineNative.TimelineStoryClear(this.CIntPtr);
        }

        public void FixTimelineItem()
        {
            this.TimelineNative.TimelineStoryFixTimelineItem(this.CIntPtr);
        }

        public void AddAVLayerItem(IIATimelineAVItem iIAAVTimelineItem)
        {
            this.TimelineNative.TimelineStoryAddAVLayerItem(this.CIntPtr, iIAAVTimelineItem.CIntPtr);
        }
    }
}
