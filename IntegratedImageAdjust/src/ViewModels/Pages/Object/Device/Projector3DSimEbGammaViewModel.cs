/*
 * Holds the blending gamma of one location index, 0 to 4, and writes user changes into the
 * projector's first edge-blending history entry and into the 3D simulation panel. The constructor
 * reads the stored gamma with _outputChanged raised, so nothing is written back. After that,
 * OnPropertyChanged rounds, stores and recalculates on each change. Callers that set GammaChanging
 * suppress the recalculation and can run it afterwards through CalcBlending.
 */
using System;
using System.ComponentModel;

using CommunityToolkit.Mvvm.ComponentModel;
using IIAController.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Views.Pages.Object.Device;

namespace LorviZa.ViewModels.Pages.Object.Device;

/// <summary>
/// NW-カーブ関連ビューモデル
/// </summary>
public partial class Projector3DSimEbGammaViewModel : ObservableObject {
    /// <summary>
    /// ガンマ初期値
    /// </summary>
    [ObservableProperty]
    double _gamma;

    public int Location { 
        get { return _location; }
    }

    /// <summary>
    /// ガンマ値変更中フラグ
    /// </summary>
    public bool GammaChanging {
        get { return _gammaChanging; }
        set { _gammaChanging = value; }
    }

    /// <summary>
    /// エッジブレンドパネルの場所
    /// </summary>
    private int _location;

    private bool _gammaChanging;
    private bool _outputChanged;

    /// <summary>
    /// プロジェクター ID
    /// </summary>
    private string _projectId = "";

    /// <summary>
    /// Taken from the first history entry when one exists; otherwise a new set that this class
    /// never stores into the history.
    /// </summary>
    private EdgeBlendingGamma _ebGamma = new EdgeBlendingGamma();

    public Projector3DSimEbGammaViewModel(int location) {
        _location = location;

        //火種
        RightFloatingWindowViewModel rfvm = App.GetService<RightFloatingWindowViewModel>();
        string id = string.Empty;
        if (rfvm != null) {
            id = rfvm.ShowDeviceId;

            if (!string.IsNullOrEmpty(id)) {
                _projectId = id;
            }
        }

        _outputChanged = true;

        var d = IIAController.Controller.MasterDataManager.Default.GetObject(id);
        ProjectorObject? projector = d as ProjectorObject;

        // A projector with an empty history keeps Gamma at its default, as does any location
        // outside 0 to 4.
        if (projector != null && projector.AdjustInfo.EbHistory.AdjustDataList.Count > 0) {
            _ebGamma = ((EdgeBlendingAdjustData)projector.AdjustInfo.EbHistory.AdjustDataList[0]).EbGamma;

            switch (_location) {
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

    /// <summary>
    /// プロパティ変更通知
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e) {
        base.OnPropertyChanged(e);

        if (_outputChanged) {
            return;
        }

        Projector3DSimEdgeBlendingPanel? pnj3DSimEb = App.GetService<Projector3DSimEdgeBlendingPanel>();

        switch(e.PropertyName) {
            case nameof(Gamma):
            // Rounds through decimal to two places with halves away from zero, e.g. 2.345 becomes
            // 2.35. Assigning a rounded value that differs re-enters this handler, and that nested
            // call stores it and recalculates before this call continues.
            decimal ngValue = (decimal)Gamma;
            ngValue = Math.Round(ngValue, 2, MidpointRounding.AwayFromZero);
            Gamma = (double)ngValue;

            switch (_location) {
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

            if(pnj3DSimEb != null) {
                // GammaList is indexed by the same location, so the panel needs an entry for each
                // index 0 to 4.
                pnj3DSimEb.GammaList[_location] = Gamma;

                if (!_gammaChanging) {
                    // Location 4 recalculates content blending; the other locations recalculate
                    // individual edge blending.
                    if (Location == 4) {
                        pnj3DSimEb.CalcContentBlending();
                    } else {
                        pnj3DSimEb.CalcIndividualBlending();
                    }
                }
            }
            break;
        }
    }

    /// <summary>
    /// Runs the recalculation skipped while GammaChanging was set, chosen by location as in
    /// OnPropertyChanged. It does nothing when the panel service is unavailable.
    /// </summary>
    public void CalcBlending() {
        Projector3DSimEdgeBlendingPanel? pnj3DSimEb = App.GetService<Projector3DSimEdgeBlendingPanel>();
        if (pnj3DSimEb != null) {
            if (Location == 4) {
                pnj3DSimEb.CalcContentBlending();
            } else {
                pnj3DSimEb.CalcIndividualBlending();
            }
        }
    }
}
