using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Xunit;

// The stand-in server's rows are shared by all sessions, and one test reads the server's console.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KNmParpmBD.Tests
{
    /// <summary>
    /// The stand-in application server, opened in the test process on a free port.
    /// </summary>
    public sealed class Servidor : IDisposable
    {
        public readonly string Puerto;
        private ServiceHost host;

        public Servidor()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Puerto = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            host = RemoteDataServer.Program.Iniciar(Puerto);
        }

        /// <summary>
        /// A KNmParpm connected to this server and logged in as the given user.
        /// </summary>
        public KNmParpm Cliente(string usuario)
        {
            var cliente = new KNmParpm();
            cliente.Set_Appserver("localhost", Puerto);
            object loDataOut;
            string lsError;
            cliente.ProgramLogin(new object[] { usuario }, out loDataOut, out lsError);
            return cliente;
        }

        public void Cerrar()
        {
            host.Abort();
        }

        public void Reiniciar()
        {
            host.Abort();
            host = RemoteDataServer.Program.Iniciar(Puerto);
        }

        public void Dispose()
        {
            host.Abort();
        }
    }
}
