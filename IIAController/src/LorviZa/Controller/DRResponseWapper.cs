/*
 * Pairs a callback that takes a DRResponse with the local time at which the pair was created; the
 * constructor leaves the status and the response at their default values.
 */
using LorviZa.Model;
using LorviZa.Service;
using IIAController.Controller;
using System;
using System.Collections.Concurrent;
using System.Windows;

namespace LorviZa.Controller
{
    public class DRResponseWapper
    {
        public Action<DRResponse> CallBack;
        public DateTime Time;
        public DRResponseStatus DRResponseStatus;
        public DRResponse DRResponse;

        public DRResponseWapper(Action<DRResponse> drCallBack)
        {
            this.CallBack = drCallBack;
            // DateTime.Now is local time, so any age or timeout computed from Time must also use
            // local time.
            this.Time = DateTime.Now;

        }
    }
}
