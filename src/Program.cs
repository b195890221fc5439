using System;
using System.Windows.Forms;

namespace QualaTra
{
	static class Program
	{
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// The login form runs the message loop; closing it ends the application.
			Application.Run(new FormLogin() );
		}
	}
}
