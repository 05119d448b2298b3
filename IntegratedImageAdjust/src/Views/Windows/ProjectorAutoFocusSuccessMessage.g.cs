#pragma warning disable 1591

namespace LorviZa.Views.Windows {
    using System;
    
    
    /// <summary>
    /// ProjectorAutoFocusSuccessMessage
    /// </summary>
    public partial class ProjectorAutoFocusSuccessMessage : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        
        #line 147 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\ProjectorAutoFocusSuccessMessage.xaml"
        internal Wpf.Ui.Controls.Button reRunBtn;
        
        #line default
        #line hidden
        
        
        #line 158 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\ProjectorAutoFocusSuccessMessage.xaml"
        internal Wpf.Ui.Controls.Button closeBtn;
        
        #line default
        #line hidden
        
        
        #line 166 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\ProjectorAutoFocusSuccessMessage.xaml"
        internal System.Windows.Controls.Viewbox infoIcon;
        
        #line default
        #line hidden
        
        
        #line 178 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\ProjectorAutoFocusSuccessMessage.xaml"
        internal System.Windows.Controls.TextBlock titleTextBlock;
        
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
            System.Uri resourceLocater = new System.Uri("/VisualSoftwareSuite;component/views/windows/projectorautofocussuccessmessage.xaml" +
                    "", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\ProjectorAutoFocusSuccessMessage.xaml"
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
            this.Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
            
            #line default
            #line hidden
            return;
            case 2:
            
            #line 143 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\ProjectorAutoFocusSuccessMessage.xaml"
            ((System.Windows.Controls.Border)(target)).MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Border_MouseDown);
            
            #line default
            #line hidden
            return;
            case 3:
            this.reRunBtn = ((Wpf.Ui.Controls.Button)(target));
            
            #line 147 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\ProjectorAutoFocusSuccessMessage.xaml"
            this.reRunBtn.Click += new System.Windows.RoutedEventHandler(this.btnReRun_Click);
            
            #line default
            #line hidden
            return;
            case 4:
            this.closeBtn = ((Wpf.Ui.Controls.Button)(target));
            
            #line 158 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\ProjectorAutoFocusSuccessMessage.xaml"
            this.closeBtn.Click += new System.Windows.RoutedEventHandler(this.btnClose_Click);
            
            #line default
            #line hidden
            return;
            case 5:
            this.infoIcon = ((System.Windows.Controls.Viewbox)(target));
            return;
            case 6:
            this.titleTextBlock = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 7:
            
            #line 224 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\ProjectorAutoFocusSuccessMessage.xaml"
            ((System.Windows.Controls.ComboBox)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.LayerSelectionChanged);
            
            #line default
            #line hidden
            return;
            case 8:
            
            #line 244 "..\..\..\..\..\..\Source\App\IntegratedImageAdjust\Views\Windows\ProjectorAutoFocusSuccessMessage.xaml"
            ((System.Windows.Controls.ComboBox)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.CameraSelectionChanged);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
