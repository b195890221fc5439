/*
 * Fixture that runs stubs/sqlserver.py with python3 on a free loopback port, passing a known login
 * and password, and kills the process when the test class is done. Parallel test runs are disabled
 * for the assembly because the tests share SolvizaDB's static connection string, the working
 * directory, the thread culture and the open forms.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QualaTra.Tests
{
	/// <summary>
	/// Starts the SQL Server stand-in of stubs/ on a free port.
	/// </summary>
	public class StandIn : IDisposable
	{
		public const string Login = "SolvizaScreenLogger";
		public const string Password = "test-password";
		public readonly int Port;
		private readonly Process m_Process;

		public StandIn()
		{
			// Binding port 0 lets the system pick a free port; the listener is stopped so the
			// script can bind that port.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			string root = AppDomain.CurrentDomain.BaseDirectory;
			// Walks up from the test binaries' folder until it reaches the folder holding
			// stubs/sqlserver.py.
			while (!File.Exists(Path.Combine(root, "stubs", "sqlserver.py")))
			{
				root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
			}
			ProcessStartInfo info = new ProcessStartInfo("python3",
				"stubs/sqlserver.py --port " + Port + " --login " + Login + " --password " + Password);
			info.WorkingDirectory = root;
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			m_Process = Process.Start(info);
			// Blocks until the script writes its first output line, so no test starts before that.
			m_Process.StandardOutput.ReadLine();
		}

		public string ConnectionString(string password)
		{
			return "Data Source=localhost," + Port + ";Initial Catalog=Solviza;User ID=" + Login + ";Password=" + password;
		}

		public void Dispose()
		{
			m_Process.Kill();
			m_Process.WaitForExit();
		}
	}
}
