/*
 * Drives the main window: it fetches at once and then on every tick of a timer, and lists only the
 * forums whose count rose since the previous fetch, largest gain first. Each listed forum is also
 * pushed onto a capped history, which a single history window displays. Changing FetchFrequency
 * restarts the timer with the new period, and the status text reports the timer, a fetch in
 * progress or a failure.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using CodeProjectForumsPostCountMonitor.Model;
using NS.MVVM;
using System.Windows.Threading;
using System.Media;
using System.Linq;

namespace CodeProjectForumsPostCountMonitor.ViewModel {
	internal class MainWindowViewModel : ViewModelBase {
		private CodeProjectForumCountFetcher fetcher = new CodeProjectForumCountFetcher();
		public ObservableCollection<CodeProjectForum> Forums { get; private set; }

		private DispatcherTimer timer = new DispatcherTimer();
		/// <summary>
		/// Seconds between timed fetches, which StartTimer turns into the timer interval.
		/// </summary>
		private int fetchFrequency = 30;

		private ObservableCollection<CodeProjectForum> forumHistory = new ObservableCollection<CodeProjectForum>();
		private HistoryWindow historyWindow;

		public int FetchFrequency {
			get { return this.fetchFrequency; }
			set {
				if( this.fetchFrequency != value ) {
					this.fetchFrequency = value;
					FirePropertyChanged( "FetchFrequency" );
				}
			}
		}

		private string statusText;
		public string StatusText {
			get { return this.statusText; }
			set {
				if( this.statusText != value ) {
					this.statusText = value;
					FirePropertyChanged( "StatusText" );
				}
			}
		}

		public MainWindowViewModel() {
			Forums = new ObservableCollection<CodeProjectForum>();
			this.PropertyChanged += MainWindowViewModel_PropertyChanged;

			fetcher.FetchCompleted += Fetcher_FetchCompleted;

			Fetch();

			timer.Tick += Timer_Tick;
			StartTimer();
		}

		private void StartTimer() {
			timer.Interval = new TimeSpan( 0, 0, FetchFrequency );
			timer.Start();
			ResetStatusText();
		}

		private void ResetStatusText() {
			this.StatusText = string.Format( "Timer running at {0} seconds.", FetchFrequency );
		}

		/// <summary>
		/// The view model listens to its own notices, so any change to FetchFrequency, whether from
		/// code or a binding, stops the timer and starts it again with the new interval.
		/// </summary>
		private void MainWindowViewModel_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e ) {
			if( e.PropertyName == "FetchFrequency" ) {
				timer.Stop();
				StartTimer();
			}
		}

		#region FetchCommand
		private DelegateCommand fetchCommand;
		public ICommand FetchCommand {
			get {
				if( this.fetchCommand == null ) {
					this.fetchCommand = new DelegateCommand( Fetch );
				}

				return this.fetchCommand;
			}
		}

		private void Fetch() {
			this.StatusText = "Executing a fetch!";
			fetcher.Fetch();
		}
		#endregion

		#region Show History Command

		private DelegateCommand showHistoryCommand;
		public ICommand ShowHistoryCommand {
			get {
				if( this.showHistoryCommand == null ) {
					this.showHistoryCommand = new DelegateCommand( ShowHistory );
				}

				return this.showHistoryCommand;
			}
		}

		private void ShowHistory() {
			if( historyWindow == null ) {
				historyWindow = new HistoryWindow() { 
					Owner = App.Current.MainWindow, 
					DataContext = forumHistory 
				};

				// Clearing the field on close lets the next command open a fresh window; while one
				// is open, further calls do nothing.
				historyWindow.Closed += ( s, e ) => { historyWindow = null; };
				historyWindow.Show();
			}
		}

		#endregion

		private void Timer_Tick( object sender, EventArgs e ) {
			Fetch();
		}

		private void UpdateForumsCollection( System.Collections.Generic.IEnumerable<CodeProjectForum> forums ) {
			// The list is rebuilt each time, so it shows only the forums that gained in the latest
			// fetch.
			Forums.Clear();
			foreach( CodeProjectForum item in forums ) {
				Forums.Add( item );
				AddToHistory( item );
			}
		}

		private void AddToHistory( CodeProjectForum item ) {
			// History is kept newest first with at most 500 entries: when 500 are held, the
			// oldest, at index 499, is dropped before the insert, which keeps the count at 500.
			if( forumHistory.Count > 499 ) {
				forumHistory.RemoveAt( 499 );
			}
			forumHistory.Insert( 0, item );
		}

		private void Fetcher_FetchCompleted( object sender, CodeProjectForumCountFetcherEventArgs e ) {
			// A failed fetch hands out the gains of the last good one again: they are not listed twice.
			if( e.Error != null ) {
				this.StatusText = string.Format( "Fetch failed: {0}", e.Error.Message );
				return;
			}
			// For example, gains of 2 and 5 show as 5 then 2; forums with no gain or a loss are
			// left out.
			System.Collections.Generic.IEnumerable<CodeProjectForum> newForums = e.FetchedForums.Where( f => f.Delta > 0 ).OrderByDescending( item => item.Delta );
			UpdateForumsCollection( newForums );
			ResetStatusText();
			if( newForums.Count() > 0 )
				SystemSounds.Exclamation.Play();
		}

	}
}
