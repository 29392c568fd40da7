// Starts the stand-in for the remote points API: mono PointsServer.exe <port>
using System;
using System.Configuration;
using System.Threading;

namespace PointsServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            using (new Server(port, ConfigurationManager.AppSettings["ApiKey"], ConfigurationManager.AppSettings["ApiSecret"]))
            {
                Console.WriteLine("Points server listening on http://127.0.0.1:{0}/ until stopped", port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
