/*
 * Stand-in for the DocuToolbox Service and the DocuWare Platform Services, on 127.0.0.1:
 * - the DocuToolbox Service on TCP (dtservice_port) in the wire format of stubs/DocuToolbox's
 *   SocketCommunicationHelper: features, encryption, the QuickFinder profiles a caller's
 *   permissions allow, and OCR with Debian's tesseract;
 * - the DocuWare Platform Services over HTTP (platform_port) under /docuware/platform: the login
 *   of stubs/DocuWare's ServiceConnection, answering the organisation, the user, roles and groups.
 * Users, roles, groups and profiles come from the data file given as the only argument (data.xml).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using DocuToolbox.Remoting;
using DocuToolbox.Shared;

namespace Server
{
	#region Daten

	public class Daten
	{
		public int dtservice_port = 60285;
		public int platform_port = 9090;
		public Organisation organisation;
		public List<Eintrag> rollen;
		public List<Eintrag> gruppen;
		public List<Benutzer> benutzer;
		public List<Profil> profile;
	}

	public class Organisation
	{
		[XmlAttribute] public string id;
		[XmlAttribute] public string name;
	}

	public class Eintrag
	{
		[XmlAttribute] public string id;
		[XmlAttribute] public string name;
		[XmlAttribute] public bool aktiv;
	}

	public class Benutzer
	{
		[XmlAttribute] public string name;
		[XmlAttribute] public string passwort;
		[XmlAttribute] public string id;
		[XmlArrayItem("rolle")] public List<string> rollen = new List<string>();
		[XmlArrayItem("gruppe")] public List<string> gruppen = new List<string>();
	}

	/// <summary>
	/// Ein Profil und die Benutzer, Rollen und Gruppen, die es verwenden dürfen.
	/// </summary>
	public class Profil
	{
		public QuickFinderProfil profil;
		public List<Berechtigung> berechtigungen;
	}

	#endregion



	internal static class Programm
	{
		private static Daten daten;
		private static bool is_ocr_supported;

		internal static void Main(string[] args)
		{
			using (FileStream datei = File.OpenRead(args[0]))
			{
				daten = (Daten)new XmlSerializer(typeof(Daten)).Deserialize(datei);
			}
			is_ocr_supported = Tesseract("--version") != null;

			TcpListener listener = new TcpListener(IPAddress.Loopback, daten.dtservice_port);
			listener.Start();
			new Thread(() => { while (true) { Socket s = listener.AcceptSocket(); new Thread(() => Verbindung(s)) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();

			HttpListener http = new HttpListener();
			http.Prefixes.Add("http://127.0.0.1:" + daten.platform_port + "/docuware/platform/");
			http.Start();
			Console.WriteLine("DocuToolbox Service: 127.0.0.1:" + daten.dtservice_port + ", OCR: " + is_ocr_supported);
			Console.WriteLine("DocuWare Platform: http://127.0.0.1:" + daten.platform_port + "/docuware/platform");
			while (true)
			{
				Anmeldung(http.GetContext());
			}
		}



		#region DocuWare Platform

			/// <summary>
			/// GET .../Organization?name=ORG mit "Authorization: Basic base64(name:passwort)" oder "Windows name".
			/// </summary>
			private static void Anmeldung(HttpListenerContext context)
			{
				string[] auth = (context.Request.Headers["Authorization"] ?? " ").Split(new[] { ' ' }, 2);
				string name = auth[1], passwort = null;
				if (auth[0] == "Basic")
				{
					string[] teile = Encoding.UTF8.GetString(Convert.FromBase64String(auth[1])).Split(new[] { ':' }, 2);
					name = teile[0];
					passwort = teile[1];
				}
				string org = context.Request.QueryString["name"] ?? "";
				Benutzer benutzer = daten.benutzer.FirstOrDefault(b => b.name == name && (auth[0] == "Windows" || b.passwort == passwort));
				bool erlaubt = benutzer != null && (org == "" || org.Equals(daten.organisation.name, StringComparison.OrdinalIgnoreCase)) && context.Request.Url.AbsolutePath.EndsWith("/Organization");
				Console.WriteLine("Anmeldung " + auth[0] + " " + name + " (" + org + "): " + (erlaubt ? "ok" : "abgelehnt"));

				context.Response.StatusCode = erlaubt ? 200 : 401;
				if (erlaubt)
				{
					XElement antwort = new XElement("Organization", new XAttribute("Id", daten.organisation.id),
						new XElement("User", new XAttribute("Id", benutzer.id),
							daten.rollen.Where(r => benutzer.rollen.Contains(r.id)).Select(r => new XElement("Role", new XAttribute("Id", r.id), new XAttribute("Active", r.aktiv))),
							daten.gruppen.Where(g => benutzer.gruppen.Contains(g.id)).Select(g => new XElement("Group", new XAttribute("Id", g.id), new XAttribute("Active", g.aktiv)))));
					byte[] bytes = Encoding.UTF8.GetBytes(antwort.ToString());
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				}
				context.Response.Close();
			}

		#endregion



		#region DocuToolbox Service

			private static void Verbindung(Socket socket)
			{
				Aes aes = null;
				try
				{
					while (true)
					{
						object[] anfrage = SocketCommunicationHelper.Empfangen(socket, aes);
						Console.WriteLine("DocuToolbox Service: " + anfrage[0]);
						switch ((string)anfrage[0])
						{
							case "IsFeatureSupported":
								SocketCommunicationHelper.Senden(socket, aes, (SocketCommunication.Feature)anfrage[1] == SocketCommunication.Feature.MODUS_ENCRYPTION || is_ocr_supported);
								break;
							case "EnableEncryption":
								using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
								{
									SocketCommunicationHelper.Senden(socket, null, rsa.ToXmlString(false));
									object[] schluessel = SocketCommunicationHelper.Empfangen(socket, null);
									aes = Aes.Create();
									aes.Key = rsa.Decrypt((byte[])schluessel[0], true);
									aes.IV = rsa.Decrypt((byte[])schluessel[1], true);
								}
								SocketCommunicationHelper.Senden(socket, aes, true);
								break;
							case "GetQuickFinderProfiles":
								List<Berechtigung> berechtigungen = (List<Berechtigung>)anfrage[1];
								SocketCommunicationHelper.Senden(socket, aes, daten.profile
									.Where(p => p.berechtigungen.Any(b => berechtigungen.Any(c => c.berechtigungsart == b.berechtigungsart && c.guid == b.guid)))
									.Select(p => p.profil).ToList());
								break;
							case "GetTextFromImage":
								SocketCommunicationHelper.Senden(socket, aes, Texterkennung((byte[])anfrage[1], (bool)anfrage[2], (uint?)anfrage[3]));
								break;
							case "CloseConnection":
								SocketCommunicationHelper.Senden(socket, aes, true);
								socket.Close();
								return;
						}
					}
				}
				catch (Exception ex)
				{
					Console.WriteLine("DocuToolbox Service: " + ex.Message);
					socket.Close();
				}
			}

			/// <summary>
			/// Der erkannte Text oder null bei einem Fehler oder weniger als min_text_length Zeichen.
			/// </summary>
			private static string Texterkennung(byte[] bild, bool gzip, uint? min_text_length)
			{
				string datei = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tif");
				try
				{
					using (Stream quelle = gzip ? (Stream)new GZipStream(new MemoryStream(bild), CompressionMode.Decompress) : new MemoryStream(bild))
					using (FileStream ziel = File.Create(datei))
					{
						quelle.CopyTo(ziel);
					}
					string text = Tesseract("\"" + datei + "\" stdout")?.Trim();
					Console.WriteLine("OCR: " + text);
					return (text != null && text.Length >= (min_text_length ?? 0)) ? text : null;
				}
				finally
				{
					File.Delete(datei);
				}
			}

			/// <summary>
			/// Die Ausgabe von tesseract, null wenn es fehlt oder scheitert.
			/// </summary>
			private static string Tesseract(string arguments)
			{
				try
				{
					using (Process p = Process.Start(new ProcessStartInfo("tesseract", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
					{
						string ausgabe = p.StandardOutput.ReadToEnd();
						p.WaitForExit();
						return (p.ExitCode == 0) ? ausgabe : null;
					}
				}
				catch (Exception)
				{
					return null;
				}
			}

		#endregion
	}
}
