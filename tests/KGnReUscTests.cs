using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KGnReUscBD.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every field here belongs to a single test.
    /// </summary>
    public class KGnReUscTests : IDisposable
    {
        private int port;
        private ServiceHost host;
        private KGnReUsc library = new KGnReUsc();
        private IAppServerComClient client;
        private Midas.IAppServer provider;
        private object ownerData = null;

        public KGnReUscTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // "ana" and "clave" are the credentials that Login sends.
            host = AppServer.AppServer.Open(port, "ana", "clave");
            client = library;
            provider = library;
            client.Set_Appserver("127.0.0.1:" + port, "KGnReUscWCF");
        }

        public void Dispose()
        {
            host.Abort();
        }

        private void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        }

        /// <summary>Drops every connection by aborting the stand-in and opening it again on the same port.</summary>
        private void Restart(string password)
        {
            // Open sets the static user and password again, so a different password applies to
            // every later login.
            host.Abort();
            host = AppServer.AppServer.Open(port, "ana", password);
        }

        private object[] WriteAndRead(string providerName)
        {
            int errorCount, recsOut;
            // DBNull.Value goes in and, as asserted below, comes back as "".
            object parameters = DBNull.Value;
            object[] rows = { new object[] { 1, "uno" }, new object[] { 2, "dos" } };
            Assert.Equal(DBNull.Value, provider.AS_ApplyUpdates(providerName, rows, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            object[] read = (object[])provider.AS_GetRecords(providerName, -1, out recsOut, 0, null, ref parameters, ref ownerData);
            // The count is 2 only because each provider name is written by one test per run.
            Assert.Equal(2, recsOut);
            Assert.Equal("", parameters);
            return read;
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

        [Fact]
        public void ProviderRowsAreWrittenAndReadBack()
        {
            Login();
            Assert.Equal(new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } }, WriteAndRead("Filas"));
            int recsOut;
            object parameters = new object[] { "filtro" };
            // Count 1 gives Take(1), so one of the two stored rows is returned, and the parameters
            // sent come back as "".
            provider.AS_GetRecords("Filas", 1, out recsOut, 0, "", ref parameters, ref ownerData);
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void OtherProviderCallsReachTheProvider()
        {
            Login();
            WriteAndRead("Otros");
            // The names come back joined by commas and include providers from other tests, hence
            // Contains.
            Assert.Contains("Otros", ((string)provider.AS_GetProviderNames()).Split(','));
            object parameters = new object[] { "p1", 7 };
            provider.AS_Execute("Otros", "EXEC", ref parameters, ref ownerData);
            Assert.Equal(new object[] { "p1", 7 }, provider.AS_GetParams("Otros", ref ownerData));
            // The row whose first element equals 2 is found, giving { 2, "dos" }.
            Assert.Equal(new object[] { 2, "dos" }, provider.AS_RowRequest("Otros", 2, 0, ref ownerData));
            Assert.Equal(new object[] { "" }, provider.AS_DataRequest("Otros", DBNull.Value));
        }

        [Fact]
        public void BuscarFechaServidorGivesTheServersDate()
        {
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void OtherCallsAnswerWhatTheServerMadeOfTheirInput()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.Equal(2, client.EjecutarSQL(new object[] { "SELECT", 1 }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT", 1 }, dataOut);
            Assert.Equal("", error);
            Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
            client.BuscarPathProgramaArreglo(new object[] { "prog" }, "params", "tipo", "cod", out dataOut);
            Assert.Equal(new object[] { "prog", "params", "tipo", "cod" }, dataOut);
            client.ActualizarSalidas("prog");
            client.AsignaEmpresa(new object[] { "empresa" });
        }

        [Fact]
        public void AServerFaultReachesTheCallerWithItsText()
        {
            object dataOut;
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => client.Generic(DBNull.Value, out dataOut)).Message);
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => client.ActualizarSalidas("prog")).Message);
        }

        [Fact]
        public void AfterADroppedConnectionOnlySomeCallsAreRetried()
        {
            Login();
            WriteAndRead("Caida");
            Restart("clave");
            int recsOut;
            object parameters = DBNull.Value;
            // AS_GetRecords is retried on a new connection after the drop, and the rows are still
            // there because the provider store is static.
            Assert.Equal(2, ((object[])provider.AS_GetRecords("Caida", -1, out recsOut, 0, null, ref parameters, ref ownerData)).Length);
            Restart("clave");
            object dataOut;
            string error;
            // EjecutarSQL is retried too. The refused-login test further down shows that this
            // retry logs in again with the earlier credentials.
            Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT" }, out dataOut, out error));
            Restart("clave");
            // Generic is not retried; it fails with a message ending in "ingrese nuevamente".
            Assert.EndsWith("ingrese nuevamente", Assert.Throws<COMException>(() => client.Generic(DBNull.Value, out dataOut)).Message);
            // Generic left the old channel broken: connect afresh before the next drop.
            client.Set_Appserver("127.0.0.1:" + port, "KGnReUscWCF");
            // A new connection starts out not logged in, so a login is needed before the next
            // restart.
            Login();
            Restart("clave");
            // AS_Execute is not retried either.
            Assert.EndsWith("ingrese nuevamente", Assert.Throws<COMException>(() => provider.AS_Execute("Caida", "", ref parameters, ref ownerData)).Message);
        }

        [Fact]
        public void ARefusedLoginAfterADroppedConnectionRaisesTheServersText()
        {
            Login();
            // With the new password, the library's automatic re-login is refused.
            Restart("nueva");
            object dataOut;
            string error;
            // The server's refusal text becomes the exception message.
            Assert.Equal("Usuario o contraseña incorrectos", Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "SELECT" }, out dataOut, out error)).Message);
        }

        [Fact]
        public void ProgramLoginWithTheServerGoneReturnsZeroAndTheError()
        {
            Login();
            host.Abort();
            object dataOut;
            string error;
            // With no server, ProgramLogin still returns 0, along with dataOut 0 and a non-empty
            // error, so a result of 0 alone does not mean the login was accepted.
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void ACallAfterDisposeRaisesACOMException()
        {
            Login();
            // client is the same object as library, so the next call hits the disposed instance.
            library.Dispose();
            Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        }
    }
}
