/*
 * Runs a tray application that opens task-list profiles, either once from command-line arguments
 * or through a notification-area icon, a context menu and global hotkeys. Main loads the cached
 * profiles, lets ProcessArgs handle "-run"/"-runall" and return early, and otherwise builds the
 * menu, the icon, the key hook and the periodic server sync before entering the message loop. Menu
 * items and hotkeys hand profiles to ProfilHandler, and right-dragging a profile item produces a
 * .lnk whose arguments feed back into ProcessArgs on the next start. Shutdown from the menu, from
 * a WM_CLOSE message or from session end goes through beenden_menuitem_Click. NotifyIconHandler
 * combines a status icon with a short key-press highlight, guarded by a lock and reset by a 100 ms
 * timer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using QuickFinder;
using DocuToolbox.Shared;
using DocuToolbox.Remoting;
using System.Drawing;
using System.ComponentModel;
using System.Threading;


/*------------------------------------------------------------
 * MainClass
 *
 */
namespace QuickFinder
{
	internal static partial class MainClass
	{
		#region Konstanten

			internal static readonly DocuToolbox.Remoting.Version version = Shared_Tools.GetVersion(programname: "QuickFinder");

		#endregion



		#region regex

			/// <summary>
			/// Matches the argument written by standardprofile_menuitem_MouseDown, e.g. "guid:42"
			/// gives Groups[1] = "42"; the match ignores case, so "GUID:42" matches too, and
			/// anything else is treated as a profile name.
			/// </summary>
			private static readonly Regex guid_regex = new Regex("^guid:([0-9]+)$", RegexOptions.IgnoreCase);

		#endregion



		#region Variablen

			/// <summary>
			/// Created in Main after the context menu exists and disposed only in
			/// beenden_menuitem_Click; stays null when ProcessArgs ends the program early.
			/// </summary>
			internal static NotifyIconHandler notifyicon_handler;
			private static KeyHook keyhook;
			/// <summary>
			/// Stays null when the configured sync interval is zero or negative, which is why
			/// shutdown checks it before disposing.
			/// </summary>
			private static System.Windows.Forms.Timer profiles_refresh_timer;



			/// <summary>
			/// The two items kept in fields only when the matching Config flag is set stay null
			/// otherwise; their click handlers are wired only in that case.
			/// </summary>
			private static ContextMenuStrip contextmenu;
			private static ToolStripMenuItem profiluebersicht_menuitem;
			private static ToolStripMenuItem aufgabenlisten_menuitem;
			private static ToolStripMenuItem einstellungen_menuitem;
			private static ToolStripMenuItem profile_sync_menuitem;
			private static ToolStripMenuItem info_menuitem;
			private static ToolStripMenuItem beenden_menuitem;

			/// <summary>
			/// Kept in a field because the same instance has to be passed to both AddMessageFilter
			/// and RemoveMessageFilter.
			/// </summary>
			private static readonly MessageFilter messagefilter = new MessageFilter();

		#endregion



		#region Main

			[STAThread]
			internal static void Main(string[] args)
			{
				/*
				 * Schlüssel für die Verschlüsselung (Platzhalter)
				 */
				Shared_Tools.private_des_key = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
				Shared_Tools.private_des_iv = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };



				/*
				 * Profile laden
				 */
				Config.LoadProfilesFromCache();



				/*
				 * Parameter verarbeiten und ggf. an ein.zwei günstige
				 * Server übermitteln
				 */
				if (ProcessArgs(args) == true) { return; };



				/*
				 * Andernfalls starten wir die ganzen Anwendungselemente
				 */

				// Initialisieren von Designelementen
				//
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);



				// Versionsangaben holen
				//
				DocuToolbox.Remoting.Version version = Shared_Tools.GetVersion();



				// Rechtsklickmenü für Icon
				//

				// Menüelemente erzeugen
				contextmenu = new ContextMenuStrip();
				// The task-list submenu is filled on Opening rather than here, so profiles added
				// by a later server sync appear without restarting.
				contextmenu.Opening += contextmenu_Opening;
				contextmenu.Closed += contextmenu_Closed;
					profiluebersicht_menuitem = new ToolStripMenuItem();
					profiluebersicht_menuitem.Text = "Profilübersicht";
					profiluebersicht_menuitem.Image = Properties.Resources.Profilübersicht;
					profiluebersicht_menuitem.Font = new Font(profiluebersicht_menuitem.Font, System.Drawing.FontStyle.Bold);
					profiluebersicht_menuitem.Click += profiluebersicht_menuitem_Click;
					contextmenu.Items.Add(profiluebersicht_menuitem);
					contextmenu.Items.Add(new ToolStripSeparator());

					aufgabenlisten_menuitem = new ToolStripMenuItem();
					aufgabenlisten_menuitem.Text = "Aufgabenlisten";
					aufgabenlisten_menuitem.Image = Properties.Resources.Profile;
					contextmenu.Items.Add(aufgabenlisten_menuitem);

				if (Config.menu_einstellungen_sichtbar == true)
				{
					contextmenu.Items.Add(new ToolStripSeparator());
					einstellungen_menuitem = new ToolStripMenuItem();
					einstellungen_menuitem.Text = "Einstellungen";
					einstellungen_menuitem.Image = Properties.Resources.Konfiguration;
					einstellungen_menuitem.Click += konfiguration_menuitem_Click;
					contextmenu.Items.Add(einstellungen_menuitem);
				}

				contextmenu.Items.Add(new ToolStripSeparator());
					profile_sync_menuitem = new ToolStripMenuItem();
					profile_sync_menuitem.Text = "Profile vom Server aktualisieren";
					profile_sync_menuitem.Image = Properties.Resources.Abruf;
					profile_sync_menuitem.Click += profile_sync_menuitem_Click;
					contextmenu.Items.Add(profile_sync_menuitem);

				contextmenu.Items.Add(new ToolStripSeparator());
					info_menuitem = new ToolStripMenuItem();
					info_menuitem.Text = "Info";
					info_menuitem.Image = Properties.Resources.Info;
					info_menuitem.Click += info_menuitem_Click;
					contextmenu.Items.Add(info_menuitem);

				if (Config.menu_beenden_sichtbar == true)
				{
					contextmenu.Items.Add(new ToolStripSeparator());
					beenden_menuitem = new ToolStripMenuItem();
					beenden_menuitem.Text = "Beenden";
					beenden_menuitem.Image = Properties.Resources.Beenden;
					beenden_menuitem.Click += beenden_menuitem_Click;
					contextmenu.Items.Add(beenden_menuitem);
				}



				// NotifyIcon
				//
				NotifyIcon notifyicon = new NotifyIcon()
				{
					Icon = Properties.Resources.QuickFinder,
					Text = version.ToString("QuickFinder V{M}.{m}"),
					Visible = true,
					ContextMenuStrip = contextmenu
				};
				notifyicon.MouseDoubleClick += notifyicon_MouseDoubleClick;
				notifyicon_handler = new NotifyIconHandler(notifyicon);



				// KeyHook (schneiden statt kopieren)
				//
				keyhook = new KeyHook();
				// Hotkey presses reach keyhook_KeyEvent, which may start several profiles for one
				// key press.
				keyhook.KeyEvent += keyhook_KeyEvent;



				// Profile mit Server synchronisieren
				//
				Config.SyncProfilesWithServerAsync(false);



				// SyncTimer starten
				//
				if (Config.profiles_sync_interval_min > 0)
				{
					profiles_refresh_timer = new System.Windows.Forms.Timer();
					// Minutes are converted to milliseconds, e.g. an interval of 5 gives 5 * 60 *
					// 1000 = 300000.
					profiles_refresh_timer.Interval = Config.profiles_sync_interval_min * 60 * 1000;
					profiles_refresh_timer.Tick += profiles_refresh_timer_Tick;
					profiles_refresh_timer.Start();
				}



				// Wenn sich das Programm beendet ...
				//
				Application.AddMessageFilter(messagefilter);
				// Session end and WM_CLOSE both route into the same shutdown path as the Beenden
				// menu item.
				SystemEvents.SessionEnding += SystemEvents_SessionEnding;



				// Starten
				//
				Application.Run();
			}



			/// <summary>
			/// Returns true when the first argument is "-run" or "-runall" (any case), telling Main
			/// to quit instead of starting the tray. "-run" with a second argument first tries the
			/// guid form, then a case-insensitive profile name, and only profiles in task-list mode
			/// qualify. Only the first hit in list order is run; with no hit, or with no second
			/// argument, nothing runs but true is still returned. "-runall" runs every task-list
			/// profile, ordered by name.
			/// </summary>
			private static bool ProcessArgs(string[] args)
			{
				/*
				 * Sonderbehandlung von Parametern, wenn das Programm nicht geöffnet werden soll
				 */
				bool retval = false;

				if (args.Count() > 0)
				{
					if (args[0].Equals("-run", StringComparison.InvariantCultureIgnoreCase) == true)
					{
						if (args.Count() >= 2)
						{
							List<QuickFinderProfil> profile_items = Config.quickfinder_profile;

							Match guid_match;
							if ((guid_match = guid_regex.Match(args[1])).Success == true)
							{
								// Aufgabenliste über GUID öffnen
								profile_items = profile_items.Where(p => ((p.suchmodus == QuickFinder_Suchmodus.aufgabenliste_abfragen) && (p.guid == int.Parse(guid_match.Groups[1].Value)))).ToList();
							}
							else
							{
								// Aufgabenliste über Profilname öffnen
								profile_items = profile_items.Where(p => ((p.suchmodus == QuickFinder_Suchmodus.aufgabenliste_abfragen) && (p.profilname.Equals((args[1]), StringComparison.InvariantCultureIgnoreCase)))).ToList();
							}

							if (profile_items.Count() > 0)
							{
								// Erste passende Aufgabenliste öffnen
								//
								ProfilHandler.Run(profile_items[0]);
							}
						}
						retval = true;
					}

					if (args[0].Equals("-runall", StringComparison.InvariantCultureIgnoreCase) == true)
					{
						// Alle Aufgabenlisten öffnen
						//
						foreach (QuickFinderProfil profil in Config.quickfinder_profile.Where(p => p.suchmodus == QuickFinder_Suchmodus.aufgabenliste_abfragen).OrderBy(p => p.profilname).ToList())
						{
							ProfilHandler.Run(profil);
						}
						retval = true;
					}
				}

				return retval;
			}



			/// <summary>
			/// Runs the full shutdown when Windows ends the session, so the icon is hidden and the
			/// hook released before the process goes away.
			/// </summary>
			private static void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
			{
				 beenden_menuitem_Click(null, new EventArgs());
			}

		#endregion

		#region KeyHook

			/// <summary>
			/// Every profile with an active hotkey is checked on each key event. The scancode must
			/// match exactly, while a modifier is only required when the profile enables it: a
			/// profile with mod_strg only matches Ctrl+key but also Ctrl+Shift+key, because Shift
			/// is not checked. Each matching profile briefly switches the tray icon to its
			/// key-pressed look and is started asynchronously.
			/// </summary>
			private static void keyhook_KeyEvent(KeyHook.KeyInfo keyinfo)
			{
				// Profile, die definitiv nicht in Frage kommen ausschließen. Prüfung von Modifierns nur durchführen, wenn diese in den Profileinstellungen auch aktiv sind.
				foreach (QuickFinderProfil profil in Config.quickfinder_profile)
				{
					if (profil.hotkey.aktiv == true)
					{
						if (
							Shared_Tools.BoolAND(
								// Sind Scancode und Modifier alle gleich?
								//
								profil.hotkey.scancode == keyinfo.scancode,
								((profil.hotkey.mod_alt == true) ? keyinfo.alt : true),
								((profil.hotkey.mod_altgr == true) ? keyinfo.altgr : true),
								((profil.hotkey.mod_shift == true) ? keyinfo.shift : true),
								((profil.hotkey.mod_strg == true) ? keyinfo.strg : true)
							) == true
						)
						{
							// The highlight is reset about one second later by
							// NotifyIconHandler.TimerCallback.
							notifyicon_handler.SetModifier(NotifyIconHandler.Modifier.OnKeyPressed);

							ProfilHandler.RunAsync(profil);
						}
					}
				}
			}

		#endregion



		#region Eventhandler Synchronisation

			private static void profiles_refresh_timer_Tick(object sender, EventArgs e)
			{
				Config.SyncProfilesWithServerAsync(false);
			}

		#endregion

		#region Eventhandler Menü

			private static void contextmenu_Opening(object sender, CancelEventArgs e)
			{
				// Liste der Profile holen und sortieren
				List<QuickFinderProfil> aufgabenlisten = Config.quickfinder_profile;
					// Only task-list profiles are listed, sorted by name, so the menu order
					// matches the order used by "-runall".
					aufgabenlisten = aufgabenlisten.Where(p => (p.suchmodus == QuickFinder_Suchmodus.aufgabenliste_abfragen)).OrderBy(p => p.profilname).ToList();



				// Aufgabenlisten aufbauen
				//
					// Aufgabenlisten-Submenü leeren und neu zusammenbauen
					aufgabenlisten_menuitem.DropDownItems.Clear();


					// "Alle Aufgabenlisten öffnen" ums lunterste Aufgabenlisten-Submenü anhängen
					if (aufgabenlisten.Count > 0)
					{
						// The "open all" entry is only offered from two lists upward; with one
						// list it would duplicate that list's own item.
						if (aufgabenlisten.Count >= 2)
						{
							ToolStripMenuItem item = new ToolStripMenuItem();
							item.Text = "Alle Aufgabenlisten öffnen";
							item.Image = Properties.Resources.Alle_Profile;
							item.Click += alle_profile_oeffnen_menuitem_Click;
							item.MouseDown += alle_profile_oeffnen_menuitem_MouseDown;
							aufgabenlisten_menuitem.DropDownItems.Add(item);
							aufgabenlisten_menuitem.DropDownItems.Add(new ToolStripSeparator());
						}

						foreach (QuickFinderProfil aufgabenliste in aufgabenlisten)
						{
							ToolStripMenuItem item = new ToolStripMenuItem();
							item.Text = aufgabenliste.profilname;
							item.Image = Properties.Resources.Profil;
							item.Click += standardprofile_menuitem_Click;
							item.MouseDown += standardprofile_menuitem_MouseDown;
							// The profile travels in Tag so the shared click and mouse-down
							// handlers know which profile the item stands for.
							item.Tag = aufgabenliste;
							aufgabenlisten_menuitem.DropDownItems.Add(item);
						}
					}
					else
					{
						// Placeholder without a click handler, shown when no task-list profile
						// exists.
						ToolStripMenuItem item = new ToolStripMenuItem();
						item.Text = "Leer";
						aufgabenlisten_menuitem.DropDownItems.Add(item);
					}
			}

			private static void contextmenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
			{
				Shared_Tools.RunGC();
			}

		#endregion



		#region Eventhandler MenuItems

			private static void notifyicon_MouseDoubleClick(object sender, MouseEventArgs e)
			{
				// Double click opens the overview only while its menu item is enabled; the item is
				// handed to the overview window, so both entry points follow the same enabled
				// state.
				if ((e.Button == MouseButtons.Left) && (profiluebersicht_menuitem.Enabled == true))
				{
					profiluebersicht_menuitem_Click(sender, EventArgs.Empty);
				}
			}



			private static void profiluebersicht_menuitem_Click(object sender, EventArgs e)
			{
				Profiluebersicht profiluebersicht = new Profiluebersicht(thismenuitem: profiluebersicht_menuitem);
				profiluebersicht.Show();
			}



			private static void alle_profile_oeffnen_menuitem_Click(object sender, EventArgs e)
			{
				// Same selection and order as the "-runall" argument, run one after another
				// through ProfilHandler.Run.
				foreach (QuickFinderProfil profil in Config.quickfinder_profile.Where(p => p.suchmodus == QuickFinder_Suchmodus.aufgabenliste_abfragen).OrderBy(p => p.profilname).ToList())
				{
					ProfilHandler.Run(profil);
				}
			}

			private static void alle_profile_oeffnen_menuitem_MouseDown(object sender, MouseEventArgs e)
			{
				verknuepfung_ziehen(sender, e, "Alle Aufgabenlisten öffnen", @"-runall");
			}

			/// <summary>
			/// Rechte Maustaste: Verknüpfung "name.lnk" auf QuickFinder.exe mit den Argumenten erzeugen und per DragDrop heraus ziehen
			/// </summary>
			private static void verknuepfung_ziehen(object sender, MouseEventArgs e, string name, string arguments)
			{
				// Only the right button builds and drags a shortcut; left clicks are left to the
				// Click handler. Any failure, such as a locked file or a failing shell call, is
				// swallowed, so the menu stays usable.
				if (e.Button == MouseButtons.Right)
				{
					try
					{
						ToolStripMenuItem sender_menuitem = (ToolStripMenuItem)sender;
						// The file name is the menu text, so a profile name is used as-is as part
						// of the path under Config.save_dir.
						string lnk_filename = Config.save_dir + @"\" + name + ".lnk";

						// Bestehende Datei löschen
						if (File.Exists(lnk_filename) == true)
						{
							// Removed first so CreateShortcut starts from an empty file and no
							// earlier target or arguments survive.
							System.IO.File.Delete(lnk_filename);
						}


						// Shortcut-Datei erzeugen
						var shell = new IWshRuntimeLibrary.WshShell();
						var shortcut = (IWshRuntimeLibrary.WshShortcut)shell.CreateShortcut(lnk_filename);
							shortcut.TargetPath = Shared_Tools.GetProgPath() + @"\QuickFinder.exe";
							// These arguments are what ProcessArgs parses when the dragged
							// shortcut is started, e.g. "-run guid:42" or "-runall".
							shortcut.Arguments = arguments;
							shortcut.WorkingDirectory = Shared_Tools.GetProgPath();
							shortcut.Description = name + ".lnk";
							shortcut.Save();


						// Shortcut-Datei per DragDrop raus ziehen
						sender_menuitem.DoDragDrop(new DataObject(DataFormats.FileDrop, new string[] { lnk_filename }), DragDropEffects.Copy);
					}
					catch (Exception ee) { Shared_Tools.nop(ee); }
				}
			}



			private static void standardprofile_menuitem_Click(object sender, EventArgs e)
			{
				ProfilHandler.RunAsync((QuickFinderProfil)((ToolStripMenuItem)sender).Tag);
			}

			private static void standardprofile_menuitem_MouseDown(object sender, MouseEventArgs e)
			{
				QuickFinderProfil profil = (QuickFinderProfil)((ToolStripMenuItem)sender).Tag;
				// The guid form is used instead of the name, so the shortcut keeps pointing at the
				// profile when its name changes.
				verknuepfung_ziehen(sender, e, profil.profilname, @"-run guid:" + profil.guid);
			}



			private static void konfiguration_menuitem_Click(object sender, EventArgs e)
			{
				Einstellungen einstellungen = new Einstellungen(menuitem: einstellungen_menuitem);
				einstellungen.Show();
			}



			private static void profile_sync_menuitem_Click(object sender, EventArgs e)
			{
				Config.SyncProfilesWithServerAsync(false);
			}



			private static void info_menuitem_Click(object sender, EventArgs e)
			{
				Form_InfoBox form_infobox = new Form_InfoBox(Shared_Tools.GetVersion(programname: "QuickFinder"), Properties.Resources.QuickFinder, null);

				// Disabling the item while the box is open keeps the menu from opening a second
				// info box; FormClosed re-enables it.
				form_infobox.Load += delegate
				{
					info_menuitem.Enabled = false;
				};

				form_infobox.FormClosed += delegate
				{
					info_menuitem.Enabled = true;
				};

				form_infobox.Show();
			}



			/// <summary>
			/// Applikation sauber beenden
			/// </summary>
			private static void beenden_menuitem_Click(object sender, EventArgs e)
			{
				try
				{
					// Sicherstellen, dass bei einem angebeendeten Programm das NotifyIcon verschwunden ist,
					// ansonsten kann es zu Abstürzen kommen
					notifyicon_handler.Hide();


					// Wenn sich das Programm beendet ...
					//
					Application.RemoveMessageFilter(messagefilter);
					// Removing both triggers before disposing means a WM_CLOSE or session-end
					// event arriving during cleanup does not start a second shutdown.
					SystemEvents.SessionEnding -= SystemEvents_SessionEnding;


					// Fertigraeum
					//
					if (profiles_refresh_timer != null) { profiles_refresh_timer.Dispose(); }
					keyhook.Dispose();
					notifyicon_handler.Dispose();
				}
				catch (Exception ee) { Shared_Tools.nop(ee); }

				Application.Exit();
			}

		#endregion



		#region Message-Filter

			[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
			private class MessageFilter : IMessageFilter
			{
				private enum Message
				{					
					WM_CLOSE = 0x0010,
				};



				/// <summary>
				/// Catches WM_CLOSE posted to the application's message loop, runs the normal
				/// shutdown and returns true so the message is consumed instead of being
				/// dispatched.
				/// </summary>
				public bool PreFilterMessage(ref System.Windows.Forms.Message m)
				{
					bool retval = false;

					if (m.Msg == (int)Message.WM_CLOSE)
					{
						beenden_menuitem_Click(null, new EventArgs());
						retval = true;
					}

					return retval;
				}
			}

		#endregion
	}
}



/*------------------------------------------------------------
 * NotifyIconHandler
 *
 */
namespace QuickFinder
{
	/// <summary>
	/// Owns the tray icon and picks its image from two independent states, a status icon (normal,
	/// syncing, error) and a modifier for a recent key press. A thread-pool timer clears the
	/// key-press modifier once it is older than one second, and every change ends in UpdateIcon.
	/// </summary>
	internal class NotifyIconHandler : IDisposable
    {
        #region Konstanten

            internal enum Icon
            {
                Normal,
                OnSync,
                OnError,
            }



            internal enum Modifier
            {
                Normal,
                OnKeyPressed,
            }

        #endregion



        #region Variablen

            private readonly NotifyIcon notifyicon;

			private readonly System.Threading.Timer timer;
			/// <summary>
			/// Gives a monotonic millisecond clock that SetModifier stamps and TimerCallback
			/// compares against.
			/// </summary>
			private readonly Stopwatch timer_stopwatch;

			private Icon icon;
			private Modifier modifier;
			/// <summary>
			/// Elapsed milliseconds of timer_stopwatch at the last SetModifier call.
			/// </summary>
			private long timer_modifier_timespan;

			/// <summary>
			/// Volatile because the timer callback and posted UI work read it from other threads;
			/// every public member and callback returns early once it is set.
			/// </summary>
			private volatile bool is_disposed;

			// Tastendruck (UI-Thread), Synchronisation und Timer ändern Icon und Modifier nur unter dieser Sperre
			private readonly object sperre = new object();

			// Monos NotifyIcon ist nicht threadsicher: Timer und Synchronisation setzen das Icon über den UI-Thread
			private readonly SynchronizationContext ui_kontext = SynchronizationContext.Current;

        #endregion



        #region Konstruktor/Destruktor

            internal NotifyIconHandler(NotifyIcon notifyicon)
            {
				// Asserts
				//
				Shared_Tools.Assert((notifyicon != null), "NotifyIconHandler: Der Parameter: \"notifyicon\" darf nicht NULL sein.");


				// Parameter in Membervariablen setzen
				//
				this.notifyicon = notifyicon;


				// Timer
				//
				timer_stopwatch = new Stopwatch();
				timer_stopwatch.Restart();

				// Fires every 100 ms from a thread-pool thread, first after 100 ms.
				timer = new System.Threading.Timer(TimerCallback, null, 100, 100);


				// NotifyIcon aktualisieren
				//
                UpdateIcon();
            }



            public void Dispose()
            {
				// A second call returns without touching the already disposed members.
				if (is_disposed == true) { return; }
				is_disposed = true;


                // Membervariablen finalisieren
                //
                timer.Dispose();
                timer_stopwatch.Stop();
                notifyicon.Dispose();
            }

        #endregion



        #region Funktionen

			internal void SetIcon(Icon icon)
			{
				if (is_disposed == true) { return; }
				lock (sperre)
				{
					this.icon = icon;
					UpdateIcon();
				}
			}



			internal void SetModifier(Modifier modifier)
			{
				if (is_disposed == true) { return; }
				lock (sperre)
				{
					this.modifier = modifier;
					// Starts the one-second window after which TimerCallback falls back to
					// Modifier.Normal.
					timer_modifier_timespan = timer_stopwatch.ElapsedMilliseconds;
					UpdateIcon();
				}
			}



			internal void Show()
			{
				if (is_disposed == true) { return; }
				notifyicon.Visible = true;
			}



			internal void Hide()
			{
				if (is_disposed == true) { return; }
				notifyicon.Visible = false;
			}



			internal void ShowBalloonTip(int timeout, string tipTitle, string tipText, ToolTipIcon tipIcon)
			{
				if (is_disposed == true) { return; }
				notifyicon.ShowBalloonTip(timeout, tipTitle, tipText, tipIcon);
			}

		#endregion



		#region private-Funktionen

			private void TimerCallback(object state)
			{
				if (is_disposed == true) { return; }

				// Identifikation von Modifiern (derzeit: Taste Gedrückt)
				//
				lock (sperre)
				{
					// The reset happens once more than 1000 ms have passed since SetModifier: a
					// key press stamped at 5000 ms is cleared on the first tick after 6000 ms, so
					// with 100 ms ticks the highlight lasts roughly 1.0 to 1.1 seconds.
					if (
							Shared_Tools.BoolAND(
								modifier != Modifier.Normal,
								timer_modifier_timespan + 1000 < timer_stopwatch.ElapsedMilliseconds
							) == true
						)
					{
						modifier = Modifier.Normal;
						UpdateIcon();
					}
				}
			}



			/// <summary>
			/// Chooses the image from modifier first and icon second, e.g. OnKeyPressed with OnSync
			/// gives QuickFinder_OnKeyPressed_OnSync, and after the reset OnSync alone gives
			/// QuickFinder_OnSync. It is called under sperre from the setters and the timer, and
			/// once from the constructor.
			/// </summary>
			private void UpdateIcon()
            {
				if (is_disposed == true) { return; }
				// Default used if neither modifier branch applies.
				System.Drawing.Icon new_icon = Properties.Resources.QuickFinder;
                if (modifier == Modifier.Normal)
                {
					switch (icon)
                    {
                        case Icon.Normal: new_icon = Properties.Resources.QuickFinder;
							break;

                        case Icon.OnSync: new_icon = Properties.Resources.QuickFinder_OnSync;
							break;

                        case Icon.OnError: new_icon = Properties.Resources.QuickFinder_OnError;
							break;
                    }
                }

                if (modifier == Modifier.OnKeyPressed)
                {
                    switch (icon)
                    {
                        case Icon.Normal: new_icon = Properties.Resources.QuickFinder_OnKeyPressed;
							break;

                        case Icon.OnSync: new_icon = Properties.Resources.QuickFinder_OnKeyPressed_OnSync;
							break;

                        case Icon.OnError: new_icon = Properties.Resources.QuickFinder_OnKeyPressed_OnError;
							break;
                    }
                }

				// The posted delegate checks is_disposed again, because Dispose may run between
				// posting and execution on the UI thread.
				if (ui_kontext != null) { ui_kontext.Post(_ => { if (is_disposed == false) { notifyicon.Icon = new_icon; } }, null); }
				else { notifyicon.Icon = new_icon; }
            }

        #endregion
    }
}
