/*
 * Builds the main window and binds it to a new view model, which starts fetching as soon as it is
 * created.
 */
using System.Windows;
using CodeProjectForumsPostCountMonitor.ViewModel;

namespace CodeProjectForumsPostCountMonitor {
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window {
		public MainWindow() {
			InitializeComponent();

			this.DataContext = new MainWindowViewModel();
		}
	}
}
