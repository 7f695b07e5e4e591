/*
 * Tests drive KNmParpm against the in-process Servidor and break the link in several ways: a
 * channel timeout shorter than the server's reply, a server restart, a server that stays closed,
 * and a login the server refuses. Because the server runs in this process, its Console.WriteLine
 * calls go to whatever writer Console.SetOut installed. That is how one test both slows the server
 * down and counts the lines it logged. The row table survives Reiniciar, but the server's session
 * does not.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using Xunit;

namespace KNmParpmBD.Tests
{
    /// <summary>
    /// Broken connections, server faults and bad inputs. Under Mono a call on a channel whose server
    /// was closed or restarted raises TimeoutException; the server is restarted only after a first
    /// call went through on the channel.
    /// </summary>
    public class ErrorTests
    {
        /// <summary>
        /// Tests match the end of the COMException message with EndsWith, so the client may put
        /// text in front of it.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// The server's console, so slow that the reply to a call comes after a short channel timeout.
        /// </summary>
        private sealed class ConsolaLenta : StringWriter
        {
            /// <summary>
            /// Each server operation logs one line before it answers, so this 500 ms pause delays
            /// every reply beyond the 200 ms timeout that TiempoCorto sets.
            /// </summary>
            public override void WriteLine(string value)
            {
                Thread.Sleep(500);
                base.WriteLine(value);
            }
        }

        /// <summary>
        /// Reads the private field com by reflection; if that field is renamed, GetField returns
        /// null and this throws. The timeout applies only to the channel held at that moment, so
        /// the test calls this again before each call it wants to time out.
        /// </summary>
        private static void TiempoCorto(KNmParpm cliente)
        {
            var canal = (IContextChannel)typeof(KNmParpm).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cliente);
            canal.OperationTimeout = TimeSpan.FromMilliseconds(200);
        }

        [Fact]
        public void Timeouts_ReopenTheChannelAndReplayTheLogin_SendingOnlyReadsAgain()
        {
            using (var servidor = new Servidor())
            using (var cliente = servidor.Cliente("ana"))
            {
                object loDataOut;
                string lsError;
                int errores;
                object owner = null;
                var salida = new ConsolaLenta();
                var consola = Console.Out;
                Console.SetOut(salida);
                try
                {
                    // A statement or an update that reached the server is not sent a second time.
                    TiempoCorto(cliente);
                    // The call times out on the client, but the server still finishes it; exactly
                    // one logged "EjecutarSQL insert 1" line shows the statement reached the
                    // server once and was not sent again.
                    Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "insert 1" }, out loDataOut, out lsError)).Message);
                    Assert.Single(salida.ToString().Split('\n'), l => l.StartsWith("EjecutarSQL insert 1"));
                    TiempoCorto(cliente);
                    // The server still appends "fila" to provider reconexion after the client has
                    // given up; that row is what AS_GetRecords reads back later.
                    Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => cliente.AS_ApplyUpdates("reconexion", "fila", 0, out errores, ref owner)).Message);
                }
                finally { Console.SetOut(consola); }
                // With the normal console restored, a plain statement succeeds, so the client can
                // call again after the timeouts.
                Assert.Equal(0, cliente.EjecutarSQL(new object[] { "select 1" }, out loDataOut, out lsError));

                int recs;
                object param = new object[] { "x" };
                // The restart drops the session that held the user, but the static row table keeps
                // "fila".
                servidor.Reiniciar();
                // A read after the restart is expected to succeed, return the row applied earlier,
                // and hand back Params as "" even though it went in as an array.
                Assert.Equal("fila", cliente.AS_GetRecords("reconexion", -1, out recs, 0, "", ref param, ref owner));
                Assert.Equal("", param);

                cliente.Generic(DBNull.Value, out loDataOut);
                // The first item of Generic's output is the session's user, so "ana" shows that
                // the replayed login used the original user.
                Assert.Equal("ana", ((object[])loDataOut)[0]);
            }
        }

        [Fact]
        public void CallsNeverRetried_RaiseCOMExceptionAfterARestart()
        {
            using (var servidor = new Servidor())
            using (var cliente = servidor.Cliente("ana"))
            using (var otro = servidor.Cliente("ana"))
            {
                // Each client makes its first call after the restart on its own channel, so
                // neither result depends on the other's failure.
                servidor.Reiniciar();
                object loDataOut;
                Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => cliente.Generic(DBNull.Value, out loDataOut)).Message);
                object param = null;
                object owner = null;
                Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => otro.AS_Execute("p", "x", ref param, ref owner)).Message);
            }
        }

        [Fact]
        public void ServerFault_ReachesTheCallerWithItsMessage()
        {
            using (var servidor = new Servidor())
            using (var cliente = new KNmParpm())
            {
                cliente.Set_Appserver("localhost", servidor.Puerto);
                // This client never logged in, so the server's Sesion throws a FaultException; the
                // client is expected to pass on exactly that message.
                Assert.Equal("No hay una sesión abierta", Assert.Throws<COMException>(() => cliente.AS_GetProviderNames()).Message);
            }
        }

        [Fact]
        public void ProgramLogin_AfterTheServerWentAway_ReturnsZeroWithTheError()
        {
            using (var servidor = new Servidor())
            using (var cliente = servidor.Cliente("ana"))
            {
                // Cerrar aborts the host without reopening it, so the login cannot reach any
                // server; the client is expected to report this through its return values, not an
                // exception.
                servidor.Cerrar();
                object loDataOut;
                string lsError;
                Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana" }, out loDataOut, out lsError));
                Assert.Equal(0, loDataOut);
                Assert.NotEmpty(lsError);
            }
        }

        [Fact]
        public void RefusedReplayedLogin_RaisesTheServersError()
        {
            using (var servidor = new Servidor())
            using (var cliente = servidor.Cliente(""))
            {
                servidor.Reiniciar();
                object loDataOut;
                string lsError;
                Assert.Equal("Falta el usuario", Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "select 1" }, out loDataOut, out lsError)).Message);
            }
        }

        [Fact]
        public void AS_DataRequest_WithDataNotAnArray_RaisesInvalidCast()
        {
            using (var servidor = new Servidor())
            using (var cliente = servidor.Cliente("ana"))
            {
                // A string as Data gives InvalidCastException rather than a COMException.
                Assert.Throws<InvalidCastException>(() => cliente.AS_DataRequest("p", "x"));
            }
        }
    }
}
