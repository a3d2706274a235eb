/*
 * Starts the servdictparam server through its start script, then connects over a .NET Remoting TCP
 * channel on the port read from its App.config and checks three dictlib answers. A connection
 * attempt must fail before the start, so that the answers come from this server. The process is
 * killed in finally whether the checks pass or fail.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Xml;
using gldescript;
using Xunit;

// servdictparam serves dictlib over .NET Remoting.
public class ServerTests
{
	[Fact]
	public void ServerAnswersARemotingClient()
	{
		string root = Path.GetDirectoryName(Repo.Dictionary.TrimEnd(Path.DirectorySeparatorChar));
		var config = new XmlDocument();
		config.Load(Path.Combine(root, "servdictparam", "App.config"));
		int port = int.Parse(config.SelectSingleNode("//channel").Attributes["port"].Value);
		bool taken = true; // the answers must come from the server this test starts
		try { new TcpClient("127.0.0.1", port).Close(); } catch (SocketException) { taken = false; }
		Assert.False(taken, "something already listens on port " + port + "; stop it before this test");
		var server = Process.Start(new ProcessStartInfo("bash", Path.Combine(root, "servdictparam", "start.sh")) { UseShellExecute = false });
		try
		{
			// Up to 101 attempts 300 ms apart, about 30 seconds in all. The last SocketException
			// is rethrown.
			for (int i = 0; ; i++)
			{
				try { new TcpClient("127.0.0.1", port).Close(); break; }
				catch (SocketException) { if (i == 100) throw; System.Threading.Thread.Sleep(300); }
			}
			if (ChannelServices.GetChannel("tcp") == null) ChannelServices.RegisterChannel(new TcpClientChannel(), false);
			var d = (lib5.dictlib)Activator.GetObject(typeof(lib5.dictlib), "tcp://127.0.0.1:" + port + "/dictlib");
			// 8 equals the number of entries in SampleDictionary.Words.
			Assert.Equal(8, d.ReestrGetLen(gldesc.dic.INFL_DIC));
			Assert.Equal("дуб", d.getcwf("дубів"));
			Assert.Equal(2, d.SupplyPageOfData(0, 9, gldesc.dic.SYN_DIC, true).Count);
		}
		finally
		{
			server.Kill();
			server.WaitForExit();
		}
	}
}
