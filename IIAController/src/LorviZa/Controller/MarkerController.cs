/*
 * Handles this controller's internal command queue. Each callback takes a lock on the queue
 * object, removes at most one command and discards it without acting on it. When the queue is
 * already empty the call does nothing.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Collections.Generic;

namespace LorviZa.Controller
{
    public class MarkerController : BaseController
    {

        private Object _currentData;

        private Object _viewProperty;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MarkerController()
        {
        }

        /// <summary>
        /// 内部処理用コマンドリストを処理
        /// </summary>
        /// <param name="cmdQueue"></param>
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
