using System.Windows;

namespace CodeProjectForumsPostCountMonitor {
	/// <summary>
	/// App is the main application class
	/// </summary>
	public partial class App : Application { }
}
