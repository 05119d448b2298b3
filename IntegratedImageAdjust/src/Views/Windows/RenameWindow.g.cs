#pragma warning disable 1591

namespace LorviZa.Views.Windows {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.TextFormatting;
    using Wpf.Ui.Controls;
    
    
    /// <summary>
    /// RenameWindow
    /// </summary>
    public partial class RenameWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        
        #line 107 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\RenameWindow.xaml"
        internal Wpf.Ui.Controls.Button confirmBtn;
        
        #line default
        #line hidden
        
        
        #line 114 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\RenameWindow.xaml"
        internal Wpf.Ui.Controls.Button closeBtn;
        
        #line default
        #line hidden
        
        
        #line 131 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\RenameWindow.xaml"
        internal System.Windows.Controls.TextBlock titleTextBlock;
        
        #line default
        #line hidden
        
        
        #line 142 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\RenameWindow.xaml"
        internal System.Windows.Controls.TextBlock contentTextBlock;
        
        #line default
        #line hidden
        
        
        #line 151 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\RenameWindow.xaml"
        internal Wpf.Ui.Controls.TextBox nameTextBox;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.19.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/VisualSoftwareSuite;component/views/windows/renamewindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\RenameWindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.19.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 96 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\RenameWindow.xaml"
            ((System.Windows.Controls.Border)(target)).MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Border_MouseDown);
            
            #line default
            #line hidden
            return;
            case 2:
            this.confirmBtn = ((Wpf.Ui.Controls.Button)(target));
            
            #line 107 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\RenameWindow.xaml"
            this.confirmBtn.Click += new System.Windows.RoutedEventHandler(this.ConfirmBtnClick);
            
            #line default
            #line hidden
            return;
            case 3:
            this.closeBtn = ((Wpf.Ui.Controls.Button)(target));
            
            #line 114 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\RenameWindow.xaml"
            this.closeBtn.Click += new System.Windows.RoutedEventHandler(this.CloseBtnClick);
            
            #line default
            #line hidden
            return;
            case 4:
            this.titleTextBlock = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 5:
            this.contentTextBlock = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 6:
            this.nameTextBox = ((Wpf.Ui.Controls.TextBox)(target));
            
            #line 151 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\RenameWindow.xaml"
            this.nameTextBox.PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(this.TextBox_PreviewTextInput);
            
            #line default
            #line hidden
            
            #line 152 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\RenameWindow.xaml"
            this.nameTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.nameTextBox_TextChanged);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
