/*
 * Stand-in for DocuToolbox.Shared.KeyHook (a global low-level Windows keyboard hook). Here the X
 * server stands in for it: a background thread polls the key state with XQueryKeymap (libX11) and
 * raises KeyEvent for every non-modifier key that goes down. X keycode - 8 is the PC scancode.
 * Without an X display it raises nothing.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace DocuToolbox.Shared
{
	public class KeyHook : IDisposable
	{
		#region Typen

			public struct KeyInfo
			{
				public int scancode;
				public bool alt;
				public bool altgr;
				public bool shift;
				public bool strg;
			}

			public delegate void KeyEventHandler(KeyInfo keyinfo);

			/// <summary>
			/// Zustand der Tastatur zu einem Zeitpunkt.
			/// </summary>
			private class Tastatur : IDisposable
			{
				private readonly IntPtr display = XOpenDisplay(IntPtr.Zero);
				private readonly byte[] keymap = new byte[32];
				internal byte[] strg, alt, altgr, shift, modifier;

				internal Tastatur()
				{
					if (display == IntPtr.Zero) return;
					strg = Keycodes(0xffe3, 0xffe4);
					alt = Keycodes(0xffe9);
					altgr = Keycodes(0xffea, 0xfe03);
					shift = Keycodes(0xffe1, 0xffe2);
					modifier = strg.Concat(alt).Concat(altgr).Concat(shift).ToArray();
				}

				internal bool Verbunden => display != IntPtr.Zero;

				internal bool IstModifier(int keycode) => modifier.Contains((byte)keycode);

				internal void Lesen() => XQueryKeymap(display, keymap);

				internal bool Gedrueckt(int keycode) => (keymap[keycode / 8] & (1 << (keycode % 8))) != 0;

				internal bool Gedrueckt(byte[] keycodes) => keycodes.Any(k => Gedrueckt(k));

				internal long Keysym(int keycode) => XKeycodeToKeysym(display, (byte)keycode, 0).ToInt64();

				private byte[] Keycodes(params long[] keysyms) => keysyms.Select(k => XKeysymToKeycode(display, new IntPtr(k))).Where(k => k != 0).ToArray();

				public void Dispose()
				{
					if (display != IntPtr.Zero) XCloseDisplay(display);
				}
			}

		#endregion



		#region Variablen

			public event KeyEventHandler KeyEvent;

			private readonly SynchronizationContext kontext = SynchronizationContext.Current;
			private readonly Thread thread;
			private volatile bool is_disposed;

		#endregion



		#region Konstruktor/Destruktor

			public KeyHook()
			{
				thread = new Thread(Worker) { IsBackground = true, Name = "KeyHook" };
				thread.Start();
			}

			public void Dispose()
			{
				is_disposed = true;
			}

		#endregion



		#region Funktionen

			/// <summary>
			/// Keine der Tasten Strg, Alt, AltGr und Shift ist gedrückt.
			/// </summary>
			public static bool allSpecialKeysReleased()
			{
				using (Tastatur tastatur = new Tastatur())
				{
					if (!tastatur.Verbunden) return true;
					tastatur.Lesen();
					return !tastatur.Gedrueckt(tastatur.modifier);
				}
			}

			/// <summary>
			/// Das Zeichen der Taste (Buchstaben groß) oder null.
			/// </summary>
			public static char? scan2ascii(int scancode)
			{
				using (Tastatur tastatur = new Tastatur())
				{
					if (!tastatur.Verbunden || scancode < 0 || scancode > 247) return null;
					long keysym = tastatur.Keysym(scancode + 8);
					if (keysym <= 0x20 || keysym > 0x7e) return null;
					return char.ToUpperInvariant((char)keysym);
				}
			}

		#endregion



		#region private-Funktionen

			private void Worker()
			{
				using (Tastatur tastatur = new Tastatur())
				{
					if (!tastatur.Verbunden) return;
					bool[] vorher = new bool[256];
					while (!is_disposed)
					{
						tastatur.Lesen();
						for (int keycode = 8; keycode < 256; keycode++)
						{
							bool gedrueckt = tastatur.Gedrueckt(keycode);
							if (gedrueckt && !vorher[keycode] && !tastatur.IstModifier(keycode))
							{
								Ausloesen(new KeyInfo
								{
									scancode = keycode - 8,
									alt = tastatur.Gedrueckt(tastatur.alt),
									altgr = tastatur.Gedrueckt(tastatur.altgr),
									shift = tastatur.Gedrueckt(tastatur.shift),
									strg = tastatur.Gedrueckt(tastatur.strg),
								});
							}
							vorher[keycode] = gedrueckt;
						}
						Thread.Sleep(20);
					}
				}
			}

			/// <summary>
			/// Wie der Windows-Hook auf dem Thread, der den Hook erzeugt hat.
			/// </summary>
			private void Ausloesen(KeyInfo keyinfo)
			{
				if (kontext != null) kontext.Post(_ => KeyEvent?.Invoke(keyinfo), null);
				else KeyEvent?.Invoke(keyinfo);
			}

		#endregion



		#region libX11

			[DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(IntPtr name);
			[DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);
			[DllImport("libX11.so.6")] private static extern int XQueryKeymap(IntPtr display, byte[] keys);
			[DllImport("libX11.so.6")] private static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
			[DllImport("libX11.so.6")] private static extern IntPtr XKeycodeToKeysym(IntPtr display, byte keycode, int index);

		#endregion
	}
}
