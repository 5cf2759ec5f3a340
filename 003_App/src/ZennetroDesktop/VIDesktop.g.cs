namespace ZennetroDesktop {

	/// <summary>
	/// VIDesktop
	/// </summary>
	public partial class VIDesktop : System.Windows.Window, System.Windows.Markup.IComponentConnector {

		internal Zennetro.View.VISlideContent SlideContent;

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
			System.Uri resourceLocater = new System.Uri(global::App.Strings.StringTable.GetText5(), System.UriKind.Relative);
			System.Windows.Application.LoadComponent(this, resourceLocater);
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
			switch (connectionId)
			{
			case 1:
			((VIDesktop)(target)).Closing += new System.ComponentModel.CancelEventHandler(this.TelnotixDesktopView_Closing);
			return;
			case 2:
			((System.Windows.Controls.Border)(target)).SizeChanged += new System.Windows.SizeChangedEventHandler(this.BorderForm_SizeChanged);
			return;
			case 3:
			this.SlideContent = ((Zennetro.View.VISlideContent)(target));
			return;
			case 4:
			((System.Windows.Controls.DockPanel)(target)).MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.DockPanel_MouseDown);
			return;
			case 5:
			((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.btnAbout_Click);
			return;
			case 6:
			((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.btnAddFile_Click);
			return;
			case 7:
			((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.btnConfig_Click);
			return;
			}
			this._contentLoaded = true;
		}
	}
}
