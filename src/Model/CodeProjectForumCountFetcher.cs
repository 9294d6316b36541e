/*
 * Downloads the forum list page on a background thread and reads each forum's name, description
 * and post count from its table. It keeps one CodeProjectForum per name across fetches, so each
 * new count turns the last one into the previous count. When a fetch ends, listeners get read-only
 * copies of all forums known so far, together with any error.
 */
using System.IO;
using System.Net;
using System.ComponentModel;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CodeProjectForumsPostCountMonitor.Model {
	internal class CodeProjectForumCountFetcher {
		private List<CodeProjectForum> forums = new List<CodeProjectForum>();
		private BackgroundWorker worker;

		public event EventHandler<CodeProjectForumCountFetcherEventArgs> FetchCompleted;

		public void Fetch() {
			// A new worker per fetch, and none while the last one still runs, so only one thread
			// updates the forums; RunWorkerCompleted is raised on the UI thread that started it.
			if( worker != null && worker.IsBusy ) {
				return;
			}
			worker = new BackgroundWorker();
			worker.DoWork += Worker_DoWork;
			worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
			worker.RunWorkerAsync();
		}

		private void Worker_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e ) {
			// Fires even when DoWork threw, so handlers get the forums as they stood after the
			// last successful fetch, with the error that tells them so.
			FireFetchCompleted( e.Error );
		}

		private void Worker_DoWork( object sender, DoWorkEventArgs e ) {
			// The list address comes from FORUM_LIST_URL when it is set, or the built-in default
			// otherwise; the request times out after 10000 ms, which is ten seconds.
			string rawHtml = GetHttpPage( Environment.GetEnvironmentVariable( "FORUM_LIST_URL" ) ?? "http://www.codeproject.com/script/Forums/List.aspx", 10000 );
			HtmlDocument document = new HtmlDocument();
			document.LoadHtml( rawHtml );
			foreach( HtmlNode row in document.DocumentNode.SelectNodes( "//table[@id='ForumListTable']/tr" ) ) {
				HtmlNodeCollection cells = row.SelectNodes( "td" );
				// Only rows with exactly four cells are read: the name is in the first, the
				// description in the second and the post count in the fourth.
				if( cells.Count == 4 ) {
					string forumName = cells[ 0 ].InnerText.Trim();
					// Rows whose name starts with "forum", in any case, are skipped.
					if( !forumName.ToLowerInvariant().StartsWith( "forum" ) ) {
						int postCount = -1;
						// Thousands separators are stripped, so "1,234" parses as 1234; a count
						// that fails to parse becomes 0, because TryParse sets its result to 0 on
						// failure.
						int.TryParse( cells[ 3 ].InnerText.Replace( ",", string.Empty ).Trim(), out postCount );

						string description = cells[ 1 ].InnerText.Replace( "&nbsp;", string.Empty ).Trim();

						// Forums are matched by exact name. A known forum keeps its object, so its
						// previous count carries over, and a new one is added; a name that appears
						// twice on the page updates the same object.
						var localForums = forums.Where( forum => forum.Name == forumName );
						if( localForums.Count() == 0 ) {
							forums.Add( new CodeProjectForum() { Name = forumName, Description = description, PostCount = postCount, LastChecked = DateTime.Now } );
						} else {
							localForums.First().PostCount = postCount;
							localForums.First().LastChecked = DateTime.Now;
						}
					}
				}
			}
		}

		private string GetHttpPage( string url, int timeout ) {
			WebRequest request = WebRequest.Create( new Uri( url, UriKind.Absolute ) );
			request.Timeout = timeout;
			using( WebResponse response = request.GetResponse() ) {
				using( Stream dataStream = response.GetResponseStream() ) {
					using( StreamReader reader = new StreamReader( dataStream ) ) {

						return reader.ReadToEnd();
					}
				}
			}
		}

		public void FireFetchCompleted( Exception error ) {
			if( FetchCompleted != null ) {
				// Copies are handed out so listeners hold snapshots that later fetches on the
				// worker thread cannot change.
				FetchCompleted( this, new CodeProjectForumCountFetcherEventArgs() {
					FetchedForums = Array.AsReadOnly(
						forums.Select( f => f.Clone() )
						.ToArray()
					),
					Error = error
				} );
			}
		}
	}
}
