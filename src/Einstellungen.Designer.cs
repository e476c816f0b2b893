using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QuickFinder
{
	partial class Einstellungen
	{
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private IContainer components = null;

		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Einstellungen));
			this.dwlogin_groupBox = new System.Windows.Forms.GroupBox();
			this.dwlogin_auth_docuware_radioButton = new System.Windows.Forms.RadioButton();
			this.dwlogin_auth_win_radioButton = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.dwlogin_passphrase_textbox = new System.Windows.Forms.MaskedTextBox();
			this.dwlogin_passphrase_label = new System.Windows.Forms.Label();
			this.dwlogin_org_textbox = new System.Windows.Forms.TextBox();
			this.dwlogin_org_label = new System.Windows.Forms.Label();
			this.dwlogin_psurl_suffix_label = new System.Windows.Forms.Label();
			this.dwlogin_psurl_textbox = new System.Windows.Forms.TextBox();
			this.dwlogin_psurl_label = new System.Windows.Forms.Label();
			this.dwlogin_password_textbox = new System.Windows.Forms.MaskedTextBox();
			this.dwlogin_password_label = new System.Windows.Forms.Label();
			this.dwlogin_benutzername_label = new System.Windows.Forms.Label();
			this.dwlogin_benutzername_textbox = new System.Windows.Forms.TextBox();
			this.dtservice_groupBox = new System.Windows.Forms.GroupBox();
			this.dtservice_port_numericUpDown = new System.Windows.Forms.NumericUpDown();
			this.dtservice_port_label = new System.Windows.Forms.Label();
			this.dtservice_hostname_label = new System.Windows.Forms.Label();
			this.dtservice_hostname_textbox = new System.Windows.Forms.TextBox();
			this.speichern_button = new System.Windows.Forms.Button();
			this.schliessen_button = new System.Windows.Forms.Button();
			this.dwlogin_groupBox.SuspendLayout();
			this.dtservice_groupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dtservice_port_numericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// dwlogin_groupBox
			// 
			this.dwlogin_groupBox.Controls.Add(this.dwlogin_auth_docuware_radioButton);
			this.dwlogin_groupBox.Controls.Add(this.dwlogin_auth_win_radioButton);
			this.dwlogin_groupBox.Controls.Add(this.label1);
			this.dwlogin_groupBox.Controls.Add(this.dwlogin_passphrase_textbox);
			this.dwlogin_groupBox.Controls.Add(this.dwlogin_passphrase_label);
			this.dwlogin_groupBox.Controls.Add(this.dwlogin_org_textbox);
			this.dwlogin_groupBox.Controls.Add(this.dwlogin_org_label);
			this.dwlogin_groupBox.Controls.Add(this.dwlogin_psurl_suffix_label);
			this.dwlogin_groupBox.Controls.Add(this.dwlogin_psurl_textbox);
			this.dwlogin_groupBox.Controls.Add(this.dwlogin_psurl_label);
			this.dwlogin_groupBox.Controls.Add(this.dwlogin_password_textbox);
			this.dwlogin_groupBox.Controls.Add(this.dwlogin_password_label);
			this.dwlogin_groupBox.Controls.Add(this.dwlogin_benutzername_label);
			this.dwlogin_groupBox.Controls.Add(this.dwlogin_benutzername_textbox);
			this.dwlogin_groupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dwlogin_groupBox.Location = new System.Drawing.Point(5, 77);
			this.dwlogin_groupBox.Name = "dwlogin_groupBox";
			this.dwlogin_groupBox.Size = new System.Drawing.Size(436, 189);
			this.dwlogin_groupBox.TabIndex = 2;
			this.dwlogin_groupBox.TabStop = false;
			this.dwlogin_groupBox.Text = "DocuWare Login:";
			// 
			// dwlogin_auth_docuware_radioButton
			// 
			this.dwlogin_auth_docuware_radioButton.AutoSize = true;
			this.dwlogin_auth_docuware_radioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.dwlogin_auth_docuware_radioButton.Location = new System.Drawing.Point(245, 115);
			this.dwlogin_auth_docuware_radioButton.Name = "dwlogin_auth_docuware_radioButton";
			this.dwlogin_auth_docuware_radioButton.Size = new System.Drawing.Size(158, 17);
			this.dwlogin_auth_docuware_radioButton.TabIndex = 8;
			this.dwlogin_auth_docuware_radioButton.TabStop = true;
			this.dwlogin_auth_docuware_radioButton.Text = "DocuWare Authentifizierung";
			this.dwlogin_auth_docuware_radioButton.UseVisualStyleBackColor = true;
			this.dwlogin_auth_docuware_radioButton.CheckedChanged += new System.EventHandler(this.dwlogin_auth_radioButtons_CheckedChanged);
			// 
			// dwlogin_auth_win_radioButton
			// 
			this.dwlogin_auth_win_radioButton.AutoSize = true;
			this.dwlogin_auth_win_radioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.dwlogin_auth_win_radioButton.Location = new System.Drawing.Point(87, 115);
			this.dwlogin_auth_win_radioButton.Name = "dwlogin_auth_win_radioButton";
			this.dwlogin_auth_win_radioButton.Size = new System.Drawing.Size(150, 17);
			this.dwlogin_auth_win_radioButton.TabIndex = 7;
			this.dwlogin_auth_win_radioButton.TabStop = true;
			this.dwlogin_auth_win_radioButton.Text = "Windows Authentifizierung";
			this.dwlogin_auth_win_radioButton.UseVisualStyleBackColor = true;
			this.dwlogin_auth_win_radioButton.CheckedChanged += new System.EventHandler(this.dwlogin_auth_radioButtons_CheckedChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(11, 116);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(63, 13);
			this.label1.TabIndex = 6;
			this.label1.Text = "Anmeldung:";
			// 
			// dwlogin_passphrase_textbox
			// 
			this.dwlogin_passphrase_textbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.dwlogin_passphrase_textbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dwlogin_passphrase_textbox.Location = new System.Drawing.Point(290, 158);
			this.dwlogin_passphrase_textbox.Name = "dwlogin_passphrase_textbox";
			this.dwlogin_passphrase_textbox.PasswordChar = '*';
			this.dwlogin_passphrase_textbox.Size = new System.Drawing.Size(132, 20);
			this.dwlogin_passphrase_textbox.TabIndex = 14;
			// 
			// dwlogin_passphrase_label
			// 
			this.dwlogin_passphrase_label.AutoSize = true;
			this.dwlogin_passphrase_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dwlogin_passphrase_label.Location = new System.Drawing.Point(287, 141);
			this.dwlogin_passphrase_label.Name = "dwlogin_passphrase_label";
			this.dwlogin_passphrase_label.Size = new System.Drawing.Size(65, 13);
			this.dwlogin_passphrase_label.TabIndex = 13;
			this.dwlogin_passphrase_label.Text = "Passphrase:";
			// 
			// dwlogin_org_textbox
			// 
			this.dwlogin_org_textbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.dwlogin_org_textbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.dwlogin_org_textbox.Location = new System.Drawing.Point(14, 82);
			this.dwlogin_org_textbox.Name = "dwlogin_org_textbox";
			this.dwlogin_org_textbox.Size = new System.Drawing.Size(408, 20);
			this.dwlogin_org_textbox.TabIndex = 5;
			// 
			// dwlogin_org_label
			// 
			this.dwlogin_org_label.AutoSize = true;
			this.dwlogin_org_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.dwlogin_org_label.Location = new System.Drawing.Point(11, 66);
			this.dwlogin_org_label.Name = "dwlogin_org_label";
			this.dwlogin_org_label.Size = new System.Drawing.Size(69, 13);
			this.dwlogin_org_label.TabIndex = 4;
			this.dwlogin_org_label.Text = "Organisation:";
			// 
			// dwlogin_psurl_suffix_label
			// 
			this.dwlogin_psurl_suffix_label.AutoSize = true;
			this.dwlogin_psurl_suffix_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.dwlogin_psurl_suffix_label.Location = new System.Drawing.Point(321, 44);
			this.dwlogin_psurl_suffix_label.Name = "dwlogin_psurl_suffix_label";
			this.dwlogin_psurl_suffix_label.Size = new System.Drawing.Size(101, 13);
			this.dwlogin_psurl_suffix_label.TabIndex = 3;
			this.dwlogin_psurl_suffix_label.Text = "/docuware/platform";
			// 
			// dwlogin_psurl_textbox
			// 
			this.dwlogin_psurl_textbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.dwlogin_psurl_textbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.dwlogin_psurl_textbox.Location = new System.Drawing.Point(14, 41);
			this.dwlogin_psurl_textbox.Name = "dwlogin_psurl_textbox";
			this.dwlogin_psurl_textbox.Size = new System.Drawing.Size(307, 20);
			this.dwlogin_psurl_textbox.TabIndex = 2;
			// 
			// dwlogin_psurl_label
			// 
			this.dwlogin_psurl_label.AutoSize = true;
			this.dwlogin_psurl_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.dwlogin_psurl_label.Location = new System.Drawing.Point(11, 25);
			this.dwlogin_psurl_label.Name = "dwlogin_psurl_label";
			this.dwlogin_psurl_label.Size = new System.Drawing.Size(207, 13);
			this.dwlogin_psurl_label.TabIndex = 1;
			this.dwlogin_psurl_label.Text = "URL zu den DocuWare Platform Services:";
			// 
			// dwlogin_password_textbox
			// 
			this.dwlogin_password_textbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.dwlogin_password_textbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dwlogin_password_textbox.Location = new System.Drawing.Point(152, 158);
			this.dwlogin_password_textbox.Name = "dwlogin_password_textbox";
			this.dwlogin_password_textbox.PasswordChar = '*';
			this.dwlogin_password_textbox.Size = new System.Drawing.Size(132, 20);
			this.dwlogin_password_textbox.TabIndex = 12;
			// 
			// dwlogin_password_label
			// 
			this.dwlogin_password_label.AutoSize = true;
			this.dwlogin_password_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dwlogin_password_label.Location = new System.Drawing.Point(149, 141);
			this.dwlogin_password_label.Name = "dwlogin_password_label";
			this.dwlogin_password_label.Size = new System.Drawing.Size(53, 13);
			this.dwlogin_password_label.TabIndex = 11;
			this.dwlogin_password_label.Text = "Passwort:";
			// 
			// dwlogin_benutzername_label
			// 
			this.dwlogin_benutzername_label.AutoSize = true;
			this.dwlogin_benutzername_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dwlogin_benutzername_label.Location = new System.Drawing.Point(11, 141);
			this.dwlogin_benutzername_label.Name = "dwlogin_benutzername_label";
			this.dwlogin_benutzername_label.Size = new System.Drawing.Size(78, 13);
			this.dwlogin_benutzername_label.TabIndex = 9;
			this.dwlogin_benutzername_label.Text = "Benutzername:";
			// 
			// dwlogin_benutzername_textbox
			// 
			this.dwlogin_benutzername_textbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.dwlogin_benutzername_textbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dwlogin_benutzername_textbox.Location = new System.Drawing.Point(14, 158);
			this.dwlogin_benutzername_textbox.Name = "dwlogin_benutzername_textbox";
			this.dwlogin_benutzername_textbox.Size = new System.Drawing.Size(132, 20);
			this.dwlogin_benutzername_textbox.TabIndex = 10;
			// 
			// dtservice_groupBox
			// 
			this.dtservice_groupBox.Controls.Add(this.dtservice_port_numericUpDown);
			this.dtservice_groupBox.Controls.Add(this.dtservice_port_label);
			this.dtservice_groupBox.Controls.Add(this.dtservice_hostname_label);
			this.dtservice_groupBox.Controls.Add(this.dtservice_hostname_textbox);
			this.dtservice_groupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dtservice_groupBox.Location = new System.Drawing.Point(5, 0);
			this.dtservice_groupBox.Name = "dtservice_groupBox";
			this.dtservice_groupBox.Size = new System.Drawing.Size(436, 71);
			this.dtservice_groupBox.TabIndex = 1;
			this.dtservice_groupBox.TabStop = false;
			this.dtservice_groupBox.Text = "Verbindung zum DocuToolbox Service:";
			// 
			// dtservice_port_numericUpDown
			// 
			this.dtservice_port_numericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.dtservice_port_numericUpDown.Location = new System.Drawing.Point(246, 38);
			this.dtservice_port_numericUpDown.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
			this.dtservice_port_numericUpDown.Name = "dtservice_port_numericUpDown";
			this.dtservice_port_numericUpDown.Size = new System.Drawing.Size(75, 20);
			this.dtservice_port_numericUpDown.TabIndex = 4;
			this.dtservice_port_numericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// dtservice_port_label
			// 
			this.dtservice_port_label.AutoSize = true;
			this.dtservice_port_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dtservice_port_label.Location = new System.Drawing.Point(243, 21);
			this.dtservice_port_label.Name = "dtservice_port_label";
			this.dtservice_port_label.Size = new System.Drawing.Size(29, 13);
			this.dtservice_port_label.TabIndex = 3;
			this.dtservice_port_label.Text = "Port:";
			// 
			// dtservice_hostname_label
			// 
			this.dtservice_hostname_label.AutoSize = true;
			this.dtservice_hostname_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dtservice_hostname_label.Location = new System.Drawing.Point(11, 21);
			this.dtservice_hostname_label.Name = "dtservice_hostname_label";
			this.dtservice_hostname_label.Size = new System.Drawing.Size(79, 13);
			this.dtservice_hostname_label.TabIndex = 1;
			this.dtservice_hostname_label.Text = "Hostname / IP:";
			// 
			// dtservice_hostname_textbox
			// 
			this.dtservice_hostname_textbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.dtservice_hostname_textbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dtservice_hostname_textbox.Location = new System.Drawing.Point(14, 38);
			this.dtservice_hostname_textbox.Name = "dtservice_hostname_textbox";
			this.dtservice_hostname_textbox.Size = new System.Drawing.Size(227, 20);
			this.dtservice_hostname_textbox.TabIndex = 2;
			// 
			// speichern_button
			// 
			this.speichern_button.BackColor = System.Drawing.Color.White;
			this.speichern_button.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.speichern_button.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.speichern_button.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
			this.speichern_button.Location = new System.Drawing.Point(5, 274);
			this.speichern_button.Name = "speichern_button";
			this.speichern_button.Size = new System.Drawing.Size(241, 23);
			this.speichern_button.TabIndex = 3;
			this.speichern_button.Text = "Einstellungen speichern";
			this.speichern_button.UseVisualStyleBackColor = false;
			this.speichern_button.Click += new System.EventHandler(this.speichern_button_Click);
			// 
			// schliessen_button
			// 
			this.schliessen_button.BackColor = System.Drawing.Color.White;
			this.schliessen_button.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.schliessen_button.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.schliessen_button.ForeColor = System.Drawing.Color.Maroon;
			this.schliessen_button.Location = new System.Drawing.Point(252, 274);
			this.schliessen_button.Name = "schliessen_button";
			this.schliessen_button.Size = new System.Drawing.Size(189, 23);
			this.schliessen_button.TabIndex = 5;
			this.schliessen_button.Text = "Fenster schließen";
			this.schliessen_button.UseVisualStyleBackColor = false;
			this.schliessen_button.Click += new System.EventHandler(this.schliessen_button_Click);
			// 
			// Einstellungen
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(445, 302);
			this.Controls.Add(this.schliessen_button);
			this.Controls.Add(this.speichern_button);
			this.Controls.Add(this.dtservice_groupBox);
			this.Controls.Add(this.dwlogin_groupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Einstellungen";
			this.Text = "QuickFinder <version> - Einstellungen";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Konfiguration_FormClosed);
			this.Load += new System.EventHandler(this.Konfiguration_Load);
			this.dwlogin_groupBox.ResumeLayout(false);
			this.dwlogin_groupBox.PerformLayout();
			this.dtservice_groupBox.ResumeLayout(false);
			this.dtservice_groupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dtservice_port_numericUpDown)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.GroupBox dwlogin_groupBox;
		private System.Windows.Forms.TextBox dwlogin_org_textbox;
		private System.Windows.Forms.Label dwlogin_org_label;
		private System.Windows.Forms.Label dwlogin_psurl_suffix_label;
		private System.Windows.Forms.TextBox dwlogin_psurl_textbox;
		private System.Windows.Forms.Label dwlogin_psurl_label;
		private System.Windows.Forms.MaskedTextBox dwlogin_password_textbox;
		private System.Windows.Forms.Label dwlogin_password_label;
		private System.Windows.Forms.Label dwlogin_benutzername_label;
		private System.Windows.Forms.TextBox dwlogin_benutzername_textbox;
		private System.Windows.Forms.RadioButton dwlogin_auth_docuware_radioButton;
		private System.Windows.Forms.RadioButton dwlogin_auth_win_radioButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.MaskedTextBox dwlogin_passphrase_textbox;
		private System.Windows.Forms.Label dwlogin_passphrase_label;
		private System.Windows.Forms.GroupBox dtservice_groupBox;
		private System.Windows.Forms.Label dtservice_port_label;
		private System.Windows.Forms.Label dtservice_hostname_label;
		private System.Windows.Forms.TextBox dtservice_hostname_textbox;
		private System.Windows.Forms.NumericUpDown dtservice_port_numericUpDown;
		private System.Windows.Forms.Button speichern_button;
		private System.Windows.Forms.Button schliessen_button;
	}
}
