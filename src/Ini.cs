/*
 * Looks up one value in an INI-style text file, rereading the whole file on each ReadValue call.
 * Lines are trimmed, and a [header] sets the current section. Within the matching section, the
 * first line whose text before its first '=' matches the key gives the result: the trimmed text
 * after that '='. Section and key are both compared case-insensitively.
 */
using System;
using System.IO;
using System.Text;

namespace webloader
{
	#region Ini类
	/// <summary>
	/// 读取ini配置文件，如config.ini中的[Setting]节
	/// </summary>
	public class Ini
	{
		private string path;

		public Ini(string path)
		{
			this.path = path;
		}

		/// <summary>
		/// 读取节section中键key的值，没有该键时返回空字符串
		/// </summary>
		public string ReadValue(string section, string key)
		{
			string current = null;
			foreach (string line in File.ReadAllLines(path, Encoding.Default))
			{
				string text = line.Trim();
				int equals = text.IndexOf('=');
				if (text.StartsWith("[") && text.EndsWith("]"))
				{
					current = text.Substring(1, text.Length - 2).Trim();
				}
				else if (equals > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
					&& string.Equals(text.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
				{
					return text.Substring(equals + 1).Trim();
				}
			}
			return "";
		}
	}
	#endregion
}
