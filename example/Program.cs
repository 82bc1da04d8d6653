// Ejemplo: lo que hace un cliente Delphi con KBiEdfor por COM.
// Argumentos: servidor puerto usuario clave sql
using System;
using System.Text;
using KBiEdforBD;

namespace Ejemplo
{
    static class Program
    {
        static int Main(string[] args)
        {
            KBiEdfor edfor = new KBiEdfor();
            // The server and port come from the first two arguments.
            edfor.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            // 0 means the login succeeded; on 1, the error text is printed after the code.
            int resultado = edfor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + resultado + (resultado == 1 ? " " + error : ""));
            if (resultado == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + edfor.BuscarFechaServidor());

                int errores, registros;
                object owner = "", parametros = DBNull.Value;
                edfor.AS_ApplyUpdates("dspEjemplo", Encoding.UTF8.GetBytes("Texto de ejemplo"), 0, out errores, ref owner);
                object registro = edfor.AS_GetRecords("dspEjemplo", -1, out registros, 0, null, ref parametros, ref owner);
                Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString((byte[])registro));

                resultado = edfor.EjecutarSQL(new object[] { args[4] }, out datos, out error);
                Console.WriteLine("EjecutarSQL: " + resultado + " " + ((object[])datos)[0]);
            }
            edfor.Dispose();
            // The exit code is the login result when login fails, otherwise the EjecutarSQL
            // result.
            return resultado;
        }
    }
}
