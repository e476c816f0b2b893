/*
 * Stand-in for DocuToolbox.Shared.Shared_Tools and Color_HSV (the DocuToolbox library's helpers):
 * only the members QuickFinder calls, written from their callers.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace DocuToolbox.Shared
{
	public static class Shared_Tools
	{
		#region Schlüssel

			public static byte[] private_des_key;
			public static byte[] private_des_iv;

		#endregion



		#region Version und Pfade

			/// <summary>
			/// Version der aufrufenden Programm-Assembly; ohne Programmnamen gilt der Assembly-Name.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public static DocuToolbox.Remoting.Version GetVersion(string programname = null)
			{
				return GetVersion(Assembly.GetCallingAssembly(), programname);
			}

			private static DocuToolbox.Remoting.Version GetVersion(Assembly assembly, string programname)
			{
				AssemblyName name = assembly.GetName();
				return new DocuToolbox.Remoting.Version(programname ?? name.Name, name.Version);
			}

			public static string GetProgPath()
			{
				return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
			}

		#endregion



		#region Verschlüsselung

			public enum cryptString_CryptMethod
			{
				/// <summary>Base64-Text zurück in Klartext</summary>
				Biwise_XOR,
				/// <summary>Klartext in Base64-Text</summary>
				Biwise_XOR_encrypted,
			}

			/// <summary>
			/// Jedes Byte wird mit dem Byte des Schlüssels (private_des_key) an gleicher Stelle XOR-verknüpft.
			/// </summary>
			public static string cryptString(string text, cryptString_CryptMethod methode)
			{
				bool verschluesseln = methode == cryptString_CryptMethod.Biwise_XOR_encrypted;
				byte[] bytes = verschluesseln ? Encoding.UTF8.GetBytes(text) : Convert.FromBase64String(text);
				for (int i = 0; i < bytes.Length; i++)
				{
					bytes[i] ^= private_des_key[i % private_des_key.Length];
				}
				return verschluesseln ? Convert.ToBase64String(bytes) : Encoding.UTF8.GetString(bytes);
			}

		#endregion



		#region Xml und Serialisierung

			public static XmlElement getXmlElement(XmlDocument doc, string name, string wert)
			{
				XmlElement element = doc.CreateElement(name);
				element.InnerText = wert;
				return element;
			}

			public static byte[] Serialize(object objekt)
			{
				using (MemoryStream stream = new MemoryStream())
				{
					new BinaryFormatter().Serialize(stream, objekt);
					return stream.ToArray();
				}
			}

			public static object Deserialize(byte[] bytes)
			{
				using (MemoryStream stream = new MemoryStream(bytes))
				{
					return new BinaryFormatter().Deserialize(stream);
				}
			}

		#endregion



		#region Formulare

			/// <summary>
			/// Ersetzt "&lt;version&gt;" im Fenstertitel durch "V{M}.{m}" des Programms, zu dem das Formular gehört.
			/// </summary>
			public static void SetFormVersionText(Form form)
			{
				form.Text = form.Text.Replace("<version>", GetVersion(form.GetType().Assembly, null).ToString("V{M}.{m}"));
			}

			public static void FormToFront(Form form)
			{
				if (form.WindowState == FormWindowState.Minimized) form.WindowState = FormWindowState.Normal;
				form.BringToFront();
				form.Activate();
			}

			public static void SetDoubleBuffered(this Control control, bool an)
			{
				typeof(Control).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(control, an, null);
			}

		#endregion



		#region Allgemeines

			public static void Assert(bool bedingung, string meldung)
			{
				if (!bedingung) throw new ArgumentException(meldung);
			}

			public static bool BoolAND(params bool[] werte)
			{
				return werte.All(w => w);
			}

			public static void nop(object o)
			{
			}

			public static void RunGC()
			{
				GC.Collect();
			}

			/// <summary>
			/// Steht value ab der Stelle index in s?
			/// </summary>
			public static bool Substring_StartsWith(this string s, int index, string value, StringComparison vergleich)
			{
				return index + value.Length <= s.Length && string.Compare(s, index, value, 0, value.Length, vergleich) == 0;
			}

		#endregion
	}



	/// <summary>
	/// Die Formular-Funktionen von Shared_Tools als Erweiterungsmethoden.
	/// </summary>
	public static class Form_Extensions
	{
		public static void SetFormVersionText(this Form form) => Shared_Tools.SetFormVersionText(form);

		public static void FormToFront(this Form form) => Shared_Tools.FormToFront(form);
	}



	/// <summary>
	/// Farbe im HSV-Raum (Farbton 0..360, Sättigung und Helligkeit 0..1).
	/// </summary>
	public struct Color_HSV
	{
		public double Hue, Saturation, Value;

		public static implicit operator Color_HSV(Color c)
		{
			double max = Math.Max(c.R, Math.Max(c.G, c.B)) / 255.0;
			double min = Math.Min(c.R, Math.Min(c.G, c.B)) / 255.0;
			return new Color_HSV { Hue = c.GetHue(), Saturation = (max == 0) ? 0 : (max - min) / max, Value = max };
		}

		public static implicit operator Color(Color_HSV hsv)
		{
			double c = hsv.Value * hsv.Saturation;
			double h = (hsv.Hue % 360) / 60.0;
			double x = c * (1 - Math.Abs(h % 2 - 1));
			double[] rgb = h < 1 ? new[] { c, x, 0 } : h < 2 ? new[] { x, c, 0 } : h < 3 ? new[] { 0, c, x } : h < 4 ? new[] { 0, x, c } : h < 5 ? new[] { x, 0, c } : new[] { c, 0, x };
			double m = hsv.Value - c;
			return Color.FromArgb((int)Math.Round((rgb[0] + m) * 255), (int)Math.Round((rgb[1] + m) * 255), (int)Math.Round((rgb[2] + m) * 255));
		}

		/// <summary>
		/// Komplementärfarbe: jeder RGB-Kanal wird umgekehrt.
		/// </summary>
		public void Invert()
		{
			Color c = this;
			this = Color.FromArgb(255 - c.R, 255 - c.G, 255 - c.B);
		}
	}
}
