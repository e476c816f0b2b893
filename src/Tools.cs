/*
 * Helpers for reading the foreground application's selection through Ctrl+C and the clipboard,
 * collecting DNS TXT records through native calls, and computing an inverted color with raised
 * brightness. The methods share no state; getSelection overwrites the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DocuToolbox.Shared;

using TextDataFormat = System.Windows.Forms.TextDataFormat;


namespace QuickFinder
{
    /// <summary>
    /// Statische Tools
    /// </summary>
	internal static class Tools
    {
		internal static string getSelection()
		{
			string result = null;
			// Allows up to 8 waits of 250 ms (about 2 s) for pressed special keys, after which ""
			// is returned. On any exception the method returns null or the text read so far.
			uint max = 8;

			// Wenn beim Aufrufen der Suche noch eine Taste gedrückt ist und der SendKeys-Befehl daher teilweise ignoriert wird, hier warten bis alle Tasten losgelassen sind
			try
			{
				// Clearing first keeps old clipboard text from being taken as the selection if
				// Ctrl+C copies nothing.
				Clipboard.SetDataObject(new object());
				while (!KeyHook.allSpecialKeysReleased())
				{
					Thread.Sleep(250);
					if (--max <= 0) return "";
				}

				// STRG+C senden.
				SendKeys.SendWait(@"^c");

				// Selektion lesen.
				result = Clipboard.GetText(TextDataFormat.Text);
				if (result != null && result.Length > 0)
				{
					// Zeilenumbrüche entfernen.
					result = result.Replace("\r\n", "");

					// Leerzeichen entfernen
					result = result.Trim();
				}
				Clipboard.SetDataObject(new object());
			}
			catch (Exception) { }

			return result;
		}


		internal static string[] GetDomainTxtRecords(string domain)
		{
			List<string> txtRecords = new List<string>();

			try
			{
				IntPtr ppQueryResultsSet = IntPtr.Zero;
				// A return of 0 means success; the records are walked through pNext and the list
				// is freed. On failure an empty array results.
				if (NativeMethods.DnsQuery(ref domain, (ushort)DocuToolbox.Shared.NativeMethods.QueryType.DNS_TYPE_TEXT, (uint)DocuToolbox.Shared.NativeMethods.QueryOptions.DNS_QUERY_BYPASS_CACHE, 0, ref ppQueryResultsSet, 0) == 0)
				{
					for (IntPtr pTxtRecord = ppQueryResultsSet; pTxtRecord != IntPtr.Zero;)
					{
						var txtRecord = (NativeMethods.DnsTxtRecord)Marshal.PtrToStructure(pTxtRecord, typeof(NativeMethods.DnsTxtRecord));
						txtRecords.Add(Marshal.PtrToStringAuto(txtRecord.pStringArray));
						pTxtRecord = txtRecord.pNext;
					}
					NativeMethods.DnsRecordListFree(ppQueryResultsSet, 0);
				}
			}
			catch (Exception)
			{ }

			return txtRecords.ToArray();
		}


		internal static Color getInvColor(Color color)
		{
			Color_HSV col = color;
			col.Invert();
			double v = col.Value;
			// Examples for the inverted value: 0.2 becomes 0.6, 0.3 becomes 0.8, and 0.5 or more
			// becomes 1.0.
			if (v < 1.0 / 4.0)
			{
				v *= 3;
			}
			else
			{
				if (v < 1.0 / 2.0)
				{
					v += 1.0 / 2.0;
				}
				else
				{
					v = 1.0;
				}
			}
			col.Value = v;
			return col;
		}
	}
}
