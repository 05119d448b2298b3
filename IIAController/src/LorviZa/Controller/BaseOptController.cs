/*
 * Base for controllers that queue commands and handle them on a background task. SendCommand
 * starts the task on first use and enqueues a TaskData while holding a lock on the queue. The task
 * hands the queue to the overridable ProcessCmdCallback every 10 ms, so a subclass decides how
 * many entries to dequeue and must take the same lock itself. Release, which the finalizer also
 * runs, sets a stop flag that ends the loop and turns later sends into no-ops, then empties the
 * queue.
 */
using LorviZa.Log;
using System.Collections.Generic;
using System.Dynamic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;

namespace LorviZa.Controller
{
  /// <summary>
  /// 实现了task队列
  /// 继承此类的Controller需实现virtual ProcessCmdCallback 方法，
  /// </summary>
  public class BaseOptController
  {
    public class TaskData
    {
      public string controlType { get; set; }

      public string commondType { get; set; }

      public uint commondCode { get; set; }

      public object command { get; set; }
    }

    private string _objectId = "";

    private Queue<TaskData> _cmdQueue = new Queue<TaskData>();

    private bool _stopProcessCmdTask = false;

    private Task _processCmdTask;

    protected BaseOptController()
    {

    }

    ~BaseOptController()
    {
      Release();
    }

    public string Objectid { get => _objectId; set => _objectId = value; }

    private void ProcessCmdMain()
    {
      while (_stopProcessCmdTask == false)
      {
        ProcessCmdCallback(_cmdQueue);
        Thread.Sleep(10);
      }
    }

    protected virtual void ProcessCmdCallback(Queue<TaskData> cmdQueue)
    {

    }

    /// <summary>
    /// 发送命令，将自定义的命令结构体放到队列中
    /// </summary>
    /// <param name="taskData">命令结构体</param>
    /// <param name="type">添加进队列的方式，为1时清空队列后再添加，为2时会先检测相同命令并删除它，其他值直接添加</param>
    protected void SendCommand(TaskData taskData, int type)
    {
      // Once Release has run, commands are dropped and the worker is never restarted.
      if (_stopProcessCmdTask)
      {
        return;
      }
      if (_processCmdTask == null)
      {
        StartTaskQueue();
      }

      // ClearQueue takes this same lock again from inside it, which Monitor allows on the same
      // thread.
      lock (_cmdQueue)
      {
        if (type == 1)
        {
          ClearQueue();
        }
        else if (type == 2)
        {
          // Drops queued entries that match the new command's controlType, commondType and
          // commondCode, and keeps everything else in its order. For example, with queue
          // (A,B,1),(A,B,2),(A,C,1), sending (A,B,1) in mode 2 leaves (A,B,2),(A,C,1),(A,B,1).
          Queue<TaskData> collectCmdQueue = new Queue<TaskData>();

          foreach (TaskData cmd in _cmdQueue)
          {
            if ((cmd.controlType.Equals(taskData.controlType)) && (cmd.commondType.Equals(taskData.commondType)))
            {
              if (taskData.commondCode != cmd.commondCode)
              {
                collectCmdQueue.Enqueue(cmd);
              }
              continue;
            }
            collectCmdQueue.Enqueue(cmd);
          }
          ClearQueue();

          while (collectCmdQueue.Count > 0)
          {
            _cmdQueue.Enqueue(collectCmdQueue.Dequeue());
          }

        }
        // In every mode the new command ends up last in the queue.
        _cmdQueue.Enqueue(taskData);

      }
    }

    /// <summary>
    /// 开启线程，线程体执行SendCommand发送的命令
    /// </summary>
    public void StartTaskQueue()
    {
      if (_processCmdTask != null)
      {
        return;
      }
      _processCmdTask = Task.Run(() =>
      {
        ProcessCmdMain();
      });


    }

    /// <summary>
    /// 清空命令队列
    /// </summary>
    public void ClearQueue()
    {
      lock (_cmdQueue)
      {
        _cmdQueue.Clear();
      }
    }

    public virtual void Release()
    {
      _stopProcessCmdTask = true;
      lock (_cmdQueue)
      {
        _cmdQueue.Clear();
      }
    }
  }
}
