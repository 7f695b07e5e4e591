// Plain stand-in for the remote application server behind IRemoteDataService (another program, over
// a database, that can't be had here). It keeps the providers' rows in memory, shared by all
// sessions, and the user and company per session, and answers from what it received.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmParpmBD.ServiceReference;

namespace RemoteDataServer
{
    // Mono sends a FaultException's own message only with this setting.
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class Servicio : IRemoteDataService
    {
        private static readonly Dictionary<string, List<string>> tabla = new Dictionary<string, List<string>>();
        private string usuario;
        private string empresa;

        private void Sesion(string operacion, object detalle = null)
        {
            Console.WriteLine(operacion + " " + detalle);
            if (usuario == null)
            {
                throw new FaultException("No hay una sesión abierta");
            }
        }

        private List<string> Filas(string operacion, string ProviderName, object detalle = null)
        {
            Sesion(operacion, ProviderName + " " + detalle);
            lock (tabla)
            {
                if (!tabla.ContainsKey(ProviderName)) { tabla[ProviderName] = new List<string>(); }
                return tabla[ProviderName];
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            var filas = Filas("AS_ApplyUpdates", ProviderName, Delta);
            lock (tabla) { filas.Add((string)Delta); }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var filas = Filas("AS_GetRecords", ProviderName, CommandText);
            string[] res;
            lock (tabla) { res = filas.Where(f => CommandText == "" || f.Contains(CommandText)).ToArray(); }
            if (Count >= 0) { res = res.Take(Count).ToArray(); }
            RecsOut = res.Length;
            Params = new object[] { RecsOut };
            return string.Join("\n", res);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion("AS_DataRequest", ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Sesion("AS_GetProviderNames");
            lock (tabla) { return string.Join(",", tabla.Where(p => p.Value.Count > 0).Select(p => p.Key)); }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            var filas = Filas("AS_GetParams", ProviderName);
            lock (tabla) { return filas.Count; }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            var filas = Filas("AS_RowRequest", ProviderName, Row);
            lock (tabla) { return filas[Convert.ToInt32(Row)]; }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            var filas = Filas("AS_Execute", ProviderName, CommandText);
            lock (tabla)
            {
                filas.Add(CommandText);
                OwnerData = filas.Count;
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usu = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            Console.WriteLine("ProgramLogin " + usu);
            pDataOUT = new object[] { usu };
            if (string.IsNullOrEmpty(usu))
            {
                pStError = "Falta el usuario";
                return 1;
            }
            usuario = usu;
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion("Generic", string.Join(",", pDataIN));
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion("ActualizarSalidas", usuario + " " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion("BuscarPathProgramaArreglo", string.Join(",", pArrPrograma));
            pDataOUT = pArrPrograma.Select(p => (object)("programas/" + p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion("GenerarRMT", string.Join(",", pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion("AsignaEmpresa", pDataIN[0]);
            empresa = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string sql = (string)pDataIN[0];
            Sesion("EjecutarSQL", sql);
            if (string.IsNullOrEmpty(sql))
            {
                pDataOUT = new object[0];
                pStError = "Falta la sentencia";
                return 1;
            }
            pDataOUT = new object[] { sql, pDataIN.Length - 1 };
            pStError = "";
            return 0;
        }
    }

    public static class Program
    {
        /// <summary>
        /// Opens the service on net.tcp://localhost:{port}/IRemoteDataService, the address that
        /// ServiceWrapper builds.
        /// </summary>
        public static ServiceHost Iniciar(string port)
        {
            var host = new ServiceHost(typeof(Servicio), new Uri("net.tcp://localhost:" + port + "/"));
            host.AddServiceEndpoint(typeof(IRemoteDataService), new NetTcpBinding(SecurityMode.None), "IRemoteDataService");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Iniciar(args[0]);
            Console.WriteLine("Escuchando en net.tcp://localhost:" + args[0] + "/IRemoteDataService");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
