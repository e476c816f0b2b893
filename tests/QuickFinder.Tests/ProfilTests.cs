using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DocuToolbox.Remoting;
using Xunit;
using static QuickFinder.Tests.Umgebung;

namespace QuickFinder.Tests
{
	[Collection("Umgebung")]
	public class ProfilTests
	{
		/// <summary>
		/// Alpha (guid 7) and Beta (guid 8) are task lists. Zwischenablage reads the clipboard,
		/// joins with OR, and has a fixed value that contains [SUCHBEGRIFF].
		/// </summary>
		private static readonly QuickFinderProfil alpha = Profil(7, "Alpha", QuickFinder_Suchmodus.aufgabenliste_abfragen, Logische_Verknuepfung.AND, Z("F", "x"));
		private static readonly QuickFinderProfil beta = Profil(8, "Beta", QuickFinder_Suchmodus.aufgabenliste_abfragen, Logische_Verknuepfung.AND, Z("G", "y"));
		private static readonly QuickFinderProfil zwischenablage = Profil(9, "Zwischenablage", QuickFinder_Suchmodus.suchbegriff_aus_zwischenablage_lesen, Logische_Verknuepfung.OR, Z("NR", null, Feld_Zuweisungsart.SUCHBEGRIFF), Z("NOTIZ", "Re [SUCHBEGRIFF]"));

		public ProfilTests()
		{
			Init();
			Login("anna", "anna123");
			// The built URLs begin with this base.
			Config.docuware_login_ps_baseurl = "http://127.0.0.1:1/";
		}

		[Fact]
		public void J6_command_line_opens_task_lists_by_name_by_guid_number_and_all_in_name_order()
		{
			// "BETA" still finds Beta, so names match regardless of case. A plain fixed value
			// becomes LIKE with * on both sides.
			using (Kind kind = new Kind(beta, alpha, zwischenablage).Start("-run", "BETA"))
			{
				string url = kind.Urls().Single();
				Assert.StartsWith("http://127.0.0.1:1/docuware/platform/webclient/Integration?", url);
				Assert.Contains("vwn=Beta", url);
				Assert.Contains("q=([G] LIKE \"*y*\")", url);
			}
			using (Kind kind = new Kind(beta, alpha, zwischenablage).Start("-run", "guid:7"))
			{
				Assert.Contains("vwn=Alpha", kind.Urls().Single());
			}
			using (Kind kind = new Kind(beta, alpha, zwischenablage).Start("-runall"))
			{
				// each run ends in Mono's error box; Return closes it and -runall goes on
				kind.Urls(1);
				for (int i = 0; i < 20 && kind.Urls(2, 1000).Count < 2; i++) Xdotool("search --name ERROR windowfocus key Return");
				// Alpha comes before Beta although Beta was passed first. Zwischenablage is not a
				// task list, so it is not opened.
				Assert.Equal(new[] { "vwn=Alpha", "vwn=Beta" }, kind.Urls(2).Select(u => u.Split('&').Single(p => p.StartsWith("vwn="))));
			}
		}

		[Fact]
		public void J8_query_rules_credentials_and_encrypted_url()
		{
			// The expected query shows the rules. "NOT" becomes "<>", and LIKE and comparison
			// operators stay. A part without an operator ("OR 7") becomes LIKE "*7*". The field
			// name is repeated after AND/OR. Parentheses and quotes are escaped with a backslash,
			// and surrounding quotes are dropped. K, a SUCHBEGRIFF field, is left out of a task
			// list's query, while [SUCHBEGRIFF] in J stays literal.
			QuickFinderProfil regeln = Profil(1, "Regeln", QuickFinder_Suchmodus.aufgabenliste_abfragen, Logische_Verknuepfung.AND,
				Z("A", "NOT x"), Z("B", "LIKE M*"), Z("C", ">= 5 OR 7"), Z("D", "<= 3 AND > 1"), Z("E", "= 4"), Z("F", "< 2"),
				Z("G", "a(b) \"c\""), Z("H", "\"zitiert\""), Z("I", null, Feld_Zuweisungsart.DD_MM_YYYY), Z("J", "[SUCHBEGRIFF]"), Z("K", null, Feld_Zuweisungsart.SUCHBEGRIFF));
			// DD_MM_YYYY is rendered as today's date in the current culture's default date and
			// time format.
			string heute = DateTime.Now.Date.ToString(CultureInfo.CurrentCulture);
			string query = "([A] <> x) AND ([B] LIKE M*) AND ([C] >= 5 OR [C] LIKE \"*7*\") AND ([D] <= 3 AND [D] > 1) AND ([E] = 4) AND ([F] < 2)"
				+ " AND ([G] LIKE \"*a\\(b\\) \\\"c\\\"*\") AND ([H] LIKE \"*zitiert*\") AND ([I] = " + heute + ") AND ([J] LIKE \"*[SUCHBEGRIFF]*\")";

			using (Kind kind = new Kind(regeln).Start("-run", "Regeln"))
			{
				string url = kind.Urls().Single();
				Assert.Contains("&q=" + query + "&", url);
				// The user name and password from the login come last, after q.
				Assert.EndsWith("&un=anna&pw=anna123", url);
			}

			// With a passphrase, the whole parameter list goes into ep, so neither field names nor
			// the user name appear.
			Config.docuware_login_passphrase = "Phrase";
			using (Kind kind = new Kind(regeln).Start("-run", "Regeln"))
			{
				string url = kind.Urls().Single();
				Assert.Contains("/Integration?ep=", url);
				Assert.DoesNotContain("[A]", url);
				Assert.DoesNotContain("anna", url);
			}

			// With Windows authentication the URL is plain again, without a user name or password.
			Config.docuware_use_winauth = true;
			Config.docuware_login_passphrase = "";
			using (Kind kind = new Kind(regeln).Start("-run", "Regeln"))
			{
				string url = kind.Urls().Single();
				Assert.Contains("&q=" + query, url);
				Assert.DoesNotContain("&un=", url);
				Assert.DoesNotContain("&pw=", url);
			}
		}

		[Fact]
		public void J7_hotkey_with_its_modifiers_runs_the_profile_with_the_clipboard_text()
		{
			zwischenablage.hotkey = new Hotkey { aktiv = true, scancode = 33, mod_strg = true, mod_alt = true };
			using Kind kind = new Kind(alpha, zwischenablage).Start();
			// Gives the started program time to register the hotkey before any key is sent.
			Thread.Sleep(5000);
			// With -quiet, xclip stays in the foreground and serves the text written to its stdin.
			var xclip = Starten("xclip", "-quiet -selection clipboard", stdin: true);
			xclip.StandardInput.Write("RE-4711");
			xclip.StandardInput.Close();

			Xdotool("keydown f sleep 0.3 keyup f");
			// F without its modifiers must produce no URL within 2 seconds.
			Assert.Empty(kind.Urls(1, 2000));

			Xdotool("keydown ctrl keydown alt keydown f sleep 0.3 keyup f keyup alt keyup ctrl");
			Assert.Contains("vwn=Zwischenablage&", kind.Urls().Single());
			// NR takes the term as LIKE and NOTIZ has [SUCHBEGRIFF] replaced; the parts are joined
			// with OR as the profile sets.
			Assert.Contains("&q=([NR] LIKE \"*RE-4711*\") OR ([NOTIZ] LIKE \"*Re RE-4711*\")&", kind.Urls().Single());

			// the term in a fixed value's [SUCHBEGRIFF] is escaped like the value
			xclip = Starten("xclip", "-quiet -selection clipboard", stdin: true);
			xclip.StandardInput.Write("Meier \"GmbH\" (Nord)");
			xclip.StandardInput.Close();
			Xdotool("keydown ctrl keydown alt keydown f sleep 0.3 keyup f keyup alt keyup ctrl");
			Assert.Contains("([NOTIZ] LIKE \"*Re Meier \\\"GmbH\\\" \\(Nord\\)*\")&", kind.Urls(2)[1]);
		}

		[Fact]
		public void J4_task_list_submenu_is_built_on_opening()
		{
			// The submenu is rebuilt from Config each time the context menu opens.
			ToolStripMenuItem aufgabenlisten = new ToolStripMenuItem();
			Privat(typeof(MainClass), "aufgabenlisten_menuitem", null, aufgabenlisten);
			string[] Menue(params QuickFinderProfil[] profile)
			{
				Config.quickfinder_profile = profile.ToList();
				Privat(typeof(MainClass), "contextmenu_Opening", null, null, new CancelEventArgs());
				return aufgabenlisten.DropDownItems.Cast<ToolStripItem>().Select(i => i is ToolStripSeparator ? "-" : i.Text).ToArray();
			}

			// Only task lists are listed, in name order. "Alle Aufgabenlisten öffnen" and a
			// separator come only with two or more, and "Leer" appears when there are none.
			Assert.Equal(new[] { "Alle Aufgabenlisten öffnen", "-", "Alpha", "Beta" }, Menue(beta, zwischenablage, alpha));
			Assert.Equal(new[] { "Beta" }, Menue(beta, zwischenablage));
			Assert.Equal(new[] { "Leer" }, Menue(zwischenablage));
		}

		[Fact]
		public void J5_right_button_on_a_task_list_entry_writes_its_shortcut()
		{
			string[] Verknuepfung(string handler, string name, object tag)
			{
				// The old shortcut is deleted first, so the read sees only the newly written file.
				File.Delete(Config.save_dir + name + ".lnk");
				Privat(typeof(MainClass), handler, null, new ToolStripMenuItem { Tag = tag }, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
				return File.ReadAllLines(Config.save_dir + name + ".lnk");
			}

			string[] alle = Verknuepfung("alle_profile_oeffnen_menuitem_MouseDown", "Alle Aufgabenlisten öffnen", null);
			Assert.Contains("Arguments=-runall", alle);
			Assert.Contains(alle, z => z.StartsWith("TargetPath=") && z.EndsWith("QuickFinder.exe"));
			// A profile's shortcut selects it by guid, not by name.
			Assert.Contains("Arguments=-run guid:7", Verknuepfung("standardprofile_menuitem_MouseDown", "Alpha", alpha));
		}
	}
}
