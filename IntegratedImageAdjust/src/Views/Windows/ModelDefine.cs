namespace LorviZa.Views.Windows
{
    /// <summary>
    /// Values of CommonGlobal.ShowModel, the display model of the layout views: models 1 and 2 show
    /// the orientation panels with per-device rows, model 3 the simple panel.
    /// </summary>
    public static class ModelDefine
    {
        public const int ShowModel1 = 0;
        public const int ShowModel2 = 1;
        public const int ShowModel3 = 2;
    }
}
