using System;
using System.Windows.Input;

namespace NS.MVVM {
	/// <summary>
	/// A command that runs an action; it is never disabled.
	/// </summary>
	public class DelegateCommand : ICommand {
		private Action execute;

		public DelegateCommand( Action execute ) {
			this.execute = execute;
		}

		public event EventHandler CanExecuteChanged { add { } remove { } }

		public bool CanExecute( object parameter ) {
			return true;
		}

		public void Execute( object parameter ) {
			this.execute();
		}
	}
}
