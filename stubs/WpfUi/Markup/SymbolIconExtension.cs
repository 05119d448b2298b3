// Stand-in for WPF-UI's {ui:SymbolIcon ...} markup extension: gives the named symbol, e.g. for Button.Icon.
using System;
using System.Windows.Markup;
using Wpf.Ui.Common;

namespace Wpf.Ui.Markup
{
    [MarkupExtensionReturnType(typeof(SymbolRegular))]
    public class SymbolIconExtension : MarkupExtension
    {
        public SymbolIconExtension(SymbolRegular symbol)
        {
            Symbol = symbol;
        }

        [ConstructorArgument("symbol")]
        public SymbolRegular Symbol { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider) => Symbol;
    }
}
