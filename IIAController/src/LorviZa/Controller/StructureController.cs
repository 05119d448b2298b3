/*
 * A controller whose queue handler removes at most one pending command per callback, under a lock
 * on the queue, and does nothing further with that command.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Windows;

using LorviZa.Service;
using LorviZa.Model;

namespace LorviZa.Controller
{
    public class StructureController : BaseController
    {
        private object _currentData;
        private object _viewProperty;

        public StructureController()
            : base()
        {
        }

        protected override void ProcessCmdCallback(Queue<object> cmdQueue)
        {
            lock (cmdQueue)
            {
                // An empty queue makes the callback a no-op.
                if (0 < cmdQueue.Count)
                {
                    cmdQueue.Dequeue();
                }
            }
        }
    }
}
