/*
 * Gives view models a PropertyChanged event and a helper that raises it for a named property when
 * anyone is listening.
 */
using System.ComponentModel;
namespace CodeProjectForumsPostCountMonitor.ViewModel {
	class ViewModelBase : INotifyPropertyChanged {
		public event PropertyChangedEventHandler PropertyChanged;

		protected void FirePropertyChanged( string propertyName ) {
			if( PropertyChanged != null ) {
				PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}
	}
}
