/*
 * Drains commands without acting on them: each callback takes the queue's lock and dequeues at
 * most one item, which it discards, and does nothing when the queue is empty.
 */
using LorviZa.Controller;
using System.Collections.Generic;

namespace IIAController.Controller
{
    public class CollectController : BaseController
    {
        object _currentData;
        object _viewProperty;

        protected override void ProcessCmdCallback(Queue<object> cmdQueue)
        {
            lock (cmdQueue)
            {
                if (cmdQueue.Count > 0)
                    cmdQueue.Dequeue();
            }
        }
    }

}
