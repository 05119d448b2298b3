/*
 * Backs a pop-up that previews a projector's stored user colour-adjustment entry and, on
 * confirmation, asks the projector controller to load it. The constructor takes the colour model
 * and entry index and sets the window height, model caption and column headings. Loaded must run
 * after PjObjId is set, because it finds the controller by that id; it then reads the raw value
 * list and splits it into rows of three values per colour through ParseColorData. Apply and Cancel
 * both end by raising CloseRequest so the pop-up can close.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Controller;
using LorviZa.Service;
using LorviZa.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorviZa.ViewModels.ColorMatching
{
    public partial class LoadUserAdjustmentDataPopWindowViewModel : ObservableRecipient, IBaseViewModel
    {
        /// <summary>
        /// Models 1 and 2 share R/G/B column headings and differ only in height and caption. Model
        /// 3 uses a relative-Y heading with x and y. Any other model value leaves height, caption
        /// and headings unset.
        /// </summary>
        public LoadUserAdjustmentDataPopWindowViewModel(int _colorModel, int _SelectIndex)
        {
            IsActive = true;
            ColorModel = _colorModel;
            UserDataIndex = _SelectIndex;
            if (ColorModel == 1 || ColorModel == 2)
            {
                if (ColorModel == 1)
                {
                    WHight = 580;
                    ModelName = LanguageUtils.GetLanguageText("O_PJ_Color_CM_3Colors");
                }
                else
                {
                    WHight = 650;
                    ModelName = LanguageUtils.GetLanguageText("O_PJ_Color_CM_7Colors");

                }
                _columnTitle1 = "R";
                _columnTitle2 = "G";
                _columnTitle3 = "B";
            }
            else if (ColorModel == 3)
            {
                WHight = 930;
                ModelName = LanguageUtils.GetLanguageText("O_PJ_Color_CM_Measured");
                ColumnTitle1 = LanguageUtils.GetLanguageText("O_PJ_Color_CM_YRelative");
                ColumnTitle2 = "x";
                ColumnTitle3 = "y";
            }
        }

        /// <summary>
        /// Raised at the end of both the cancel and apply commands as the signal to close the
        /// pop-up.
        /// </summary>
        public event EventHandler CloseRequest;

        protected virtual void OnCloseRequest()
        {
            CloseRequest?.Invoke(this, EventArgs.Empty);
        }

        private ProjectorController _pjController;

        /// <summary>
        /// Set true only when the three-colour data carries a trailing white value.
        /// </summary>
        public bool WhiteDataGridVis = false;
        public string RData{ get;set; }
        public string PjObjId { get; set; }
        public int UserDataIndex { get; set; }
        private string ParentID { get; set; }
        /// <summary>
        /// 1=3色模式 2=7色模式 3=計測後調整
        /// </summary>
        public int ColorModel { get; set; }
        /// <summary>
        /// Heading label that starts as the relative-Y text; Loaded switches it to the gain text
        /// when the display device code is 1.
        /// </summary>
        [ObservableProperty]
        private string? _lGain = LanguageUtils.GetLanguageText("O_PJ_Color_CM_YRelative");
        [ObservableProperty]
        private string _columnTitle1;

        [ObservableProperty]
        private string _columnTitle2;

        [ObservableProperty]
        private string _columnTitle3;

        [ObservableProperty]
        private int _wHight;

        [ObservableProperty]
        public string _userDataName;

        [ObservableProperty]
        private string _modelName;

        [ObservableProperty]
        private ObservableCollection<AdjustmentData> _threeColorList = new ObservableCollection<AdjustmentData>();

        [ObservableProperty]
        private string _whiteValue = string.Empty;

        [ObservableProperty]
        private ObservableCollection<AdjustmentData> _sevenColorList = new ObservableCollection<AdjustmentData>();

        [ObservableProperty]
        private ObservableCollection<AdjustmentData> _measuredColorList = new ObservableCollection<AdjustmentData>();

        [ObservableProperty]
        private ObservableCollection<AdjustmentData> _targetColorList = new ObservableCollection<AdjustmentData>();
        private int _displayDevice;
        [RelayCommand]
        public void Loaded()
        {
            // The controller is looked up by PjObjId, so that id must be assigned before this
            // command runs.
            _pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, PjObjId);
            _displayDevice = _pjController.iiaPjDevice.RmiaModelInfo.DisplayDevice;
            if (_displayDevice == 1)
            {
                LGain = LanguageUtils.GetLanguageText("GL_Gain");
            }
            if (ColorModel == 1)
            {
                List<IIAPjCmdValueSetOther> data = _pjController.GetUserAdjustmentData(ColorModel, UserDataIndex);
                Is3Color(data);

            }
            else if (ColorModel == 2)
            {
                List<IIAPjCmdValueSetOther> data = _pjController.GetUserAdjustmentData(ColorModel, UserDataIndex);
                Is7Color(data);
            }
            else if (ColorModel == 3)
            {
                // Measured mode reads two separate lists at the same entry index, using model code
                // 3 for measured values and 4 for target values.
                List<IIAPjCmdValueSetOther> Mdata = _pjController.GetUserAdjustmentData(3, UserDataIndex);
                List<IIAPjCmdValueSetOther> Tdata = _pjController.GetUserAdjustmentData(4, UserDataIndex);
                IsMeasured(Mdata, Tdata);
            }

        }
        [RelayCommand]
        public void CancelDialog()
        {

            OnCloseRequest();
        }
        [RelayCommand]
        public void ApplyDialog()
        {
            // The controller receives only the model and index; the values shown in the lists are
            // not sent back.
            _pjController.LoadUserAdjustmentData(ColorModel,UserDataIndex);
            OnCloseRequest();
        }
        /// <summary>
        /// 拆解3色模式資料分別放置原色列表和Gain等顯示介面
        /// </summary>
        /// <param name="_data"></param>
        private void Is3Color(List<IIAPjCmdValueSetOther> _data)
        {
            // Nine values make three colours of three values each. A tenth trailing value is a
            // separate white value, and it is removed before parsing so it is not read as part of
            // a colour row. Any other count leaves the lists unchanged.
            if (_data.Count == 9)
            {
                WhiteValue = string.Empty;
                WhiteDataGridVis = false;
                ThreeColorList = ParseColorData(_data, colors3);
            }
            else if (_data.Count == 10)
            {
                IIAPjCmdValueSetOther valu = _data.Last();
                _data.RemoveAt(_data.Count - 1);
                ThreeColorList = ParseColorData(_data, colors3);
                // The white value is shown as text, apart from the colour rows.
                WhiteValue = valu.Value.ToString();
                WhiteDataGridVis= true;
            }
            
        }

        private string[] colors3 = new[] { "Red", "Green", "Blue" };
        

        /// <summary>
        /// 拆解7色模式資料分別放置原色列表和Gain等顯示介面
        /// </summary>
        /// <param name="_data"></param>
        private void Is7Color(List<IIAPjCmdValueSetOther> _data)
        {
            // Twenty-one values fill all seven colour rows; a shorter list yields only the rows it
            // fully covers.
            SevenColorList = ParseColorData(_data, colors7);
           
        }
        private string[] colors7 = new[] { "Red", "Green", "Blue", "Cyan", "Magenta", "Yellow", "White" };
        /// <summary>
        /// 拆解計測後資料分別放置原色列表和Gain等顯示介面
        /// </summary>
        /// <param name="_Mdata"></param>
        /// <param name="_Tdata"></param>
        private void IsMeasured(List<IIAPjCmdValueSetOther> _Mdata, List<IIAPjCmdValueSetOther> _Tdata)
        {
            // The five measured colours use up to 15 values and the seven targets up to 21. Both
            // calls pass true, so the second and third values of each row are scaled down by 1000.
            MeasuredColorList = ParseColorData(_Mdata, MeasuredData, true);
            TargetColorList = ParseColorData(_Tdata, TargetData, true);
        }

        private string[] MeasuredData = new[] { "Black", "Red", "Green", "Blue", "White" };
        private string[] TargetData = new[] { "Red", "Green", "Blue", "Cyan", "Magenta", "Yellow", "White" };


        public void Initialize(object? parameter)
        {
            // Stores the parameter's string form, or null when no parameter is passed.
            ParentID = parameter != null ? parameter.ToString() : null;
        }
        private string LanguageConversion(string key)
        {

            // Colour keys such as "Red" are looked up as "GL_Red" in the language resources.
            return LanguageUtils.GetLanguageText("GL_" + key);

        }
        private SolidColorBrush GetColorByName(string colorName)
        {
            // Names are parsed by the WPF colour converter; a name it cannot parse gives a black
            // brush instead of an exception.
            try
            {
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString(colorName));
            }
            catch (Exception)
            {
     
                return new SolidColorBrush(Colors.Black);
            }
        }
        private ObservableCollection<AdjustmentData> ParseColorData(List<IIAPjCmdValueSetOther> _data,string[] colorNames, bool IsMeasured = false)
        {
            ObservableCollection<AdjustmentData> res = new ObservableCollection<AdjustmentData>();
            // Each colour consumes three consecutive values, so colour i starts at index 3*i.
            int dataPerColor = 3;

            for (int i = 0; i < colorNames.Length; i++)
            {
                int baseIndex = i * dataPerColor;
                // A row is added only when all three of its values exist. Example: with 8 values
                // and three colours, rows 0 and 1 use indexes 0-5; colour 2 would need index 8, so
                // the loop stops with two rows.
                if (baseIndex + 2 >= _data.Count)
                    break; // 確保索引不會超出範圍
                if (IsMeasured)
                {
                    // In measured mode the second and third values are divided by 1000.0, so a raw
                    // 313 is shown as 0.313; the first value is kept as is.
                    res.Add(new AdjustmentData
                    {
                        ColorName = LanguageConversion(colorNames[i]),
                        ItemColor = GetColorByName(colorNames[i]),
                        Value1 = _data[baseIndex].Value,
                        Value2 = _data[baseIndex + 1].Value/ 1000.0,
                        Value3 = _data[baseIndex + 2].Value/ 1000.0
                    });
                }
                else
                {
                    res.Add(new AdjustmentData
                    {
                        ColorName = LanguageConversion(colorNames[i]),
                        ItemColor = GetColorByName(colorNames[i]),
                        Value1 = _data[baseIndex].Value,
                        Value2 = _data[baseIndex + 1].Value,
                        Value3 = _data[baseIndex + 2].Value,
                    });
                }
            }
            return res;
        }

        /// <summary>
        /// 拆解字串尾端資料
        /// </summary>
        /// <param name="textData"></param>
        /// <returns></returns>
        private (string,string) SplitTextData(string textData)
        {
            // Everything before the last comma goes to the first part and the last item to the
            // second: "1,2,3" gives ("1,2", "3"). A string with no comma gives an empty first part
            // and the whole string as the second.
            string[] datas = textData.Split(',');
            string part1 = string.Join(",", datas, 0, datas.Length - 1);
            string part2 = datas[datas.Length - 1];
            return (part1, part2);
        }

        /// <summary>
        /// 從開頭第15個單位處拆解
        /// </summary>
        /// <param name="textData"></param>
        /// <returns></returns>
        private (string, string) SplitStringAtGroup(string textData,int groupIndex = 15)
        {
            string[] datas = textData.Split(',');
            int breakpoint = groupIndex;
          
            // Fewer than groupIndex items gives two empty strings, and exactly groupIndex items
            // gives the whole string with an empty second part. Example: 20 items split into the
            // first 15 and the last 5.
            if (datas.Length < breakpoint)
                return (string.Empty, string.Empty);

    
            string part1 = string.Join(",", datas, 0, breakpoint);
            string part2 = string.Join(",", datas, breakpoint, datas.Length - breakpoint);

            return (part1, part2);
        }
    }
 
}
