/*
 * Collects SQL Server connection details, restoring them from saved settings. On Log in it builds
 * a connection string, stores it in SolvizaDB and checks it. Only a successful check saves the
 * entered values and hands over to a new FormRebuild window; this form stays hidden until that
 * window closes.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using QualaTra.Properties;

namespace QualaTra
{
	public partial class FormLogin : Form
	{
		public FormLogin()
		{
			InitializeComponent();
			textBoxServer.Text = Settings.Default.SqlServer;
			textBoxDatabase.Text = Settings.Default.SqlDatabase;
			// Setting Checked fires checkBoxWinAuth_CheckedChanged only when the value changes. A
			// saved true therefore disables the login and password boxes, while a saved false
			// leaves them enabled as the designer made them.
			checkBoxWinAuth.Checked = Settings.Default.SqlWinAuth;
			textBoxLogin.Text = Settings.Default.SqlLogin;
			textBoxPassword.Text = Settings.Default.SqlPassword;
		}

		private void checkBoxWinAuth_CheckedChanged(object sender, EventArgs e)
		{
			textBoxLogin.Enabled = !checkBoxWinAuth.Checked;
			textBoxPassword.Enabled = !checkBoxWinAuth.Checked;
		}

		private void buttonLogin_Click(object sender, EventArgs e)
		{
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
			builder.DataSource = textBoxServer.Text;
			builder.InitialCatalog = textBoxDatabase.Text;
			if (checkBoxWinAuth.Checked)
			{
				builder.IntegratedSecurity = true;
			}
			else
			{
				builder.UserID = textBoxLogin.Text;
				builder.Password = textBoxPassword.Text;
			}
			// The string is stored before the check because VerifyDbConnection takes no connection
			// argument and works on SolvizaDB's stored string.
			SolvizaDB.ConnectionString = builder.ConnectionString;

			labelStatus.Text = "Connecting...";
			// The check runs on the UI thread, so Refresh paints "Connecting..." before the window
			// stops responding.
			Refresh();
			string sVersion = "";
			if (!SolvizaDB.VerifyDbConnection(ref sVersion))
			{
				labelStatus.Text = "Could not connect to the database " + textBoxDatabase.Text + " on " + textBoxServer.Text + ".";
				return;
			}
			labelStatus.Text = "Connected, database version " + sVersion + ".";

			Settings.Default.SqlServer = textBoxServer.Text;
			Settings.Default.SqlDatabase = textBoxDatabase.Text;
			Settings.Default.SqlWinAuth = checkBoxWinAuth.Checked;
			Settings.Default.SqlLogin = textBoxLogin.Text;
			Settings.Default.SqlPassword = textBoxPassword.Text;
			Settings.Default.Save();

			// The rebuild window takes over; closing it closes this form, which ends the program.
			FormRebuild formRebuild = new FormRebuild();
			formRebuild.FormClosed += delegate { Close(); };
			// Hiding keeps this form alive so the FormClosed handler above can close it later.
			Hide();
			formRebuild.Show();
		}
	}
}
