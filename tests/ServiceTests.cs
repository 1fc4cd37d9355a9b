using System.Diagnostics;
using webloader;
using Xunit;

public class ServiceTests
{
	[Fact]
	public void StartsTheServiceAndShowsTheButtonsThenASecondLauncherFindsItListening()
	{
		using (Service service = new Service())
		{
			Form1 form = service.Open();
			Assert.True(Service.Wait(() => form.Controls["button4"].Visible), form.Controls["richTextBox1"].Text);
			Assert.Contains("程序已开始运行", form.Controls["richTextBox1"].Text);
			Assert.Equal("python", service.Owner().ProcessName);
			Form1 second = service.Open();
			Assert.Contains(service.Port + "正在监听", second.Controls["richTextBox1"].Text);
			Assert.True(second.Controls["button1"].Visible && second.Controls["button4"].Visible);
			second.Dispose();
			form.Dispose();
		}
	}

	[Fact]
	public void HiddenStartExitsZeroOnceTheServiceListensAndAtOnceWhenItDoes()
	{
		using (Service service = new Service())
		{
			Process launcher = service.Launch("-h");
			Assert.True(launcher.WaitForExit(30000));
			Assert.Equal(0, launcher.ExitCode);
			int pid = service.Owner().Id;
			Assert.Equal("python", service.Owner().ProcessName);
			launcher = service.Launch("-h");
			Assert.True(launcher.WaitForExit(30000));
			Assert.Equal(0, launcher.ExitCode);
			Assert.Equal(pid, service.Owner().Id);
		}
	}

	[Fact]
	public void HiddenStartExitsOneOnAMissingPythonAPortHeldByAnotherProgramOrNoPort()
	{
		using (Service service = new Service("/nonexistent/python.exe"))
		{
			Process launcher = service.Launch("-h");
			Assert.True(launcher.WaitForExit(30000));
			Assert.Equal(1, launcher.ExitCode);
			Assert.Null(service.Owner());
		}
		using (Service service = new Service())
		{
			System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, service.Port);
			listener.Start();
			Process launcher = service.Launch("-h");
			Assert.True(launcher.WaitForExit(30000));
			listener.Stop();
			Assert.Equal(1, launcher.ExitCode);
			System.IO.File.WriteAllText(System.IO.Path.Combine(service.Folder, "config.ini"), "[Setting]\nname=测试\n");
			launcher = service.Launch("-h");
			Assert.True(launcher.WaitForExit(30000));
			Assert.Equal(1, launcher.ExitCode);
		}
	}
}
