/*
 * Stand-in for DocuToolbox.Shared.NativeMethods (the Windows DNS API, DnsQuery/DnsRecordListFree).
 * DnsQuery looks the TXT records up with the DnsClient package, without a cache, and builds the
 * record list in unmanaged memory as DnsTxtRecord entries linked by pNext. The name server is the
 * system's, or the one named as host:port in the environment variable QUICKFINDER_DNS_SERVER.
 */
using System;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using DnsClient;

namespace DocuToolbox.Shared
{
	public static class NativeMethods
	{
		public enum QueryType : ushort
		{
			DNS_TYPE_TEXT = 0x0010,
		}

		[Flags]
		public enum QueryOptions : uint
		{
			DNS_QUERY_BYPASS_CACHE = 0x00000008,
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct DnsTxtRecord
		{
			public IntPtr pNext;
			public IntPtr pStringArray;
		}

		private const int DNS_ERROR_RCODE_NAME_ERROR = 9003;

		/// <summary>
		/// 0, wenn Einträge gefunden wurden; ppQueryResultsSet zeigt dann auf den ersten.
		/// </summary>
		public static int DnsQuery(ref string pszName, ushort wType, uint options, int aipServers, ref IntPtr ppQueryResultsSet, int pReserved)
		{
			string server = Environment.GetEnvironmentVariable("QUICKFINDER_DNS_SERVER");
			string[] host_port = (server ?? "").Split(':');
			LookupClientOptions lookup_options = (host_port.Length != 2) ? new LookupClientOptions() : new LookupClientOptions(new IPEndPoint(IPAddress.Parse(host_port[0]), int.Parse(host_port[1])));
			lookup_options.UseCache = (options & (uint)QueryOptions.DNS_QUERY_BYPASS_CACHE) == 0;

			string[] texte = new LookupClient(lookup_options).Query(pszName, (DnsClient.QueryType)wType).Answers.TxtRecords().Select(r => r.Text.First()).ToArray();
			if (texte.Length == 0) return DNS_ERROR_RCODE_NAME_ERROR;

			// Rückwärts aufbauen, damit jeder Eintrag seinen Nachfolger kennt
			IntPtr naechster = IntPtr.Zero;
			for (int i = texte.Length - 1; i >= 0; i--)
			{
				IntPtr eintrag = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DnsTxtRecord)));
				Marshal.StructureToPtr(new DnsTxtRecord { pNext = naechster, pStringArray = Marshal.StringToHGlobalAuto(texte[i]) }, eintrag, false);
				naechster = eintrag;
			}
			ppQueryResultsSet = naechster;
			return 0;
		}

		public static void DnsRecordListFree(IntPtr pRecordList, int FreeType)
		{
			while (pRecordList != IntPtr.Zero)
			{
				DnsTxtRecord eintrag = (DnsTxtRecord)Marshal.PtrToStructure(pRecordList, typeof(DnsTxtRecord));
				Marshal.FreeHGlobal(eintrag.pStringArray);
				Marshal.FreeHGlobal(pRecordList);
				pRecordList = eintrag.pNext;
			}
		}
	}
}
