/*
 * Handles the marker group controller's internal command queue. Each callback locks the queue
 * itself, takes off no more than one command and drops it unprocessed. A call made while the queue
 * is empty leaves it unchanged.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Collections.Generic;

namespace LorviZa.Controller
{
    public class MarkerGroupController : BaseController
    {
        private Object _currentData;
        private Object _viewProperty;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MarkerGroupController()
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
