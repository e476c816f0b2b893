/*
 * Stand-in for DocuWare.Platform.ServerClient (the client of the DocuWare Platform Services): a login
 * that asks the platform URL over HTTP for the organisation, the user and the user's roles and groups.
 * A refused login or an unreachable server throws. stubs/Server answers it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace DocuWare.Platform.ServerClient
{
	public class ServiceConnection
	{
		public Organization[] Organizations { get; private set; }

		public static ServiceConnection Create(Uri serviceUri, string userName, string password, string organization = null, string userAgent = null)
		{
			return Anmelden(serviceUri, "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password)), organization, userAgent);
		}

		/// <summary>
		/// Meldet den angemeldeten Benutzer dieses Rechners an (Environment.UserName).
		/// </summary>
		public static ServiceConnection CreateWithWindowsAuthentication(Uri serviceUri, ICredentials credentials, string organization = null, string userAgent = null)
		{
			return Anmelden(serviceUri, "Windows " + Environment.UserName, organization, userAgent);
		}

		private static ServiceConnection Anmelden(Uri serviceUri, string authorization, string organization, string userAgent)
		{
			using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
			{
				client.Headers[HttpRequestHeader.Authorization] = authorization;
				client.Headers[HttpRequestHeader.UserAgent] = userAgent ?? "";
				XElement org = XElement.Parse(client.DownloadString(serviceUri.AbsoluteUri.TrimEnd('/') + "/Organization?name=" + Uri.EscapeDataString(organization ?? "")));
				XElement user = org.Element("User");
				return new ServiceConnection
				{
					Organizations = new[]
					{
						new Organization
						{
							Id = (string)org.Attribute("Id"),
							user = new User
							{
								Id = (string)user.Attribute("Id"),
								roles = user.Elements("Role").Select(r => new Role { Id = (string)r.Attribute("Id"), Active = (bool)r.Attribute("Active") }).ToList(),
								groups = user.Elements("Group").Select(g => new Group { Id = (string)g.Attribute("Id"), Active = (bool)g.Attribute("Active") }).ToList(),
							},
						},
					},
				};
			}
		}

		/// <summary>
		/// Der Server hält keine Sitzung, es bleibt nichts abzumelden.
		/// </summary>
		public void Disconnect()
		{
		}
	}



	public class Organization
	{
		internal User user;
		public string Id { get; internal set; }

		public UserInfo GetUserInfoFromUserInfoRelation() => new UserInfo { User = user };
	}

	public class UserInfo
	{
		public User User { get; internal set; }
	}

	public class User
	{
		internal List<Role> roles;
		internal List<Group> groups;
		public string Id { get; internal set; }

		public Roles GetRolesFromRolesRelation() => new Roles { Item = roles };
		public Groups GetGroupsFromGroupsRelation() => new Groups { Item = groups };
	}

	public class Roles
	{
		public List<Role> Item { get; internal set; }
	}

	public class Groups
	{
		public List<Group> Item { get; internal set; }
	}

	public class Role
	{
		public string Id { get; internal set; }
		public bool Active { get; internal set; }
	}

	public class Group
	{
		public string Id { get; internal set; }
		public bool Active { get; internal set; }
	}
}
