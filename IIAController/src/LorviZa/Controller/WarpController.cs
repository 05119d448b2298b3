/*
 * Sends red, green and blue projector warp grids through a command queue. OnSendWarp packs its
 * arguments into a WarpSendCommand and passes it to SendCommand. ProcessCmdCallback later takes
 * only the newest queued command and drops the older ones. It copies that command's grids into an
 * IIAWarpData and writes them to the device set by SetIIAPjDevice. RAM storage uses the RAM write
 * and every other storage type uses the memory write, and the optional callback runs after the
 * write returns.
 */
using System.Collections.Generic;
using System.Linq;
using System;

using LorviZa.Service;

namespace LorviZa.Controller
{
    public class WarpController : BaseController
    {
        private PjDeviceControlService _pjService = new PjDeviceControlService();
        private IIAPjDevice _pjDevice = null;
        private object _currentData;

        public WarpController()
        { 
        }

        /// <summary>
        /// SendWarpData passes this device to every write, and the field stays null until this is
        /// called.
        /// </summary>
        public void SetIIAPjDevice(IIAPjDevice pjDevice)
        {
            this._pjDevice = pjDevice;
        }

        /// <summary>
        /// Holds the arguments of one OnSendWarp call until the queue callback handles it.
        /// </summary>
        public class WarpSendCommand
        {
            public PjStorageType   storageType;
            public int             horCount;
            public int             verCount;
            public RmiaPosition2D[,] warpDataR;
            public RmiaPosition2D[,] warpDataG;
            public RmiaPosition2D[,] warpDataB;
            public Action          callback;
       }

        public void OnSendWarp(PjStorageType storageType, int horCount, int verCount, 
                               RmiaPosition2D[,] warpDataR, RmiaPosition2D[,] warpDataG, RmiaPosition2D[,] warpDataB, Action callback = null)
        {
            WarpSendCommand command = new WarpSendCommand();
            command.storageType  = storageType;
            command.horCount     = horCount;
            command.verCount     = verCount;
            command.warpDataR    = warpDataR;
            command.warpDataG    = warpDataG;
            command.warpDataB    = warpDataB;
            command.callback     = callback;

            SendCommand(command);
            return;
        }

        protected override void ProcessCmdCallback(Queue<object> cmdQueue)
        {
            object cmd = null;
            lock (cmdQueue)
            {
                if( 0< cmdQueue.Count )
                {
                    // Taking the last command and clearing the queue inside one lock means that if
                    // three sends queue up before the callback runs, only the third is written.
                    cmd = cmdQueue.Last();
                    cmdQueue.Clear();
                }
            }

            // An empty queue or a queued object of another type leaves this null, so nothing is
            // sent.
            WarpSendCommand warpSendCommand = cmd as WarpSendCommand;
            if ( null != warpSendCommand )
            {
                IIAWarpData iiaWarpdata = new IIAWarpData();
                iiaWarpdata.GridSizeHor = warpSendCommand.horCount;
                iiaWarpdata.GridSizeVer = warpSendCommand.verCount;
                // The outer index runs over verCount and the inner over horCount, so each source
                // grid must be at least verCount by horCount.
                for (int i = 0; i < warpSendCommand.verCount; i++)
                {
                    for (int j = 0; j < warpSendCommand.horCount; j++)
                    {
                        iiaWarpdata.WarpDataR[i, j] = warpSendCommand.warpDataR[i, j];
                        iiaWarpdata.WarpDataG[i, j] = warpSendCommand.warpDataG[i, j];
                        iiaWarpdata.WarpDataB[i, j] = warpSendCommand.warpDataB[i, j];
                    }
                }

                SendWarpData(warpSendCommand.storageType, iiaWarpdata);

                if ( null != warpSendCommand.callback )
                {
                    warpSendCommand.callback();
                }
            }
        }

        public void SendWarpData(PjStorageType storageType, IIAWarpData iiaWarpData)
        {
            if (PjStorageType.PjStorage_RAM == storageType)
            {
                _pjService.WriteWarpDataRAM(this._pjDevice, storageType, iiaWarpData);
            }
            else
            {
                _pjService.WriteWarpDataMem(this._pjDevice, storageType, iiaWarpData);
            }

            this._currentData = null;
        }
    }
}
