/*
 * Checks on a temporary file that a key is read only from its own section, that spaces around '='
 * are trimmed, and that an absent key gives an empty string.
 */
using System.IO;
using webloader;
using Xunit;

public class IniTests
{
	[Fact]
	public void ReadsTheKeyOfItsSectionAndEmptyForAMissingKey()
	{
		string path = Path.GetTempFileName();
		File.WriteAllText(path, "[Other]\nport=1\n[Setting]\nname=会员\nport = 8081\n");
		Ini ini = new Ini(path);
		Assert.Equal("会员", ini.ReadValue("Setting", "name"));
		Assert.Equal("8081", ini.ReadValue("Setting", "port"));
		Assert.Equal("", ini.ReadValue("Setting", "python"));
		File.Delete(path);
	}
}
