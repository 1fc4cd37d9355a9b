/*
 * Starts and watches a local Python web service from a small Windows form, either run by hand or
 * through shortcuts that pass -l or -h. On load the form reads the service name, port and Python
 * path from config.ini or from the working folder. It then scans the machine's IPv4 TCP table. If
 * a python process already owns the port, the form only offers its buttons; otherwise it runs
 * startServer on a pool thread. startServer launches the service through cmd.exe, sends the
 * child's output back to the log box through Invoke and BeginInvoke, and polls the listener list
 * once a second until the port appears, the child exits, or 99 checks pass. With -h no message
 * boxes appear and the process ends on error or success; with -l the browser opens and the process
 * exits once the service listens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using IWshRuntimeLibrary;

namespace webloader
{
	public class Form1 : System.Windows.Forms.Form
	{

		#region 变量控件声明
		/// <summary>
		/// Set by the TCP table scan in Form1_Load: find_port when a python process holds the
		/// configured port, find_mysql when mysqld holds 3308. startServer will not launch the
		/// service unless find_mysql is set.
		/// </summary>
		private bool find_port, find_mysql;

		private int port;
		private string pname, pythonPath;
		/// <summary>
		/// True from the moment the cmd.exe child starts until p_Exited clears it; the polling loop
		/// in startServer stops early when it turns false.
		/// </summary>
		private bool pythonRuning = false;
		/// <summary>
		/// Wired to Form1_ReadStdOutput and Form1_ReadErrOutput in both constructors; the
		/// redirected-output handlers raise them on the UI thread through Invoke.
		/// </summary>
		private delegate void DelReadStdOutput(string result);
		private delegate void DelReadErrOutput(string result);
		private event DelReadStdOutput ReadStdOutput;
		private event DelReadErrOutput ReadErrOutput;
		private System.ComponentModel.IContainer components;

		#endregion

		#region 方法控件声明
		/// <summary>
		/// The parameterless constructor keeps this one-element array whose entry is null. Every
		/// args[0] test then sees null, which the code treats like running without arguments.
		/// </summary>
		private string[] args = new string[1];
		/// <summary>
		/// Read once at construction; config.ini, the folder-name test and the relative python26
		/// path are all resolved against it.
		/// </summary>
		private string Current = Directory.GetCurrentDirectory();
		#endregion

		#region 窗体构造函数
		public Form1()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			ReadStdOutput += new DelReadStdOutput(Form1_ReadStdOutput);
			ReadErrOutput += new DelReadErrOutput(Form1_ReadErrOutput);
		}
		#endregion
		#region 构造参数
		public Form1(string[] args)
		{
			InitializeComponent();
			// The caller's array decides the run mode; later code reads args[0] unconditionally,
			// so the array needs at least one element.
			this.args = args;
			ReadStdOutput += new DelReadStdOutput(Form1_ReadStdOutput);
			ReadErrOutput += new DelReadErrOutput(Form1_ReadErrOutput);
		}
		#endregion

		/// <summary>
		/// >>重写窗体加载事件
		/// <para>发现本机IP和端口与设置的IP和端口相同，展示IP和端口生效，否则启动监听功能</para>
		/// <para>从开始Python启动监听时，计时Python启动时间，每秒检查IP和端口是否生效，生效时停止计时</para>
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Form1_Load(object sender, EventArgs e)
		{
			// Mono raises Load again whenever ShowInTaskbar changes, so the handler runs only once.
			this.Load -= Form1_Load;
			// Starts invisible with no taskbar button, so -h and -l runs show nothing unless a
			// branch below reveals the form.
			this.Opacity = 0;
			this.ShowInTaskbar = false;
			//自参数为-h-l时启动修正
			if (args.Length > 0 && !string.IsNullOrEmpty(args[0]))
			{
				// -h is the argument written by the autostart shortcut from button4; -l is the one
				// written by the desktop shortcut from button3.
				if (args[0] == "-h")
				{
					showMessage(string.Format("带参数运行，参数为{0},不显示错误框和程序框", args[0]));
				}
				else if (args[0] == "-l")
				{
					showMessage(string.Format("带参数运行，参数为{0}，快捷方式运行，不显示控制按钮", args[0]));
				}
				else
				{
					showMessage(string.Format("未知的参数{0}", args[0]));
					this.Opacity = 1;
					this.ShowInTaskbar = true;
				}
			}
			else
			{
				showMessage("不带参数运行，认为是自动启动/重启动服务");
				this.Opacity = 1;
				this.ShowInTaskbar = true;
			}
			//从config.ini读取参数
			string inifile = Current + "/config.ini";
			// The Setting section supplies name, port and python. A port value that int.Parse
			// cannot read throws, and the catch reports the error through showMessageExit.
			if (System.IO.File.Exists(inifile))
			{
				try
				{
					Ini bini = new Ini(inifile);
					pname = bini.ReadValue("Setting", "name");
					port = int.Parse(bini.ReadValue("Setting", "port"));
					pythonPath = bini.ReadValue("Setting", "python");
					Text = pname + "服务启动程序";
					showMessage(string.Format("【ini】服务名称:{0},端口:{1},python路径 :{2}", pname, port, pythonPath));
				}
				catch (System.Exception exc)
				{
					showMessageExit("配置文件不正确，请检查是否设置了正确的端口和服务名称" + exc.Message.ToString());
				}

			}
			else
			{
				// With no config.ini the service is chosen from the working folder path: inventory
				// gives port 83 and member gives 81, and any other path is reported as an error.
				// pythonPath stays unset, so startServer searches fixed locations.
				if (Current.IndexOf("inventory") > -1)
				{
					port = 83;
					pname = "库存";
					this.Icon = webloader.Properties.Resources.inv;
					Text = pname + "服务启动程序";
				}
				else if (Current.IndexOf("member") > 0)
				{
					port = 81;
					pname = "会员";
					this.Icon = webloader.Properties.Resources.vip;
					Text = pname + "服务启动程序";
				}
				else
				{
					showMessageExit("程序路径不正确");
				}
			}

			//在本机寻找设置的端口
			TcpTable tcpConnInfoArray = ManagedIpHelper.GetExtendedTcpTable(true);
			foreach (var item in tcpConnInfoArray)
			{
				if (item.ProcessId != 0)
				{
					try
					{
						//获得IP所对应的进程
						Process p = Process.GetProcessById(item.ProcessId);
						if (item.LocalEndPoint.ToString().Split(':')[1] == port.ToString())
						{
							if (p.ProcessName == "python")
							{

								find_port = true;

							}
							else
							{
								showMessageExit(string.Format("端口冲突，{0}端口正在被{1}(PID:{2})使用，程序无法启动", port, p.ProcessName, p.Id));
								return;
							}
						}
						else if (item.LocalEndPoint.ToString().Split(':')[1] == "3308")
						{
							if (p.ProcessName == "mysqld")
							{
								find_mysql = true;
							}
							else
							{
								showMessageExit(string.Format("端口冲突，3308端口正在被{0}使用，数据库服务无法启动", p.ProcessName));
							}
						}
					}
					catch (Exception exc)
					{
						showMessage(exc.Message.ToString());
					}
				}
			}
			// No python process owns the port. The form is shown unless -h was passed, and
			// startServer runs on a pool thread through the delegate's BeginInvoke, so the UI
			// thread keeps pumping messages.
			if (!find_port)
			{
				showMessage(string.Format("{0}未监听", port));
				if (args[0] != "-h")
				{
					this.Opacity = 1;
					this.ShowInTaskbar = true;
				}
				MethodInvoker mi = startServer;
				mi.BeginInvoke(null, null);
			}
			else
			{
				// The service is already up. -l opens the site and exits, and -h exits at once.
				// Otherwise the buttons are shown directly, because this code runs on the UI
				// thread.
				showMessage(string.Format("{0}正在监听", port));
				if (args[0] == "-l")
				{
					System.Diagnostics.Process.Start(string.Format("http://127.0.0.1:{0}", port));
					Environment.Exit(0);//快捷方式执行，启动隐藏
					return;
				}
				else if (args[0] == "-h")
				{
					//系统启动执行，启动隐藏，监听有程序
					Environment.Exit(0);
					return;
				}
				button1.Visible = true;
				button2.Visible = true;
				button3.Visible = true;
				button4.Visible = true;
			}

		}
		#region 显示非线程信息
		/// <summary>
		/// For the UI thread only: prefixes the current time and scrolls to the newest line.
		/// </summary>
		private void showMessage(string message)
		{
			richTextBox1.AppendText("[" + System.DateTime.Now.ToString() + "]" + message + Environment.NewLine);
			richTextBox1.ScrollToCaret();
		}
		/// <summary>
		/// Logs without a timestamp. Under -h it ends the process with exit code 1; otherwise it
		/// shows a modal box and reveals the form. The caller keeps running after this returns.
		/// </summary>
		private void showMessageExit(string message)
		{
			richTextBox1.AppendText(message + Environment.NewLine);
			richTextBox1.ScrollToCaret();
			//系统启动执行，启动隐藏，监听有程序
			if (args[0] == "-h")
			{
				Environment.Exit(1);
				return;
			}
			MessageBox.Show(message);
			this.Visible = true;
			this.ShowInTaskbar = true;
		}
		#endregion
		#region 显示线程信息
		/// <summary>
		/// For worker threads: queues the append onto the text box's UI thread with BeginInvoke and
		/// returns without waiting for it.
		/// </summary>
		private void showMessage_th(string message)
		{

			MethodInvoker mi = () =>
			{
				richTextBox1.AppendText("[" + System.DateTime.Now.ToString() + "]" + message + Environment.NewLine);
				richTextBox1.ScrollToCaret();
			};
			richTextBox1.BeginInvoke(mi);
		}
		/// <summary>
		/// Worker-thread counterpart of showMessageExit. The log line is queued, -h exits with code
		/// 1, and otherwise MessageBox.Show runs on the calling thread.
		/// </summary>
		private void showMessageExit_th(string message)
		{

			MethodInvoker mi = () =>
			{
				richTextBox1.AppendText("[" + System.DateTime.Now.ToString() + "]" + message + Environment.NewLine);
				richTextBox1.ScrollToCaret();
			};
			richTextBox1.BeginInvoke(mi);
			//系统启动执行，启动隐藏，监听有程序
			if (args[0] == "-h")
			{
				Environment.Exit(1);
				return;
			}
			MessageBox.Show(message);
			MethodInvoker mi2 = () =>
			{
				this.Visible = true;
				this.ShowInTaskbar = true;
			};
		}

		#endregion
		/// <summary>
		/// Runs on a pool thread when the cmd.exe child exits while EnableRaisingEvents is still
		/// true. Clearing pythonRuning ends the polling loop in startServer.
		/// </summary>
		private void p_Exited(object sender, EventArgs e)
		{
			pythonRuning = false;
			showMessageExit_th("服务启动过程中异常终止，请联系技术支持");
		}
		/// <summary>
		/// >>启动Python和监听本地端口
		/// 启动Python，做Python路径检查
		/// 启动2个线程监控程序的输出和错误输出
		/// 开启计时器，每秒检查IP和端口是否生效
		/// 生效的话，添加启动网址、结束服务、发送到桌面、添加到自启动按钮
		/// 否则退出检查
		/// 检查前程序发生异常终止的话，刷新状态和按钮展示。
		/// </summary>
		private void startServer()
		{
			showMessage_th(string.Format("尝试启动{0}服务", pname));
			// When no path is configured, the first existing file among four fixed python26
			// locations is used, starting with the one relative to the working folder.
			if (string.IsNullOrEmpty(pythonPath))
			{
				if (System.IO.File.Exists(Current + "/../python26/python.exe"))
				{
					pythonPath = Current + "/../python26/python.exe";
				}
				else if (System.IO.File.Exists(@"C:\Program Files\Python26\python.exe"))
				{
					pythonPath = @"C:\Program Files\Python26\python.exe";
				}
				else if (System.IO.File.Exists(@"C:\Python26\python.exe"))
				{
					pythonPath = @"C:\Python26\python.exe";
				}
				else if (System.IO.File.Exists(@"D:\Python26\python.exe"))
				{
					pythonPath = @"D:\Python26\python.exe";
				}
				else
				{
					showMessageExit_th(string.Format("python路径{0}不正确", pythonPath));
					return;
				}
			}
			else
			{
				if (!System.IO.File.Exists(pythonPath))
				{
					showMessageExit_th(string.Format("python路径{0}不正确", pythonPath));
					return;
				}
				else
				{
					showMessage_th(string.Format("python路径{0}正确", pythonPath));
				}
			}
			// find_mysql comes only from the scan in Form1_Load, so mysqld must already hold port
			// 3308 at load time, including on restarts from button2.
			if (find_mysql)
			{
				showMessage_th(string.Format("mysql服务正确", pythonPath));
			}
			else
			{
				showMessageExit_th(string.Format("mysql服务未启动", pythonPath));
				return;
			}
			// The service runs inside cmd.exe. The command line is written to cmd's input and then
			// input is closed, so cmd runs that single command and exits when it ends, which
			// raises Exited. The command sends its own output to nul, so the redirected streams
			// carry only what cmd itself prints.
			Process p = new Process();
			p.StartInfo.FileName = "cmd.exe";
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.RedirectStandardError = true;
			p.StartInfo.RedirectStandardOutput = true;
			p.StartInfo.RedirectStandardInput = true;
			p.StartInfo.CreateNoWindow = true;
			p.EnableRaisingEvents = true;
			p.Exited += new EventHandler(p_Exited);
			p.OutputDataReceived += new DataReceivedEventHandler(process_OutputDataReceived);
			p.ErrorDataReceived += new DataReceivedEventHandler(process_ErrorDataReceived);

			// Handlers and EnableRaisingEvents are set before Start, and asynchronous reading can
			// only begin after Start.
			p.Start();
			p.BeginOutputReadLine();
			p.BeginErrorReadLine();
			pythonRuning = true;
			p.StandardInput.WriteLine(string.Format("\"{0}\" manage.py runserver --insecure 0.0.0.0:{1} 1>nul 2>nul", pythonPath, port));
			p.StandardInput.Close();
			showMessage_th(string.Format("\"{0}\" manage.py runserver --insecure 0.0.0.0:{1} 1>nul 2>nul", pythonPath, port));



			Stopwatch sw = new Stopwatch();
			sw.Start();
			showMessage_th("开始检测服务是否开启");

			// Checks the active listeners up to 99 times, one second apart. It leaves early when
			// any listener uses the port or when p_Exited clears pythonRuning.
			int i = 1;
			bool find = false;
			while (i < 100 && pythonRuning)
			{
				showMessage_th(string.Format("检测服务是否启动,第{0}次检测，请稍候...", i));
				IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
				IPEndPoint[] tcpConnInfoArray = ipGlobalProperties.GetActiveTcpListeners();
				foreach (IPEndPoint endpoint in tcpConnInfoArray)
				{
					if (endpoint.Port == port)
					{
						find = true;
						break;
					}
				}
				if (find)
				{

					break;
				}
				i++;
				Thread.Sleep(1000);
			}
			// From here on, a later exit of the child does not call p_Exited and does not show its
			// failure message.
			p.EnableRaisingEvents = false;
			if (find)
			{
				showMessage_th(string.Format("程序已开始运行，耗时{0}秒", (int)sw.Elapsed.TotalSeconds));
				//快捷方式执行，启动隐藏
				if (args[0] == "-l")
				{
					System.Diagnostics.Process.Start(string.Format("http://127.0.0.1:{0}", port));
					Environment.Exit(0);//快捷方式执行，启动隐藏
					return;
				}
				//系统启动执行，启动隐藏，监听有程序
				else if (args[0] == "-h")
				{
					Environment.Exit(0);
					return;
				}
				// Only a run without arguments reaches this point. The buttons belong to the UI
				// thread, so each change is queued through button1.BeginInvoke.
				if (string.IsNullOrEmpty(args[0]))
				{
					System.Windows.Forms.MethodInvoker mi0 = () =>
					{
						button1.Visible = true;
					};
					System.Windows.Forms.MethodInvoker mi1 = () => { button2.Visible = true; };
					System.Windows.Forms.MethodInvoker mi2 = () => { button3.Visible = true; };
					System.Windows.Forms.MethodInvoker mi3 = () => { button4.Visible = true; };
					button1.BeginInvoke(mi0);
					button1.BeginInvoke(mi1);
					button1.BeginInvoke(mi2);
					button1.BeginInvoke(mi3);
				}
			}
			else
			{
				// pythonRuning tells the two outcomes apart: still true means the 99 checks ran
				// out, false means the child exited first.
				if (pythonRuning)
				{
					showMessage_th(string.Format("监听程序{0}秒后超时", (int)sw.Elapsed.TotalSeconds));
				}
				else
				{
					showMessage_th("停止检测");
				}
			}
		}
		#region 获取转码，异步进程错误和输出//
		/// <summary>
		/// 转UFT8
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string get_uft8(string s)
		{
			// Encodes s with the system default code page, converts those bytes from UTF-8 into
			// the default code page, and decodes the result with the default code page.
			byte[] docbs = System.Text.Encoding.Default.GetBytes(s);
			byte[] nweb = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.Default, docbs, 0, docbs.Length);
			return System.Text.Encoding.Default.GetString(nweb, 0, nweb.Length);
		}
		/// <summary>
		/// 对错误输出行
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void process_ErrorDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
		{
			// A null Data value marks the end of the stream and is skipped. Invoke blocks this
			// reader thread until the UI thread has handled the line.
			if (e.Data != null)
			{
				this.Invoke(ReadErrOutput, new object[] { get_uft8(e.Data) });

			}
		}
		/// <summary>
		/// 对结果集行
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void process_OutputDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
		{
			// Same pattern as the error stream: end-of-stream nulls are dropped and each line is
			// marshalled with Invoke.
			if (e.Data != null)
			{
				this.Invoke(ReadStdOutput, new object[] { get_uft8(e.Data) });
			}
		}
		/// <summary>
		/// 返回结果集
		/// </summary>
		/// <param name="result"></param>
		private void Form1_ReadStdOutput(string result)
		{
			// Raised through Invoke, so this already runs on the UI thread; it still logs through
			// the queued variant.
			showMessage_th(result);
		}
		/// <summary>
		/// 返回错误信息
		/// </summary>
		/// <param name="result"></param>
		private void Form1_ReadErrOutput(string result)
		{
			showMessage_th(result);
		}
		#endregion
		#region //按钮实现//
		private void button1_Click(object sender, EventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start(string.Format("http://127.0.0.1:{0}", port));
			}
			catch (Exception)
			{
				System.Windows.Forms.MessageBox.Show(string.Format("没有检测到您的默认浏览器，请设置好默认浏览器\n或打开您的浏览器后输入http://127.0.0.1:{0}", port));
			}
		}

		/// <summary>
		/// Restart: kills the process that owns the configured port, then runs startServer again on
		/// a pool thread. A successful kill ends the scan. A failed kill marks the restart as
		/// failed, but the scan goes on. If nothing owns the port, startServer still runs.
		/// </summary>
		private void button2_Click(object sender, EventArgs e)
		{
			showMessage("正在停止服务");
			bool closeok = true;
			TcpTable tcpConnInfoArray = ManagedIpHelper.GetExtendedTcpTable(true);
			foreach (var item in tcpConnInfoArray)
			{
				if (item.ProcessId != 0)
				{
					Process p = Process.GetProcessById(item.ProcessId);
					if (item.LocalEndPoint.ToString().Split(':')[1] == port.ToString())
					{
						showMessage(string.Format("正在结束服务程序{0}-(PID{1})", p.ProcessName, p.Id));
						try
						{
							p.Kill();
							showMessage("已结束服务程序");
							break;
						}
						catch (Exception ex)
						{
							showMessage(ex.Message.ToString());
							closeok = false;
						}
					}
				}
			}
			if (closeok)
			{
				MethodInvoker mi = startServer;
				mi.BeginInvoke(null, null);
			}
			else
			{
				showMessage("关闭进程失败，停止操作");
			}
		}

		/// <summary>
		/// Saves a desktop shortcut to this executable with -l and the current folder as working
		/// directory, so clicking it starts hidden and opens the browser.
		/// </summary>
		private void button3_Click(object sender, EventArgs e)
		{
			try
			{
				WshShellClass ws = new WshShellClass();
				IWshRuntimeLibrary.IWshShortcut shortcut = ((IWshRuntimeLibrary.IWshShortcut)ws.CreateShortcut(System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory) + @"\" + pname + "入口.lnk"));

				shortcut.TargetPath = Assembly.GetExecutingAssembly().Location;
				shortcut.Arguments = "-l";
				shortcut.WorkingDirectory = System.Environment.CurrentDirectory;
				shortcut.WindowStyle = 1;
				shortcut.Description = pname + "登录入口";
				shortcut.Save();
				MessageBox.Show("创建桌面快捷方式成功");
			}
			catch (Exception exc)
			{
				showMessage(exc.Message.ToString());
				MessageBox.Show("创建桌面快捷方式失败");
			}
		}

		/// <summary>
		/// Same as button3 but in the Startup folder with -h, so logon starts the service with no
		/// boxes and exits once it listens.
		/// </summary>
		private void button4_Click(object sender, EventArgs e)
		{
			try
			{
				WshShellClass ws = new WshShellClass();
				IWshRuntimeLibrary.IWshShortcut shortcut = ((IWshRuntimeLibrary.IWshShortcut)ws.CreateShortcut(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup) + @"\" + pname + "入口.lnk"));

				shortcut.TargetPath = Assembly.GetExecutingAssembly().Location;
				shortcut.Arguments = "-h";
				shortcut.WorkingDirectory = System.Environment.CurrentDirectory;
				shortcut.WindowStyle = 1;
				shortcut.Description = pname + "启动项";
				shortcut.Save();
				MessageBox.Show("创建自启动成功");
			}
			catch (Exception exc)
			{
				showMessage(exc.Message.ToString());
				MessageBox.Show("创建自启动失败");
			}
		}

		#endregion
		#region 必选 InitializeComponent － 窗体设计器支持所需的方法
		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// richTextBox1
			// 
			this.richTextBox1.Location = new System.Drawing.Point(12, 12);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.Size = new System.Drawing.Size(421, 188);
			this.richTextBox1.TabIndex = 0;
			this.richTextBox1.Text = "";

			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(12, 206);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(111, 23);
			this.button1.TabIndex = 1;
			this.button1.Text = "打开浏览器";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Visible = false;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(129, 206);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(104, 23);
			this.button2.TabIndex = 2;
			this.button2.Text = "重启服务";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Visible = false;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(239, 206);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(89, 23);
			this.button3.TabIndex = 3;
			this.button3.Text = "发送到桌面";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Visible = false;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// button4
			// 
			this.button4.Location = new System.Drawing.Point(334, 206);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(99, 23);
			this.button4.TabIndex = 4;
			this.button4.Text = "添加到自启动";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Visible = false;
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(445, 234);
			this.Controls.Add(this.button4);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.richTextBox1);
			this.Name = "Form1";
			this.Text = "服务启动程序";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);

		}
		private RichTextBox richTextBox1;
		private Button button1;
		private Button button2;
		private Button button3;
		private Button button4;
		#endregion
	}

	#region ManagedIpHelper类
	public static class ManagedIpHelper
	{
		/// <summary>
		/// Two-call pattern: the first call, with no buffer, fails and returns the needed size in
		/// tcpTableLength; the second call fills the allocated buffer. If either call fails, the
		/// result is empty. The second call always asks for sorted rows, whatever sorted holds.
		/// </summary>
		public static TcpTable GetExtendedTcpTable(bool sorted)
		{
			List<TcpRow> tcpRows = new List<TcpRow>();

			IntPtr tcpTable = IntPtr.Zero;
			int tcpTableLength = 0;

			if (IpHelper.GetExtendedTcpTable(tcpTable, ref tcpTableLength, sorted, AddressFamily.InterNetwork, IpHelper.TcpTableType.OwnerPidAll, 0) != 0)
			{
				try
				{
					tcpTable = Marshal.AllocHGlobal(tcpTableLength);
					if (IpHelper.GetExtendedTcpTable(tcpTable, ref tcpTableLength, true, AddressFamily.InterNetwork, IpHelper.TcpTableType.OwnerPidAll, 0) == 0)
					{
						IpHelper.TcpTable table = (IpHelper.TcpTable)Marshal.PtrToStructure(tcpTable, typeof(IpHelper.TcpTable));

						// Rows follow the leading count field directly, so the first row starts at
						// the size of that field and each next row is one marshalled TcpRow size
						// further on.
						IntPtr rowPtr = (IntPtr)((long)tcpTable + Marshal.SizeOf(table.length));
						for (int i = 0; i < table.length; ++i)
						{
							tcpRows.Add(new TcpRow((IpHelper.TcpRow)Marshal.PtrToStructure(rowPtr, typeof(IpHelper.TcpRow))));
							rowPtr = (IntPtr)((long)rowPtr + Marshal.SizeOf(typeof(IpHelper.TcpRow)));
						}
					}
				}
				finally
				{
					// The unmanaged buffer is freed even if marshalling a row throws.
					if (tcpTable != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(tcpTable);
					}
				}
			}

			return new TcpTable(tcpRows);
		}
	}

	/// <summary>
	/// 增加传递运行的消息类
	/// </summary>
	public class DataReceivedEventArgs : EventArgs
	{
		/// <summary>
		/// 需要传递的值
		/// </summary>
		public string Text;

		/// <summary>
		/// 传递结果类
		/// </summary>
		/// <param name="text">消息</param>
		public DataReceivedEventArgs(string text)
		{
			// This type has the same short name as System.Diagnostics.DataReceivedEventArgs; the
			// process handlers in Form1 name the System.Diagnostics type in full.
			Text = text;
		}
	} 
	#endregion
}
