using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using AppServerGateway;
using AppServerGateway.ServiceReference;
using Midas;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives a real AppServerFacade, as a COM caller does, against the stand-in server opened in
    /// process on a free loopback port. Each test logs in before it stops the stand-in, because
    /// Mono's listener fails when it is aborted while it still accepts the first connection.
    /// </summary>
    public class AppServerFacadeTests : IDisposable
    {
        readonly int port;
        ServiceHost server;
        readonly AppServerFacade facade = new AppServerFacade();
        readonly IAppServer appServer;
        object dataOut;
        string error;

        public AppServerFacadeTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = StandInServer.Open("127.0.0.1", port);
            facade.Set_Appserver("127.0.0.1", port.ToString());
            appServer = facade;
        }

        public void Dispose()
        {
            // Runs after every test; Abort tears the host down at once instead of waiting for open
            // sessions to end.
            server.Abort();
        }

        int Login(object user)
        {
            return facade.ProgramLogin(new object[] { user }, out dataOut, out error);
        }

        /// <summary>
        /// Reopens the host on the same port, so the facade's address stays valid while its old
        /// session is gone; serviceType can swap in a subclass such as DroppingServer.
        /// </summary>
        void RestartServer(Type serviceType = null)
        {
            server.Abort();
            server = StandInServer.Open("127.0.0.1", port, serviceType);
        }

        [Fact]
        public void ProgramLogin_ReturnsTheServersAnswer()
        {
            Assert.Equal(1, Login(""));
            Assert.Equal("A user is required", error);
            Assert.Equal(0, Login("ana"));
            Assert.Equal(new object[] { "ana" }, dataOut);
        }

        [Fact]
        public void ProgramLogin_ReturnsZeroWithTheMessage_WhenTheServerHasStopped()
        {
            Login("ana");
            server.Abort();
            // With the server gone, the login is expected to return 0, set dataOut to 0 rather
            // than an array, and put the failure text in error instead of throwing.
            Assert.Equal(0, Login("ana"));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void ProviderData_IsWrittenAndReadThroughIAppServer()
        {
            int errorCount, recsOut;
            object ownerData = "", parameters = DBNull.Value;
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("Clientes", new object[] { "Ana", "Luis" }, 0, out errorCount, ref ownerData));
            Assert.Equal(new object[] { "Ana", "Luis" }, appServer.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            // Params went in as DBNull.Value and is expected back as an empty string.
            Assert.Equal("", parameters);
            Assert.Contains("Clientes", (object[])appServer.AS_GetProviderNames());

            parameters = new object[] { "desde", 5 };
            appServer.AS_Execute("Facturas", "UPDATE", ref parameters, ref ownerData);
            Assert.Equal(new object[] { "desde", 5 }, appServer.AS_GetParams("Facturas", ref ownerData));
            Assert.Equal(new object[] { "fila" }, appServer.AS_RowRequest("Facturas", new object[] { "fila" }, 1, ref ownerData));
            Assert.Equal(new object[] { "dato" }, appServer.AS_DataRequest("Facturas", new object[] { "dato" }));
            Assert.Equal(new object[] { "" }, appServer.AS_DataRequest("Facturas", DBNull.Value));
        }

        [Fact]
        public void GenericDateAndPrograms_AreComputedFromTheInput()
        {
            Assert.Equal(2, facade.Generic(new object[] { "a", 1 }, out dataOut));
            Assert.Equal(new object[] { "a", 1 }, dataOut);
            Assert.Equal(1, facade.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.InRange(facade.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            facade.BuscarPathProgramaArreglo(new object[] { "P1" }, "params", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "P1", "params", "A", "ana" }, dataOut);
            Assert.Equal(3, facade.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_RunsForTheLoggedUserAndCompany()
        {
            Login("ana");
            facade.AsignaEmpresa(new object[] { "01" });
            Assert.Equal(0, facade.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1", "ana", "01" }, dataOut);
            Assert.Equal(1, facade.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("A statement is required", error);
        }

        [Fact]
        public void ActualizarSalidas_ReportsTheServersFault()
        {
            facade.ActualizarSalidas("P1");
            COMException exception = Assert.Throws<COMException>(() => facade.ActualizarSalidas(""));
            Assert.Equal("A program code is required", exception.Message);
        }

        [Fact]
        public void DroppedSession_IsReconnectedWithTheLastLogin()
        {
            int errorCount, recsOut;
            object ownerData = "", parameters = DBNull.Value;
            Login("ana");
            appServer.AS_ApplyUpdates("Pedidos", "uno", 0, out errorCount, ref ownerData);
            RestartServer();
            // The rows are static, so "uno" survives the restart, and this read is expected to
            // succeed on a new session without the caller seeing an error.
            Assert.Equal(new object[] { "uno" }, appServer.AS_GetRecords("Pedidos", 1, out recsOut, 0, "", ref parameters, ref ownerData));
            RestartServer();
            // The dropped session is expected to show once as a COMException. The next call runs
            // on a new session as ana, and company is null because AsignaEmpresa was not repeated.
            Assert.Throws<COMException>(() => facade.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(0, facade.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1", "ana", null }, dataOut);
        }

        [Fact]
        public void Writes_AreNotSentAgain_WhenTheSessionDropsAfterTheServerRanThem()
        {
            int errorCount, recsOut;
            object ownerData = "", parameters = DBNull.Value;
            Login("ana");
            RestartServer(typeof(DroppingServer));
            facade.Set_Appserver("127.0.0.1", port.ToString());
            Login("ana");
            // DroppingServer stores "una" and then aborts before replying, so the client sees a
            // failure although the write took effect.
            Assert.Throws<COMException>(() => appServer.AS_ApplyUpdates("Lineas", "una", 0, out errorCount, ref ownerData));
            // A single "una" means the failed write was not sent a second time.
            Assert.Equal(new object[] { "una" }, appServer.AS_GetRecords("Lineas", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Throws<COMException>(() => facade.EjecutarSQL(new object[] { "DELETE" }, out dataOut, out error));
            // The count of 1 shows the DELETE ran once; statements is static and never reset, so
            // this holds only while no other test runs DroppingServer.
            Assert.Equal(1, DroppingServer.statements);
        }

        [Fact]
        public void Failures_BecomeCOMException()
        {
            int recsOut;
            object ownerData = "", parameters = DBNull.Value;
            COMException fault = Assert.Throws<COMException>(() => appServer.AS_GetRecords("Ninguno", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal("Unknown provider Ninguno", fault.Message);
            Assert.Throws<COMException>(() => facade.ProgramLogin("ana", out dataOut, out error));
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            Login("ana");
            facade.Dispose();
            COMException exception = Assert.Throws<COMException>(() => facade.BuscarFechaServidor());
            // After Dispose, calls are expected to fail with a COMException whose message begins
            // with ObjectDisposedException's full type name.
            Assert.StartsWith(typeof(ObjectDisposedException).FullName, exception.Message);
        }
    }

    /// <summary>
    /// The stand-in, except that it drops the session after it has run a write and before it
    /// answers, as a connection does that fails while the reply is on its way.
    /// </summary>
    public class DroppingServer : StandInServer, IAppServerWcf
    {
        public static int statements;

        /// <summary>
        /// Because IAppServerWcf is listed again on this class, its interface mapping uses these
        /// new methods rather than the base ones, so WCF dispatches to them.
        /// </summary>
        public new object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result = base.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
            // Aborting the session after the base method has stored the delta means the reply
            // never reaches the client.
            OperationContext.Current.Channel.Abort();
            return result;
        }

        public new int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            statements++;
            int result = base.EjecutarSQL(pDataIN, out pDataOUT, out pStError);
            OperationContext.Current.Channel.Abort();
            return result;
        }
    }
}
