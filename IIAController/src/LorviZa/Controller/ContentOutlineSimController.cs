/*
 * A BaseController subclass whose command callback takes the queue's lock and removes at most one
 * pending command per call, without acting on it.
 */
using System.Windows;
using GarvoLio;
using LorviZa.Service;
using LorviZa.Model;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace LorviZa.Controller
{
    public class ContentOutlineSimController : BaseController
    {
        private object _currentData;
        private object _viewProperty;

        public ContentOutlineSimController() : base()
        {
        }

        /// <summary>
        /// The lock is taken on the queue instance itself, so any code that enqueues must lock that
        /// same object for the count check and the dequeue to stay consistent.
        /// </summary>
        protected override void ProcessCmdCallback(Queue<object> cmdQueue)
        {
            lock (cmdQueue)
            {
                if (cmdQueue.Count > 0)
                {
                    cmdQueue.Dequeue();
                }
            }
        }
    }
}
