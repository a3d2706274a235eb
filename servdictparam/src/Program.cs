using System;
using System.Runtime.Remoting;
using System.Threading;

namespace servdictparam
{
	/// <summary>
	/// Publishes lib5.dictlib over .NET Remoting as its config file says, until the process is stopped.
	/// </summary>
	class Program
	{
		static void Main()
		{
			RemotingConfiguration.Configure(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, false);
			Console.WriteLine("servdictparam: serving lib5.dictlib");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
