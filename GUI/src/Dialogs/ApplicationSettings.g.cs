#pragma warning disable 1591

namespace GUI.Dialogs {
    
    
    /// <summary>
    /// ApplicationSettings
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated code.")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification="Generated code.")]
    public partial class ApplicationSettings : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        
        #line 13 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.TabItem tiUser;
        
        #line default
        #line hidden
        
        
        #line 16 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.GroupBox gbUserName;
        
        #line default
        #line hidden
        
        
        #line 17 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.TextBox tbUserName;
        
        #line default
        #line hidden
        
        
        #line 29 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.GroupBox gbCompanyName;
        
        #line default
        #line hidden
        
        
        #line 30 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.TextBox tbCompanyName;
        
        #line default
        #line hidden
        
        
        #line 43 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.GroupBox gbCompanyLogo;
        
        #line default
        #line hidden
        
        
        #line 44 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.DockPanel spLogo;
        
        #line default
        #line hidden
        
        
        #line 45 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.Image imgPreview;
        
        #line default
        #line hidden
        
        
        #line 46 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.Button btFilename;
        
        #line default
        #line hidden
        
        
        #line 47 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.Button btLogoClear;
        
        #line default
        #line hidden
        
        
        #line 48 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.TextBlock tbFileName;
        
        #line default
        #line hidden
        
        
        #line 85 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.GroupBox gbLanguage;
        
        #line default
        #line hidden
        
        
        #line 86 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.ComboBox cbLanguage;
        
        #line default
        #line hidden
        
        
        #line 89 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.GroupBox gbRegion;
        
        #line default
        #line hidden
        
        
        #line 90 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.ComboBox cbRegion;
        
        #line default
        #line hidden
        
        
        #line 101 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.TabItem tiApplication;
        
        #line default
        #line hidden
        
        
        #line 111 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.GroupBox gbUpdateLocation;
        
        #line default
        #line hidden
        
        
        #line 112 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.TextBox tbUpdateLocation;
        
        #line default
        #line hidden
        
        
        #line 114 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.CheckBox cbCheckFTP;
        
        #line default
        #line hidden
        
        
        #line 118 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.CheckBox cbVSGmessage;
        
        #line default
        #line hidden
        
        
        #line 121 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.TabItem tiFTP;
        
        #line default
        #line hidden
        
        
        #line 125 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.GroupBox gbFTPserver;
        
        #line default
        #line hidden
        
        
        #line 126 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.TextBox tbFTPserver;
        
        #line default
        #line hidden
        
        
        #line 128 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.GroupBox gbFTPuser;
        
        #line default
        #line hidden
        
        
        #line 129 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.TextBox tbFTPuser;
        
        #line default
        #line hidden
        
        
        #line 131 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.GroupBox gbFTPpassword;
        
        #line default
        #line hidden
        
        
        #line 132 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.PasswordBox tbFTPpassword;
        
        #line default
        #line hidden
        
        
        #line 136 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.Button btSaveAndClose;
        
        #line default
        #line hidden
        
        
        #line 137 "..\..\..\Dialogs\ApplicationSettings.xaml"
        internal System.Windows.Controls.Button btCancel;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/ZentaLor;component/dialogs/applicationsettings.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Dialogs\ApplicationSettings.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated code.")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.tiUser = ((System.Windows.Controls.TabItem)(target));
            return;
            case 2:
            this.gbUserName = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 3:
            this.tbUserName = ((System.Windows.Controls.TextBox)(target));
            
            #line 17 "..\..\..\Dialogs\ApplicationSettings.xaml"
            this.tbUserName.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.tbUserName_TextChanged);
            
            #line default
            #line hidden
            return;
            case 4:
            this.gbCompanyName = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 5:
            this.tbCompanyName = ((System.Windows.Controls.TextBox)(target));
            
            #line 30 "..\..\..\Dialogs\ApplicationSettings.xaml"
            this.tbCompanyName.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.tbCompanyName_TextChanged);
            
            #line default
            #line hidden
            return;
            case 6:
            this.gbCompanyLogo = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 7:
            this.spLogo = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 8:
            this.imgPreview = ((System.Windows.Controls.Image)(target));
            return;
            case 9:
            this.btFilename = ((System.Windows.Controls.Button)(target));
            
            #line 46 "..\..\..\Dialogs\ApplicationSettings.xaml"
            this.btFilename.Click += new System.Windows.RoutedEventHandler(this.btFilename_Click);
            
            #line default
            #line hidden
            return;
            case 10:
            this.btLogoClear = ((System.Windows.Controls.Button)(target));
            
            #line 47 "..\..\..\Dialogs\ApplicationSettings.xaml"
            this.btLogoClear.Click += new System.Windows.RoutedEventHandler(this.btLogoClear_Click);
            
            #line default
            #line hidden
            return;
            case 11:
            this.tbFileName = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 12:
            this.gbLanguage = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 13:
            this.cbLanguage = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 14:
            this.gbRegion = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 15:
            this.cbRegion = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 16:
            this.tiApplication = ((System.Windows.Controls.TabItem)(target));
            return;
            case 17:
            this.gbUpdateLocation = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 18:
            this.tbUpdateLocation = ((System.Windows.Controls.TextBox)(target));
            return;
            case 19:
            this.cbCheckFTP = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 20:
            this.cbVSGmessage = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 21:
            this.tiFTP = ((System.Windows.Controls.TabItem)(target));
            return;
            case 22:
            this.gbFTPserver = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 23:
            this.tbFTPserver = ((System.Windows.Controls.TextBox)(target));
            return;
            case 24:
            this.gbFTPuser = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 25:
            this.tbFTPuser = ((System.Windows.Controls.TextBox)(target));
            return;
            case 26:
            this.gbFTPpassword = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 27:
            this.tbFTPpassword = ((System.Windows.Controls.PasswordBox)(target));
            return;
            case 28:
            this.btSaveAndClose = ((System.Windows.Controls.Button)(target));
            return;
            case 29:
            this.btCancel = ((System.Windows.Controls.Button)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
