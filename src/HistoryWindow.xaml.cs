using System.Windows;

namespace CodeProjectForumsPostCountMonitor {
	/// <summary>
	/// Interaction logic for HistoryWindow.xaml
	/// </summary>
	public partial class HistoryWindow : Window {
		/// <summary>
		/// The opener sets DataContext to the history collection.
		/// </summary>
		public HistoryWindow() {
			InitializeComponent();
		}
	}
}
