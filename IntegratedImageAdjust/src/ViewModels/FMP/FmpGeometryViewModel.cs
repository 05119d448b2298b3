/*
 * Holds two tab indices for a geometry page, each an integer kept in its own backing field and
 * read back unchanged.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.ViewModels.Common;

namespace LorviZa.ViewModels.FMP
{
    public class FmpGeometryViewModel : BasePageViewModel
    {
        int _fmpGeometryTabIdx;

        public int FmpGeometryTabIdx
        {
            get { return _fmpGeometryTabIdx; }
            set { _fmpGeometryTabIdx = value; }
        }

        int _fmpGeometryMiddleTabIdx;

        public int FmpGeometryMiddleTabIdx
        {
            get { return _fmpGeometryMiddleTabIdx; }
            // The setter stores any integer, negative or out of range too, without checking it and
            // without raising a change notification itself.
            set
            {
                _fmpGeometryMiddleTabIdx = value;
            }
        }
    }
}
