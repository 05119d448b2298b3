/*
 * Describes one uniformity adjustment region with its rectangles, gradation value and color
 * components, and builds its display name from its type and count index. Setting Type or
 * CountIndex renames the model, but only once both have left their unset values of None and -1.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Utilities;
using System;
using System.Windows;

namespace LorviZa.ViewModels
{
    public partial class UniformityModel:ObservableObject
    {
        public string Guid { get; set; } = string.Empty;
        [ObservableProperty]
        bool isEnable;
        [ObservableProperty]
        bool isGradation = true;
        [ObservableProperty]
        private string _name = "";
        private UniformityModelType _type = UniformityModelType.None;
        public UniformityModelType Type
        {
            get => _type;
            set
            {
                _type = value;
                SetNameByKey();
            }
        }
        
        private int _countIndex = -1;
        public int CountIndex
        {
            get => _countIndex;
            set
            {
                _countIndex = value;
                SetNameByKey();
            }
        }
        public int ZIndex{ get;set; }
        public Rect CenterRect { get; set; }
        public Rect GradationRect { get; set; }
        /// <summary>
        /// Picks GradationRect while IsGradation is true, otherwise CenterRect; IsGradation starts
        /// true, so a new model reports GradationRect.
        /// </summary>
        public Rect EffectiveRect
        {
            get
            {
                if (IsGradation)
                {
                    return GradationRect;
                }
                return CenterRect;
            }
        }
        //輝度値
        public double GradationValue { get; set; } = 1.0;
        public int R { get; set; } = 0;
        public int G { get; set; } = 0;
        public int B { get; set; } = 0;
        public byte ColorR { get; set; } = 255;
        public byte ColorG { get; set; } = 255;
        public byte ColorB { get; set; } = 255;

        /// <summary>
        /// タイプによって、更新する
        /// </summary>
        public void SetNameByKey()
        {
            // Either value still unset leaves Name unchanged, which lets Type and CountIndex be
            // set in any order.
            if (this._type == UniformityModelType.None || this._countIndex == -1)
            {
                return;
            }
            string name = "";
            if (this.Type == UniformityModelType.Default)
            {
                name = LanguageUtils.GetLanguageText("GL_Default");
            }
            else
            {
                // For a non-Default type with CountIndex 3, the name is the localized text for
                // "O_PJ_Unif_AdjustData" followed directly by 3.
                name = string.Format("{0}{1}", LanguageUtils.GetLanguageText("O_PJ_Unif_AdjustData"), this.CountIndex.ToString());
            }
            // Assigning through Name rather than _name raises change notification for bound views.
            this.Name = name;
        }
    }
}
