/*
 * Tests the forum count fetcher against a local HTTP server that serves a tab-separated data file
 * as the forum list table, with the fetcher pointed there through the FORUM_LIST_URL environment
 * variable. The constructor writes the data file, starts the server on a free port and hooks
 * FetchCompleted, which counts completions and completes the pending task. Fetch replaces that
 * task before each call, so a test must await one fetch before starting the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CodeProjectForumsPostCountMonitor.Model;
using Xunit;

namespace CodeProjectForumsPostCountMonitor.Tests {
	/// <summary>
	/// Fetches as the view model does, from the stand-in forum list page served on localhost.
	/// </summary>
	public class CodeProjectForumCountFetcherTests {
		private string dataFile = Path.GetTempFileName();
		private CodeProjectForumCountFetcher fetcher = new CodeProjectForumCountFetcher();
		private TaskCompletionSource<CodeProjectForumCountFetcherEventArgs> completed;
		private int completions;

		public CodeProjectForumCountFetcherTests() {
			// The first test expects only the C# and The Lounge rows back: the header row and the
			// three-cell row are left out, and the padded description with its entity comes back
			// trimmed.
			File.WriteAllText( this.dataFile,
				"Forums\tDescription\tLast post\tPosts\n" +
				"C#\t Discussions about C#&nbsp; \t2 mins ago\t1,234\n" +
				"Announcements\tA row with three cells\t4\n" +
				"The Lounge\tChit-chat\t1 min ago\t12,345\n" );
			int port = FreePort();
			ForumListServer.Program.Start( this.dataFile, "http://localhost:" + port + "/" );
			Environment.SetEnvironmentVariable( "FORUM_LIST_URL", "http://localhost:" + port + "/script/Forums/List.aspx" );
			this.fetcher.FetchCompleted += ( s, e ) => {
				Interlocked.Increment( ref this.completions );
				this.completed.TrySetResult( e );
			};
		}

		/// <summary>
		/// Binding port 0 lets the system choose an unused port, and the probe is stopped so the
		/// server can then take it.
		/// </summary>
		private static int FreePort() {
			var probe = new TcpListener( IPAddress.Loopback, 0 );
			probe.Start();
			int port = ( (IPEndPoint)probe.LocalEndpoint ).Port;
			probe.Stop();
			return port;
		}

		private Task<CodeProjectForumCountFetcherEventArgs> Fetch() {
			// Running continuations asynchronously keeps the awaiting test from resuming inside
			// the FetchCompleted handler.
			this.completed = new TaskCompletionSource<CodeProjectForumCountFetcherEventArgs>( TaskCreationOptions.RunContinuationsAsynchronously );
			this.fetcher.Fetch();
			// A fetch that never raises FetchCompleted fails the test after 30 seconds instead of
			// hanging it.
			return this.completed.Task.WaitAsync( TimeSpan.FromSeconds( 30 ) );
		}

		[Fact]
		public async Task FetchHandsOutEachForumsGainSinceTheLastFetch() {
			var first = ( await Fetch() ).FetchedForums;
			Assert.Equal( new[] { "C#", "The Lounge" }, first.Select( f => f.Name ) );
			Assert.Equal( new[] { 1234, 12345 }, first.Select( f => f.PostCount ) );
			Assert.All( first, f => Assert.Equal( 0, f.Delta ) );
			Assert.Equal( "Discussions about C#", first[ 0 ].Description );

			File.WriteAllText( this.dataFile,
				"Forums\tDescription\tLast post\tPosts\n" +
				"C#\tDiscussions about C#\tnow\t1,240\n" +
				"The Lounge\tChit-chat\tnow\t12,347\n" +
				"Web Development\tHTML and CSS\tnow\t50\n" );
			var second = ( await Fetch() ).FetchedForums;
			// Each gain is the new count minus the last: 1,240 − 1,234 = 6 and 12,347 − 12,345 =
			// 2, while a newly seen forum starts at 0.
			Assert.Equal( new[] { ( "C#", 1240, 6 ), ( "The Lounge", 12347, 2 ), ( "Web Development", 50, 0 ) },
				second.Select( f => ( f.Name, f.PostCount, f.Delta ) ) );
			// The first fetch's forums keep their counts after the second fetch.
			Assert.Equal( 1234, first[ 0 ].PostCount );
		}

		[Fact]
		public async Task FetchOfAPageThatCantBeHadHandsOutTheForumsAsTheyStood() {
			var first = await Fetch();
			// Nothing listens on a freshly probed port, so this request fails.
			Environment.SetEnvironmentVariable( "FORUM_LIST_URL", "http://localhost:" + FreePort() + "/script/Forums/List.aspx" );
			var second = await Fetch();
			Assert.Equal( first.FetchedForums.Select( f => ( f.Name, f.PostCount, f.Delta ) ), second.FetchedForums.Select( f => ( f.Name, f.PostCount, f.Delta ) ) );
			// The error goes with them, so a failed fetch is not taken for one with the same gains.
			Assert.Null( first.Error );
			Assert.NotNull( second.Error );
		}

		[Fact]
		public async Task FetchWhileAFetchIsRunningStartsNoSecondWorker() {
			var first = Fetch();
			this.fetcher.Fetch();
			await first;
			// The pause gives a second completion time to arrive before the count is checked.
			await Task.Delay( 500 );
			Assert.Equal( 1, this.completions );
		}
	}
}
