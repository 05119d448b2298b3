/*
 * Holds the blending gamma of one edge of an FMP output, chosen by a location index from 0 to 4,
 * where 4 drives the panel's gamma blending and the others its individual blending. The
 * constructor loads the stored value with notifications suppressed. Afterwards each Gamma change
 * is rounded, written into _ebGamma and the panel's GammaList, and triggers a recalculation unless
 * GammaChanging is set. CalcBlending runs the same recalculation on demand.
 */
using System;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.Views.Pages.Object.Device.FMP;
using IIAController.Controller;
using MasterData = IIAController.Controller.MasterDataManager;

namespace LorviZa.ViewModels.Pages.Object.Device.FMP
{
    public partial class Fmp3DSimEbGammaViewModel : ObservableObject
    {
        #region プロパティ

        [ObservableProperty]
        private double _gamma;
        public int Location
        {
            get => _location;
        }
        
        private int _location;
        
        /// <summary>
        /// While true, OnPropertyChanged still stores the value but skips the recalculation, which
        /// CalcBlending can run later.
        /// </summary>
        private bool _gammaChanging;

        public bool GammaChanging //ガンマ値Indexの倍率を変化させる偽装階調処理中
        {
            get { return _gammaChanging; }
            set
            {
                _gammaChanging = value;
            }
        }

        private string _projectId = "";

        /// <summary>
        /// Suppresses OnPropertyChanged handling while the constructor assigns the stored gamma.
        /// </summary>
        private bool _outputChanged;

        private EdgeBlendingGamma _ebGamma = new EdgeBlendingGamma();

        #endregion プロパティ

        #region コンストラクタ

        public Fmp3DSimEbGammaViewModel(int location)
        {
            _location = location;

            var rfwvm = App.GetService<RightFloatingWindowViewModel>();
            string pjId = string.Empty;
            if (rfwvm != null)
            {
                pjId = rfwvm.ShowDeviceId;
                if (!string.IsNullOrEmpty(pjId))
                {
                    _projectId = pjId;
                }
            }

            _outputChanged = true;

            // The stored gamma is read only when an output exists with at least one adjust-info
            // entry and one history item; otherwise Gamma stays 0 and _ebGamma is a fresh object.
            // A location outside 0 to 4 loads nothing.
            if ((MasterData.Default.GetObject(pjId) is FmpOutput output) && output.FmpAdjustInfoList.Count > 0 && output.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count > 0)
            {
                _ebGamma = ((EdgeBlendingAdjustData)output.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbGamma;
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
                }
            }

            _outputChanged = false;

        }

        #endregion コンストラクタ

        #region オーバーライド

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (_outputChanged)
            {
                return;
            }

            Fmp3DSimEdgeBlendingPanel panel = App.GetService<Fmp3DSimEdgeBlendingPanel>();

            if (e.PropertyName == nameof(Gamma)) 
            {
                // Rounds to two decimals, halves away from zero, through decimal: 2.345 becomes
                // 2.35. If this changes the value, the reassignment raises a nested notification
                // that repeats the steps below with the already rounded value.
                decimal roundingValue = (decimal)Gamma;
                roundingValue = Math.Round(roundingValue, 2, MidpointRounding.AwayFromZero);
                Gamma = (double)roundingValue;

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
                }

                if (panel != null)
                {
                    // GammaList is indexed by the same location, so it needs at least five entries
                    // for location 4.
                    panel.GammaList[_location] = Gamma;
                    if (!this._gammaChanging)//ガンマ値Indexの倍率を変化させる偽装階調処理中だったら再計算を行わない
                    {
                        // Location 4 recalculates gamma blending and the other locations
                        // recalculate individual blending.
                        if (Location == 4)
                        {
                            panel.CalcGammaBlending();
                        }
                        else
                        {
                            panel.CalcIndividualBlending();
                        }
                    }
                }
            }

        }

        #endregion オーバーライド

        #region メソッド

        /// <summary>
        /// Same dispatch as in OnPropertyChanged, but it does not check GammaChanging and does
        /// nothing when the panel service is unavailable.
        /// </summary>
        public void CalcBlending()
        {
            Fmp3DSimEdgeBlendingPanel panel = App.GetService<Fmp3DSimEdgeBlendingPanel>();
            if (panel != null)
            {
                if (Location == 4)
                {
                    panel.CalcGammaBlending();
                }
                else
                {
                    panel.CalcIndividualBlending();
                }
            }
        }

        #endregion メソッド

    }
}
