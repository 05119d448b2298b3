/*
 * Handles this controller's internal command queue. Each callback locks the queue object itself,
 * removes at most one command and drops it without acting on it. A call on an empty queue changes
 * nothing.
 */
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Collections.Generic;

namespace LorviZa.Controller
{
    public class ContentOutlineController : BaseController
    {
        private Object _currentData;
        private Object _viewProperty;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContentOutlineController()
        {
        }

        /// <summary>
        /// 内部処理用コマンドリストを処理
        /// </summary>
        /// <param name="cmdQueue"></param>
        protected override void ProcessCmdCallback(Queue<object> cmdQueue)
        {
            lock(cmdQueue)
            {
                if (cmdQueue.Count > 0)
                {
                    cmdQueue.Dequeue();
                }
            }
        }
    }
}
