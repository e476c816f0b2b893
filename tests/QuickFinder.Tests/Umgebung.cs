using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DocuToolbox.Remoting;
using DocuToolbox.Shared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuickFinder.Tests
{
	/// <summary>
	/// Test environment: settings folder, DNS, the server stand-in, child processes, X input.
	/// </summary>
	internal static class Umgebung
	{
		/// <summary>
		/// The process id keeps concurrent test runs out of each other's folders.
		/// </summary>
		internal static readonly string wurzel = Path.Combine(Path.GetTempPath(), "quickfinder-tests-" + Process.GetCurrentProcess().Id);
		internal static readonly string bin = AppDomain.CurrentDomain.BaseDirectory;
		private static readonly List<Process> prozesse = new List<Process>();
		private static int server_dt_port, server_ps_port;

		static Umgebung()
		{
			// Set before Config is first used, so Config.save_dir lies under wurzel, which Kind
			// relies on.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", wurzel);
			// A DNS server with no records, so lookups find nothing unless a test points
			// elsewhere.
			Environment.SetEnvironmentVariable("QUICKFINDER_DNS_SERVER", Dns());
			// as MainClass.Main does before Config is used
			Shared_Tools.private_des_key = new byte[8];
			Shared_Tools.private_des_iv = new byte[8];
			Config.use_autodiscover = false;
			MainClass.notifyicon_handler = new NotifyIconHandler(new NotifyIcon());
		}

		internal static void Init()
		{
			Config.use_autodiscover = false;
			Config.SaveConfig();
		}

		#region Prozesse

			internal static Process Starten(string programm, string argumente, Dictionary<string, string> umgebung = null, bool stdin = false)
			{
				// Output is redirected, so callers must read it or the child can block on a full
				// pipe.
				ProcessStartInfo psi = new ProcessStartInfo(programm, argumente) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = stdin };
				foreach (var eintrag in umgebung ?? new Dictionary<string, string>()) psi.EnvironmentVariables[eintrag.Key] = eintrag.Value;
				Process p = Process.Start(psi);
				prozesse.Add(p);
				return p;
			}

			/// <summary>
			/// Ends every process the tests started and removes the temp folder.
			/// </summary>
			internal static void Beenden()
			{
				foreach (Process p in prozesse)
				{
					// Errors are swallowed so that one process cannot stop the cleanup of the
					// rest.
					try { if (!p.HasExited) p.Kill(); p.WaitForExit(10000); } catch (Exception) { }
				}
				if (Directory.Exists(wurzel)) Directory.Delete(wurzel, true);
			}

			internal static int FreierPort()
			{
				// Port 0 lets the OS pick a free port; the listener is stopped so the caller can
				// bind it.
				TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
				listener.Start();
				int port = ((IPEndPoint)listener.LocalEndpoint).Port;
				listener.Stop();
				return port;
			}

			/// <summary>
			/// dnsmasq on 127.0.0.1 answering the given TXT records ("name,text"); returns host:port.
			/// </summary>
			internal static string Dns(params string[] txt_records)
			{
				int port = FreierPort();
				// Each record is quoted as a single argument because values such as "Beispiel
				// GmbH" contain spaces.
				Process p = Starten("dnsmasq", "--no-daemon --port=" + port + " --listen-address=127.0.0.1 --bind-interfaces --no-resolv --no-hosts " + string.Join(" ", txt_records.Select(t => "\"--txt-record=" + t + "\"")));
				p.BeginOutputReadLine();
				p.BeginErrorReadLine();
				// Gives dnsmasq time to bind before the address is used.
				Thread.Sleep(300);
				return "127.0.0.1:" + port;
			}

			/// <summary>
			/// The server stand-in with stubs/Server/data.xml on free ports, once for all tests.
			/// </summary>
			internal static void Server()
			{
				// A port of 0 means the server is not running yet; it starts once per test
				// process.
				if (server_dt_port == 0)
				{
					string repo = bin;
					while (!File.Exists(Path.Combine(repo, "QuickFinder.slnx"))) repo = Path.GetDirectoryName(repo);
					server_dt_port = FreierPort();
					server_ps_port = FreierPort();
					string daten = File.ReadAllText(Path.Combine(repo, "stubs", "Server", "data.xml"))
						.Replace("<dtservice_port>60285<", "<dtservice_port>" + server_dt_port + "<")
						.Replace("<platform_port>9090<", "<platform_port>" + server_ps_port + "<");
					string datei = Path.Combine(wurzel, "data.xml");
					File.WriteAllText(datei, daten);
					Process p = Starten("mono", "\"" + Path.Combine(bin, "Server.exe") + "\" \"" + datei + "\"");
					p.BeginErrorReadLine();
					// Blocks until the server prints its "DocuWare Platform" line, which is taken
					// as ready.
					while (!p.StandardOutput.ReadLine().StartsWith("DocuWare Platform")) { }
					// Keeps draining stdout so the server never stalls on a full pipe.
					new Thread(() => { while (p.StandardOutput.ReadLine() != null) { } }) { IsBackground = true }.Start();
				}
				Config.docutoolbox_host = "127.0.0.1";
				Config.docutoolbox_port = server_dt_port;
				Config.docuware_login_ps_baseurl = "http://127.0.0.1:" + server_ps_port + "/";
				Config.docuware_login_org = "Beispiel GmbH";
			}

			internal static void Login(string benutzer, string passwort)
			{
				// Forces DocuWare credentials instead of Windows login.
				Config.docuware_use_winauth = false;
				Config.docuware_login_username = benutzer;
				Config.docuware_login_password = passwort;
				Config.docuware_login_passphrase = "";
			}

			internal static void Xdotool(string argumente)
			{
				// Waits for xdotool so the input is complete before the caller asserts.
				Process.Start(new ProcessStartInfo("xdotool", argumente) { UseShellExecute = false }).WaitForExit();
			}

			/// <summary>
			/// Runs f on an STA thread, as the program's UI thread.
			/// </summary>
			internal static T Sta<T>(Func<T> f)
			{
				T ergebnis = default;
				Exception fehler = null;
				// An exception is caught on the STA thread and rethrown on the caller, wrapped as
				// the inner exception.
				Thread thread = new Thread(() => { try { ergebnis = f(); } catch (Exception ex) { fehler = ex; } });
				// WinForms windows and dialogs need an STA thread.
				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();
				Assert.True(thread.Join(60000), "STA thread did not end");
				if (fehler != null) throw new Exception("STA", fehler);
				return ergebnis;
			}

			/// <summary>
			/// Reads a field, or writes it when exactly one argument is given; otherwise it invokes
			/// the method of that name.
			/// </summary>
			internal static object Privat(Type typ, string name, object instanz = null, params object[] argumente)
			{
				const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;
				FieldInfo feld = typ.GetField(name, flags);
				if (feld != null)
				{
					if (argumente.Length == 1) feld.SetValue(instanz, argumente[0]);
					return feld.GetValue(instanz);
				}
				return typ.GetMethod(name, flags).Invoke(instanz, argumente);
			}

		#endregion

		#region Profile

			internal static QuickFinderProfil Profil(int guid, string name, QuickFinder_Suchmodus modus, Logische_Verknuepfung verknuepfung, params Zuweisung[] zuweisungen)
			{
				return new QuickFinderProfil
				{
					guid = guid,
					profilname = name,
					suchmodus = modus,
					feld_verknuepfung = verknuepfung,
					archiv_guid = "3f1e2d4c-5b6a-4789-8a9b-0c1d2e3f4a5b",
					suchmaske_guid = "7a6b5c4d-3e2f-4a1b-9c8d-7e6f5a4b3c2d",
					zuweisungen = zuweisungen.ToList(),
				};
			}

			internal static Zuweisung Z(string feld, string wert, Feld_Zuweisungsart art = Feld_Zuweisungsart.FESTWERT)
			{
				return new Zuweisung { dbfieldname = feld, wert = wert, zuweisungsart = art };
			}

		#endregion
	}



	/// <summary>
	/// All test classes share one collection; when it is done, what Umgebung started ends.
	/// </summary>
	[CollectionDefinition("Umgebung")]
	public class UmgebungCollection : ICollectionFixture<UmgebungAufraeumen> { }

	public class UmgebungAufraeumen : IDisposable
	{
		public void Dispose() => Umgebung.Beenden();
	}



	/// <summary>
	/// QuickFinder.exe as a child process with its own settings folder, Mono's process log.
	/// </summary>
	internal class Kind : IDisposable
	{
		/// <summary>
		/// Each child gets its own random XDG folder, so children do not share settings.
		/// </summary>
		internal readonly string xdg = Path.Combine(Umgebung.wurzel, Guid.NewGuid().ToString("N"));
		internal readonly string ordner;
		internal Process prozess;
		private readonly List<string> ausgabe = new List<string>();

		/// <summary>
		/// Writes the current Config values and these profiles into the child's folder.
		/// </summary>
		internal Kind(params QuickFinderProfil[] profile)
		{
			string save_dir = Config.save_dir;
			// Same path relative to the XDG root, so the child, started with XDG_CONFIG_HOME=xdg,
			// finds these files.
			ordner = save_dir.Replace(Umgebung.wurzel, xdg);
			Directory.CreateDirectory(ordner);
			try
			{
				Config.save_dir = ordner;
				// This overwrites the profile list of the test process as well and is not
				// restored.
				Config.quickfinder_profile = profile.ToList();
				Config.SaveConfig();
				Umgebung.Privat(typeof(Config), "SaveProfileToCache");
			}
			finally
			{
				// Restored even if saving throws, so later tests write to the usual folder.
				Config.save_dir = save_dir;
			}
		}

		internal Kind Start(params string[] argumente)
		{
			// Every argument is quoted; the process-IO log mask makes Mono log each executable the
			// child tries to start.
			prozess = Umgebung.Starten("mono", string.Join(" ", new[] { Path.Combine(Umgebung.bin, "QuickFinder.exe") }.Concat(argumente).Select(a => "\"" + a + "\"")), new Dictionary<string, string>
			{
				["XDG_CONFIG_HOME"] = xdg,
				["MONO_IOMAP"] = "all",
				["MONO_LOG_LEVEL"] = "debug",
				["MONO_LOG_MASK"] = "io-layer-process",
			});
			// Mono writes its log to stdout when that is not a terminal
			prozess.ErrorDataReceived += (s, e) => { lock (ausgabe) if (e.Data != null) ausgabe.Add(e.Data); };
			// The handlers run on pool threads, so the shared list is locked.
			prozess.OutputDataReceived += (s, e) => { lock (ausgabe) if (e.Data != null) ausgabe.Add(e.Data); };
			prozess.BeginErrorReadLine();
			prozess.BeginOutputReadLine();
			return this;
		}

		/// <summary>
		/// The URLs the program handed to the browser so far, waiting up to ms for the count.
		/// </summary>
		internal List<string> Urls(int anzahl = 1, int ms = 30000)
		{
			// In Mono's process log, the escaped URL follows this marker to the end of the line.
			const string marke = "Couldn't find executable ";
			List<string> urls = new List<string>();
			for (Stopwatch uhr = Stopwatch.StartNew(); uhr.ElapsedMilliseconds < ms; Thread.Sleep(100))
			{
				// The list is rebuilt on every poll; at timeout it is returned even with fewer
				// than anzahl entries.
				lock (ausgabe) urls = ausgabe.Where(z => z.Contains(marke)).Select(z => Uri.UnescapeDataString(z.Substring(z.IndexOf(marke) + marke.Length))).ToList();
				if (urls.Count >= anzahl) break;
			}
			return urls;
		}

		public void Dispose()
		{
			if (prozess != null && !prozess.HasExited) prozess.Kill();
		}
	}
}
