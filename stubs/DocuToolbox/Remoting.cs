/*
 * Stand-in for DocuToolbox.Remoting (the DocuToolbox library's shared data types):
 * the version, the QuickFinder profiles and the permissions, with the members QuickFinder uses.
 */
using System;
using System.Collections.Generic;

namespace DocuToolbox.Remoting
{
	#region Version

	[Serializable]
	public class Version
	{
		public readonly string programname;
		public readonly int major, minor, build, revision;

		public Version(string programname, System.Version version)
		{
			this.programname = programname;
			major = version.Major;
			minor = version.Minor;
			build = Math.Max(version.Build, 0);
			revision = Math.Max(version.Revision, 0);
		}

		/// <summary>
		/// Ersetzt {M}, {m}, {b} und {r} durch Major, Minor, Build und Revision.
		/// </summary>
		public string ToString(string format)
		{
			return format.Replace("{M}", major.ToString()).Replace("{m}", minor.ToString()).Replace("{b}", build.ToString()).Replace("{r}", revision.ToString());
		}

		public override string ToString()
		{
			return ToString("{M}.{m}.{b}.{r}");
		}

		public string UserAgent => programname + "/" + ToString();
	}

	#endregion



	#region Profile

	public enum QuickFinder_Suchmodus
	{
		aufgabenliste_abfragen,
		suchbegriff_aus_selektion_lesen,
		suchbegriff_aus_zwischenablage_lesen,
		suchbegriff_aus_selektion_und_zwischenablage_lesen,
		suchbegriff_ueber_eingabeaufforderung,
		suchbegriff_ueber_OCR,
	}

	public enum Logische_Verknuepfung
	{
		AND,
		OR,
	}

	public enum Feld_Zuweisungsart
	{
		/// <summary>Fester Wert aus dem Profil, darf [SUCHBEGRIFF] enthalten.</summary>
		FESTWERT,
		SUCHBEGRIFF,
		DD_MM_YYYY,
	}

	[Serializable]
	public class Hotkey
	{
		public bool aktiv;
		public int scancode;
		public bool mod_alt;
		public bool mod_altgr;
		public bool mod_strg;
		public bool mod_shift;
	}

	[Serializable]
	public class Zuweisung
	{
		public string dbfieldname;
		public Feld_Zuweisungsart zuweisungsart;
		public string wert;
	}

	[Serializable]
	public class QuickFinderProfil
	{
		public int guid;
		public string profilname;
		public QuickFinder_Suchmodus suchmodus;
		public Hotkey hotkey = new Hotkey();
		public string archiv_guid;
		public string suchmaske_guid;
		public bool zeige_dok_wenn_ein_treffer;
		public bool abfrage_in_invariantculture;
		public Logische_Verknuepfung feld_verknuepfung;
		public List<Zuweisung> zuweisungen = new List<Zuweisung>();
	}

	#endregion



	#region Berechtigungen

	public enum Berechtigungsart
	{
		User,
		Role,
		Group,
	}

	[Serializable]
	public class Berechtigung
	{
		public Berechtigungsart berechtigungsart;
		public string guid;
	}

	#endregion



	#region SocketCommunication

	public static class SocketCommunication
	{
		public enum Feature
		{
			MODUS_ENCRYPTION,
			OPTICAL_CHARACTER_RECOGNITION,
		}
	}

	#endregion
}
