/*
 * Supports the tests: it finds controls by name and pumps the message loop while background work
 * finishes. It also builds a temporary drive folder of session folders, each breaking one rule,
 * and holds the error code each should get.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace QualaTra.Tests
{
	static class Helpers
	{
		public const string Header = "Name,SessionId,Start,End,Configuration_file,Example_file,Result_file,Report_file,NumberOfDataRecords,Version,Site_file,Version_Number,Events,ValidSession";

		public static T Find<T>(Control parent, string name) where T : Control
		{
			// Searches all descendants; with no match, indexing [0] throws and fails the test.
			return (T)parent.Controls.Find(name, true)[0];
		}

		/// <summary>Runs the window's message loop until done() or 30 seconds.</summary>
		public static void Pump(Func<bool> done)
		{
			// Returns after 30 seconds even if done() never became true, so callers must assert on
			// the outcome themselves.
			DateTime until = DateTime.Now.AddSeconds(30);
			while (!done() && DateTime.Now < until)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			// One more pass handles messages posted in the moment done() turned true.
			Application.DoEvents();
		}

		public const string End = "2024-05-06_08:00:00";

		public static string Line(string id, string records, string events, int valid, string end)
		{
			// Produces the 14 fields of Header in order. Records, events, the valid flag and the
			// end time vary per case, while the start time is fixed.
			return "rec," + id + ",2024-05-06_07:08:09," + end + ",cfg.xml,ex.xml,res.xml,rep.xml," + records + ",5.1,site.xml,3," + events + "," + valid;
		}

		/// <summary>
		/// A null sessionCsv leaves out Session.csv, and a negative length leaves out the matching
		/// data file. Otherwise each data file gets that many characters, 10 by default.
		/// </summary>
		static void Session(string data, string ws, string id, string sessionCsv, int eventsLength = 10, int indexLength = 10)
		{
			string dir = Path.Combine(data, ws, id);
			Directory.CreateDirectory(dir);
			if (sessionCsv != null)
				File.WriteAllText(Path.Combine(dir, "Session.csv"), sessionCsv);
			if (eventsLength >= 0)
				File.WriteAllText(Path.Combine(dir, "SessionEvents.csv"), new string('e', eventsLength));
			if (indexLength >= 0)
				File.WriteAllText(Path.Combine(dir, "SessionIndex.csv"), new string('i', indexLength));
		}

		/// <summary>
		/// Makes drive D's data folder under a new working folder: two good sessions (G1, G2) and one
		/// session for each error code (E1 to E8, and E2b for a session without recordings).
		/// </summary>
		public static string MakeDrive(bool withOldTable)
		{
			string root = Path.Combine(Path.GetTempPath(), "qualatra-" + Guid.NewGuid().ToString("N"));
			// "D:" becomes a folder name under the new root, and the working directory moves to
			// that root so drive D resolves inside it.
			string data = Path.Combine(root, "D:", "SolvizaServerData");
			Directory.CreateDirectory(data);
			Environment.CurrentDirectory = root;
			const string start = "2024-05-06_07:08:09";
			string nl = Environment.NewLine;
			Session(data, "WS1", "G1", Header + nl + Line("G1", "12", "EVT_1:EVT_2", 0, End));
			Session(data, "WS2", "G2", Header + nl + Line("G2", "7", "EVT_3", 1, End));
			Session(data, "WS1", "E1", null);
			Session(data, "WS1", "E2", Header + nl);
			Session(data, "WS1", "E2b", Header + nl + Line("E2b", "12", "(none)", 0, End));
			Session(data, "WS2", "E3", Header + nl + Line("E3", "many", "EVT_4", 0, End));
			Session(data, "WS2", "E4", Header + nl + Line("E4", "12", "EVT_5", 0, End), -1);
			Session(data, "WS2", "E5", Header + nl + Line("E5", "12", "EVT_6", 0, End), 78);
			Session(data, "WS2", "E6", Header + nl + Line("E6", "12", "EVT_7", 0, End), 10, -1);
			Session(data, "WS2", "E7", Header + nl + Line("E7", "12", "EVT_8", 0, End), 10, 93);
			// E8's end time equals its start time.
			Session(data, "WS2", "E8", Header + nl + Line("E8", "12", "EVT_9", 1, start));
			if (withOldTable)
				File.WriteAllText(Path.Combine(data, "SessionTable.csv"), "old table");
			return data;
		}

		/// <summary>
		/// Keys are session folder names, matching what SessionErrors in the rebuild tests reduces
		/// logged paths to; E2 and E2b share code 2.
		/// </summary>
		public static readonly Dictionary<string, int> ExpectedErrors = new Dictionary<string, int>
		{
			{ "E1", 1 }, { "E2", 2 }, { "E2b", 2 }, { "E3", 3 }, { "E4", 4 }, { "E5", 5 }, { "E6", 6 }, { "E7", 7 }, { "E8", 8 }
		};
	}
}
