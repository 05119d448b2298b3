/*
 * Declares a private nested record of screen, margin, grid, mask storage and index settings, plus
 * two static values: a limit of 10 and a folder name string.
 */
using System.Collections.Generic;
using LorviZa.Model;
using LorviZa.ViewModels.Common;

namespace LorviZa.ViewModels.Contents
{
    public partial class ProjectorAutoAdjustGeoBlendingSectionViewModel : BasePageViewModel
    {
        private class PreAutoAdjustHistory
        {
            public int _screenType;
            public bool _marginEnable;
            public int _unitType;
            public double _marginSettingPixelWidth;
            public double _marginSettingPixelHeight;
            /// <summary>
            /// A new record starts with a 2 by 2 grid and an empty, non-null margin point list.
            /// </summary>
            public int _numV = 2;
            public int _numH = 2;
            public List<IIAPoint> _marginSettings = [];
            public int _pjMaskStorageType;
            public int _coordinateIdx;
            public int _targetValueIdx;
        }

        private static int AUTO_ADJUST_HISTORY_MAX = 10;
        private static string AUTO_ADJUST_HISTORY_FOLDER_NAME = "AutoAdustHistory";
    }
}
