using System;
using System.Configuration;
using Xunit;

namespace DALSALOR.Tests
{
    [CollectionDefinition("points server")]
    public class PointsServerCollection
    {
    }

    /// <summary>
    /// Starts the points server stand-in in-process, with fresh balances, on the port the test
    /// settings name.
    /// </summary>
    internal static class PointsServerFixture
    {
        public static IDisposable Start(string key = null)
        {
            int port = new Uri(ConfigurationManager.AppSettings["GenerateTokenEndPoint"]).Port;
            return new PointsServer.Server(port, key ?? ConfigurationManager.AppSettings["CapillaryTechAPIKey"], ConfigurationManager.AppSettings["CapillaryTechAPISecret"]);
        }
    }
}
