/*
 * Runs each operation once through KNmParpm against one Servidor shared by the whole class. xUnit
 * builds a new instance for every test, so each test gets a fresh client logged in as "ana", which
 * Dispose closes afterwards. The server's rows live in a static table shared by all tests, so each
 * test writes to a provider name of its own. Several tests check how the client converts values: a
 * null result becomes DBNull, DBNull input becomes one empty item, and Params comes back as "".
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmParpmBD.Tests
{
    /// <summary>
    /// One test per operation, through KNmParpm as the COM client uses it.
    /// </summary>
    public class OperationTests : IClassFixture<Servidor>, IDisposable
    {
        private readonly Servidor servidor;
        private readonly KNmParpm cliente;

        public OperationTests(Servidor servidor)
        {
            this.servidor = servidor;
            cliente = servidor.Cliente("ana");
        }

        public void Dispose()
        {
            cliente.Dispose();
        }

        /// <summary>
        /// Each row goes to the server through AS_ApplyUpdates, which appends it to the provider's
        /// list, so ("p", "uno", "dos") leaves the list as [uno, dos].
        /// </summary>
        private void AgregarFilas(string proveedor, params string[] filas)
        {
            int errores;
            object owner = null;
            foreach (var fila in filas)
            {
                cliente.AS_ApplyUpdates(proveedor, fila, 0, out errores, ref owner);
            }
        }

        [Fact]
        public void SetAppserver_ThenProgramLogin_ReturnsTheServersResult()
        {
            object loDataOut;
            string lsError;
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana" }, out loDataOut, out lsError));
            Assert.Equal(new object[] { "ana" }, loDataOut);
            Assert.Equal("", lsError);
        }

        [Fact]
        public void AS_ApplyUpdates_NullResultArrivesAsDBNull()
        {
            int errores;
            object owner = null;
            // The server returns null here; the client is expected to turn it into DBNull.Value.
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("altas", "fila", 0, out errores, ref owner));
            Assert.Equal(0, errores);
        }

        [Fact]
        public void AS_GetRecords_ReturnsTheAppliedRows_AndClearsParams()
        {
            AgregarFilas("clientes", "uno", "dos");
            int recs;
            object param = DBNull.Value;
            object owner = null;
            // With CommandText null, Count -1 and the rows [uno, dos], the server returns every
            // row only if the null arrives as "", because it keeps all rows only for "" and
            // String.Contains throws on null. The server sets Params to an array, yet the test
            // expects "".
            Assert.Equal("uno\ndos", cliente.AS_GetRecords("clientes", -1, out recs, 0, null, ref param, ref owner));
            Assert.Equal(2, recs);
            Assert.Equal("", param);
            param = new object[] { "x" };
            // Of uno and dos, only "dos" contains "do", so one row comes back.
            Assert.Equal("dos", cliente.AS_GetRecords("clientes", -1, out recs, 0, "do", ref param, ref owner));
            Assert.Equal("", param);
        }

        [Fact]
        public void AS_DataRequest_SendsTheArray_AndDBNullAsOneEmptyItem()
        {
            Assert.Equal("a,b", cliente.AS_DataRequest("p", new object[] { "a", "b" }));
            // The server joins the items with commas, so a single empty item gives "".
            Assert.Equal("", cliente.AS_DataRequest("p", DBNull.Value));
        }

        [Fact]
        public void AS_GetProviderNames_ListsAProviderWithRows()
        {
            AgregarFilas("proveedores", "uno");
            // Other tests' providers may be listed too, since the table is shared, so this only
            // checks membership.
            Assert.Contains("proveedores", ((string)cliente.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_GetParams_ReturnsTheProvidersRowCount()
        {
            AgregarFilas("parametros", "uno", "dos", "tres");
            object owner = null;
            Assert.Equal(3, cliente.AS_GetParams("parametros", ref owner));
        }

        [Fact]
        public void AS_RowRequest_ReturnsTheRequestedRow()
        {
            AgregarFilas("filas", "uno", "dos");
            object owner = null;
            // Row is a zero-based index, so 1 picks the second row, "dos".
            Assert.Equal("dos", cliente.AS_RowRequest("filas", 1, 0, ref owner));
        }

        [Fact]
        public void AS_Execute_WritesOwnerDataBack()
        {
            AgregarFilas("ejecutar", "uno");
            object param = null;
            object owner = null;
            cliente.AS_Execute("ejecutar", "dos", ref param, ref owner);
            // AS_Execute appends "dos" after "uno" and sets OwnerData to the new row count, 2,
            // which the client must write back through the ref argument.
            Assert.Equal(2, owner);
        }

        [Fact]
        public void Generic_SendsDBNullAsOneEmptyItem()
        {
            object loDataOut;
            // DBNull becomes [""], so the server returns length 1 and outputs the user, the
            // company and "". The company is null because this client's session never called
            // AsignaEmpresa.
            Assert.Equal(1, cliente.Generic(DBNull.Value, out loDataOut));
            Assert.Equal(new object[] { "ana", null, "" }, loDataOut);
        }

        [Fact]
        public void AsignaEmpresa_IsSeenByGeneric()
        {
            cliente.AsignaEmpresa(new object[] { "emp01" });
            object loDataOut;
            Assert.Equal(2, cliente.Generic(new object[] { "x", "y" }, out loDataOut));
            // The server returns the input length, 2, and outputs the user and company followed by
            // the inputs.
            Assert.Equal(new object[] { "ana", "emp01", "x", "y" }, loDataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersDate()
        {
            // The server and the test share one clock, so a one-minute window is enough.
            Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_ReachesTheServer()
        {
            var salida = new StringWriter();
            var consola = Console.Out;
            Console.SetOut(salida);
            try { cliente.ActualizarSalidas("PRG01"); }
            finally { Console.SetOut(consola); }
            // The server logs the operation name, then the session user and the program code, so
            // this line shows the call arrived with user "ana".
            Assert.Contains("ActualizarSalidas ana PRG01", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsEachProgramsPath()
        {
            object loDataOut;
            cliente.BuscarPathProgramaArreglo(new object[] { "A", "B" }, "", "U", "ana", out loDataOut);
            // The server maps each item X to "programas/X.exe" and does not use the other
            // arguments.
            Assert.Equal(new object[] { "programas/A.exe", "programas/B.exe" }, loDataOut);
        }

        [Fact]
        public void GenerarRMT_ReturnsTheServersResult()
        {
            Assert.Equal(3, cliente.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheServersResult()
        {
            object loDataOut;
            string lsError;
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "select 1", "p" }, out loDataOut, out lsError));
            // The server echoes the statement and the count of the items after it: 2 - 1 = 1.
            Assert.Equal(new object[] { "select 1", 1 }, loDataOut);
            Assert.Equal("", lsError);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            // The class Dispose runs after this test as well, so KNmParpm.Dispose must tolerate
            // being called twice.
            cliente.Dispose();
            Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
        }
    }
}
