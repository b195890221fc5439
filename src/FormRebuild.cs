/*
 * Lets the user pick drives, a configurator name, an index mechanism and verify-only mode, then
 * runs a RebuildProcessor that reports back through four callbacks into this window: progress
 * text, per-session errors, log lines and a final summary. Start saves the name and mechanism to
 * settings before trying to start. Start and Stop swap their enabled states between a successful
 * start and completion. Closing the window stops a processor if one was created.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QualaTra.Properties;

namespace QualaTra
{
	public partial class FormRebuild : Form
	{
		/// <summary>
		/// Null until the first Start click. A refused start still replaces it, but Stop is enabled
		/// only after a successful start.
		/// </summary>
		private RebuildProcessor m_Processor = null;

		public FormRebuild()
		{
			InitializeComponent();
			// Letters C through Z give 24 items, so item index 1 is drive D.
			for (char c = 'C'; c <= 'Z'; c++)
			{
				checkedListBoxDrives.Items.Add(c.ToString());
			}
			comboBoxIndexMechanism.Items.AddRange(Enum.GetNames(typeof(RebuildProcessor.eIndexMechanism)));
			// Enum.GetNames lists names ordered by value, so a list index equals the enum value
			// only while the values run 0, 1, 2 and so on. The cast in buttonStart_Click relies on
			// this, and a saved index outside the list makes this assignment throw.
			comboBoxIndexMechanism.SelectedIndex = Settings.Default.IndexMechanism;
			textBoxConfiguratorName.Text = Settings.Default.ConfiguratorName;
		}

		private void buttonStart_Click(object sender, EventArgs e)
		{
			Settings.Default.ConfiguratorName = textBoxConfiguratorName.Text;
			Settings.Default.IndexMechanism = comboBoxIndexMechanism.SelectedIndex;
			Settings.Default.Save();

			List<string> drives = new List<string>();
			foreach (object drive in checkedListBoxDrives.CheckedItems)
			{
				drives.Add(drive.ToString());
			}
			listBoxLog.Items.Clear();
			m_Processor = new RebuildProcessor(this,
				new RebuildProcessor.DelegateUpdateProgress(UpdateProgress),
				new RebuildProcessor.DelegateSessionError(SessionError),
				new RebuildProcessor.DelegateLogError(Log),
				new RebuildProcessor.DelegateRebuildComplete(RebuildComplete),
				(RebuildProcessor.eIndexMechanism)comboBoxIndexMechanism.SelectedIndex,
				textBoxConfiguratorName.Text, drives, checkBoxVerifyOnly.Checked);
			if (!m_Processor.Start())
			{
				Log("The rebuild did not start.");
				Log("It needs the index mechanism CSV or SQL, a configurator name, a drive, and for SQL a reachable database.");
				return;
			}
			Log(checkBoxVerifyOnly.Checked ? "Verifying..." : "Rebuilding...");
			buttonStart.Enabled = false;
			buttonStop.Enabled = true;
		}

		private void buttonStop_Click(object sender, EventArgs e)
		{
			m_Processor.Stop();
		}

		private void UpdateProgress(string sWorkstationPath)
		{
			labelProgress.Text = sWorkstationPath;
		}

		private void SessionError(string sSessionId, int nError)
		{
			Log("Session error " + nError + ": " + sSessionId);
		}

		private void Log(string sMessage)
		{
			listBoxLog.Items.Add(sMessage);
			// Setting TopIndex to the last item scrolls the newest message into view.
			listBoxLog.TopIndex = listBoxLog.Items.Count - 1;
		}

		private void RebuildComplete(bool bSuccess, int nNumWorkstations, int nNumSessions, int nNumSessionErrors)
		{
			Log(bSuccess ? "Rebuild succeeded." : "Rebuild did not succeed.");
			Log("Workstations: " + nNumWorkstations + ", sessions: " + nNumSessions + ", session errors: " + nNumSessionErrors +
				", duration: " + m_Processor.Duration);
			labelProgress.Text = "";
			buttonStart.Enabled = true;
			buttonStop.Enabled = false;
		}

		private void FormRebuild_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (m_Processor != null)
			{
				// IsExiting is set before Stop so it is already true while the processor stops.
				m_Processor.IsExiting = true;
				m_Processor.Stop();
			}
		}
	}
}
