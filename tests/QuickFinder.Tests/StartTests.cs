using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace QuickFinder.Tests
{
	[Collection("Umgebung")]
	public class StartTests
	{
		/// <summary>
		/// xUnit creates a new instance per test, so every test starts by rewriting the settings
		/// file from the shared static Config with autodiscover off.
		/// </summary>
		public StartTests() => Umgebung.Init();

		private static string Warten(string datei, int ms = 60000)
		{
			// Polls every 100 ms and gives up silently after ms; if the file never appears,
			// ReadAllText below throws.
			for (Stopwatch uhr = Stopwatch.StartNew(); !File.Exists(datei) && uhr.ElapsedMilliseconds < ms;) Thread.Sleep(100);
			// The file can exist before the writer has finished it, so the content is read a
			// moment later.
			Thread.Sleep(300);
			return File.ReadAllText(datei);
		}

		[Fact]
		public void J1_first_start_writes_the_default_settings_and_keeps_running()
		{
			using Kind kind = new Kind();
			// Without a settings file, the child has to create the defaults itself.
			File.Delete(Path.Combine(kind.ordner, "Config.xml"));
			kind.Start();

			string config = Warten(Path.Combine(kind.ordner, "Config.xml"));
			Assert.Contains("<DocuToolbox_Service_Port>60285</DocuToolbox_Service_Port>", config);
			Assert.Contains("<DocuWare_Login_WinAuth>True</DocuWare_Login_WinAuth>", config);
			Assert.Contains("<Use_AutoDiscover>True</Use_AutoDiscover>", config);
			Assert.Contains("<Profiles_Sync_Interval_Min>30</Profiles_Sync_Interval_Min>", config);
			// Still running after 3 s is the pass condition; the process is killed on dispose.
			Assert.False(kind.prozess.WaitForExit(3000));
		}

		[Fact]
		public void J13_beenden_in_the_tray_menu_ends_the_program()
		{
			// A tray panel pinned top left gives the icon a fixed screen position for the click at
			// 8,8.
			Umgebung.Starten("trayer", "--edge top --align left --widthtype pixel --width 120 --heighttype pixel --height 32");
			Thread.Sleep(1000);
			using Kind kind = new Kind().Start();
			// Gives the child time to register its tray icon before the click.
			Thread.Sleep(5000);
			// the last entry of the icon's menu is "Beenden"
			Umgebung.Xdotool("mousemove 8 8 click 3 sleep 1 key Up sleep 0.3 key Return");
			Assert.True(kind.prozess.WaitForExit(10000));
		}

		[Fact]
		public void Config_round_trip_keeps_every_value_and_hides_the_password()
		{
			Config.docutoolbox_host = "dt.example";
			Config.docutoolbox_port = 4711;
			Config.docuware_login_ps_baseurl = "http://ps.example";
			Config.docuware_login_org = "Org";
			Config.docuware_use_winauth = false;
			Config.docuware_login_username = "anna";
			Config.docuware_login_password = "Geheim#1ä";
			Config.docuware_login_passphrase = "Phrase";
			Config.profiles_sync_interval_min = 5;
			Config.sync_user_permissions_only_once = false;
			Config.menu_einstellungen_sichtbar = false;
			Config.menu_beenden_sichtbar = false;
			Assert.True(Config.SaveConfig());

			// Every value is set to something other than what was saved, so LoadConfig has to
			// restore each one.
			Config.docutoolbox_host = Config.docuware_login_ps_baseurl = Config.docuware_login_org = Config.docuware_login_username = Config.docuware_login_password = Config.docuware_login_passphrase = "";
			Config.docutoolbox_port = Config.profiles_sync_interval_min = 0;
			Config.docuware_use_winauth = Config.sync_user_permissions_only_once = Config.menu_einstellungen_sichtbar = Config.menu_beenden_sichtbar = true;
			Assert.True(Config.LoadConfig());

			Assert.Equal(("dt.example", 4711, "http://ps.example", "Org", false), (Config.docutoolbox_host, Config.docutoolbox_port, Config.docuware_login_ps_baseurl, Config.docuware_login_org, Config.docuware_use_winauth));
			Assert.Equal(("anna", "Geheim#1ä", "Phrase", 5), (Config.docuware_login_username, Config.docuware_login_password, Config.docuware_login_passphrase, Config.profiles_sync_interval_min));
			Assert.Equal((false, false, false), (Config.sync_user_permissions_only_once, Config.menu_einstellungen_sichtbar, Config.menu_beenden_sichtbar));
			string xml = File.ReadAllText(Config.save_dir + "Config.xml");
			// Password and passphrase round-trip, yet neither may appear in plain text in the
			// file.
			Assert.DoesNotContain("Geheim", xml);
			Assert.DoesNotContain("Phrase", xml);
			// Config is static and shared with later tests, so the menu flags are reset.
			Config.menu_einstellungen_sichtbar = Config.menu_beenden_sichtbar = true;
		}

		[Fact]
		public void J14_dt44_record_sets_and_saves_the_settings_a_record_without_prefix_changes_nothing()
		{
			// Kept to be restored in finally, because Config reads this variable on every load.
			string dns = Environment.GetEnvironmentVariable("QUICKFINDER_DNS_SERVER");
			try
			{
				Umgebung.Login("anna", "anna123");
				Config.docutoolbox_host = "vorher";
				Config.use_autodiscover = true;
				Config.SaveConfig();

				// A TXT record without the v=dt44 prefix must leave host, login and menu flags
				// untouched.
				Environment.SetEnvironmentVariable("QUICKFINDER_DNS_SERVER", Umgebung.Dns("_dt44,host=falsch;port=1"));
				Config.LoadConfig();
				Assert.Equal(("vorher", "anna", true), (Config.docutoolbox_host, Config.docuware_login_username, Config.menu_einstellungen_sichtbar));

				// With the prefix, the record's values replace the settings and switch to Windows
				// login with an empty user and password.
				Environment.SetEnvironmentVariable("QUICKFINDER_DNS_SERVER", Umgebung.Dns("_dt44,v=dt44;host=127.0.0.1;port=60999;ps=http://127.0.0.1:9999;org=Beispiel GmbH;menu_beenden_sichtbar=false"));
				Config.LoadConfig();
				Assert.Equal(("127.0.0.1", 60999, "http://127.0.0.1:9999", "Beispiel GmbH"), (Config.docutoolbox_host, Config.docutoolbox_port, Config.docuware_login_ps_baseurl, Config.docuware_login_org));
				Assert.Equal((true, "", "", false, false), (Config.docuware_use_winauth, Config.docuware_login_username, Config.docuware_login_password, Config.menu_einstellungen_sichtbar, Config.menu_beenden_sichtbar));
				// The values taken from DNS are also written to the settings file.
				Assert.Contains("<DocuToolbox_Service_Port>60999<", File.ReadAllText(Config.save_dir + "Config.xml"));
			}
			finally
			{
				Environment.SetEnvironmentVariable("QUICKFINDER_DNS_SERVER", dns);
				Config.menu_einstellungen_sichtbar = Config.menu_beenden_sichtbar = true;
			}
		}
	}
}
