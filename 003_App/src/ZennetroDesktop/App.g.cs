namespace ZennetroDesktop {

	public class App : System.Windows.Application
	{
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			this.StartupUri = new System.Uri(global::App.Strings.StringTable.GetText0(), System.UriKind.Relative);
		}

		[global::System.STAThreadAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
		public static void Main()
		{
			ZennetroDesktop.App app = new ZennetroDesktop.App();
			app.InitializeComponent();
			app.Run();
		}
	}
}
