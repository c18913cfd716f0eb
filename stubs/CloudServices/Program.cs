// Stand-in server for the remote services the code calls: command line entry (port, A/B config file, data folder).
using System;
using System.IO;
using System.Threading;

namespace CloudServices
{
    public static class Program
    {
        /// <summary>
        /// CloudServices.exe PORT [AB_CONFIG.json] [DATA_FOLDER]; runs until Ctrl+C.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: CloudServices PORT [AB_CONFIG.json] [DATA_FOLDER]");
                return 2;
            }
            string abConfig = args.Length > 1 ? Path.GetFullPath(args[1]) : null;
            string data = args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "CloudServices");
            using (CloudServer server = new CloudServer(port, data, abConfig))
            {
                server.Start();
                Console.WriteLine($"Listening on {server.BaseUrl}, data in {data}. Point appsettings.json at it:");
                Console.WriteLine($"  \"RemoteServices\": {{ \"CajConvertApi\": \"{server.CajApiUrl}\", \"BaiduBosEndpoint\": \"{server.BosEndpoint}\", \"ABTestConfigUrl\": \"{server.ABConfigUrl}\" }}");
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
