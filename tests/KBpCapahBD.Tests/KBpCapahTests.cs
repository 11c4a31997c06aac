using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServerBridge;
using Midas;
using Xunit;

namespace AppServerBridge.Tests
{
    public class KBpCapahTests : IDisposable
    {
        /// <summary>
        /// This is the expected tail of the message when a call reaches a restarted server. The
        /// test checks it with EndsWith, so the text before it may vary.
        /// </summary>
        private const string Expired = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly int port;
        private ServiceHost host;
        private readonly KBpCapah kb = new KBpCapah();

        public KBpCapahTests()
        {
            // Binding to port 0 lets the OS choose a free port, which is read back and released so
            // the host can open on it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.Program.Open(port, "AppServer");
        }

        public void Dispose()
        {
            // DisposeClosesTheChannel has already disposed kb, so this second Dispose must not
            // throw, or that test fails.
            kb.Dispose();
            host.Close();
        }

        private int Login(string password, out object dataOut, out string error)
        {
            // Each login sets the address again, which points the bridge at this test's port. The
            // user is always "ana", and only the password varies.
            kb.Set_Appserver("localhost:" + port, "AppServer");
            return kb.ProgramLogin(new object[] { "ana", password }, out dataOut, out error);
        }

        private void Login()
        {
            object dataOut;
            string error;
            // Fails the test at once if login did not return 0, so later asserts never see the
            // not-logged-in fault instead.
            Assert.Equal(0, Login("secret", out dataOut, out error));
        }

        private void RestartHost()
        {
            host.Close();
            // Reopening on the same port and name keeps the bridge's stored address valid.
            host = AppServer.Program.Open(port, "AppServer");
        }

        [Fact]
        public void LoginReturnsTheServersResultOutputAndError()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("secret", out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal("", error);

            Assert.Equal(1, Login("", out dataOut, out error));
            Assert.Equal("The password is empty", error);
        }

        [Fact]
        public void LoginReturnsAConnectionFailureAsZeroWithItsReason()
        {
            Login();
            RestartHost();
            object dataOut;
            string error;
            // The login goes over the old channel without a new Set_Appserver. The test expects 0,
            // the same value as a success, with dataOut 0 and a non-empty error, so only error
            // tells the two apart.
            Assert.Equal(0, kb.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void DataProviderCallsForwardToTheServer()
        {
            Login();
            IAppServer provider = kb;
            int count;
            object parameters = "x", owner = null;
            Assert.Equal("Emp|10|0|select|[x]", provider.AS_GetRecords("Emp", 10, out count, 0, "select", ref parameters, ref owner));
            Assert.Equal(1, count);
            Assert.Equal("", parameters);

            Assert.Equal("Emp|[a|1]", provider.AS_DataRequest("Emp", new object[] { "a", 1 }));
            owner = "owner";
            Assert.Equal("Emp|owner", provider.AS_GetParams("Emp", ref owner));
            Assert.Equal("Emp|row|2", provider.AS_RowRequest("Emp", "row", 2, ref owner));
            provider.AS_Execute("Cmd", "update", ref parameters, ref owner);
            // AS_Execute returns its packet through owner. The trailing empty field is parameters,
            // which is now "".
            Assert.Equal("Cmd|update|", owner);
            // Names come back in the order they were first used, without duplicates: "Emp" was
            // used four times and "Cmd" once.
            Assert.Equal("Emp,Cmd", provider.AS_GetProviderNames());
        }

        [Fact]
        public void DataProviderCallsConvertDbNullAndNull()
        {
            Login();
            IAppServer provider = kb;
            int count;
            object parameters = DBNull.Value, owner = null;
            // DBNull parameters arrive as { "" }, so Join gives "[]" and count is 1, not 0. A null
            // CommandText leaves an empty field between two pipes.
            Assert.Equal("Emp|-1|0||[]", provider.AS_GetRecords("Emp", -1, out count, 0, null, ref parameters, ref owner));
            Assert.Equal(1, count);
            Assert.Equal("", parameters);

            Assert.Equal(DBNull.Value, provider.AS_ApplyUpdates("Emp", "delta", 0, out count, ref owner));
            Assert.Equal(0, count);
            Assert.Equal("Emp|delta|0", owner);

            Assert.Equal("Emp|[]", provider.AS_DataRequest("Emp", DBNull.Value));
            // AS_GetRecords wrapped a plain "x" into an array, but AS_DataRequest is expected to
            // reject a plain string with InvalidCastException.
            Assert.Throws<InvalidCastException>(() => provider.AS_DataRequest("Emp", "row"));
        }

        [Fact]
        public void BusinessCallsForwardToTheServer()
        {
            Login();
            IAppServerCom business = kb;
            object dataOut;
            string error;
            Assert.Equal(2, business.Generic(new object[] { "a", 1 }, out dataOut));
            Assert.Equal(new object[] { "a", 1 }, dataOut);
            // DBNull converts the same way here as in the data-provider calls: Generic sees { "" }
            // and returns its length, 1.
            Assert.Equal(1, business.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.InRange(business.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            business.ActualizarSalidas("NOM");
            business.BuscarPathProgramaArreglo(new object[] { "NOM", "RH" }, "p", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "NOM|p|A|ana", "RH|p|A|ana" }, dataOut);
            Assert.Equal(3, business.GenerarRMT(new object[] { 1, 2, 3 }));
            business.AsignaEmpresa(new object[] { "01" });
            // EjecutarSQL, Procesar and Progreso each echo their input and return its length, with
            // an empty error.
            Assert.Equal(1, business.EjecutarSQL(new object[] { "select" }, out dataOut, out error));
            Assert.Equal(new object[] { "select" }, dataOut);
            Assert.Equal(1, business.Procesar(new object[] { "job" }, out dataOut, out error));
            Assert.Equal(new object[] { "job" }, dataOut);
            Assert.Equal(1, business.Progreso(new object[] { "job" }, out dataOut, out error));
            Assert.Equal("", error);
        }

        [Fact]
        public void ReconnectReplaysTheLoginAndRetries()
        {
            Login();
            RestartHost();
            object dataOut;
            string error;
            // There is no new Set_Appserver or login here. The call still succeeds, so the bridge
            // replayed the stored login on the new session and retried.
            Assert.Equal(1, kb.EjecutarSQL(new object[] { "select" }, out dataOut, out error));
            Assert.Equal(new object[] { "select" }, dataOut);
        }

        [Fact]
        public void ReconnectThrowsTheErrorOfAFailedReplayedLogin()
        {
            object dataOut;
            string error;
            // This failed login is the one stored for replay. After the restart, its server error
            // becomes the COMException message.
            Assert.Equal(1, Login("", out dataOut, out error));
            RestartHost();
            COMException ex = Assert.Throws<COMException>(() => kb.EjecutarSQL(new object[] { "select" }, out dataOut, out error));
            Assert.Equal("The password is empty", ex.Message);
        }

        [Fact]
        public void ErrorsReachTheCallerAsComExceptions()
        {
            object dataOut;
            // Before any Set_Appserver, the NullReferenceException appears only by its type name
            // inside the COMException message.
            Assert.Contains(typeof(NullReferenceException).FullName, Assert.Throws<COMException>(() => kb.Generic(DBNull.Value, out dataOut)).Message);

            kb.Set_Appserver("localhost:" + port, "AppServer");
            // A server FaultException arrives with its text as the whole message.
            Assert.Equal("The session has not logged in", Assert.Throws<COMException>(() => kb.Generic(DBNull.Value, out dataOut)).Message);

            Login();
            RestartHost();
            // Unlike EjecutarSQL in ReconnectReplaysTheLoginAndRetries, Generic after a restart is
            // expected to fail with the expiry text instead of retrying.
            Assert.EndsWith(Expired, Assert.Throws<COMException>(() => kb.Generic(DBNull.Value, out dataOut)).Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login();
            kb.Dispose();
            // Calls after Dispose are expected to fail, with ObjectDisposedException named in the
            // COMException message.
            Assert.Contains(typeof(ObjectDisposedException).FullName, Assert.Throws<COMException>(() => kb.BuscarFechaServidor()).Message);
        }
    }
}
