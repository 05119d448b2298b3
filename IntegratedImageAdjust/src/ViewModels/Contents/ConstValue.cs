namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// Switch values the projector controller's mode setters take (SetGeometryMode, SetBlendMode,
    /// SetMaskingMode): 1 switches the function on, 0 off.
    /// </summary>
    public static class ConstValue
    {
        public const int OFF = 0;
        public const int ON = 1;
    }
}
