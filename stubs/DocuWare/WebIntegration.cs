/*
 * Stand-in for DocuWare.WebIntegration (DocuWare's URL integration library): builds the web-client
 * "Integration" URL from the parameters that were set, plainly (values URL-encoded) or encrypted
 * with a key made from the passphrase and carried in one parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DocuWare.WebIntegration
{
	public enum IntegrationType
	{
		/// <summary>Ergebnisliste</summary>
		ResultList = 2,
	}



	public class DWIntegrationInfo
	{
		public string WebClientUrl { get; }
		public bool UseWindowsAuthentication { get; }
		public string OrganizationId { get; set; }

		public DWIntegrationInfo(string webClientUrl, bool useWindowsAuthentication)
		{
			WebClientUrl = webClientUrl;
			UseWindowsAuthentication = useWindowsAuthentication;
		}
	}



	public class UserCredentials
	{
		public string Password { get; }
		public string UserName { get; }

		public UserCredentials(string password, string userName)
		{
			Password = password;
			UserName = userName;
		}
	}



	public class DWIntegrationUrlParameters
	{
		public IntegrationType IntegrationType { get; }
		public string ViewerWindowName { get; set; }
		public Guid? FileCabinetGuid { get; set; }
		public Guid? SearchDialogGuid { get; set; }
		public bool? DisplayOneDoc { get; set; }
		public bool? QueryInInvariantCulture { get; set; }
		public string Query { get; set; }
		public UserCredentials UserCredentials { get; set; }

		public DWIntegrationUrlParameters(IntegrationType integrationType)
		{
			IntegrationType = integrationType;
		}
	}



	public class DWIntegrationUrl
	{
		protected readonly DWIntegrationInfo info;
		protected readonly DWIntegrationUrlParameters parameter;

		public DWIntegrationUrl(DWIntegrationInfo info, DWIntegrationUrlParameters parameter)
		{
			this.info = info;
			this.parameter = parameter;
		}

		public virtual string Url => info.WebClientUrl + "/Integration?" + Parameterliste();

		/// <summary>
		/// Jeder gesetzte Parameter als name=wert, die Werte URL-kodiert.
		/// </summary>
		protected string Parameterliste()
		{
			List<KeyValuePair<string, object>> liste = new List<KeyValuePair<string, object>>
			{
				new("p", (int)parameter.IntegrationType),
				new("orgId", info.OrganizationId),
				new("wa", info.UseWindowsAuthentication),
				new("vwn", parameter.ViewerWindowName),
				new("fc", parameter.FileCabinetGuid),
				new("sed", parameter.SearchDialogGuid),
				new("dod", parameter.DisplayOneDoc),
				new("inv", parameter.QueryInInvariantCulture),
				new("q", parameter.Query),
				new("un", parameter.UserCredentials?.UserName),
				new("pw", parameter.UserCredentials?.Password),
			};
			return string.Join("&", liste.Where(p => p.Value != null).Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value.ToString())));
		}
	}



	public class DWIntegrationUrlEncrypted : DWIntegrationUrl
	{
		private readonly string passphrase;

		public DWIntegrationUrlEncrypted(DWIntegrationInfo info, DWIntegrationUrlParameters parameter, string passphrase) : base(info, parameter)
		{
			this.passphrase = passphrase;
		}

		/// <summary>
		/// Alle Parameter AES-verschlüsselt (Schlüssel: SHA-256 der Passphrase, IV vorangestellt) in "ep".
		/// </summary>
		public override string Url
		{
			get
			{
				using (Aes aes = Aes.Create())
				using (SHA256 sha = SHA256.Create())
				{
					aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(passphrase));
					byte[] klartext = Encoding.UTF8.GetBytes(Parameterliste());
					byte[] geheim;
					using (ICryptoTransform transform = aes.CreateEncryptor()) geheim = transform.TransformFinalBlock(klartext, 0, klartext.Length);
					return info.WebClientUrl + "/Integration?ep=" + Uri.EscapeDataString(Convert.ToBase64String(aes.IV.Concat(geheim).ToArray()));
				}
			}
		}
	}
}
