/*
 * Runs the launcher against test service folders, either as a window in this process or as a
 * hidden child process with -h. It checks the log, buttons, message boxes and exit codes when the
 * service starts, is already listening, meets a port held by another program, ends early, or lacks
 * its python or config.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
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
			// The second window is checked straight after opening, with no wait, so the listening
			// state must already be reported by the time Open returns.
			Assert.Contains(service.Port + "正在监听", second.Controls["richTextBox1"].Text);
			Assert.True(second.Controls["button1"].Visible && second.Controls["button4"].Visible);
		}
	}

	[Fact]
	public void StartStopsAtAPortHeldByAnotherProgramAndReportsAServiceThatEnds()
	{
		using (Service service = new Service())
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, service.Port);
			listener.Start();
			string message = null;
			Form1 form;
			// The conflict message box appears while the window opens, so the closing timer has to
			// run across Open.
			using (Service.CloseMessageBox(shown => message = shown))
			{
				form = service.Open();
			}
			listener.Stop();
			Assert.Contains("端口冲突", message);
			// The port is held by a plain listener rather than the service, so the conflict should
			// stop the start without a later not-listening report.
			Assert.DoesNotContain(service.Port + "未监听", form.Controls["richTextBox1"].Text);
		}
		using (Service service = new Service())
		{
			// With manage.py removed the service cannot run, which the launcher is expected to
			// report as an abnormal end.
			File.Delete(Path.Combine(service.Folder, "manage.py"));
			Thread ui = Thread.CurrentThread;
			bool elsewhere = false;
			string message = null;
			using (Service.CloseMessageBox(shown => message = shown))
			{
				Form1 form = service.Open();
				// the log is a control, to be written on the window's thread alone
				form.Controls["richTextBox1"].TextChanged += (sender, e) => elsewhere |= Thread.CurrentThread != ui;
				Assert.True(Service.Wait(() => message != null));
			}
			Assert.Equal("服务启动过程中异常终止，请联系技术支持", message);
			// elsewhere becomes true if any change to the log ran on a thread other than the
			// window's.
			Assert.False(elsewhere);
		}
	}

	[Fact]
	public void HiddenStartExitsZeroOnceTheServiceListensAndAtOnceWhenItDoes()
	{
		using (Service service = new Service())
		{
			Assert.Equal(0, service.Run("-h"));
			Process owner = service.Owner();
			Assert.Equal("python", owner.ProcessName);
			// A second hidden start finds the service already listening and exits 0 without
			// starting another, as the unchanged owner id shows.
			Assert.Equal(0, service.Run("-h"));
			Assert.Equal(owner.Id, service.Owner().Id);
		}
	}

	[Fact]
	public void HiddenStartExitsOneOnAMissingPythonAPortHeldByAnotherProgramOrABadConfig()
	{
		using (Service service = new Service("/nonexistent/python.exe"))
		{
			Assert.Equal(1, service.Run("-h"));
			Assert.Null(service.Owner());
		}
		using (Service service = new Service())
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, service.Port);
			listener.Start();
			int exitCode = service.Run("-h");
			listener.Stop();
			Assert.Equal(1, exitCode);
			File.WriteAllText(Path.Combine(service.Folder, "config.ini"), "[Setting]\nname=测试\n");
			// A config lacking the port and python keys also gives exit code 1.
			Assert.Equal(1, service.Run("-h"));
			// without config.ini the inventory folder takes port 83, here held by this process
			File.Delete(Path.Combine(service.Folder, "config.ini"));
			listener = new TcpListener(IPAddress.Loopback, 83);
			listener.Start();
			Assert.Equal(1, service.Run("-h"));
			listener.Stop();
		}
	}
}
