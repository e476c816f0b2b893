/*
 * Stand-in for IWshRuntimeLibrary (the Windows Script Host shell, which writes .lnk shortcuts).
 * There is no Windows shell here: Save writes the shortcut's fields as text to the given file.
 */
using System.IO;

namespace IWshRuntimeLibrary
{
	public class WshShell
	{
		public object CreateShortcut(string pathLink)
		{
			return new WshShortcut(pathLink);
		}
	}



	public class WshShortcut
	{
		private readonly string pathLink;

		public string TargetPath { get; set; }
		public string Arguments { get; set; }
		public string WorkingDirectory { get; set; }
		public string Description { get; set; }

		internal WshShortcut(string pathLink)
		{
			this.pathLink = pathLink;
		}

		public void Save()
		{
			File.WriteAllLines(pathLink, new[]
			{
				"TargetPath=" + TargetPath,
				"Arguments=" + Arguments,
				"WorkingDirectory=" + WorkingDirectory,
				"Description=" + Description,
			});
		}
	}
}
