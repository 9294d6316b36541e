using System;
using System.Collections.ObjectModel;

namespace CodeProjectForumsPostCountMonitor.Model {
	/// <summary>
	/// Carries the forums from one fetch, as copies, to FetchCompleted handlers.
	/// </summary>
	internal class CodeProjectForumCountFetcherEventArgs:EventArgs {
		public ReadOnlyCollection<CodeProjectForum> FetchedForums { get; set; }
	}
}
