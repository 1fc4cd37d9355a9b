/*
 * Drives the launcher window's buttons against a test service folder and checks the effect of
 * each. These are a restart that leaves a different python process on the port, the address it
 * reports, and the two shortcut files with their target, folder and arguments. A second test
 * checks that a launcher started with -l brings the service up.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using webloader;
using Xunit;

public class ButtonTests
{
	/// <summary>Clicks the button and closes the message box it shows, giving its text.</summary>
	static string Click(Form1 form, string button)
	{
		string text = null;
		// The timer is started before the click, because the modal message box keeps PerformClick
		// from returning until it is closed.
		using (Service.CloseMessageBox(shown => text = shown))
		{
			((Button)form.Controls[button]).PerformClick();
		}
		return text;
	}

	[Fact]
	public void ButtonsRestartTheServiceWriteTheShortcutsAndGiveTheAddress()
	{
		using (Service service = new Service())
		{
			Form1 form = service.Open();
			Assert.True(Service.Wait(() => form.Controls["button4"].Visible));
			int pid = service.Owner().Id;
			((Button)form.Controls["button2"]).PerformClick();
			Process owner = null;
			// Exactly two start messages in the log and a new owner process id show that the
			// restart finished; the condition also captures that owner.
			Assert.True(Service.Wait(() => Regex.Matches(form.Controls["richTextBox1"].Text, "程序已开始运行").Count == 2
				&& (owner = service.Owner()) != null && owner.Id != pid));
			Assert.Equal("python", owner.ProcessName);

			Assert.Contains("http://127.0.0.1:" + service.Port, Click(form, "button1"));

			string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
			// The desktop folder may be missing in the test environment, and saving a shortcut
			// fails when its folder does not exist.
			Directory.CreateDirectory(desktop);
			Assert.Equal("创建桌面快捷方式成功", Click(form, "button3"));
			Assert.Equal("创建自启动成功", Click(form, "button4"));
			string[] desktopLink = File.ReadAllLines(Path.Combine(desktop, "测试入口.lnk"));
			string[] startupLink = File.ReadAllLines("/测试入口.lnk");
			File.Delete(Path.Combine(desktop, "测试入口.lnk"));
			File.Delete("/测试入口.lnk");
			foreach (string[] link in new[] { desktopLink, startupLink })
			{
				Assert.Contains("TargetPath=" + typeof(Form1).Assembly.Location, link);
				Assert.Contains("WorkingDirectory=" + service.Folder, link);
			}
			Assert.Contains("Arguments=-l", desktopLink);
			Assert.Contains("Arguments=-h", startupLink);
		}
	}

	[Fact]
	public void ShortcutStartStartsTheServiceWhenItIsNotRunning()
	{
		using (Service service = new Service())
		{
			Process launcher = service.Launch("-l");
			Assert.True(Service.Wait(() => service.Owner() != null));
			Assert.Equal("python", service.Owner().ProcessName);
			launcher.Kill();
		}
	}
}
