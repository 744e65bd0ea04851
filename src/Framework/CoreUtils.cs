using System;
using System.IO;

namespace DALTETEC.Core
{
	public static class CoreUtils
	{
		// Path (or file:// URL) of a file under the game's data folder.
		public static string GetFullPath(string relative, bool asUrl)
		{
			string path = Path.Combine(AppContext.BaseDirectory, "Data", relative);
			return asUrl ? new Uri(path).AbsoluteUri : path;
		}
	}
}
