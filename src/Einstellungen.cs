/*
 * Settings dialog that copies the static Config values into its controls on load and writes the
 * edited values back on save. The menu item passed to the constructor is disabled while the dialog
 * is open and enabled again when it closes. Saving assigns every Config field, starts a profile
 * sync, saves the config and closes the form.
 */
using System;
using System.Windows.Forms;

using DocuToolbox.Shared;

namespace QuickFinder
{
	internal partial class Einstellungen : Form
	{
		/// <summary>
		/// Menu item that is disabled in Konfiguration_Load and enabled again in
		/// Konfiguration_FormClosed.
		/// </summary>
		private ToolStripMenuItem menuitem;

		internal Einstellungen(ToolStripMenuItem menuitem)
		{
			this.menuitem = menuitem;
			InitializeComponent();
			Shared_Tools.SetFormVersionText(this);
		}

		private void Konfiguration_Load(object sender, EventArgs e)
		{
			menuitem.Enabled = false;

			dtservice_hostname_textbox.Text = Config.docutoolbox_host;
			// The designer limits this control to 0..65535, so a stored port outside that range
			// makes the assignment throw.
			dtservice_port_numericUpDown.Value = Config.docutoolbox_port;

			dwlogin_psurl_textbox.Text = Config.docuware_login_ps_baseurl;
			dwlogin_org_textbox.Text = Config.docuware_login_org;

			dwlogin_benutzername_textbox.Text = Config.docuware_login_username;
			dwlogin_password_textbox.Text = Config.docuware_login_password;
			dwlogin_passphrase_textbox.Text = Config.docuware_login_passphrase;

			// Checking a radio button raises CheckedChanged; with Windows authentication this
			// clears the credentials loaded just above.
			if (!Config.docuware_use_winauth) dwlogin_auth_docuware_radioButton.Checked = true;
			else dwlogin_auth_win_radioButton.Checked = true;
		}
		private void Konfiguration_FormClosed(object sender, FormClosedEventArgs e)
		{
			menuitem.Enabled = true;
			Shared_Tools.RunGC();
		}

		// Oberfläche/Eingaben
		private void dwlogin_auth_radioButtons_CheckedChanged(object sender, EventArgs e)
		{
			// Both radio buttons share this handler, and only the Windows button's state is read.
			bool use_winauth = dwlogin_auth_win_radioButton.Checked;

			dwlogin_benutzername_textbox.Enabled = !use_winauth;
			dwlogin_password_textbox.Enabled = !use_winauth;
			dwlogin_passphrase_textbox.Enabled = !use_winauth;

			if (use_winauth)
			{
				dwlogin_benutzername_textbox.Text = "";
				dwlogin_password_textbox.Text = "";
				dwlogin_passphrase_textbox.Text = "";
			}
		}

		private void speichern_button_Click(object sender, EventArgs e)
		{
			Config.docutoolbox_host = dtservice_hostname_textbox.Text;
			Config.docutoolbox_port = (int)dtservice_port_numericUpDown.Value;

			Config.docuware_login_ps_baseurl = dwlogin_psurl_textbox.Text;
			Config.docuware_login_org = dwlogin_org_textbox.Text;
			Config.docuware_use_winauth = dwlogin_auth_win_radioButton.Checked;
			Config.docuware_login_username = dwlogin_benutzername_textbox.Text;
			Config.docuware_login_password = dwlogin_password_textbox.Text;
			Config.docuware_login_passphrase = dwlogin_passphrase_textbox.Text;

			Config.SyncProfilesWithServerAsync(true);

			Config.SaveConfig();
			Close();
		}

		private void schliessen_button_Click(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
