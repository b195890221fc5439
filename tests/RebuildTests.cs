/*
 * Runs the rebuild end to end on the folder tree from Helpers.MakeDrive, mostly through
 * FormRebuild as a user would. Each test reads the window's log back to check reported session
 * errors and the summary line. It then inspects the CSV tables, the session folders left on disk
 * and the database tables. Separate tests cover verify-only mode, stopping and restarting one
 * processor directly, and starts that must be refused.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace QualaTra.Tests
{
	public class RebuildTests : IClassFixture<StandIn>
	{
		private readonly StandIn m_StandIn;

		public RebuildTests(StandIn standIn)
		{
			m_StandIn = standIn;
			// xUnit builds a new instance for every test, so this runs before each one. It resets
			// the connection string, which the refused-start test changes to a wrong password, and
			// empties both tables.
			SolvizaDB.ConnectionString = standIn.ConnectionString(StandIn.Password);
			SolvizaDB.ExecSimpleQuery("DELETE FROM dbo.tblRecording");
			SolvizaDB.ExecSimpleQuery("DELETE FROM dbo.tblSession");
		}

		/// <summary>Runs the rebuild window as a user does and returns its log.</summary>
		static List<string> RunWindow(string mechanism, bool verifyOnly, string configuratorName = "Conf1", bool chooseDrive = true)
		{
			FormRebuild form = new FormRebuild();
			try
			{
				form.Show();
				// Item 1 is drive D, the only drive MakeDrive creates; chooseDrive false leaves no
				// drive checked.
				Helpers.Find<CheckedListBox>(form, "checkedListBoxDrives").SetItemChecked(1, chooseDrive);
				Helpers.Find<TextBox>(form, "textBoxConfiguratorName").Text = configuratorName;
				Helpers.Find<ComboBox>(form, "comboBoxIndexMechanism").SelectedItem = mechanism;
				Helpers.Find<CheckBox>(form, "checkBoxVerifyOnly").Checked = verifyOnly;
				Button start = Helpers.Find<Button>(form, "buttonStart");
				start.PerformClick();
				// Start stays enabled after a refused start, so the wait ends at once. After a
				// successful start it ends when RebuildComplete re-enables the button.
				Helpers.Pump(() => start.Enabled);
				return Helpers.Find<ListBox>(form, "listBoxLog").Items.Cast<object>().Select(o => o.ToString()).ToList();
			}
			finally
			{
				// Closing fires FormClosing, which stops the processor if the wait timed out with
				// it still running.
				form.Close();
			}
		}

		static Dictionary<string, int> SessionErrors(List<string> log)
		{
			Dictionary<string, int> errors = new Dictionary<string, int>();
			foreach (string line in log.Where(l => l.StartsWith("Session error ")))
			{
				// Lines read "Session error <code>: <path>"; splitting into at most two parts
				// keeps any ": " inside the path.
				string[] parts = line.Substring("Session error ".Length).Split(new[] { ": " }, 2, StringSplitOptions.None);
				// GetFileName reduces the session path to its folder name, such as E4; Add throws
				// if one session is reported twice.
				errors.Add(Path.GetFileName(parts[1]), int.Parse(parts[0]));
			}
			return errors;
		}

		static string[] Sorted(string file)
		{
			// Ordinal sorting makes the comparison independent of the order in which sessions are
			// written.
			return File.ReadAllLines(file).OrderBy(l => l, StringComparer.Ordinal).ToArray();
		}

		[Fact]
		public void CsvRebuildWritesGoodSessionsAndDeletesFailedOnes()
		{
			string data = Helpers.MakeDrive(false);
			List<string> log = RunWindow("CSV", false);

			Assert.Equal(Helpers.ExpectedErrors, SessionErrors(log));
			Assert.Contains("Rebuild succeeded.", log);
			// Two workstation folders hold 11 sessions: G1, G2 and the nine failing cases.
			Assert.StartsWith("Workstations: 2, sessions: 11, session errors: 6,", log.Last());
			string table = Path.Combine(data, "SessionTable.csv");
			Assert.Equal(Helpers.Header, File.ReadAllLines(table)[0]);
			string[] expected = { Helpers.Header, Helpers.Line("G1", "12", "EVT_1:EVT_2", 0, Helpers.End), Helpers.Line("G2", "7", "EVT_3", 1, Helpers.End) };
			Assert.Equal(expected, Sorted(table));
			// Failing session folders are deleted, so each workstation keeps only its good
			// session.
			Assert.Equal(new[] { "G1" }, Directory.GetDirectories(Path.Combine(data, "WS1")).Select(Path.GetFileName));
			Assert.Equal(new[] { "G2" }, Directory.GetDirectories(Path.Combine(data, "WS2")).Select(Path.GetFileName));
			Assert.False(File.Exists(Path.Combine(data, "SessionTable_rebuild.csv")));

			// A second rebuild keeps the first table as the previous one.
			log = RunWindow("CSV", false);
			// The first run deleted the failing folders, so only G1 and G2 are counted.
			Assert.StartsWith("Workstations: 2, sessions: 2, session errors: 0,", log.Last());
			Assert.Equal(expected, Sorted(Path.Combine(data, "SessionTable_previous.csv")));
			Assert.Equal(expected, Sorted(table));
		}

		[Fact]
		public void SqlRebuildInsertsUpdatesAndDeletesSessionsWithRecordings()
		{
			string data = Helpers.MakeDrive(true);
			DateTime t = new DateTime(2024, 1, 1);
			// G2 is stored beforehand with other values so the rebuild must update it. E4 and its
			// recording EVT_5 are stored so a failing session already in the database must be
			// removed.
			Assert.True(SolvizaDB.InsertSession("G2", "Old", "5.0", "cfg.xml", "ex.xml", "res.xml", "rep.xml", t, t, 1, "site.xml", 1, false));
			Assert.True(SolvizaDB.InsertSession("E4", "Old", "5.0", "cfg.xml", "ex.xml", "res.xml", "rep.xml", t, t, 1, "site.xml", 1, false));
			Assert.True(SolvizaDB.InsertRecording("EVT_5", "E4"));

			// Finnish writes times with dots; the database must still get the right times.
			CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("fi-FI");
			List<string> log;
			try
			{
				log = RunWindow("SQL", false);
			}
			finally
			{
				CultureInfo.DefaultThreadCurrentCulture = null;
			}

			Assert.Equal(Helpers.ExpectedErrors, SessionErrors(log));
			Assert.StartsWith("Workstations: 2, sessions: 11, session errors: 6,", log.Last());
			// G1 is inserted and G2 updated, each with its own times; only G2 is flagged valid.
			Assert.StartsWith("2024-05-06 08:00:00", SolvizaDB.ExecStringValueQuery("SELECT EndTime FROM dbo.tblSession WHERE SessionId = 'G1'"));
			Assert.StartsWith("2024-05-06 08:00:00", SolvizaDB.ExecStringValueQuery("SELECT EndTime FROM dbo.tblSession WHERE SessionId = 'G2'"));
			// Lock carries the valid flag; only G2's line has ValidSession 1.
			Assert.Equal("G2", SolvizaDB.ExecStringValueQuery("SELECT SessionId FROM dbo.tblSession WHERE Lock = 'True'"));
			Assert.True(SolvizaDB.ExistRecording("EVT_1"));
			Assert.True(SolvizaDB.ExistRecording("EVT_2"));
			Assert.Equal("G1", SolvizaDB.ExecStringValueQuery("SELECT SessionId FROM dbo.tblRecording WHERE RecordingId = 'EVT_2'"));
			Assert.Equal("Conf1", SolvizaDB.ExecStringValueQuery("SELECT ConfiguratorName FROM dbo.tblSession WHERE SessionId = 'G2'"));
			Assert.False(SolvizaDB.ExistSession("E4"));
			Assert.False(SolvizaDB.ExistRecording("EVT_5"));
			Assert.Equal("2", SolvizaDB.ExecStringValueQuery("SELECT CAST(COUNT(*) AS NVARCHAR(10)) FROM dbo.tblSession"));
			Assert.Equal("2", SolvizaDB.ExecStringValueQuery("SELECT CAST(COUNT(*) AS NVARCHAR(10)) FROM dbo.tblRecording"));
			// The SQL mechanism removes the old CSV table that MakeDrive wrote.
			Assert.False(File.Exists(Path.Combine(data, "SessionTable.csv")));
		}

		[Fact]
		public void VerifyOnlyReportsTheSameAndChangesNothing()
		{
			string data = Helpers.MakeDrive(true);
			// Every path is recorded so the tree can be compared after the run.
			string[] before = Directory.GetFileSystemEntries(data, "*", SearchOption.AllDirectories);

			List<string> log = RunWindow("SQL", true);

			Assert.Equal(Helpers.ExpectedErrors, SessionErrors(log));
			Assert.Contains("Rebuild succeeded.", log);
			Assert.StartsWith("Workstations: 2, sessions: 11, session errors: 6,", log.Last());
			Assert.Equal(before, Directory.GetFileSystemEntries(data, "*", SearchOption.AllDirectories));
			Assert.Equal("old table", File.ReadAllText(Path.Combine(data, "SessionTable.csv")));
			// The database stays as empty as the constructor left it.
			Assert.Equal("0", SolvizaDB.ExecStringValueQuery("SELECT CAST(COUNT(*) AS NVARCHAR(10)) FROM dbo.tblSession"));
		}

		[Fact]
		public void StopEndsAfterTheCurrentSessionAndAStartAfterItRunsToTheEnd()
		{
			string data = Helpers.MakeDrive(true);
			object[] complete = null;
			using (Control gui = new Control())
			{
				// Reading Handle creates the control's window handle before the control is handed
				// to the processor.
				IntPtr handle = gui.Handle;
				RebuildProcessor processor = new RebuildProcessor(gui, path => { },
					(session, error) => { }, message => { },
					(success, workstations, sessions, sessionErrors) => complete = new object[] { success, workstations, sessions },
					RebuildProcessor.eIndexMechanism.CSV, "Conf1", new List<string> { "D" }, false);
				Assert.True(processor.Start());
				// Stop right after Start lets the first session finish. The summary then reads
				// false, 1 workstation and 1 session, and the old table is left untouched.
				processor.Stop();
				Helpers.Pump(() => complete != null);
				Assert.Equal(new object[] { false, 1, 1 }, complete);
				Assert.Equal("old table", File.ReadAllText(Path.Combine(data, "SessionTable.csv")));

				complete = null;
				// The same processor is started again and this time runs to completion.
				Assert.True(processor.Start());
				Helpers.Pump(() => complete != null);
			}
			Assert.Equal(true, complete[0]);
			// A completed CSV run keeps the old table as SessionTable_previous.csv.
			Assert.Equal("old table", File.ReadAllText(Path.Combine(data, "SessionTable_previous.csv")));
		}

		[Fact]
		public void RefusedStartsSayTheRebuildDidNotStart()
		{
			// Each call breaks one condition: mechanism None, an empty configurator name, no drive
			// checked, then SQL with a wrong password.
			Assert.Contains("The rebuild did not start.", RunWindow("None", false));
			Assert.Contains("The rebuild did not start.", RunWindow("CSV", false, ""));
			Assert.Contains("The rebuild did not start.", RunWindow("CSV", false, "Conf1", false));
			SolvizaDB.ConnectionString = m_StandIn.ConnectionString("wrong");
			Assert.Contains("The rebuild did not start.", RunWindow("SQL", false));
		}
	}
}
