// Stand-in for the application server, not the server itself: each call is worked out from the
// request, the session and one in-memory SQLite database that all sessions share.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Mono.Data.Sqlite;
using KNmPassoBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servicio : IKNmPassoWCF
    {
        static readonly SqliteConnection Db = Abrir();
        string usuario, empresa;

        static SqliteConnection Abrir()
        {
            var db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            return db;
        }

        /// <summary>
        /// Runs sql with values bound as @p1, @p2, … An SQLite error becomes a FaultException.
        /// </summary>
        static T Ejecutar<T>(string sql, object[] values, Func<SqliteCommand, T> work)
        {
            lock (Db)
            {
                try
                {
                    using (var cmd = new SqliteCommand(sql, Db))
                    {
                        for (int i = 0; values != null && i < values.Length; i++)
                            cmd.Parameters.AddWithValue("@p" + (i + 1), values[i]);
                        return work(cmd);
                    }
                }
                catch (SqliteException e)
                {
                    throw new FaultException(e.Message);
                }
            }
        }

        /// <summary>
        /// One string a row, its fields joined by '|'; at most max rows when max >= 0.
        /// </summary>
        static object[] Filas(string sql, object[] values, int max = -1)
        {
            return Ejecutar(sql, values, cmd =>
            {
                var rows = new List<object>();
                using (var reader = cmd.ExecuteReader())
                    while ((max < 0 || rows.Count < max) && reader.Read())
                    {
                        var fields = new object[reader.FieldCount];
                        reader.GetValues(fields);
                        rows.Add(string.Join("|", fields));
                    }
                return rows.ToArray();
            });
        }

        void Sesion()
        {
            if (usuario == null)
                throw new FaultException("Sesión no iniciada");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = pDataIN.Length > 1 ? Convert.ToString(pDataIN[0]) : "";
            if (user == "" || Convert.ToString(pDataIN[1]) == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            var values = new object[pDataIN.Length - 1];
            Array.Copy(pDataIN, 1, values, 0, values.Length);
            try
            {
                pDataOUT = Filas(Convert.ToString(pDataIN[0]), values);
                pStError = "";
                return 0;
            }
            catch (FaultException e)
            {
                pDataOUT = new object[0];
                pStError = e.Message;
                return 1;
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion();
            object[] rows = Filas(CommandText == "" ? "select * from " + ProviderName : CommandText, Params, Count);
            RecsOut = rows.Length;
            return string.Join("\n", rows);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            var errors = new List<string>();
            foreach (string line in Convert.ToString(Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = line.Split('|');
                var names = new string[fields.Length];
                for (int i = 0; i < fields.Length; i++)
                    names[i] = "@p" + (i + 1);
                try
                {
                    Ejecutar("insert into " + ProviderName + " values (" + string.Join(", ", names) + ")", fields, cmd => cmd.ExecuteNonQuery());
                }
                catch (FaultException e)
                {
                    errors.Add(e.Message);
                }
            }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : string.Join("\n", errors);
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            return string.Join(",", Filas("select name from sqlite_master where type = 'table'", null));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion();
            return string.Join("|", Filas("select name from pragma_table_info(@p1)", new object[] { ProviderName }));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion();
            return string.Join("\n", Filas("select * from " + ProviderName + " where rowid = @p1", new[] { Row }));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion();
            object[] values = Params == null || Params is DBNull ? null : new[] { Params };
            OwnerData = Ejecutar(CommandText, values, cmd => cmd.ExecuteNonQuery());
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return string.Join("|", Data);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            empresa = Convert.ToString(pDataIN[0]);
            Console.WriteLine("Empresa asignada: " + empresa);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            var result = new List<object> { empresa };
            result.AddRange(pDataIN);
            pDataOUT = result.ToArray();
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
                pDataOUT[i] = pArrPrograma[i] + ".exe " + pStParams;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            Console.WriteLine("RMT generado: " + string.Join(", ", pDataIN));
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            Console.WriteLine("Salidas actualizadas: " + pStCodProg + " (" + usuario + ")");
        }
    }
}
