namespace QualaTra
{
	partial class FormLogin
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
			this.labelServer = new System.Windows.Forms.Label();
			this.textBoxServer = new System.Windows.Forms.TextBox();
			this.labelDatabase = new System.Windows.Forms.Label();
			this.textBoxDatabase = new System.Windows.Forms.TextBox();
			this.checkBoxWinAuth = new System.Windows.Forms.CheckBox();
			this.labelLogin = new System.Windows.Forms.Label();
			this.textBoxLogin = new System.Windows.Forms.TextBox();
			this.labelPassword = new System.Windows.Forms.Label();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.buttonLogin = new System.Windows.Forms.Button();
			this.labelStatus = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelServer
			// 
			this.labelServer.AutoSize = true;
			this.labelServer.Location = new System.Drawing.Point(12, 15);
			this.labelServer.Name = "labelServer";
			this.labelServer.Text = "SQL Server:";
			// 
			// textBoxServer
			// 
			this.textBoxServer.Location = new System.Drawing.Point(130, 12);
			this.textBoxServer.Name = "textBoxServer";
			this.textBoxServer.Size = new System.Drawing.Size(220, 20);
			this.textBoxServer.TabIndex = 0;
			// 
			// labelDatabase
			// 
			this.labelDatabase.AutoSize = true;
			this.labelDatabase.Location = new System.Drawing.Point(12, 41);
			this.labelDatabase.Name = "labelDatabase";
			this.labelDatabase.Text = "Database:";
			// 
			// textBoxDatabase
			// 
			this.textBoxDatabase.Location = new System.Drawing.Point(130, 38);
			this.textBoxDatabase.Name = "textBoxDatabase";
			this.textBoxDatabase.Size = new System.Drawing.Size(220, 20);
			this.textBoxDatabase.TabIndex = 1;
			// 
			// checkBoxWinAuth
			// 
			this.checkBoxWinAuth.AutoSize = true;
			this.checkBoxWinAuth.Location = new System.Drawing.Point(130, 64);
			this.checkBoxWinAuth.Name = "checkBoxWinAuth";
			this.checkBoxWinAuth.TabIndex = 2;
			this.checkBoxWinAuth.Text = "Windows authentication";
			this.checkBoxWinAuth.CheckedChanged += new System.EventHandler(this.checkBoxWinAuth_CheckedChanged);
			// 
			// labelLogin
			// 
			this.labelLogin.AutoSize = true;
			this.labelLogin.Location = new System.Drawing.Point(12, 93);
			this.labelLogin.Name = "labelLogin";
			this.labelLogin.Text = "Login:";
			// 
			// textBoxLogin
			// 
			this.textBoxLogin.Location = new System.Drawing.Point(130, 90);
			this.textBoxLogin.Name = "textBoxLogin";
			this.textBoxLogin.Size = new System.Drawing.Size(220, 20);
			this.textBoxLogin.TabIndex = 3;
			// 
			// labelPassword
			// 
			this.labelPassword.AutoSize = true;
			this.labelPassword.Location = new System.Drawing.Point(12, 119);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Text = "Password:";
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Location = new System.Drawing.Point(130, 116);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new System.Drawing.Size(220, 20);
			this.textBoxPassword.TabIndex = 4;
			// 
			// buttonLogin
			// 
			this.buttonLogin.Location = new System.Drawing.Point(275, 145);
			this.buttonLogin.Name = "buttonLogin";
			this.buttonLogin.Size = new System.Drawing.Size(75, 23);
			this.buttonLogin.TabIndex = 5;
			this.buttonLogin.Text = "Log in";
			this.buttonLogin.Click += new System.EventHandler(this.buttonLogin_Click);
			// 
			// labelStatus
			// 
			this.labelStatus.Location = new System.Drawing.Point(12, 178);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(338, 36);
			// 
			// FormLogin
			// 
			this.AcceptButton = this.buttonLogin;
			this.ClientSize = new System.Drawing.Size(364, 222);
			this.Controls.Add(this.labelServer);
			this.Controls.Add(this.textBoxServer);
			this.Controls.Add(this.labelDatabase);
			this.Controls.Add(this.textBoxDatabase);
			this.Controls.Add(this.checkBoxWinAuth);
			this.Controls.Add(this.labelLogin);
			this.Controls.Add(this.textBoxLogin);
			this.Controls.Add(this.labelPassword);
			this.Controls.Add(this.textBoxPassword);
			this.Controls.Add(this.buttonLogin);
			this.Controls.Add(this.labelStatus);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "FormLogin";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Back end - Log in";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label labelServer;
		private System.Windows.Forms.TextBox textBoxServer;
		private System.Windows.Forms.Label labelDatabase;
		private System.Windows.Forms.TextBox textBoxDatabase;
		private System.Windows.Forms.CheckBox checkBoxWinAuth;
		private System.Windows.Forms.Label labelLogin;
		private System.Windows.Forms.TextBox textBoxLogin;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.Button buttonLogin;
		private System.Windows.Forms.Label labelStatus;
	}
}
