/*
 * Declares the iphlpapi GetExtendedTcpTable import and the native layouts of its owner-PID TCP
 * table, and wraps native rows in managed types. The native table is a row count followed by the
 * rows. A managed TcpRow is built from one native row and keeps its owning process id and local
 * endpoint. TcpTable only enumerates a sequence of such rows handed to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace webloader
{
	#region IpHelper类
	/// <summary>
	/// iphlpapi.dll 的 GetExtendedTcpTable 及其表结构
	/// </summary>
	public static class IpHelper
	{
		[DllImport("iphlpapi.dll", SetLastError = true)]
		public static extern uint GetExtendedTcpTable(IntPtr tcpTable, ref int tcpTableLength, bool sort, AddressFamily ipVersion, TcpTableType tcpTableType, int reserved);

		public enum TcpTableType
		{
			OwnerPidAll = 5,
		}

		/// <summary>
		/// MIB_TCPTABLE_OWNER_PID：行数，其后是各行
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct TcpTable
		{
			public uint length;
			public TcpRow row;
		}

		/// <summary>
		/// MIB_TCPROW_OWNER_PID：端口为网络字节序，在前两个字节中
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct TcpRow
		{
			public uint state;
			public uint localAddr;
			public byte localPort1, localPort2, localPort3, localPort4;
			public uint remoteAddr;
			public byte remotePort1, remotePort2, remotePort3, remotePort4;
			public int owningPid;
		}
	}
	#endregion

	#region TcpTable类
	public class TcpTable : IEnumerable<TcpRow>
	{
		private IEnumerable<TcpRow> tcpRows;

		public TcpTable(IEnumerable<TcpRow> tcpRows)
		{
			this.tcpRows = tcpRows;
		}

		public IEnumerator<TcpRow> GetEnumerator()
		{
			return tcpRows.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return tcpRows.GetEnumerator();
		}
	}

	public class TcpRow
	{
		public TcpRow(IpHelper.TcpRow tcpRow)
		{
			ProcessId = tcpRow.owningPid;
			// The port's two significant bytes are in network order, so the first is shifted high:
			// bytes 0x1F and 0x91 give 8081. The address value is passed on as stored.
			LocalEndPoint = new IPEndPoint(tcpRow.localAddr, (tcpRow.localPort1 << 8) + tcpRow.localPort2);
		}

		public int ProcessId { get; private set; }

		public IPEndPoint LocalEndPoint { get; private set; }
	}
	#endregion
}
