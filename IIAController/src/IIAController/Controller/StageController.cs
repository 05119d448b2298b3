/*
 * Controller whose command callback locks the given queue and removes at most one pending command
 * per call, discarding it without acting on it.
 */
using System.Collections.Generic;
using LorviZa.Controller;

namespace IIAController.Controller
{
  public class StageController : BaseController
  {
    private object _currentData;
    private object _viewProperty;

    public StageController()
    {
    }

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
