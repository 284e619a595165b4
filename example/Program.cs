/*
 * Logs in through KNmPasso to the server at host args[0] and port args[1], fills a table with
 * EjecutarSQL, reads it back with AS_GetRecords and prints each result.
 */
using System;
using KNmPassoBD;

namespace Example
{
    /// <summary>
    /// Example host port: uses KNmPasso as a COM caller does.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var passo = new KNmPasso();
            passo.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            int login = passo.ProgramLogin(new object[] { "demo", "clave" }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + error);
            Console.WriteLine("BuscarFechaServidor: " + passo.BuscarFechaServidor());

            Console.WriteLine("EjecutarSQL: " + passo.EjecutarSQL(new object[] { "create table if not exists ciudad (codigo, nombre)" }, out dataOut, out error) + " " + error);
            Console.WriteLine("EjecutarSQL: " + passo.EjecutarSQL(new object[] { "insert into ciudad values (@p1, @p2), (@p3, @p4)", 1, "Bogotá", 2, "Lima" }, out dataOut, out error) + " " + error);

            int recsOut;
            object parametros = DBNull.Value, ownerData = null;
            // A Count of -1 sets no row limit, and an empty CommandText reads the whole ciudad
            // table; DBNull.Value as Params goes out as a single empty-string value.
            object rows = passo.AS_GetRecords("ciudad", -1, out recsOut, 0, "", ref parametros, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " filas");
            Console.WriteLine(rows);

            // After Dispose the channel is closed, and any further call throws.
            passo.Dispose();
        }
    }
}
