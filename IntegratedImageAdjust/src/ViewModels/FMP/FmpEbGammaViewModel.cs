/*
 * Edits one edge-blending gamma value of the output shown in the right floating window, selected
 * by location 0 to 4 (the L, T, R, B and F fields of EdgeBlendingGamma). The constructor reads the
 * starting value from the first stored adjust entry. Each later change is rounded to two decimals
 * and written back to the shared EdgeBlendingGamma and to the panel's GammaList. It then triggers
 * a blending recalculation unless GammaChanging is set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IIAController.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages.FMP;
using System;
using System.ComponentModel;

namespace LorviZa.ViewModels.FMP
{
    public partial class FmpEbGammaViewModel : ObservableObject
    {
        #region field
        [ObservableProperty]
        private double _gamma;
        private int _location;
        private bool _gammaChanging;
        private bool _outputChanged;
        #endregion

        public int Location => _location;

        /// <summary>
        /// When true, changes still update the model and GammaList, but no blending recalculation
        /// runs.
        /// </summary>
        public bool GammaChanging
        {
            get => _gammaChanging;
            set { _gammaChanging = value; }
        }
        private string _projectId = "";
        /// <summary>
        /// Replaced by the model's EbGamma when the output has adjust data, so edits write into the
        /// stored data; otherwise edits stay in this standalone instance.
        /// </summary>
        private EdgeBlendingGamma _ebGamma = new EdgeBlendingGamma();
        public FmpEbGammaViewModel(int location)
        {
            _location = location;

            // The device id comes from the right floating window; when it is missing or empty, the
            // lookup uses an empty id and _projectId stays empty.
            var rightFloatingWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
            string strObjId = string.Empty;
            if (rightFloatingWindowViewModel != null)
            {
                strObjId = rightFloatingWindowViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(strObjId))
                {
                    _projectId = strObjId;
                }
            }

            // Suppresses OnPropertyChanged handling while the initial Gamma is loaded.
            _outputChanged = true;

            var output = MasterDataManager.Default.GetObject(strObjId) as FmpOutput;
            // Both counts are checked before the first entries are indexed.
            if (output != null && output.FmpAdjustInfoList.Count > 0 && output.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count > 0)
            {
                _ebGamma = (output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0] as EdgeBlendingAdjustData).EbGamma;
                switch (_location)
                {
                    case 0:
                        Gamma = _ebGamma.GammaL;
                        break;
                    case 1:
                        Gamma = _ebGamma.GammaT;
                        break;
                    case 2:
                        Gamma = _ebGamma.GammaR;
                        break;
                    case 3:
                        Gamma = _ebGamma.GammaB;
                        break;
                    case 4:
                        Gamma = _ebGamma.GammaF;
                        break;
                    default:
                        break;
                }
            }
            _outputChanged = false;
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (_outputChanged) { return; }

            var fmpEbPanel = App.GetService<FmpEdgeBlendingPanel>();

            if (e.PropertyName == "Gamma")
            {
                // Rounds through decimal with midpoints away from zero, so 1.235 becomes 1.24 and
                // -1.235 becomes -1.24. If rounding changed the value, reassigning Gamma raises
                // this handler again, which then processes the already rounded value.
                decimal decimalValue = (decimal)Gamma;
                decimalValue = decimal.Round(decimalValue, 2, MidpointRounding.AwayFromZero);
                Gamma = (double)decimalValue;

                switch (_location)
                {
                    case 0:
                        _ebGamma.GammaL = Gamma;
                        break;
                    case 1:
                        _ebGamma.GammaT = Gamma;
                        break;
                    case 2:
                        _ebGamma.GammaR = Gamma;
                        break;
                    case 3:
                        _ebGamma.GammaB = Gamma;
                        break;
                    case 4:
                        _ebGamma.GammaF = Gamma;
                        break;
                    default:
                        break;
                }

                if (fmpEbPanel != null)
                {
                    // GammaList is indexed by location, so it needs at least five entries for
                    // location 4.
                    fmpEbPanel.GammaList[_location] = Gamma;
                    if (!_gammaChanging)
                    {
                        // Location 4 recalculates the whole gamma blending, while the four edge
                        // locations recalculate only the individual blending.
                        if (Location == 4)
                        {
                            fmpEbPanel.CalcGammaBlending();
                        }
                        else
                        {
                            fmpEbPanel.CalcIndividualBlending();
                        }
                    }
                }
            }
        }
    }
}
