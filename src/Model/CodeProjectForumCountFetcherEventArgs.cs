using System;
using System.Collections.ObjectModel;

namespace CodeProjectForumsPostCountMonitor.Model {
	/// <summary>
	/// Carries the forums from one fetch, as copies, to FetchCompleted handlers.
	/// </summary>
	internal class CodeProjectForumCountFetcherEventArgs:EventArgs {
		public ReadOnlyCollection<CodeProjectForum> FetchedForums { get; set; }
		/// <summary>
		/// Why the fetch failed, or null; a failed fetch hands out the forums of the last good one.
		/// </summary>
		public Exception Error { get; set; }
	}
}
