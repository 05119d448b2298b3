/*
 * Clears the marker on FMP outputs from the master data's output list, either on the output whose
 * id matches or on every other output. Both methods resolve each output's controller and index
 * through the base page's helpers and call SetMarker with false only when that index is zero or
 * more.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Input;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Controller;
using IIAController.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using System.Threading.Tasks;

namespace LorviZa.ViewModels.FMP
{
    public class FmpBlendingViewModel : BasePageViewModel
    {
        private int _fmpBlendingTabIdx;
        public int FmpBlendingTabIdx { get => _fmpBlendingTabIdx; set => _fmpBlendingTabIdx = value; }

        /// <summary>
        /// Runs on the caller's thread. If several outputs share the id, each one is cleared. A
        /// null objID throws at the Equals call, even when the list is empty.
        /// </summary>
        public void ClearCurrentMarker(string objID)
        {
            foreach(var item in MasterDataManager.Default.FmpOutputList) 
            {
                if(objID.Equals(item.ObjId))
                {
                    int index = 0;
                    FmpController controller = new FmpController();

                    controller = GetFmpControllerByOutput(item.ObjId);
                    index = GetFmpOutputIndex(item.ObjId);

                    // A negative index means no position was found, so no marker is changed.
                    if (index >= 0)
                    {
                        controller.SetMarker(index, false);                              
                    }
                }
            }
        }

        public void ClearOtherMarker(string objID)
        {
            foreach (var item in MasterDataManager.Default.FmpOutputList)
            {
                // Each output gets its own Task.Run, so this method returns before any marker is
                // cleared, and the calls may finish in any order.
                Task.Run(() =>
                {
                    if (objID.Equals(item.ObjId) == false)
                    {
                        int index = 0;
                        FmpController controller = new FmpController();

                        controller = GetFmpControllerByOutput(item.ObjId);
                        index = GetFmpOutputIndex(item.ObjId);

                        if (index >= 0)
                        {
                            controller.SetMarker(index, false);
                        }
                    }                  
                });
            }
        }
    }
}
