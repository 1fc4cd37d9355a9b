// Stand-in for Windows Script Host's COM library IWshRuntimeLibrary, which Mono can't reach:
// CreateShortcut gives a shortcut whose Save() writes its fields as text lines to the link's path
// and fails, as the real one does, when the folder is missing.
using System.IO;

namespace IWshRuntimeLibrary
{
	public class WshShellClass
	{
		public object CreateShortcut(string pathLink)
		{
			return new IWshShortcut(pathLink);
		}
	}

	public class IWshShortcut
	{
		private string pathLink;

		internal IWshShortcut(string pathLink)
		{
			this.pathLink = pathLink;
		}

		public string TargetPath { get; set; }
		public string Arguments { get; set; }
		public string WorkingDirectory { get; set; }
		public int WindowStyle { get; set; }
		public string Description { get; set; }

		public void Save()
		{
			File.WriteAllLines(pathLink, new string[]
			{
				"TargetPath=" + TargetPath,
				"Arguments=" + Arguments,
				"WorkingDirectory=" + WorkingDirectory,
				"WindowStyle=" + WindowStyle,
				"Description=" + Description,
			});
		}
	}
}
