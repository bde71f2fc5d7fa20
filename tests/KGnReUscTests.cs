using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KGnReUscBD;
using Xunit;

namespace KGnReUscBD.Tests
{
    public class KGnReUscTests : IDisposable
    {
        private int port;
        private ServiceHost host;
        private KGnReUsc library = new KGnReUsc();
        private IAppServerComClient client;

        public KGnReUscTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.AppServer.Open(port, "ana", "clave");
            client = library;
            client.Set_Appserver("127.0.0.1:" + port, "KGnReUscWCF");
        }

        public void Dispose()
        {
            host.Abort();
        }

        [Fact]
        public void ProgramLoginAnswersTheServersResult()
        {
            object dataOut;
            string error;
            Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "otra" }, out dataOut, out error));
            Assert.Equal("Usuario o contraseña incorrectos", error);
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
        }
    }
}
