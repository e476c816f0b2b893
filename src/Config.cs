using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using DocuToolbox.Remoting;
using DocuToolbox.Shared;

namespace QuickFinder
{
    /**
	 * @class       Config
	 * @brief       Stores the settings of the application and syncs the profiles with a DocuToolboxService.
	 */
    internal static class Config
    {
        internal static string save_dir;
        /// <summary>
        /// Timeout in milliseconds, here 10 seconds.
        /// </summary>
        internal static readonly int socket_timeout = 10 * 1000;
        /// <summary>
        /// Guards SyncProfilesWithServer so that shared state is changed by one sync at a time.
        /// </summary>
        internal static readonly object sync_lock = new object();
        internal static bool is_ocr_supported = false;

        internal static bool use_autodiscover = true;
        internal static string docuware_login_ps_baseurl = ""; //e.g. "https://master.docuware.demo.emea.cloud.docuware.com"
        internal static string docuware_login_org = "";
        internal static bool   docuware_use_winauth = true;
        internal static string docuware_login_username = "";
        internal static string docuware_login_password = "";
        internal static string docuware_login_passphrase = "";
        internal static string docuware_org_id;
        internal static string docutoolbox_host = "";
        internal static int    docutoolbox_port = 60285;
        internal static int    profiles_sync_interval_min = 30; //every 30 minutes
        internal static bool   sync_user_permissions_only_once = true; //caches DW roles after application start

        internal static bool    menu_einstellungen_sichtbar = true;
        internal static bool    menu_beenden_sichtbar       = true;

        private static List<Berechtigung> docuware_berechtigungen = new List<Berechtigung>();
        internal static List<QuickFinderProfil> quickfinder_profile = new List<QuickFinderProfil>();

        /**
		 * @brief	Constructor of the class Config
		 */
        static Config()
        {
            //Creating and Verifying the SaveDirectory, where all settings and information is stored for this application
            DocuToolbox.Remoting.Version version = Shared_Tools.GetVersion();
            // Settings are kept per major.minor version, so version 4.2 uses a folder ending in
            // "QuickFinder V4.2\" and does not see files from 4.1.
            save_dir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\C-Partner Systemhaus GmbH\QuickFinder V" + version.ToString(@"{M}.{m}") + @"\";
            DirectoryInfo dir_info = new DirectoryInfo(save_dir);
            if (!dir_info.Exists)
            {
                dir_info.Create();
            }

            /*Config*/
            LoadConfig();
        }

        //---------------------------------------------------------------------------------------

        internal static bool LoadConfig()
        {
            bool result = true;

            try
            {
                XmlDocument doc_main = new XmlDocument();
                doc_main.Load(save_dir + @"\Config.xml");
                XmlElement ele_root = doc_main.DocumentElement;
                docutoolbox_host                      = ele_root["DocuToolbox_Service_Hostname"].InnerText;
                // A missing element gives a null lookup and a non-numeric value makes int.Parse
                // throw. Either way the catch below sets result to false.
                docutoolbox_port                      = int.Parse(ele_root["DocuToolbox_Service_Port"].InnerText);
                docuware_login_ps_baseurl             = ele_root["DocuWare_Login_PS_BaseURL"].InnerText;
                docuware_login_org                    = ele_root["DocuWare_Login_Org"].InnerText;
                // The XML flags must be exactly "True", with this casing, which is what SaveConfig
                // writes. Any other text reads as false.
                docuware_use_winauth                  = ele_root["DocuWare_Login_WinAuth"].InnerText.Equals(@"True");
                docuware_login_username               = ele_root["DocuWare_Login_Benutzername"].InnerText;
                docuware_login_password               = Shared_Tools.cryptString(ele_root["DocuWare_Login_Passwort"].InnerText, Shared_Tools.cryptString_CryptMethod.Biwise_XOR);
                docuware_login_passphrase             = Shared_Tools.cryptString(ele_root["DocuWare_Login_Passphrase"].InnerText, Shared_Tools.cryptString_CryptMethod.Biwise_XOR);
                profiles_sync_interval_min            = int.Parse(ele_root["Profiles_Sync_Interval_Min"].InnerText);
                menu_einstellungen_sichtbar           = ele_root["Menu_Einstellungen_sichtbar"].InnerText.Equals(@"True");
                menu_beenden_sichtbar                 = ele_root["Menu_Beenden_sichtbar"].InnerText.Equals(@"True");
                use_autodiscover                      = ele_root["Use_AutoDiscover"].InnerText.Equals(@"True");
                sync_user_permissions_only_once       = ele_root["Sync_User_Permissions_Only_Once"].InnerText.Equals(@"True");
            }
            catch (Exception)
            {
                result = false;
            }

            // Discovery also runs when Config.xml could not be read, because use_autodiscover then
            // still holds its default of true.
            if (use_autodiscover)
            {
                try
                {
                    // Order matters: a usable _dt44 record is taken before any _dt42 record is
                    // looked at.
                    string[][] list_of_recordnames_and_their_required_prefix = new string[][] { new string[] { "_dt44", "v=dt44;" }, new string[] { "_dt42", "v=dt42;" } };

                    foreach (string[] recordname_and_required_prefix in list_of_recordnames_and_their_required_prefix)
                    {
                        string[] txt_records = Tools.GetDomainTxtRecords(recordname_and_required_prefix[0]);
                        if (txt_records.Length == 0)
                            continue;

                        foreach (string txt_record in txt_records)
                        {
                            // Only the record is lowercased, so each required prefix must stay in
                            // lower case for the case-insensitive match to hold.
                            if (!txt_record.ToLower().StartsWith(recordname_and_required_prefix[1]))
                                continue;

                            string[] values = txt_record.Split(';');
                            foreach (string value in values)
                            {
                                // Entries that do not split into exactly one key and one value are
                                // skipped, including any with a second '='. For example "v=dt44;
                                // host=srv01; port=60285" sets host and port, while v matches no
                                // case.
                                string[] pair_splitted = value.Trim().Split('=');
                                if (pair_splitted.Length != 2)
                                    continue;

                                string pair_key = pair_splitted[0].Trim();
                                string pair_val = pair_splitted[1].Trim();
                                switch (pair_key.ToLower())
                                {
                                    case @"host":
                                        docutoolbox_host = pair_val;
                                        break;
                                    case @"port":
                                        // When parsing fails, int.TryParse writes 0 into the port
                                        // instead of keeping the previous value. The same applies
                                        // to the sync interval below.
                                        int.TryParse(pair_val, out docutoolbox_port);
                                        break;
                                    case @"ps":
                                        docuware_login_ps_baseurl = pair_val;
                                        break;
                                    case @"org":
                                        docuware_login_org = pair_val;
                                        break;
                                    case @"profiles_sync_interval_min":
                                        int.TryParse(pair_val, out profiles_sync_interval_min);
                                        break;
                                    case @"sync_user_permissions_only_once":
                                        sync_user_permissions_only_once = pair_val.Equals(@"true", StringComparison.InvariantCultureIgnoreCase);
                                        break;
                                    case @"menu_beenden_sichtbar":
                                        menu_beenden_sichtbar = pair_val.Equals(@"true", StringComparison.InvariantCultureIgnoreCase);
                                        break;
                                }
                            }

                            //Disable logins and settings
                            docuware_use_winauth = true;
                            docuware_login_username = @"";
                            docuware_login_password = @"";
                            docuware_login_passphrase = @"";
                            menu_einstellungen_sichtbar = false;

                            SaveConfig();
                            // Returning here ends discovery at the first TXT record with the right
                            // prefix. The _dt44 records win over _dt42, and the save below is
                            // skipped.
                            result = true; //pretend this is okay just in case one of the TXT records does not contain all possible keys, so the config is not overwritten again below
                            return result;
                        }
                    }
                }
                catch (Exception)
                {
                    result = false;
                }
            }

            // The file is written only when loading or discovery failed, so a first start creates
            // Config.xml. Fields read before a failing element keep their loaded values, and the
            // rest keep their defaults.
            if (!result)
            {
                SaveConfig();
            }

            return result;
        }

        //---------------------------------------------------------------------------------------

        internal static bool SaveConfig()
        {
            bool result = true;

            try
            {
                // Document
                XmlDocument doc_main = new XmlDocument();
                // The document type name matches the root element name created below.
                XmlDeclaration doc_main_dec = doc_main.CreateXmlDeclaration(@"1.0", @"UTF-8", null);
                doc_main.AppendChild(doc_main_dec);
                XmlDocumentType doc_main_type = doc_main.CreateDocumentType(@"QuickFinder-CONFIG", null, null, null);
                doc_main.AppendChild(doc_main_type);

                //Creating Meta-Informations
                XmlElement ele_root = doc_main.CreateElement(@"QuickFinder-CONFIG");
                XmlAttribute att_version = doc_main.CreateAttribute(@"Version");
                DocuToolbox.Remoting.Version version = Shared_Tools.GetVersion();
                // The file records the full four-part version, while the folder name uses only the
                // first two parts.
                att_version.InnerText = version.ToString(@"{M}.{m}.{b}.{r}");
                ele_root.Attributes.Append(att_version);

                // Write Settings
                ele_root.AppendChild(Shared_Tools.getXmlElement(doc_main, @"Use_AutoDiscover", use_autodiscover ? @"True" : @"False"));
                ele_root.AppendChild(Shared_Tools.getXmlElement(doc_main, @"DocuToolbox_Service_Hostname", docutoolbox_host));
                ele_root.AppendChild(Shared_Tools.getXmlElement(doc_main, @"DocuToolbox_Service_Port", docutoolbox_port.ToString()));
                ele_root.AppendChild(Shared_Tools.getXmlElement(doc_main, @"DocuWare_Login_PS_BaseURL", docuware_login_ps_baseurl));
                ele_root.AppendChild(Shared_Tools.getXmlElement(doc_main, @"DocuWare_Login_Org", docuware_login_org));
                ele_root.AppendChild(Shared_Tools.getXmlElement(doc_main, @"DocuWare_Login_WinAuth", docuware_use_winauth ? @"True" : @"False"));
                ele_root.AppendChild(Shared_Tools.getXmlElement(doc_main, @"DocuWare_Login_Benutzername", docuware_login_username));
                ele_root.AppendChild(Shared_Tools.getXmlElement(doc_main, @"DocuWare_Login_Passwort", Shared_Tools.cryptString(docuware_login_password, Shared_Tools.cryptString_CryptMethod.Biwise_XOR_encrypted)));
                ele_root.AppendChild(Shared_Tools.getXmlElement(doc_main, @"DocuWare_Login_Passphrase", Shared_Tools.cryptString(docuware_login_passphrase, Shared_Tools.cryptString_CryptMethod.Biwise_XOR_encrypted)));
                ele_root.AppendChild(Shared_Tools.getXmlElement(doc_main, @"Profiles_Sync_Interval_Min", profiles_sync_interval_min.ToString()));
                ele_root.AppendChild(Shared_Tools.getXmlElement(doc_main, @"Sync_User_Permissions_Only_Once", sync_user_permissions_only_once ? @"True" : @"False"));
                ele_root.AppendChild(Shared_Tools.getXmlElement(doc_main, @"Menu_Einstellungen_sichtbar", menu_einstellungen_sichtbar ? @"True" : @"False"));
                ele_root.AppendChild(Shared_Tools.getXmlElement(doc_main, @"Menu_Beenden_sichtbar", menu_beenden_sichtbar ? @"True" : @"False"));

                doc_main.AppendChild(ele_root);
                doc_main.Save(save_dir + @"\Config.xml");
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        //---------------------------------------------------------------------------------------

        [Serializable]
        private struct ProfilesCache
        {
           internal string org_id;
           internal List<QuickFinderProfil> profile;
        }

        /// <summary>
        /// On any read or deserialize failure both fields keep their current values and false is
        /// returned.
        /// </summary>
        internal static bool LoadProfilesFromCache()
        {
            bool result = true;

            try
            {
                ProfilesCache cache = (ProfilesCache)Shared_Tools.Deserialize(File.ReadAllBytes(save_dir + @"\Profile.sav"));
                quickfinder_profile  = cache.profile;
                docuware_org_id      = cache.org_id;
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// The result is not checked by the sync, so a failed cache write does not count as a
        /// failed sync.
        /// </summary>
        private static bool SaveProfileToCache()
        {
            bool result = true;
            ProfilesCache cache = new ProfilesCache()
            {
                org_id = docuware_org_id,
                profile = quickfinder_profile
            };

            try
            {
                byte[] serialized = Shared_Tools.Serialize(cache);
                File.WriteAllBytes(save_dir + @"\Profile.sav", serialized);
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        internal static void SyncProfilesWithServer(bool force_full_sync = false)
        {
            // Syncs from the timer, the async helper and direct calls run one at a time. A second
            // caller waits for the running sync to finish instead of starting its own.
            lock (sync_lock)
            {
                bool              sync_successfull = true;
                MainClass.notifyicon_handler.SetIcon(NotifyIconHandler.Icon.OnSync);

                try
                {
                    // DocuWare is contacted only when forced, when no Berechtigung entries are
                    // cached yet, or when caching after start is turned off.
                    if ((force_full_sync) || (docuware_berechtigungen.Count == 0) || (!sync_user_permissions_only_once))
                    {
                        DocuWare.Platform.ServerClient.ServiceConnection serviceConnection = null;

                        if (!docuware_use_winauth)
                        {
                            serviceConnection = DocuWare.Platform.ServerClient.ServiceConnection.Create(new Uri(docuware_login_ps_baseurl.TrimEnd('/') + @"/docuware/platform"),
                                                                                                        docuware_login_username,
                                                                                                        docuware_login_password,
                                                                                                        docuware_login_org, userAgent: MainClass.version.UserAgent);
                        }
                        else
                        {
                            serviceConnection = DocuWare.Platform.ServerClient.ServiceConnection.CreateWithWindowsAuthentication(new Uri(docuware_login_ps_baseurl.TrimEnd('/') + @"/docuware/platform"),
                                                                                                                                credentials: System.Net.CredentialCache.DefaultCredentials,
                                                                                                                                organization: docuware_login_org, userAgent: MainClass.version.UserAgent);
                        }

                        DocuWare.Platform.ServerClient.User user;
                        List<DocuWare.Platform.ServerClient.Role>  roles;
                        List<DocuWare.Platform.ServerClient.Group> groups;
                        try
                        {
                            // Only the first organization of the connection is used.
                            docuware_org_id = serviceConnection.Organizations[0].Id;
                            user = serviceConnection.Organizations[0].GetUserInfoFromUserInfoRelation().User;
                            roles = user.GetRolesFromRolesRelation().Item;
                            groups = user.GetGroupsFromGroupsRelation().Item;
                        }
                        finally
                        {
                            // Disconnecting in finally ends the session even when a lookup throws.
                            // The exception still reaches the outer catch and marks the sync as
                            // failed.
                            serviceConnection.Disconnect();
                        }

                        // The old Berechtigung list is cleared only after every lookup has
                        // succeeded, so a failed lookup leaves the previous list in place.
                        docuware_berechtigungen.Clear();
                        // The user entry is always added first, and inactive roles and groups are
                        // left out.
                        docuware_berechtigungen.Add(new Berechtigung() { berechtigungsart = Berechtigungsart.User, guid = user.Id });
                        foreach (var role in roles)
                        {
                            if (role.Active)
                            {
                                docuware_berechtigungen.Add(new Berechtigung() { berechtigungsart = Berechtigungsart.Role, guid = role.Id });
                            }
                        }
                        foreach (var group in groups)
                        {
                            if (group.Active)
                            {
                                docuware_berechtigungen.Add(new Berechtigung() { berechtigungsart = Berechtigungsart.Group, guid = group.Id });
                            }
                        }
                    }

                    // The list is empty only when the DocuWare lookup has never succeeded. In that
                    // case the server is not asked.
                    if (docuware_berechtigungen.Count > 0)
                    {
                        using (System.Net.Sockets.Socket toolboxService = SocketCommunicationHelper.OpenConnection(docutoolbox_host, docutoolbox_port, socket_timeout))
                        {
                            System.Security.Cryptography.Aes aes = null;
                            SocketCommunicationHelper.EnableKeepAliveMode(toolboxService);
                            // Encryption must be set up before any other request. aes stays null
                            // for a plain connection, and every call after this receives it.
                            if (SocketCommunicationHelper.IsFeatureSupported(toolboxService, DocuToolbox.Remoting.SocketCommunication.Feature.MODUS_ENCRYPTION, null))
                            {
                                aes = SocketCommunicationHelper.EnableEncryption(toolboxService);
                            }
                            is_ocr_supported = SocketCommunicationHelper.IsFeatureSupported(toolboxService, DocuToolbox.Remoting.SocketCommunication.Feature.OPTICAL_CHARACTER_RECOGNITION, aes);

                            var profs = SocketCommunicationHelper.GetQuickFinderProfiles(toolboxService, docuware_berechtigungen, aes);
                            if (profs != null)
                            {
                                // A null answer keeps the current profiles and cache untouched and
                                // only marks the sync as failed.
                                quickfinder_profile = profs;
                                SaveProfileToCache();
                            }
                            else
                            {
                                sync_successfull = false;
                            }

                            SocketCommunicationHelper.CloseConnection(toolboxService, aes, true);
                        }
                    }
                    else
                    {
                        sync_successfull = false;
                    }
                }
                catch (Exception)
                {
                    sync_successfull = false;
                }

                // OCR is reported as supported only when the whole sync succeeded, even if the
                // server announced the feature earlier.
                is_ocr_supported &= sync_successfull;
                MainClass.notifyicon_handler.SetIcon(sync_successfull ? NotifyIconHandler.Icon.Normal : NotifyIconHandler.Icon.OnError);
                Shared_Tools.RunGC();
            }
        }

        //---------------------------------------------------------------------------------------

        internal static void SyncProfilesWithServerAsync(bool force_full_sync = false)
        {
            // A new Thread is a foreground thread by default, so a running sync keeps the process
            // alive until it finishes.
            new Thread(() => 
            {
                SyncProfilesWithServer(force_full_sync);
            }).Start();
        }



    }
}
