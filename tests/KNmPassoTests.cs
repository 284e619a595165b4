using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmPassoBD;
using Xunit;

namespace KNmPassoBD.Tests
{
    /// <summary>
    /// Drives KNmPasso as a COM caller does, against the stand-in application server on a free port.
    /// </summary>
    public class KNmPassoTests : IDisposable
    {
        /// <summary>
        /// Found free at construction and reused when a test reopens the host after Abort, so
        /// KNmPasso still reaches the new host at the same address.
        /// </summary>
        readonly int port;
        ServiceHost host;
        readonly KNmPasso passo = new KNmPasso();
        /// <summary>
        /// Out and ref results of the last call, kept as fields so the helpers can leave them for
        /// the test to inspect.
        /// </summary>
        object dataOut, ownerData;
        string error;
        int count;

        public KNmPassoTests()
        {
            // Binding to port 0 lets the operating system pick an unused port; the listener is
            // stopped at once so the service host can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.Program.Open(port);
        }

        public void Dispose()
        {
            passo.Dispose();
            // Abort ends the host at once, including when a test has already aborted it.
            host.Abort();
        }

        /// <summary>
        /// Set_Appserver and ProgramLogin, then a table with two rows made with EjecutarSQL.
        /// </summary>
        void Conectar(string tabla = null)
        {
            passo.Set_Appserver("localhost", port.ToString());
            Assert.Equal(0, passo.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            if (tabla != null)
            {
                Assert.Equal(0, Sql("create table " + tabla + " (codigo, nombre)"));
                // Values after the SQL text bind to @p1, @p2 and so on in order, so this inserts
                // the rows (1, uno) and (2, dos).
                Assert.Equal(0, Sql("insert into " + tabla + " values (@p1, @p2), (@p3, @p4)", 1, "uno", 2, "dos"));
            }
        }

        int Sql(params object[] dataIn)
        {
            return passo.EjecutarSQL(dataIn, out dataOut, out error);
        }

        object GetRecords(string tabla, string commandText, object parametros, int max = -1)
        {
            object result = passo.AS_GetRecords(tabla, max, out count, 0, commandText, ref parametros, ref ownerData);
            // After AS_GetRecords, KNmPasso hands Params back as an empty string, whatever was
            // sent in it.
            Assert.Equal("", parametros);
            return result;
        }

        [Fact]
        public void SetAppserverAbreElCanalYAntesTodaLlamadaFalla()
        {
            // Before Set_Appserver there is no channel, so the call fails as a COMException.
            Assert.Throws<COMException>(() => passo.BuscarFechaServidor());
            Conectar();
            // The login's out array echoes the user name.
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        }

        [Fact]
        public void ProgramLoginDevuelveUnoConClaveVaciaYCeroSinServidor()
        {
            passo.Set_Appserver("localhost", port.ToString());
            Assert.Equal(1, passo.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Usuario o clave vacíos", error);
            // With the host gone, ProgramLogin still returns 0, but dataOut is 0 and error is
            // filled, so the return value alone does not show that the server was reached.
            host.Abort();
            Assert.Equal(0, passo.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void UnFalloDelServicioLlegaComoCOMExceptionConSuMensaje()
        {
            passo.Set_Appserver("localhost", port.ToString());
            var e = Assert.Throws<COMException>(() => passo.AS_GetProviderNames());
            // The fault's message arrives unchanged as the COMException message.
            Assert.Equal("Sesión no iniciada", e.Message);
        }

        [Fact]
        public void AS_GetRecordsEnviaUnValorComoArregloYDBNullComoVacio()
        {
            Conectar("gr");
            // A Count of 1 keeps only the first row, and count receives 1.
            Assert.Equal("1|uno", GetRecords("gr", null, DBNull.Value, 1));
            Assert.Equal(1, count);
            // A single value, not an array, is sent as a one-element array, so it binds to @p1.
            Assert.Equal("dos", GetRecords("gr", "select nombre from gr where codigo = @p1", 2));
            // DBNull goes out as one empty string, so @p1 is '' and the query yields [].
            Assert.Equal("[]", GetRecords("gr", "select '[' || @p1 || ']'", DBNull.Value));
            // An array is passed as is, so @p2 takes its second element, 1.
            Assert.Equal("uno", GetRecords("gr", "select nombre from gr where codigo = @p2", new object[] { 9, 1 }));
        }

        [Fact]
        public void AS_ApplyUpdatesDevuelveDBNullSinErroresYLosMensajesConErrores()
        {
            Conectar("au");
            int errores;
            // The delta holds one row per line with fields split by '|'; with no errors,
            // ErrorCount is 0 and the result is DBNull.
            Assert.Equal(DBNull.Value, passo.AS_ApplyUpdates("au", "3|tres\n4|cuatro", 0, out errores, ref ownerData));
            Assert.Equal(0, errores);
            // Two rows from Conectar plus the two just applied give 4.
            Assert.Equal("4", GetRecords("au", "select count(*) from au", DBNull.Value));
            // The missing table makes the delta line fail, and the SQLite message comes back as
            // the result with ErrorCount 1.
            Assert.Contains("no such table", (string)passo.AS_ApplyUpdates("nada", "5|x", 0, out errores, ref ownerData));
            Assert.Equal(1, errores);
        }

        [Fact]
        public void AS_GetProviderNamesYAS_GetParamsDescribenLasTablas()
        {
            Conectar("pn");
            Assert.Contains("pn", ((string)passo.AS_GetProviderNames()).Split(','));
            Assert.Equal("codigo|nombre", passo.AS_GetParams("pn", ref ownerData));
        }

        [Fact]
        public void AS_DataRequestAS_RowRequestYAS_ExecuteLleganAlProveedor()
        {
            Conectar("dr");
            Assert.Equal("a|b", passo.AS_DataRequest("dr", new object[] { "a", "b" }));
            // DBNull as Data yields an empty result.
            Assert.Equal("", passo.AS_DataRequest("dr", DBNull.Value));
            // A plain string is not accepted as Data, and the call throws.
            Assert.Throws<COMException>(() => passo.AS_DataRequest("dr", "a"));
            // Row 2 is looked up by its rowid, which here is the second inserted row.
            Assert.Equal("2|dos", passo.AS_RowRequest("dr", 2, 0, ref ownerData));
            object parametros = "nuevo";
            passo.AS_Execute("dr", "update dr set nombre = @p1", ref parametros, ref ownerData);
            // ownerData receives the number of rows the update changed: both rows, 2.
            Assert.Equal(2, ownerData);
        }

        [Fact]
        public void GenericEnviaDBNullComoVacioYAsignaEmpresaLaGuarda()
        {
            Conectar();
            passo.AsignaEmpresa(new object[] { "K01" });
            // DBNull is sent as a one-element array holding an empty string, so Generic returns 1
            // and echoes that value after the empresa set by AsignaEmpresa.
            Assert.Equal(1, passo.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "K01", "" }, (object[])dataOut);
            Assert.Equal(2, passo.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "K01", "a", "b" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidorDevuelveLaFechaDelServidor()
        {
            Conectar();
            Assert.InRange(passo.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasYGenerarRMTLleganAlServidor()
        {
            Conectar();
            var salida = new StringWriter();
            TextWriter anterior = Console.Out;
            Console.SetOut(salida);
            try
            {
                passo.ActualizarSalidas("PRG01");
                Assert.Equal(3, passo.GenerarRMT(new object[] { "r1", "r2", "r3" }));
            }
            finally
            {
                Console.SetOut(anterior);
            }
            // The server prints the program code with the logged-in user, which shows the session
            // kept the login made in Conectar.
            Assert.Contains("PRG01 (ana)", salida.ToString());
            Assert.Contains("r1, r2, r3", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArregloDevuelveUnaRutaPorPrograma()
        {
            Conectar();
            passo.BuscarPathProgramaArreglo(new object[] { "nomina", "kardex" }, "-p", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "nomina.exe -p", "kardex.exe -p" }, (object[])dataOut);
        }

        [Fact]
        public void EjecutarSQLDevuelveLasFilasOUnoConElErrorDeSQLite()
        {
            Conectar("es");
            Assert.Equal(0, Sql("select nombre from es where codigo > @p1 order by codigo", 0));
            // Each row with one field comes back as one string.
            Assert.Equal(new object[] { "uno", "dos" }, (object[])dataOut);
            // A SQL error gives 1, with SQLite's message in error, instead of an exception.
            Assert.Equal(1, Sql("selec 1"));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void TrasReiniciarElServidorSeReconectaYRepiteElLogin()
        {
            Conectar("rc");
            host.Abort();
            host = AppServer.Program.Open(port);
            object parametros = DBNull.Value;
            // The first call after the restart fails on the broken channel, and the delete does
            // not run.
            Assert.Throws<COMException>(() => passo.AS_Execute("rc", "delete from rc", ref parametros, ref ownerData));
            // The next call succeeds with both rows still there, so KNmPasso has reopened the
            // channel and repeated the login; the table survives because the database is static in
            // the process.
            Assert.Equal("1|uno\n2|dos", GetRecords("rc", "", DBNull.Value));
            host.Abort();
            host = AppServer.Program.Open(port);
            // A second restart is recovered from as well, this time through EjecutarSQL.
            Assert.Equal(0, Sql("select count(*) from rc"));
            Assert.Equal(new object[] { "2" }, (object[])dataOut);

            // A failed login replaces the saved credentials, so after the next restart the
            // repeated login sends the empty password and its error becomes the COMException of
            // the call.
            Assert.Equal(1, passo.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            host.Abort();
            host = AppServer.Program.Open(port);
            var e = Assert.Throws<COMException>(() => GetRecords("rc", "", DBNull.Value));
            Assert.Equal("Usuario o clave vacíos", e.Message);
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            Conectar();
            passo.Dispose();
            // After Dispose, calls fail just as they do before Set_Appserver.
            Assert.Throws<COMException>(() => passo.BuscarFechaServidor());
        }
    }
}
