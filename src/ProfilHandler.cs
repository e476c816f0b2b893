/*
 * Turns a stored search profile into a result-list URL for the web client and opens it with
 * Process.Start. Worker first gets a search term according to the profile's mode. It then builds
 * one parenthesized group per assignment, reading leading operators and inner OR/AND joins from
 * each value, and GetQuery renders each piece through GetOperatorInfo and EscapeSearchString.
 * After that the [SUCHBEGRIFF] placeholders are filled, credentials and the optional passphrase
 * are applied, and the URL is launched. RunAsync runs Worker on a new STA thread and Run on the
 * calling thread; each creates a fresh handler, and any exception raised inside Worker ends in a
 * message box.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using DocuToolbox.Remoting;
using DocuToolbox.Shared;
using DocuWare.WebIntegration;


namespace QuickFinder
{
	/// <summary>
	/// Führt die Suche aus.
	/// </summary>
	class ProfilHandler
	{
		/// <summary>
		/// Set once by the constructor; Worker reads its mode, assignments, cabinet and dialog
		/// GUIDs and display options.
		/// </summary>
		private readonly QuickFinderProfil profil = null;
		/// <summary>
		/// Formatted program version, used in the balloon titles and in the OCR window title.
		/// </summary>
		private readonly string version = null;


		/// <summary>
		/// Private, so handlers are created only through Run and RunAsync, one per search.
		/// </summary>
		private ProfilHandler(QuickFinderProfil profil)
		{
			this.profil = profil;
			this.version = Shared_Tools.GetVersion().ToString("V{M}.{m}");
		}


		/// <summary>
		/// Thread-Funktion zum Ausführen der Suche.
		/// </summary>
		private void Worker()
		{
			try
			{
				// Suchbegriff ermitteln
				string suchbegriff = null;
				// In task-list mode no term is read, so suchbegriff stays null: SUCHBEGRIFF
				// assignments are skipped and no placeholder is replaced.
				if (this.profil.suchmodus != QuickFinder_Suchmodus.aufgabenliste_abfragen)
				{
					// A mode not listed here leaves suchbegriff null and ends in the "no search
					// term" warning below.
					switch (this.profil.suchmodus)
					{
						case QuickFinder_Suchmodus.suchbegriff_aus_selektion_lesen:
							suchbegriff = Tools.getSelection();
							break;
						case QuickFinder_Suchmodus.suchbegriff_aus_zwischenablage_lesen:
							suchbegriff = Clipboard.GetText();
							break;
						case QuickFinder_Suchmodus.suchbegriff_aus_selektion_und_zwischenablage_lesen:
							{
								// The clipboard is read before getSelection, which overwrites the
								// clipboard; a non-empty selection wins, otherwise the earlier
								// clipboard text is used.
								string zwischenablage = Clipboard.GetText();
								string selektion = Tools.getSelection();
								suchbegriff = (selektion != null && !selektion.Equals("")) ? selektion : zwischenablage;
							}
							break;
						case QuickFinder_Suchmodus.suchbegriff_ueber_eingabeaufforderung:
							suchbegriff = Eingabeaufforderung.getText();
							break;
						case QuickFinder_Suchmodus.suchbegriff_ueber_OCR:
							// Without OCR support the worker only shows a warning and stops;
							// nothing is searched.
							if (!Config.is_ocr_supported)
							{
								MainClass.notifyicon_handler.ShowBalloonTip(2500, "QuickFinder " + this.version, "Im Moment ist die optische Zeichenerkennung (OCR) nicht verfügbar.", ToolTipIcon.Warning);
								return;
							}
							suchbegriff = DesktopOCR.getText("QuickFinder " + this.version + " - OCR", 3u, null);
							break;
					}
					if (suchbegriff == null || suchbegriff.Equals(""))
					{
						// In prompt mode an empty result ends the search without a warning; every
						// other mode shows one.
						if (this.profil.suchmodus != QuickFinder_Suchmodus.suchbegriff_ueber_eingabeaufforderung)
						{
							MainClass.notifyicon_handler.ShowBalloonTip(2500, "QuickFinder " + this.version, "Es konnte kein Suchbegriff ermittelt werden.", ToolTipIcon.Warning);
						}
						return;
					}
				}

				// Verknüpfung der Zuweisungen ermitteln
				string verknuepfung = null;
				#region switch (profil.feld_verknuepfung)
				// This word joins the groups of separate assignments and is independent of any
				// OR/AND written inside one value; an unknown value throws and is reported by the
				// catch block below.
				switch (this.profil.feld_verknuepfung)
				{
					case Logische_Verknuepfung.AND:
						verknuepfung = "AND";
						break;
					case Logische_Verknuepfung.OR:
						verknuepfung = "OR";
						break;
					default:
						throw new Exception("Unbekannte Feld-Verknüpfung.");
				}
				#endregion
					
				#region Einloggen bei DocuWare 4.x
				// Trailing slashes are trimmed so a base URL ending in '/' does not produce '//'
				// before the appended path.
				DWIntegrationInfo DWInfo = new DWIntegrationInfo(Config.docuware_login_ps_baseurl.TrimEnd(new char[] { '/' }) + "/docuware/platform/webclient", Config.docuware_use_winauth);
				DWInfo.OrganizationId = Config.docuware_org_id;

				// URL-Parameter zuweisen, Integrationsart
				DWIntegrationUrlParameters UrlParam = new DWIntegrationUrlParameters(IntegrationType.ResultList);

				// Name des Profils
				UrlParam.ViewerWindowName = this.profil.profilname;

				// GUID des Archivs
				UrlParam.FileCabinetGuid = new Guid(this.profil.archiv_guid);

				// GUID der Suchmaske
				UrlParam.SearchDialogGuid = new Guid(this.profil.suchmaske_guid);

				// Anzeige erfolgt in DocuWare 4.x immer als Liste

				// Angezeigtes Dokument (Wenn nur ein Eintrag in der Ergebnisliste existiert, wird das Dokument direkt angezeigt)
				UrlParam.DisplayOneDoc = this.profil.zeige_dok_wenn_ein_treffer;

                // In Invariant Culture formatieren
                UrlParam.QueryInInvariantCulture = profil.abfrage_in_invariantculture;

                // Suchbegriff zusammenbauen
                string query = "";
                // Each assignment adds one "(...)" group; groups after the first are preceded by
                // the profile's joiner, e.g. "(A) AND (B)".
                foreach (Zuweisung zuweisung in this.profil.zuweisungen)
                {
                    #region Suche zusammenbauen
                    Operator op = Operator.keiner;
                    string suchtext;
                    switch (zuweisung.zuweisungsart)
                    {
                        // DateTime.ToString with only a format provider uses the general "G"
                        // pattern, so the value is today's date with time 00:00:00 in the chosen
                        // culture, compared with '='.
                        case Feld_Zuweisungsart.DD_MM_YYYY:
							suchtext = DateTime.Today.ToString(profil.abfrage_in_invariantculture ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture);
							op = Operator.gleich;
                            break;
                        // Without a term (task-list mode) the whole assignment is skipped, so it
                        // adds neither a group nor a joiner.
                        case Feld_Zuweisungsart.SUCHBEGRIFF:
                            if (suchbegriff == null || suchbegriff.Equals(""))
                                continue;
                            suchtext = suchbegriff;
                            break;
                        default:
                            // Fixed value from the profile; it may contain the [SUCHBEGRIFF]
                            // placeholder.
                            suchtext = zuweisung.wert;
                            break;
                    }

                    if (query.Length > 0) query += " " + verknuepfung + " ";
                    query += "(";

                    // txt collects the current operand; op_mode is true at the start of each
                    // operand, where leading spaces are skipped and at most one operator prefix is
                    // recognised.
                    string txt = "";
                    bool op_mode = true;
                    // Example with field NAME and no operator: "Meier OR Müller" becomes [NAME]
                    // LIKE "*Meier*" OR [NAME] LIKE "*Müller*"; an empty value skips the loop and
                    // yields [NAME] LIKE "**".
                    for (int i = 0; i < suchtext.Length; ++i)
                    {
                        if (op_mode)
                        {
                            if (suchtext[i] == ' ') continue;
                            // Operator tokens count only directly at the operand's start and need
                            // a trailing space, so ">5" stays plain text and is searched with
                            // wildcards.
                            op_mode = false;

							// Ungleich
							if (suchtext.Substring_StartsWith(i, "NOT ", StringComparison.InvariantCulture))
							{
								op = Operator.nicht_gleich;
								// NOT has no continue: i ends on the following space, which none
								// of the operator checks below matches there, so unless an inner
								// OR/AND starts at it the space goes into txt and is trimmed
								// later.
								i += 3;
							}

							// Wie
							if (suchtext.Substring_StartsWith(i, "LIKE ", StringComparison.InvariantCulture))
                            {
                                op = Operator.wie;
                                i += 4;
                                continue;
                            }
							// Größer gleich
							if (suchtext.Substring_StartsWith(i, ">= ", StringComparison.InvariantCulture))
							{
								op = Operator.groesser_gleich;
								// i moves to the token's trailing space and the loop's ++i skips
								// it: for ">= 5" i goes 0, 2, 3, so txt starts at '5'.
								i += 2;
								continue;
							}
							// Kleiner gleich
							if (suchtext.Substring_StartsWith(i, "<= ", StringComparison.InvariantCulture))
							{
								op = Operator.kleiner_gleich;
								i += 2;
								continue;
							}
							// Gleich
							if (suchtext.Substring_StartsWith(i, "= ", StringComparison.InvariantCulture))
                            {
                                op = Operator.gleich;
                                i += 1;
                                continue;
                            }
							// Größer
							if (suchtext.Substring_StartsWith(i, "> ", StringComparison.InvariantCulture))
							{
								op = Operator.groesser;
								i += 1;
								continue;
							}
							// Kleiner
							if (suchtext.Substring_StartsWith(i, "< ", StringComparison.InvariantCulture))
							{
								op = Operator.kleiner;
								i += 1;
								continue;
							}
						}

						// OR-Abfrage
						if (suchtext.Substring_StartsWith(i, " OR ", StringComparison.InvariantCulture))
                        {
                            query += GetQuery(zuweisung.dbfieldname, txt.Trim(), op, " OR ");
                            txt = "";
                            op = Operator.keiner;
                            op_mode = true;
                            // i lands on the last space of " OR "; the loop's ++i steps past it.
                            i += 3;
                            continue;
                        }
                        // AND-Abfrage
                        if (suchtext.Substring_StartsWith(i, " AND ", StringComparison.InvariantCulture))
                        {
                            // Same handling for " AND "; the joiner goes into the clause's suffix.
                            query += GetQuery(zuweisung.dbfieldname, txt.Trim(), op, " AND ");
                            txt = "";
                            op = Operator.keiner;
                            op_mode = true;
                            i += 4;
                            continue;
                        }

                        // Suchtext
                        txt += suchtext[i];
					}

                    // The last operand gets no suffix; the group is then closed.
                    query += GetQuery(zuweisung.dbfieldname, txt.Trim(), op);
                    query += ")";
                    #endregion
                }
                
                // Suchtexte einfügen
                if (this.profil.suchmodus != QuickFinder_Suchmodus.aufgabenliste_abfragen)
                {
                    // Placeholders are filled after GetQuery has built the clauses, so the term
                    // is escaped here as GetQuery escapes a value.
                    query = query.Replace("[SUCHBEGRIFF]", EscapeSearchString(suchbegriff, true));
                }

                UrlParam.Query = query;

                // Credentials je nachdem ob Windows AD Authentication verwendet wird oder nicht
                if (!Config.docuware_use_winauth)
                {
                    // Explicit credentials are attached only when Windows authentication is off.
                    UrlParam.UserCredentials = new UserCredentials(Config.docuware_login_password, Config.docuware_login_username);
                }

                // URL erzeugen
                DWIntegrationUrl WebViewerUrl = null;
                // A non-empty passphrase selects the encrypted URL variant; otherwise the plain
                // URL is built from the same info and parameters.
                if (Config.docuware_login_passphrase.Length > 0)
                {
                    WebViewerUrl = new DWIntegrationUrlEncrypted(DWInfo, UrlParam, Config.docuware_login_passphrase);
                }
                else
                {
                    WebViewerUrl = new DWIntegrationUrl(DWInfo, UrlParam);
                }

                // Suche im Browser starten
                Process.Start(new ProcessStartInfo(WebViewerUrl.Url));
				#endregion
			}
			catch (Exception ex)
			{
				// Exceptions from term reading, GUID parsing, query building or URL creation land
				// here; on the RunAsync thread this keeps them from leaving the thread unhandled.
				MessageBox.Show(
					@"Bei der Verarbeitung des Profils: """ + this.profil.profilname + @""" ist ein Fehler aufgetreten!" + "\r\n\r\n-> " + ex.Message,
					"ERROR!",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}


		/// <summary>
		/// Sucht in einem Thread
		/// </summary>
		internal static void RunAsync(QuickFinderProfil profil)
		{
			// A new handler per call, so concurrent searches share no instance state.
			Thread thread = new Thread(new ProfilHandler(profil).Worker);
			// Clipboard access and SendKeys in Worker need a single-threaded apartment, which a
			// new thread does not have by default.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			// Runs right after Start, without waiting for the worker.
			Shared_Tools.RunGC();
		}


		/// <summary>
		/// Sucht auf dem aufrufenden Thread
		/// </summary>
		internal static void Run(QuickFinderProfil profil)
		{
			// Runs Worker synchronously; the clipboard modes need the caller to be on an STA
			// thread, as RunAsync arranges for its own thread.
			new ProfilHandler(profil).Worker();
			Shared_Tools.RunGC();
		}


		/// <summary>
		/// Operatoren.
		/// </summary>
		private enum Operator
		{
            /// <summary>
            /// No prefix given; GetOperatorInfo turns this into a quoted contains-search with
            /// wildcards.
            /// </summary>
            keiner,
            gleich,
			nicht_gleich,
			/// <summary>
			/// Explicit "LIKE " prefix; the value is passed unchanged, so the user supplies quotes
			/// and wildcards.
			/// </summary>
			wie,
			groesser,
			groesser_gleich,
			kleiner,
			kleiner_gleich
        }


		/// <summary>
		/// Operatoren-Informationen.
		/// </summary>
		private struct OperatorInfo
		{
			public Operator op;
			public string op_text;
			/// <summary>
			/// Wrap the value in double quotes.
			/// </summary>
			public bool is_encased;
			/// <summary>
			/// Put '*' before and after the value.
			/// </summary>
			public bool add_wildcards;
			/// <summary>
			/// Pass the value through EscapeSearchString, removing its own surrounding quotes when
			/// is_encased is set.
			/// </summary>
			public bool escape_searchtext;
		}


		/// <summary>
		/// Each pattern matches the character only when no backslash precedes it, so "a(b" becomes
		/// "a\(b" while "a\(b" is left alone; escaping the output again changes nothing.
		/// </summary>
		private static readonly Regex klammer_auf_regex = new Regex(@"(?<!\\)[(]", RegexOptions.Compiled);
		private static readonly Regex klammer_zu_regex = new Regex(@"(?<!\\)[)]", RegexOptions.Compiled);
		private static readonly Regex anführungszeichen_regex = new Regex(@"(?<!\\)[\""]", RegexOptions.Compiled);

		/// <summary>
		/// Gibt zu einem DB_Feldname/Wert/Operator/Suffix-Paar die Abfrage zurück.
		/// </summary>
		/// <param name="dbfieldname">Feldname</param>
		/// <param name="wert">Wert</param>
		/// <param name="op">Operator</param>
		/// <param name="suffix">Ende des Strings</param>
		/// <param name="prefix">Anfang des Strings</param>
		/// <returns>Die Abfrage</returns>
		private static string GetQuery(string dbfieldname, string wert, Operator op, string suffix = "", string prefix = "")
		{
			// Example: ("NAME", "Meier", keiner) gives [NAME] LIKE "*Meier*", while ("NAME", "5",
			// gleich) gives [NAME] = 5 with the value neither quoted nor escaped; prefix and
			// suffix are added verbatim.
			OperatorInfo opinfo = GetOperatorInfo(op);
			return prefix + @"[" + dbfieldname + "] " + opinfo.op_text + " " + ((opinfo.is_encased) ? @"""" : "") + ((opinfo.add_wildcards) ? @"*" : "") + ((opinfo.escape_searchtext) ? EscapeSearchString(wert, opinfo.is_encased) : wert) + ((opinfo.add_wildcards) ? @"*" : "") + ((opinfo.is_encased) ? @"""" : "") + suffix;
		}


		/// <summary>
		/// Gibt die Operator-Informationen zurück.
		/// </summary>
		/// <param name="op">Operator</param>
		/// <returns>Operationsinformationen</returns>
		private static OperatorInfo GetOperatorInfo(Operator op)
		{
			// Only keiner quotes, adds wildcards and escapes; every explicit operator inserts the
			// value as written. A value outside the enum throws, which Worker reports.
			switch (op)
			{
				case Operator.keiner:
					return new OperatorInfo()
					{
						op = op,
						op_text = "LIKE",
						is_encased = true,
						add_wildcards = true,
						escape_searchtext = true
					};
				case Operator.gleich:
					return new OperatorInfo()
					{
						op = op,
						op_text = "=",
						is_encased = false,
						add_wildcards = false,
						escape_searchtext = false
					};
				case Operator.nicht_gleich:
					return new OperatorInfo()
					{
						op = op,
						op_text = "<>",
						is_encased = false,
						add_wildcards = false,
						escape_searchtext = false
					};
				case Operator.wie:
					return new OperatorInfo()
					{
						op = op,
						op_text = "LIKE",
						is_encased = false,
						add_wildcards = false,
						escape_searchtext = false
					};
				case Operator.groesser:
					return new OperatorInfo()
					{
						op = op,
						op_text = ">",
						is_encased = false,
						add_wildcards = false,
						escape_searchtext = false
					};
				case Operator.groesser_gleich:
					return new OperatorInfo()
					{
						op = op,
						op_text = ">=",
						is_encased = false,
						add_wildcards = false,
						escape_searchtext = false
					};
				case Operator.kleiner:
					return new OperatorInfo()
					{
						op = op,
						op_text = "<",
						is_encased = false,
						add_wildcards = false,
						escape_searchtext = false
					};
				case Operator.kleiner_gleich:
					return new OperatorInfo()
					{
						op = op,
						op_text = "<=",
						is_encased = false,
						add_wildcards = false,
						escape_searchtext = false
					};
				default:
					throw new Exception("[QuickFinder.ProfilHandler.GetOperatorInfo(...)]: Unbekannter Operator.");
			}
		}


		/// <summary>
		/// Gibt zu einem String einen neuen String zurück, der für die Suchfunktion von DocuWare maskiert ist.
		/// </summary>
		/// <param name="wert">Der Suchstring vor der Maskierung</param>
		/// <param name="remove_encased">Kapselung in Anführungszeichen entfernen</param>
		/// <returns>Der tatsächlich einzusetzende Suchstring</returns>
		private static string EscapeSearchString(string wert, bool remove_encased = false)
		{
			// Example: a(b in quotes becomes "a\(b" in quotes, or a\(b alone when remove_encased
			// is set; say "hi" does not start with a quote, so both inner quotes are escaped.
			string s = wert;
			bool is_encased = false;

			// Suchtext in Anführungsstriche gekapselt?
			if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"')
			{
				// Only one outer pair is stripped; a lone '"' is too short to count as a pair and
				// is escaped instead.
				s = s.Substring(1, s.Length - 2);
				is_encased = true;
			}

			// Klammer AUF maskieren falls nötig
			s = klammer_auf_regex.Replace(s, @"\(");

			// Klammer ZU maskieren falls nötig
			s = klammer_zu_regex.Replace(s, @"\)");

			// Anführungszeichen maskieren falls nötig
			s = anführungszeichen_regex.Replace(s, @"\""");

			// In Anführungszeichen kapseln falls nötig
			if (is_encased && !remove_encased)
			{
				// Quotes come back only for input that had them and only when the caller adds none
				// itself; GetQuery and the placeholder fill both pass true.
				s = @"""" + s + @"""";
			}

			return s;
		}
	}
}
