namespace QualaTra
{
	partial class FormRebuild
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelDrives = new System.Windows.Forms.Label();
			this.checkedListBoxDrives = new System.Windows.Forms.CheckedListBox();
			this.labelConfiguratorName = new System.Windows.Forms.Label();
			this.textBoxConfiguratorName = new System.Windows.Forms.TextBox();
			this.labelIndexMechanism = new System.Windows.Forms.Label();
			this.comboBoxIndexMechanism = new System.Windows.Forms.ComboBox();
			this.checkBoxVerifyOnly = new System.Windows.Forms.CheckBox();
			this.buttonStart = new System.Windows.Forms.Button();
			this.buttonStop = new System.Windows.Forms.Button();
			this.labelProgress = new System.Windows.Forms.Label();
			this.listBoxLog = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// labelDrives
			// 
			this.labelDrives.AutoSize = true;
			this.labelDrives.Location = new System.Drawing.Point(12, 12);
			this.labelDrives.Name = "labelDrives";
			this.labelDrives.Text = "Drives:";
			// 
			// checkedListBoxDrives
			// 
			this.checkedListBoxDrives.CheckOnClick = true;
			this.checkedListBoxDrives.Location = new System.Drawing.Point(12, 30);
			this.checkedListBoxDrives.Name = "checkedListBoxDrives";
			this.checkedListBoxDrives.Size = new System.Drawing.Size(60, 124);
			this.checkedListBoxDrives.TabIndex = 0;
			// 
			// labelConfiguratorName
			// 
			this.labelConfiguratorName.AutoSize = true;
			this.labelConfiguratorName.Location = new System.Drawing.Point(90, 33);
			this.labelConfiguratorName.Name = "labelConfiguratorName";
			this.labelConfiguratorName.Text = "Configurator name:";
			// 
			// textBoxConfiguratorName
			// 
			this.textBoxConfiguratorName.Location = new System.Drawing.Point(210, 30);
			this.textBoxConfiguratorName.Name = "textBoxConfiguratorName";
			this.textBoxConfiguratorName.Size = new System.Drawing.Size(200, 20);
			this.textBoxConfiguratorName.TabIndex = 1;
			// 
			// labelIndexMechanism
			// 
			this.labelIndexMechanism.AutoSize = true;
			this.labelIndexMechanism.Location = new System.Drawing.Point(90, 62);
			this.labelIndexMechanism.Name = "labelIndexMechanism";
			this.labelIndexMechanism.Text = "Index mechanism:";
			// 
			// comboBoxIndexMechanism
			// 
			this.comboBoxIndexMechanism.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxIndexMechanism.Location = new System.Drawing.Point(210, 59);
			this.comboBoxIndexMechanism.Name = "comboBoxIndexMechanism";
			this.comboBoxIndexMechanism.Size = new System.Drawing.Size(100, 21);
			this.comboBoxIndexMechanism.TabIndex = 2;
			// 
			// checkBoxVerifyOnly
			// 
			this.checkBoxVerifyOnly.AutoSize = true;
			this.checkBoxVerifyOnly.Location = new System.Drawing.Point(210, 88);
			this.checkBoxVerifyOnly.Name = "checkBoxVerifyOnly";
			this.checkBoxVerifyOnly.TabIndex = 3;
			this.checkBoxVerifyOnly.Text = "Verify only";
			// 
			// buttonStart
			// 
			this.buttonStart.Location = new System.Drawing.Point(254, 125);
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.Size = new System.Drawing.Size(75, 23);
			this.buttonStart.TabIndex = 4;
			this.buttonStart.Text = "Start";
			this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
			// 
			// buttonStop
			// 
			this.buttonStop.Enabled = false;
			this.buttonStop.Location = new System.Drawing.Point(335, 125);
			this.buttonStop.Name = "buttonStop";
			this.buttonStop.Size = new System.Drawing.Size(75, 23);
			this.buttonStop.TabIndex = 5;
			this.buttonStop.Text = "Stop";
			this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
			// 
			// labelProgress
			// 
			this.labelProgress.Location = new System.Drawing.Point(12, 162);
			this.labelProgress.Name = "labelProgress";
			this.labelProgress.Size = new System.Drawing.Size(560, 18);
			// 
			// listBoxLog
			// 
			this.listBoxLog.HorizontalScrollbar = true;
			this.listBoxLog.Location = new System.Drawing.Point(12, 184);
			this.listBoxLog.Name = "listBoxLog";
			this.listBoxLog.Size = new System.Drawing.Size(560, 238);
			this.listBoxLog.TabIndex = 6;
			// 
			// FormRebuild
			// 
			this.ClientSize = new System.Drawing.Size(584, 434);
			this.Controls.Add(this.labelDrives);
			this.Controls.Add(this.checkedListBoxDrives);
			this.Controls.Add(this.labelConfiguratorName);
			this.Controls.Add(this.textBoxConfiguratorName);
			this.Controls.Add(this.labelIndexMechanism);
			this.Controls.Add(this.comboBoxIndexMechanism);
			this.Controls.Add(this.checkBoxVerifyOnly);
			this.Controls.Add(this.buttonStart);
			this.Controls.Add(this.buttonStop);
			this.Controls.Add(this.labelProgress);
			this.Controls.Add(this.listBoxLog);
			this.Name = "FormRebuild";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Back end - Rebuild session index";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormRebuild_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label labelDrives;
		private System.Windows.Forms.CheckedListBox checkedListBoxDrives;
		private System.Windows.Forms.Label labelConfiguratorName;
		private System.Windows.Forms.TextBox textBoxConfiguratorName;
		private System.Windows.Forms.Label labelIndexMechanism;
		private System.Windows.Forms.ComboBox comboBoxIndexMechanism;
		private System.Windows.Forms.CheckBox checkBoxVerifyOnly;
		private System.Windows.Forms.Button buttonStart;
		private System.Windows.Forms.Button buttonStop;
		private System.Windows.Forms.Label labelProgress;
		private System.Windows.Forms.ListBox listBoxLog;
	}
}
