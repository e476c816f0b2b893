using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace QuickFinder.Tests
{
	[Collection("Umgebung")]
	public class SyncTests
	{
		public SyncTests()
		{
			Umgebung.Init();
			// Server re-points Config at the local server on each test, because tests overwrite
			// these values.
			Umgebung.Server();
		}

		/// <summary>
		/// Sorted, so comparisons do not depend on the server's order.
		/// </summary>
		private static string[] Namen() => Config.quickfinder_profile.Select(p => p.profilname).OrderBy(n => n).ToArray();

		private static NotifyIconHandler.Icon Icon() => (NotifyIconHandler.Icon)Umgebung.Privat(typeof(NotifyIconHandler), "icon", MainClass.notifyicon_handler);

		[Fact]
		public void J2_sync_brings_the_profiles_of_user_roles_and_groups_and_a_failed_login_keeps_the_cache()
		{
			Umgebung.Login("anna", "anna123");
			Config.SyncProfilesWithServer(true);
			// anna: role R-EINKAUF, group G-ALLE, user U-ANNA; role R-ALT is inactive
			string[] anna = { "Kunde aus Selektion oder Zwischenablage", "Offene Rechnungen", "Rechnung aus der Zwischenablage", "Rechnungen von heute", "Suche mit Eingabe", "Suche mit Texterkennung", "Verträge Müller" };
			Assert.Equal(anna, Namen());
			Assert.Equal(NotifyIconHandler.Icon.Normal, Icon());
			Assert.True(Config.is_ocr_supported);

			Umgebung.Login("bernd", "bernd123");
			Config.SyncProfilesWithServer(true);
			Assert.Equal(new[] { "Kunde aus der Selektion", "Verträge Müller" }, Namen());
			// Clearing the list and reloading proves that the sync for bernd wrote the cache.
			Config.quickfinder_profile = null;
			Assert.True(Config.LoadProfilesFromCache());
			Assert.Equal(new[] { "Kunde aus der Selektion", "Verträge Müller" }, Namen());

			// A failed login sets the error icon and turns OCR off, but keeps the cached profiles.
			Umgebung.Login("anna", "falsch");
			Config.SyncProfilesWithServer(true);
			Assert.Equal(NotifyIconHandler.Icon.OnError, Icon());
			Assert.False(Config.is_ocr_supported);
			Assert.Equal(new[] { "Kunde aus der Selektion", "Verträge Müller" }, Namen());
		}

		[Fact]
		public void J10_desktop_ocr_reads_the_dragged_rectangle_and_escape_cancels()
		{
			string Ocr(string eingabe) => Umgebung.Sta(() =>
			{
				using Form form = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, Location = new Point(100, 100), Size = new Size(400, 120), BackColor = Color.White };
				form.Controls.Add(new Label { Text = "QUICK", Font = new Font(FontFamily.GenericSansSerif, 40), ForeColor = Color.Black, AutoSize = true, Location = new Point(20, 20) });
				form.Show();
				// Pumps messages for about 1 s so the label is painted before the screen is read.
				for (int i = 0; i < 20; i++) { Application.DoEvents(); Thread.Sleep(50); }
				// getText blocks this STA thread, so the input comes from another thread after 2
				// s.
				new Thread(() => { Thread.Sleep(2000); Umgebung.Xdotool(eingabe); }).Start();
				return DesktopOCR.getText("QuickFinder - OCR", 3u, null);
			});

			// The drag from 105,105 to 495,215 stays inside the form, which spans 100..500 by
			// 100..220.
			Assert.Equal("QUICK", Ocr("mousemove 105 105 mousedown 1 mousemove 300 160 mousemove 495 215 mouseup 1"));
			Assert.Equal("", Ocr("key Escape"));
		}

		[Fact]
		public void J11_settings_show_the_values_windows_login_empties_the_login_and_save_syncs_the_new_user()
		{
			Umgebung.Login("anna", "anna123");
			ToolStripMenuItem menuitem = new ToolStripMenuItem();
			Umgebung.Sta(() =>
			{
				using Einstellungen einstellungen = new Einstellungen(menuitem);
				T Feld<T>(string name) where T : Control => (T)einstellungen.Controls.Find(name, true).Single();
				einstellungen.Show();
				// While the settings window is open, its menu item is disabled; it is enabled
				// again after saving.
				Assert.False(menuitem.Enabled);
				Assert.Equal(("127.0.0.1", "anna", "anna123"), (Feld<TextBox>("dtservice_hostname_textbox").Text, Feld<TextBox>("dwlogin_benutzername_textbox").Text, Feld<MaskedTextBox>("dwlogin_password_textbox").Text));
				Assert.Equal(Config.docutoolbox_port, (int)Feld<NumericUpDown>("dtservice_port_numericUpDown").Value);

				// Switching to Windows login clears and disables the user name field.
				Feld<RadioButton>("dwlogin_auth_win_radioButton").Checked = true;
				Assert.Equal(("", false), (Feld<TextBox>("dwlogin_benutzername_textbox").Text, Feld<TextBox>("dwlogin_benutzername_textbox").Enabled));

				Feld<RadioButton>("dwlogin_auth_docuware_radioButton").Checked = true;
				Feld<TextBox>("dwlogin_benutzername_textbox").Text = "bernd";
				Feld<MaskedTextBox>("dwlogin_password_textbox").Text = "bernd123";
				Feld<Button>("speichern_button").PerformClick();
				Application.DoEvents();
				return 0;
			});
			Assert.True(menuitem.Enabled);
			Assert.Contains("<DocuWare_Login_Benutzername>bernd<", File.ReadAllText(Config.save_dir + "Config.xml"));
			// The sync after saving runs asynchronously, so this polls for up to 20 s.
			for (Stopwatch uhr = Stopwatch.StartNew(); uhr.ElapsedMilliseconds < 20000 && !Namen().SequenceEqual(new[] { "Kunde aus der Selektion", "Verträge Müller" });) Thread.Sleep(100);
			Assert.Equal(new[] { "Kunde aus der Selektion", "Verträge Müller" }, Namen());
		}
	}
}
