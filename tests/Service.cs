using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using webloader;

/// <summary>
/// A service folder of the test's own, named inventory: config.ini on a free port, with the stubs' manage.py and python.
/// </summary>
class Service : IDisposable
{
	public static readonly string Stubs = FindStubs(AppDomain.CurrentDomain.BaseDirectory);
	public readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "inventory");
	public readonly int Port = FreePort();

	public Service(string python = null)
	{
		Directory.CreateDirectory(Folder);
		File.Copy(Path.Combine(Stubs, "member", "manage.py"), Path.Combine(Folder, "manage.py"));
		File.WriteAllText(Path.Combine(Folder, "config.ini"), string.Format("[Setting]\nname=测试\nport={0}\npython={1}\n",
			Port, python ?? Path.Combine(Stubs, "python26", "python.exe")));
	}

	/// <summary>The process that owns the port in the TCP table, or null.</summary>
	public Process Owner()
	{
		TcpRow row = ManagedIpHelper.GetExtendedTcpTable(true).FirstOrDefault(r => r.LocalEndPoint.Port == Port && r.ProcessId != 0);
		return row == null ? null : Process.GetProcessById(row.ProcessId);
	}

	/// <summary>Starts the launcher with the argument as a child process in the folder.</summary>
	public Process Launch(string arg)
	{
		ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(Form1).Assembly.Location + "\" " + arg);
		start.WorkingDirectory = Folder;
		start.UseShellExecute = false;
		return Process.Start(start);
	}

	/// <summary>Runs the launcher with the argument as a child process and gives its exit code, -1 when it runs on.</summary>
	public int Run(string arg)
	{
		Process launcher = Launch(arg);
		return launcher.WaitForExit(30000) ? launcher.ExitCode : -1;
	}

	/// <summary>
	/// Opens a launcher window in this process with the folder as the current one. It stays open until the
	/// test process ends: Mono disposes a new window when one closed on the same thread still has messages queued.
	/// </summary>
	public Form1 Open()
	{
		Directory.SetCurrentDirectory(Folder);
		Form1 form = new Form1();
		form.Show();
		return form;
	}

	/// <summary>Keeps the windows of this thread going until the condition holds, for 30 seconds at most.</summary>
	public static bool Wait(Func<bool> condition)
	{
		for (Stopwatch sw = Stopwatch.StartNew(); sw.Elapsed.TotalSeconds < 30; Thread.Sleep(50))
		{
			Application.DoEvents();
			if (condition())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Closes the first message box shown on any thread while the timer runs (a form under Mono) and hands its text on.
	/// </summary>
	public static System.Windows.Forms.Timer CloseMessageBox(Action<string> shown)
	{
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 100;
		timer.Tick += (sender, e) =>
		{
			foreach (Form box in Application.OpenForms)
			{
				if (box.GetType().Name == "MessageBoxForm")
				{
					timer.Stop();
					shown((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
					box.BeginInvoke((MethodInvoker)box.Close);
					return;
				}
			}
		};
		timer.Start();
		return timer;
	}

	public void Dispose()
	{
		for (Process owner = Owner(); owner != null; owner = Owner())
		{
			owner.Kill();
			owner.WaitForExit();
		}
		Directory.SetCurrentDirectory(Path.GetTempPath());
		Directory.Delete(Path.GetDirectoryName(Folder), true);
	}

	static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	static string FindStubs(string folder)
	{
		return Directory.Exists(Path.Combine(folder, "stubs")) ? Path.Combine(folder, "stubs") : FindStubs(Path.GetDirectoryName(folder.TrimEnd('/')));
	}
}
