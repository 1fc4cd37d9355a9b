/*
 * Opens a loopback listener on a port the system picks, then expects exactly one TCP table row for
 * that port, with the loopback address and this test process as its owner.
 */
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using webloader;
using Xunit;

public class ManagedIpHelperTests
{
	[Fact]
	public void FindsAListenerWithItsOwningProcess()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		TcpRow row = ManagedIpHelper.GetExtendedTcpTable(true).Single(r => r.LocalEndPoint.Port == port);
		listener.Stop();
		Assert.Equal(IPAddress.Loopback, row.LocalEndPoint.Address);
		Assert.Equal(Process.GetCurrentProcess().Id, row.ProcessId);
	}
}
