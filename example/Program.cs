using System;
using KNmParpmBD;

namespace Example
{
    /// <summary>
    /// Plays the COM client: creates KNmParpm, logs in, stores a row, reads the provider back and
    /// asks for the server's date. Arguments: host, port, user, provider, row.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var server = new KNmParpm();
            server.Set_Appserver(args[0], args[1]);
            object loDataOut;
            string lsError;
            int res = server.ProgramLogin(new object[] { args[2] }, out loDataOut, out lsError);
            Console.WriteLine("ProgramLogin: " + res + " " + lsError);
            if (res == 1) { server.Dispose(); return 1; }
            int errores;
            object owner = null;
            server.AS_ApplyUpdates(args[3], args[4], 0, out errores, ref owner);
            int recs;
            object param = DBNull.Value;
            object records = server.AS_GetRecords(args[3], -1, out recs, 0, null, ref param, ref owner);
            Console.WriteLine("AS_GetRecords (" + recs + "):\n" + records);
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            server.Dispose();
            return 0;
        }
    }
}
