// Stand-in for the forum site's list page, which can't be reached from here: serves the rows of a
// data file as the page's ForumListTable.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace ForumListServer {
	/// <summary>
	/// Usage: ForumListServer &lt;data file&gt; [&lt;address prefix&gt;]; the data file holds one table row a
	/// line, cells separated by tabs.
	/// </summary>
	public static class Program {
		public static void Main( string[] args ) {
			Start( args[ 0 ], args.Length > 1 ? args[ 1 ] : "http://localhost:8080/" );
			Thread.Sleep( Timeout.Infinite );
		}

		/// <summary>
		/// Listens at the prefix and answers every GET, whatever its path, from the data file read
		/// afresh, on a background thread.
		/// </summary>
		public static void Start( string dataFile, string prefix ) {
			var listener = new HttpListener();
			listener.Prefixes.Add( prefix );
			listener.Start();
			new Thread( () => {
				while( true ) {
					HttpListenerContext context = listener.GetContext();
					var rows = File.ReadAllLines( dataFile )
						.Select( line => "<tr>" + string.Concat( line.Split( '\t' ).Select( cell => "<td>" + cell + "</td>" ) ) + "</tr>\n" );
					byte[] page = Encoding.UTF8.GetBytes( "<html><body>\n<table id=\"ForumListTable\">\n" + string.Concat( rows ) + "</table>\n</body></html>\n" );
					context.Response.ContentType = "text/html; charset=utf-8";
					context.Response.OutputStream.Write( page, 0, page.Length );
					context.Response.Close();
				}
			} ) { IsBackground = true }.Start();
		}
	}
}
