using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DocuToolbox.Remoting;
using DocuToolbox.Shared.DataGridViewExtensions;
using Xunit;
using static QuickFinder.Tests.Umgebung;

namespace QuickFinder.Tests
{
	[Collection("Umgebung")]
	public class DialogTests
	{
		public DialogTests() => Init();

		/// <summary>
		/// Puts the profiles in Config and opens the overview on a fresh menu item. The item must
		/// be disabled while the overview is open and enabled again after it closes. Each row gives
		/// name, mode text, hotkey text and whether the open button is enabled.
		/// </summary>
		private static string[][] Uebersicht(params QuickFinderProfil[] profile)
		{
			Config.quickfinder_profile = profile.ToList();
			ToolStripMenuItem menuitem = new ToolStripMenuItem();
			using Profiluebersicht uebersicht = new Profiluebersicht(menuitem);
			uebersicht.Show();
			Assert.False(menuitem.Enabled);
			DataGridView grid = uebersicht.Controls.OfType<DataGridView>().Single();
			string[][] zeilen = grid.Rows.Cast<DataGridViewRow>().Select(r => new[] { (string)r.Cells[0].Value, (string)r.Cells[1].Value, (string)r.Cells[2].Value, ((DataGridViewDisableButtonCell)r.Cells[3]).Enabled.ToString() }).ToArray();
			uebersicht.Close();
			Assert.True(menuitem.Enabled);
			return zeilen;
		}

		[Fact]
		public void J3_overview_lists_the_profiles_sorted_with_mode_hotkey_and_open_button()
		{
			string[][] zeilen = Uebersicht(
				Profil(1, "Selektion", QuickFinder_Suchmodus.suchbegriff_aus_selektion_lesen, Logische_Verknuepfung.AND),
				Profil(2, "Aufgaben", QuickFinder_Suchmodus.aufgabenliste_abfragen, Logische_Verknuepfung.AND),
				Profil(3, "Mischung", QuickFinder_Suchmodus.suchbegriff_aus_selektion_und_zwischenablage_lesen, Logische_Verknuepfung.AND),
				Profil(4, "Eingabe", QuickFinder_Suchmodus.suchbegriff_ueber_eingabeaufforderung, Logische_Verknuepfung.AND));

			// Rows are sorted by name, not by guid. The open button is enabled only for the
			// task-list and prompt modes. These profiles show "deaktiviert" in the hotkey column.
			Assert.Equal(new[]
			{
				new[] { "Aufgaben", "Aufgabenliste", "deaktiviert", "True" },
				new[] { "Eingabe", "Suche: Suchbegriff über Eingabeaufforderung", "deaktiviert", "True" },
				new[] { "Mischung", "Suche: Suchbegriff aus Selektion und Zwischenablage lesen", "deaktiviert", "False" },
				new[] { "Selektion", "Suche: Suchbegriff aus Selektion lesen", "deaktiviert", "False" },
			}, zeilen);
		}

		[Fact]
		public void Overview_hotkey_text_joins_the_modifiers_and_shows_an_unknown_key_by_its_code()
		{
			QuickFinderProfil f = Profil(1, "A", QuickFinder_Suchmodus.suchbegriff_aus_zwischenablage_lesen, Logische_Verknuepfung.AND);
			f.hotkey = new Hotkey { aktiv = true, scancode = 33, mod_alt = true, mod_strg = true, mod_shift = true };
			QuickFinderProfil unbekannt = Profil(2, "B", QuickFinder_Suchmodus.suchbegriff_aus_zwischenablage_lesen, Logische_Verknuepfung.AND);
			unbekannt.hotkey = new Hotkey { aktiv = true, scancode = 91, mod_strg = true };

			string[][] zeilen = Uebersicht(f, unbekannt);
			// Modifiers come in the order Alt, Strg, Shift. Scancode 33 is shown as F, and 91,
			// which has no name, as "?" followed by its code.
			Assert.Equal(new[] { "Alt + Strg + Shift + F", "Strg + ? (91)" }, zeilen.Select(z => z[2]));
		}

		[Fact]
		public void J9_prompt_returns_the_typed_text_on_enter_and_null_on_escape()
		{
			// The prompt blocks until it closes. The keys therefore come from a second thread,
			// which first waits for the Eingabeaufforderung window and focuses it.
			string Eingabe(params string[] tasten) => Sta(() =>
			{
				new Thread(() => { Xdotool("search --sync --name Eingabeaufforderung windowfocus"); Array.ForEach(tasten, Xdotool); }).Start();
				return Eingabeaufforderung.getText();
			});

			Assert.Equal("Rechnung 42", Eingabe("type --delay 50 \"Rechnung 42\"", "key Return"));
			// Escape gives null even after text was typed.
			Assert.Null(Eingabe("type --delay 50 abc", "key Escape"));
		}

		[Fact]
		public void J12_info_box_shows_name_and_version_and_disables_its_menu_item()
		{
			ToolStripMenuItem info = new ToolStripMenuItem();
			// The click handler disables the item kept in info_menuitem, so the test's own item is
			// put there first.
			Privat(typeof(MainClass), "info_menuitem", null, info);
			Privat(typeof(MainClass), "info_menuitem_Click", null, null, EventArgs.Empty);

			// Single fails if an info box from an earlier run is still open.
			Form box = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Info - QuickFinder");
			Assert.False(info.Enabled);
			Assert.Contains(box.Controls.OfType<Label>(), l => l.Text.StartsWith("QuickFinder V" + typeof(Config).Assembly.GetName().Version));
			box.Close();
			Assert.True(info.Enabled);
		}
	}
}
