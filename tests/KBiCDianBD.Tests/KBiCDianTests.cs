/*
 * Exercises the KBiCDian bridge end to end against the Server class, which ServerFixture hosts in
 * the test process on a fixed port for the whole test class. Each test builds its own bridge
 * through Connect, usually logged in. It then checks four things: results, out and ref values come
 * back as the server made them; server faults and refusals reach the caller as COMException;
 * arguments are converted as expected; and a lost session is handled as expected. Server keeps
 * records in a static dictionary, so records outlive sessions and restarts and are shared between
 * tests, and the tests that write records each use their own provider name.
 */
namespace KBiCDianBD.Tests
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using AppServer;
    using Xunit;

    /// <summary>
    /// Hosts the stand-in application server in the test process for the tests of one class.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// Connect builds its endpoint from this port, and Restart reopens on the same one so a
        /// bridge made before a restart can still reach the new host.
        /// </summary>
        public const int Port = 8791;
        /// <summary>
        /// Opened when xUnit builds the fixture, once for the class, so the server is listening
        /// before the first test connects.
        /// </summary>
        public ServiceHost Host = Server.Open(Port);

        /// <summary>
        /// Loses every open session, as a server restart does.
        /// </summary>
        public void Restart()
        {
            // Abort drops the open sessions at once; the records survive because Server keeps them
            // in a static field, which lets the last test read back data written before a restart.
            this.Host.Abort();
            this.Host = Server.Open(Port);
        }

        public void Dispose()
        {
            this.Host.Abort();
        }
    }

    public class KBiCDianTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture server;
        /// <summary>
        /// Out and ref targets for the calls of one test; xUnit builds a new test class instance
        /// for each test, so their values don't carry across tests.
        /// </summary>
        private object dataOut;
        private string error;
        private object ownerData;
        private int count;

        public KBiCDianTests(ServerFixture server)
        {
            this.server = server;
        }

        private KBiCDian Connect(params object[] login)
        {
            var bridge = new KBiCDian();
            bridge.Set_Appserver("localhost:" + ServerFixture.Port, "KBiCDian");
            // With no login arguments the bridge has no logged-in session, and the server refuses
            // every call that goes through its Check.
            if (login.Length > 0)
            {
                Assert.Equal(0, bridge.ProgramLogin(login, out this.dataOut, out this.error));
            }
            return bridge;
        }

        /// <summary>
        /// What the stand-in server writes to its console while the action runs.
        /// </summary>
        private static string Logged(Action action)
        {
            // Server writes its log with Console.WriteLine in this same process, so swapping
            // Console.Out captures it; the finally restores the console even when the action or an
            // assertion inside it throws.
            var console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return log.ToString();
        }

        private object GetRecords(KBiCDian bridge, string provider, string commandText, object parameters)
        {
            // A count of -1 makes the server return every matching record, and the number returned
            // lands in count.
            return bridge.AS_GetRecords(provider, -1, out this.count, 0, commandText, ref parameters, ref this.ownerData);
        }

        [Fact]
        public void CallBeforeSetAppserverIsCOMException()
        {
            var bridge = new KBiCDian();
            // Without Set_Appserver there is no server to call, and both a plain call and the
            // login are expected to fail as COMException.
            Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
            Assert.Throws<COMException>(() => bridge.ProgramLogin(new object[] { "ana", "clave" }, out this.dataOut, out this.error));
        }

        [Fact]
        public void ProgramLoginReturnsTheServersAnswer()
        {
            this.Connect("ana", "clave");
            Assert.Equal("ana", ((object[])this.dataOut)[0]);
            // A fresh bridge: the server refuses the empty password with result 1 and its message,
            // which are expected back through the return value and error rather than as an
            // exception.
            Assert.Equal(1, this.Connect().ProgramLogin(new object[] { "ana", "" }, out this.dataOut, out this.error));
            Assert.Equal("Usuario o clave no válidos", this.error);
        }

        [Fact]
        public void ServerFaultIsCOMExceptionWithItsMessage()
        {
            var bridge = this.Connect();
            // Generic goes through the server's Check, whose fault for a session that never logged
            // in must reach the caller as COMException carrying the fault's text.
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => bridge.Generic(new object[] { 1 }, out this.dataOut)).Message);
        }

        [Fact]
        public void RecordsAppliedAreReadBack()
        {
            var bridge = this.Connect("ana", "clave");
            // The server answers null, which the bridge is expected to turn into DBNull.Value; the
            // two lines of the delta become two records.
            Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("Facturas", "F1 100\nF2 200", 0, out this.count, ref this.ownerData));
            // The empty command text matches every record, so both come back joined by a newline
            // and count is 2.
            Assert.Equal("F1 100\nF2 200", this.GetRecords(bridge, "Facturas", "", DBNull.Value));
            Assert.Equal(2, this.count);
            // Other tests add providers to the same shared dictionary, so the list is only checked
            // to contain this one.
            Assert.Contains("Facturas", ((string)bridge.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void OtherDataProviderCallsAnswer()
        {
            var bridge = this.Connect("ana", "clave");
            object parameters = "";
            // The server stores the command text itself as a record, so the row request for the
            // prefix P1 finds it and AS_GetParams reports one record; only this test writes to
            // this provider.
            bridge.AS_Execute("Pedidos", "P1 mesa", ref parameters, ref this.ownerData);
            Assert.Equal("P1 mesa", bridge.AS_RowRequest("Pedidos", "P1", 0, ref this.ownerData));
            Assert.Equal(1, bridge.AS_GetParams("Pedidos", ref this.ownerData));
            Assert.Equal("a,b", bridge.AS_DataRequest("Pedidos", new object[] { "a", "b" }));
        }

        [Fact]
        public void InputConversions()
        {
            var bridge = this.Connect("ana", "clave");
            // DBNull.Value is expected to go out as a one-element array, whose element comes back
            // as an empty string.
            Assert.Equal(1, bridge.Generic(DBNull.Value, out this.dataOut));
            Assert.Equal(new object[] { "" }, this.dataOut);
            Assert.Equal("", bridge.AS_DataRequest("Pedidos", DBNull.Value));
            // A plain string where an array is wanted is expected to fail as InvalidCastException,
            // not as a COMException from the server.
            Assert.Throws<InvalidCastException>(() => bridge.AS_DataRequest("Pedidos", "a"));

            bridge.AS_ApplyUpdates("Notas", "N1\nN2", 0, out this.count, ref this.ownerData);
            object parameters = 5;
            object records = null;
            // The server's log shows what arrived: the null command text and the owner data as
            // empty values, and the scalar 5 wrapped as the array {5}. The command text must have
            // arrived as a string, since the server's Contains throws on null, and both records
            // come back.
            Assert.Contains("{Notas, -1, 0, , {5}, }", Logged(() => records = bridge.AS_GetRecords("Notas", -1, out this.count, 0, null, ref parameters, ref this.ownerData)));
            Assert.Equal("N1\nN2", records);
            // The ref parameter is expected to come back as an empty string, not the 5 that went
            // out.
            Assert.Equal("", parameters);
        }

        [Fact]
        public void GenericBringsBackItsOutput()
        {
            var bridge = this.Connect("ana", "clave");
            // The server echoes the input and returns its length, here 2.
            Assert.Equal(2, bridge.Generic(new object[] { "x", 7 }, out this.dataOut));
            Assert.Equal(new object[] { "x", 7 }, this.dataOut);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersDate()
        {
            // The server reads the same clock in the same process; the minute either side only
            // allows for the time the call takes.
            Assert.InRange(this.Connect("ana", "clave").BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramCallsReachTheServer()
        {
            var bridge = this.Connect("ana", "clave");
            // ActualizarSalidas and AsignaEmpresa return nothing, so their arrival is checked in
            // the server's log, whose lines start with the session's logged-in user name.
            string log = Logged(() =>
            {
                bridge.ActualizarSalidas("NOM01");
                bridge.AsignaEmpresa(new object[] { "E7" });
                Assert.Equal(2, bridge.GenerarRMT(new object[] { "R", 1 }));
            });
            Assert.Contains("ana ActualizarSalidas {NOM01}", log);
            Assert.Contains("ana AsignaEmpresa {E7}", log);
            // Each program name is joined by spaces with the three other arguments, giving one
            // string per program.
            bridge.BuscarPathProgramaArreglo(new object[] { "NOM01", "NOM02" }, "-p", "A", "ana", out this.dataOut);
            Assert.Equal(new object[] { "NOM01 -p A ana", "NOM02 -p A ana" }, this.dataOut);
        }

        [Fact]
        public void EjecutarSQLBringsBackItsOutputAndError()
        {
            var bridge = this.Connect("ana", "clave");
            Assert.Equal(2, bridge.EjecutarSQL(new object[] { "SELECT 1", 5 }, out this.dataOut, out this.error));
            Assert.Equal(new object[] { "SELECT 1", 5 }, this.dataOut);
            // An empty statement is refused with result 0 and an error text, which come back
            // instead of an exception.
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "" }, out this.dataOut, out this.error));
            Assert.Equal("Sentencia SQL vacía", this.error);
        }

        [Fact]
        public void ReportTagAndMailCallsBringBackTheirResults()
        {
            var bridge = this.Connect("ana", "clave");
            object dataIn = new object[] { "a", "b" };
            Assert.Equal("a,b", bridge.GenerarReporteWeb(ref dataIn, out this.dataOut));
            Assert.Equal(dataIn, this.dataOut);
            object tags = new object[] { "<n>", "Ana" };
            object texts = new object[] { "Hola <n>", "Adiós <n>" };
            // Tags come as pairs of tag and replacement, applied to every text; the result is the
            // number of texts, 2.
            Assert.Equal(2, bridge.ReeplazarTag(ref tags, ref texts, out this.dataOut));
            Assert.Equal(new object[] { "Hola Ana", "Adiós Ana" }, this.dataOut);
            object mail = new object[] { "ana@example.com", "Asunto" };
            Assert.Equal(true, bridge.EnviarCorreo(ref mail, out this.dataOut));
            Assert.Equal(mail, this.dataOut);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            var bridge = this.Connect("ana", "clave");
            // After Dispose the channel is closed, and any further call is expected to fail as
            // COMException.
            bridge.Dispose();
            Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
        }

        [Fact]
        public void LostSessionReconnectsOrReportsInactivity()
        {
            var bridge = this.Connect("ana", "clave");
            bridge.AS_ApplyUpdates("Turnos", "T1", 0, out this.count, ref this.ownerData);
            // The restart drops the session but keeps the records. A new session that never logged
            // in would be refused, so this read is expected to reconnect and log in again.
            this.server.Restart();
            Assert.Equal("T1", this.GetRecords(bridge, "Turnos", "", ""));
            this.server.Restart();
            // After another restart this update is expected to fail with the inactivity message
            // instead of reconnecting; the next read shows T2 was never stored and that reads work
            // again.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => bridge.AS_ApplyUpdates("Turnos", "T2", 0, out this.count, ref this.ownerData)).Message);
            Assert.Equal("T1", this.GetRecords(bridge, "Turnos", "", ""));
            this.server.Restart();
            // Here the first call after the restart is expected to fail and the next one to
            // succeed, returning the length 1 of the echoed input.
            Assert.Throws<COMException>(() => bridge.EjecutarSQL(new object[] { "SELECT 1" }, out this.dataOut, out this.error));
            Assert.Equal(1, bridge.EjecutarSQL(new object[] { "SELECT 1" }, out this.dataOut, out this.error));
            this.server.Restart();
            // BuscarFechaServidor is expected to report the inactivity message after a restart.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => bridge.BuscarFechaServidor()).Message);

            bridge = this.Connect("ana", "clave");
            // The refused login leaves the refused credentials as the last login. After the
            // restart, the reconnect is expected to send them, and the server's refusal text comes
            // back as the COMException message.
            Assert.Equal(1, bridge.ProgramLogin(new object[] { "ana", "" }, out this.dataOut, out this.error));
            this.server.Restart();
            Assert.Equal("Usuario o clave no válidos", Assert.Throws<COMException>(() => this.GetRecords(bridge, "Turnos", "", "")).Message);
        }
    }
}
