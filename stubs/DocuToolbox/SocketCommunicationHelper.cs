/*
 * Stand-in for DocuToolbox.Shared.SocketCommunicationHelper (the client side of the DocuToolbox
 * Service protocol). The wire format is this stand-in's own: each message is an object[] serialized
 * with the BinaryFormatter, AES-encrypted once encryption is agreed, and sent with a 4-byte length.
 * stubs/Server answers it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using DocuToolbox.Remoting;

namespace DocuToolbox.Shared
{
	public static class SocketCommunicationHelper
	{
		#region Verbindung

			public static Socket OpenConnection(string host, int port, int timeout)
			{
				TcpClient client = new TcpClient { ReceiveTimeout = timeout, SendTimeout = timeout };
				client.Connect(host, port);
				return client.Client;
			}

			public static void EnableKeepAliveMode(Socket socket)
			{
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
			}

			/// <summary>
			/// Meldet das Ende; mit auf_antwort_warten erst nach der Bestätigung des Servers.
			/// </summary>
			public static void CloseConnection(Socket socket, Aes aes, bool auf_antwort_warten = false)
			{
				Senden(socket, aes, "CloseConnection");
				if (auf_antwort_warten) Empfangen(socket, aes);
				socket.Close();
			}

		#endregion



		#region Anfragen

			public static bool IsFeatureSupported(Socket socket, SocketCommunication.Feature feature, Aes aes)
			{
				Senden(socket, aes, "IsFeatureSupported", feature);
				return (bool)Empfangen(socket, aes)[0];
			}

			/// <summary>
			/// Der Server schickt einen öffentlichen RSA-Schlüssel, damit wird der neue AES-Schlüssel übertragen.
			/// </summary>
			public static Aes EnableEncryption(Socket socket)
			{
				Senden(socket, null, "EnableEncryption");
				using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
				{
					rsa.FromXmlString((string)Empfangen(socket, null)[0]);
					Aes aes = Aes.Create();
					Senden(socket, null, rsa.Encrypt(aes.Key, true), rsa.Encrypt(aes.IV, true));
					Empfangen(socket, aes);
					return aes;
				}
			}

			/// <summary>
			/// Die Profile, die eine der Berechtigungen verwenden darf; null, wenn die Anfrage scheitert.
			/// </summary>
			public static List<QuickFinderProfil> GetQuickFinderProfiles(Socket socket, List<Berechtigung> berechtigungen, Aes aes)
			{
				try
				{
					Senden(socket, aes, "GetQuickFinderProfiles", berechtigungen);
					return (List<QuickFinderProfil>)Empfangen(socket, aes)[0];
				}
				catch (Exception)
				{
					return null;
				}
			}

			/// <summary>
			/// Texterkennung auf dem Server; return_on_error bei einem Fehler oder weniger als min_text_length Zeichen.
			/// </summary>
			public static string GetTextFromImage(Socket socket, byte[] bild, bool gzip, uint? min_text_length, string return_on_error, Aes aes)
			{
				try
				{
					Senden(socket, aes, "GetTextFromImage", bild, gzip, min_text_length);
					return ((string)Empfangen(socket, aes)[0]) ?? return_on_error;
				}
				catch (Exception)
				{
					return return_on_error;
				}
			}

		#endregion



		#region Nachrichten

			public static void Senden(Socket socket, Aes aes, params object[] nachricht)
			{
				byte[] bytes = Shared_Tools.Serialize(nachricht);
				if (aes != null)
				{
					using (ICryptoTransform transform = aes.CreateEncryptor()) bytes = transform.TransformFinalBlock(bytes, 0, bytes.Length);
				}
				socket.Send(BitConverter.GetBytes(bytes.Length));
				socket.Send(bytes);
			}

			public static object[] Empfangen(Socket socket, Aes aes)
			{
				byte[] bytes = Lesen(socket, BitConverter.ToInt32(Lesen(socket, 4), 0));
				if (aes != null)
				{
					using (ICryptoTransform transform = aes.CreateDecryptor()) bytes = transform.TransformFinalBlock(bytes, 0, bytes.Length);
				}
				return (object[])Shared_Tools.Deserialize(bytes);
			}

			private static byte[] Lesen(Socket socket, int anzahl)
			{
				byte[] bytes = new byte[anzahl];
				for (int gelesen = 0; gelesen < anzahl;)
				{
					int n = socket.Receive(bytes, gelesen, anzahl - gelesen, SocketFlags.None);
					if (n == 0) throw new EndOfStreamException("Verbindung geschlossen.");
					gelesen += n;
				}
				return bytes;
			}

		#endregion
	}
}
