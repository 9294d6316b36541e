/*
 * Holds one forum's name, description, latest and previous post counts and check time, and raises
 * a change notice for each property that changes so bound views refresh. Setting PostCount moves
 * the old count into PreviousPostCount, and Delta is worked out from the pair.
 */
using System;
using System.ComponentModel;

namespace CodeProjectForumsPostCountMonitor.Model {
	internal class CodeProjectForum : INotifyPropertyChanged {
		#region Fields
		private string name;
		private string description;
		/// <summary>
		/// -1 marks a forum that has never been counted, so the first PostCount it is given has no
		/// earlier value to compare with.
		/// </summary>
		private int postCount = -1;
		private int previousPostCount = 0;
		private DateTime lastChecked;

		#endregion
		#region Properties

		public string Name {
			get { return name; }
			set {
				if( name != value ) {
					name = value;
					FirePropertyChanged( "Name" );
				}
			}
		}

		public string Description {
			get { return description; }
			set {
				if( description != value ) {
					description = value;
					FirePropertyChanged( "Description" );
				}
			}
		}

		public int PostCount {
			get { return postCount; }

			set {
				// A first set of, say, 120 copies 120 into the previous count, so Delta is 0; a
				// later 125 keeps 120 and gives Delta 5.
				PreviousPostCount = postCount == -1 ? value : postCount;
				
				postCount = value;
				FirePropertyChanged( "PostCount" );
				FirePropertyChanged( "Delta" );
			}
		}

		public int Delta { get { return PostCount - PreviousPostCount; } }

		public int PreviousPostCount {
			get { return previousPostCount; }
			private set {
				if( previousPostCount != value ) {
					previousPostCount = value;
					FirePropertyChanged( "PreviousPostCount" );
				}
			}
		}

		public DateTime LastChecked {
			get { return lastChecked; }
			set {
				if( lastChecked != value ) {
					lastChecked = value;
					FirePropertyChanged( "LastChecked" );
				}
			}
		}

		#endregion
		#region INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;

		protected void FirePropertyChanged( string propertyName ) {
			if( PropertyChanged != null ) {
				PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}
		#endregion

		/// <summary>
		/// PostCount is set before PreviousPostCount so that the copied previous count overwrites
		/// the one the setter derives.
		/// </summary>
		public CodeProjectForum Clone() {
			return new CodeProjectForum() {
				Name = this.Name,
				Description = this.Description,
				PostCount = this.PostCount,
				PreviousPostCount = this.PreviousPostCount,
				LastChecked = this.LastChecked
			};
		}
	}
}
