/*
 * Commands are queued and drained on a background task, with static helpers for IPv4 conversion
 * and for finding an output's parent FMP controller and index. SendCommand starts the loop on
 * first use and enqueues under a lock on the queue; the loop hands that queue to the overridable
 * ProcessCmdCallback about every 10 ms until Release sets the stop flag. Enqueue, clear and count
 * all lock the queue object, so a subclass dequeuing in its callback should take that lock too.
 */
namespace LorviZa.Controller
{

    using IIAController.Controller;
    using LorviZa.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;


    public class BaseController
    {
        private string _objectId;
        /// <summary>
        /// Once set, SendCommand drops new commands and the loop exits after its current pass;
        /// nothing resets it.
        /// </summary>
        private bool _stopProcessCmdTask;
        private Task _processCmdTask;
        private Queue<object> _cmdQueue = new Queue<object>();

        protected BaseController()
        {
        }

        ~BaseController()
        {
            this.Release();
        }

        public string Objectid
        {
            get
            {
                return this._objectId;
            }
            set
            {
                this._objectId = value;
            }
        }

        private void ProcessCmdMain()
        {
            while (!this._stopProcessCmdTask)
            {
                // The live queue is passed, not a copy, so the callback chooses how many commands
                // to take per pass.
                this.ProcessCmdCallback(this._cmdQueue);
                Thread.Sleep(10);
            }
        }

        protected virtual void ProcessCmdCallback(Queue<object> cmdQueue)
        {
        }

        protected void SendCommand(object command)
        {
            if (!this._stopProcessCmdTask)
            {
                if (this._processCmdTask == null)
                {
                    this.StartTaskQueue();
                }
                lock (this._cmdQueue)
                {
                    this._cmdQueue.Enqueue(command);
                }
            }
        }

        public void StartTaskQueue()
        {
            if (this._processCmdTask == null)
            {
                this._processCmdTask = Task.Run(delegate {
                    this.ProcessCmdMain();
                });
            }
        }

        public void ClearQueue()
        {
            lock (this._cmdQueue)
            {
                this._cmdQueue.Clear();
            }
        }

        public int GetQueueCount()
        {
            lock (this._cmdQueue)
            {
                return this._cmdQueue.Count<object>();
            }
        }

        public virtual void Release()
        {
            // The flag is set before clearing so queued commands are dropped and the loop ends
            // rather than running again.
            this._stopProcessCmdTask = true;
            lock (this._cmdQueue)
            {
                this._cmdQueue.Clear();
            }
            // Released once: a controller released when its object is deleted is not released
            // again by the finalizer, after its services are gone.
            GC.SuppressFinalize(this);
        }

        public static uint IpStringToUint(string ipString)
        {
            byte[] addressBytes = IPAddress.Parse(ipString).GetAddressBytes();    
            return (uint)((((addressBytes[0] << 0x18) + (addressBytes[1] << 0x10)) + (addressBytes[2] << 8)) + addressBytes[3]);
        }

        public static string IpUintToString(uint ipUint)
        {
            // On a little-endian machine bytes[3] holds the high byte, so reversing restores
            // dotted order and inverts IpStringToUint.
            byte[] bytes = BitConverter.GetBytes(ipUint);
            return new IPAddress(new byte[] { bytes[3], bytes[2], bytes[1], bytes[0] }).ToString();
        }

        public static FmpController GetFmpControllerByOutput(string outputObjectId)
        {
            // If the output or its parent is not found, a new FmpController is returned instead of
            // null.
            FmpController controller = new FmpController();
            FmpOutput fmpOutput = MasterDataManager.Default.GetObject(outputObjectId) as FmpOutput;
            if (fmpOutput != null)
            {
                FmpObject fmpObject = MasterDataManager.Default.GetObject(fmpOutput.ParentId) as FmpObject;
                if (fmpObject != null)
                {
                    controller = (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmpObject.ObjId);
                }
            }
            return controller;
        }

        public static int GetFmpOutputIndex(string outputObjectId)
        {
            int outputIndex = -1;
            FmpOutput fmpOutput = MasterDataManager.Default.GetObject(outputObjectId) as FmpOutput;
            if (fmpOutput != null)
            {
                FmpObject fmpObject = MasterDataManager.Default.GetObject(fmpOutput.ParentId) as FmpObject;
                if (fmpObject != null)
                {
                    // Only the first OutputNum entries are searched; -1 means the output, its
                    // parent or a match was not found.
                    for (int i = 0; i < fmpObject.OutputNum; i++)
                    {
                        if (fmpObject.FmpOutputs[i] == outputObjectId) {
                            outputIndex = i;
                            break;
                        }
                    }
                }
            }
            return outputIndex;
        }
    }
}
