/*
 * Starts the launcher window, handing any command-line arguments to Form1's argument constructor
 * and using the parameterless one otherwise.
 */
using System;
using System.Windows.Forms;

namespace webloader
{
	static class Program
	{
		#region 程序入口
		/// <summary>
		/// 应用程序的主入口点；带参数(-h/-l)时把参数交给窗体。
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			if (args.Length > 0)
			{
				Application.Run(new Form1(args));
			}
			else
			{
				Application.Run(new Form1());
			}
		}
		#endregion
	}
}
