/*
 * Exposes two icons read from resources embedded in the assembly; each property read opens the
 * resource stream and builds a new Icon.
 */
using System.Drawing;

namespace webloader.Properties
{
	#region 资源
	/// <summary>
	/// 窗体图标：inv(库存)与vip(会员)，为内嵌的空白占位图标
	/// </summary>
	internal static class Resources
	{
		internal static Icon inv
		{
			get { return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("webloader.Properties.inv.ico")); }
		}

		internal static Icon vip
		{
			get { return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("webloader.Properties.vip.ico")); }
		}
	}
	#endregion
}
