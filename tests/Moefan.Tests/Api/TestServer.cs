using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using GameServer;

namespace Moefan.Tests
{
	// One game server stand-in for the whole test run, on a free loopback port. GlobalSetting reads
	// MOEFAN_SERVER_URL once, so the address is fixed when the test assembly loads; the server starts on first use.
	public static class TestServer
	{
		public static string Url;
		static ServerHost host;

		/// <summary>
		/// Runs when the test assembly loads, before any test can touch GlobalSetting, so the
		/// variable is already set when it is read.
		/// </summary>
		[ModuleInitializer]
		internal static void Initialize()
		{
			// Port 0 lets the OS pick a free port. The listener is stopped at once so the server
			// can bind that port later.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			Url = "http://127.0.0.1:" + port + "/";
			Environment.SetEnvironmentVariable("MOEFAN_SERVER_URL", Url);
		}

		public static ServerHost Host
		{
			get
			{
				// The server starts once, on first use; every later call returns the same host.
				if (host == null) {
					host = ServerHost.Start(Url);
				}
				return host;
			}
		}
	}
}
