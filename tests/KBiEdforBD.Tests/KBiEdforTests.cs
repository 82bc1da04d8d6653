/*
 * Drives KBiEdfor the way a COM client would, against ServidorKactus hosted in the same process
 * over net.tcp. Each test instance picks a free loopback port, opens the server there and points
 * edfor at it, and Dispose disposes edfor and aborts the host. The out and ref fields receive the
 * calls' outputs, and owner and parametros carry their values from one call to the next within a
 * test. Reabrir restarts the host on the same port, so the server loses its sessions but keeps its
 * static provider dictionary. Grabador overrides the server's AS_GetRecords to capture what
 * KBiEdfor actually sends.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KBiEdforBD.ServiceReference;
using KBiEdforWCF;
using Xunit;

namespace KBiEdforBD.Tests
{
    // Cada prueba abre el servidor sustituto en un puerto libre y llama a KBiEdfor como un cliente.
    public class KBiEdforTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own port, host and
        /// KBiEdfor.
        /// </summary>
        readonly int puerto = PuertoLibre();
        readonly KBiEdfor edfor = new KBiEdfor();
        ServiceHost host;
        object datos;
        string error;
        int errores, registros;
        object owner = "", parametros = DBNull.Value;

        public KBiEdforTests()
        {
            host = ServidorKactus.Abrir(puerto);
            edfor.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            edfor.Dispose();
            // Abort tears the host down at once instead of waiting for open sessions to close.
            host.Abort();
        }

        static int PuertoLibre()
        {
            // Port 0 makes the OS pick a free port; the listener is stopped right away so
            // ServidorKactus can bind that port.
            TcpListener oyente = new TcpListener(IPAddress.Loopback, 0);
            oyente.Start();
            int libre = ((IPEndPoint)oyente.LocalEndpoint).Port;
            oyente.Stop();
            return libre;
        }

        void Ingresar()
        {
            // ServidorKactus accepts any user and password that are both non-empty.
            Assert.Equal(0, edfor.ProgramLogin(new object[] { "admin", "secreto" }, out datos, out error));
        }

        void Reabrir()
        {
            // The new host serves new session instances, so sesionIniciada starts false again,
            // while data stored by AS_ApplyUpdates survives because the dictionary is static.
            host.Abort();
            host = ServidorKactus.Abrir(puerto);
        }

        [Fact]
        public void IngresaConUsuarioYClave()
        {
            Ingresar();
            Assert.Equal(new object[] { "admin" }, datos);
            // An empty password gives 1, and ServidorKactus also ends the session it had opened.
            Assert.Equal(1, edfor.ProgramLogin(new object[] { "admin", "" }, out datos, out error));
            Assert.Equal("Usuario o clave no válidos", error);
            Reabrir();
            // After the restart, the first login over the dropped session is expected to return 1
            // even with valid credentials.
            Assert.Equal(1, edfor.ProgramLogin(new object[] { "admin", "secreto" }, out datos, out error));
        }

        [Fact]
        public void LeeDatosDelProveedor()
        {
            Ingresar();
            // An unknown provider is not in the dictionary, so the server returns null and 0
            // records.
            Assert.Null(edfor.AS_GetRecords("dspVacio", -1, out registros, 0, "", ref parametros, ref owner));
            Assert.Equal(0, registros);
            owner = "dueño";
            Assert.Equal("dueño", edfor.AS_GetParams("dspLee", ref owner));
            Assert.Equal("fila", edfor.AS_RowRequest("dspLee", "fila", 0, ref owner));
            Assert.Equal("dato", edfor.AS_DataRequest("dspLee", new object[] { "dato" }));
            // This adds dspLee to the shared dictionary; other tests may have added providers too,
            // so the comma-joined list is only checked with Contains.
            edfor.AS_ApplyUpdates("dspLee", "x", 0, out errores, ref owner);
            Assert.Contains("dspLee", ((string)edfor.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void EscribeDatosDelProveedor()
        {
            Ingresar();
            // The server's AS_ApplyUpdates returns null, and the test expects KBiEdfor to hand
            // that back as DBNull.Value.
            Assert.Equal(DBNull.Value, edfor.AS_ApplyUpdates("dspEscribe", new byte[] { 1, 2, 3 }, 0, out errores, ref owner));
            Assert.Equal(0, errores);
            Assert.Equal(new byte[] { 1, 2, 3 }, edfor.AS_GetRecords("dspEscribe", -1, out registros, 0, "", ref parametros, ref owner));
            Assert.Equal(1, registros);
            edfor.AS_Execute("dspEscribe", "UPDATE bi_emple", ref parametros, ref owner);
            // The server copies CommandText into OwnerData, and the ref argument carries it back
            // to owner.
            Assert.Equal("UPDATE bi_emple", owner);
        }

        [Fact]
        public void BuscaLaFechaDelServidor()
        {
            DateTime antes = DateTime.Now;
            // There is no login here because BuscarFechaServidor does not check the session on the
            // server.
            Assert.InRange(edfor.BuscarFechaServidor(), antes, DateTime.Now);
        }

        [Fact]
        public void Generic()
        {
            Ingresar();
            Assert.Equal(2, edfor.Generic(new object[] { "a", 1 }, out datos));
            Assert.Equal(new object[] { "a", 1 }, datos);
        }

        [Fact]
        public void BuscaElPathDelPrograma()
        {
            Ingresar();
            edfor.BuscarPathProgramaArreglo(new object[] { "KNmPrPro" }, "", "U", "admin", out datos);
            Assert.Equal(new object[] { "KNmPrPro" }, datos);
        }

        [Fact]
        public void ActualizaSalidasEnElServidor()
        {
            // Before login, the server's "Sesión no iniciada" fault reaches the caller as a
            // COMException.
            Assert.Throws<COMException>(() => edfor.ActualizarSalidas("KNmPrPro"));
            Ingresar();
            edfor.ActualizarSalidas("KNmPrPro");
        }

        [Fact]
        public void GeneraRMT()
        {
            Ingresar();
            Assert.Equal(3, edfor.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaLaEmpresaEnElServidor()
        {
            Assert.Throws<COMException>(() => edfor.AsignaEmpresa(new object[] { "01" }));
            Ingresar();
            edfor.AsignaEmpresa(new object[] { "01" });
        }

        [Fact]
        public void EjecutaSQL()
        {
            Ingresar();
            Assert.Equal(0, edfor.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "SELECT 1" }, datos);
            // An empty array takes the "Sin datos" path in Devolver and returns 1.
            Assert.Equal(1, edfor.EjecutarSQL(new object[0], out datos, out error));
            Assert.Equal("Sin datos", error);
        }

        [Fact]
        public void DiviPol()
        {
            Ingresar();
            Assert.Equal(0, edfor.DiviPol(new object[] { "05", "001" }, out datos, out error));
            Assert.Equal(new object[] { "05", "001" }, datos);
            Assert.Equal(1, edfor.DiviPol(new object[0], out datos, out error));
            Assert.Equal("Sin datos", error);
        }

        [Fact]
        public void ElErrorDelServidorLlegaComoCOMException()
        {
            // No login, so the server's fault text must appear inside the COMException message.
            COMException e = Assert.Throws<COMException>(() => edfor.AS_GetRecords("dsp", -1, out registros, 0, "", ref parametros, ref owner));
            Assert.Contains("Sesión no iniciada", e.Message);
        }

        // Bajo Mono la primera llamada tras perder la sesion lanza TimeoutException:
        // ingresa de nuevo, pero no reenvia una escritura que el servidor pudo haber hecho.
        [Fact]
        public void IngresaDeNuevoCuandoSePierdeLaSesion()
        {
            Ingresar();
            edfor.AS_ApplyUpdates("dspSesion", "guardado", 0, out errores, ref owner);
            Reabrir();
            // The read right after the first restart still returns the stored value.
            Assert.Equal("guardado", edfor.AS_GetRecords("dspSesion", -1, out registros, 0, "", ref parametros, ref owner));
            Reabrir();
            // After the second restart, the write fails with the inactivity message, and the next
            // read shows that "otro" was not stored.
            COMException e = Assert.Throws<COMException>(() => edfor.AS_ApplyUpdates("dspSesion", "otro", 0, out errores, ref owner));
            Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
            Assert.Equal("guardado", edfor.AS_GetRecords("dspSesion", -1, out registros, 0, "", ref parametros, ref owner));
            Reabrir();
            // The first EjecutarSQL after a restart fails, and the second one succeeds.
            Assert.Throws<COMException>(() => edfor.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(0, edfor.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Reabrir();
            e = Assert.Throws<COMException>(() => edfor.BuscarFechaServidor());
            Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
        }

        [Fact]
        public void DisposeCierraLaConexion()
        {
            edfor.Dispose();
            // After Dispose, any call is expected to fail as a COMException.
            Assert.Throws<COMException>(() => edfor.BuscarFechaServidor());
        }

        [Fact]
        public void CambiaDBNullPorTextoVacio()
        {
            Ingresar();
            Assert.Equal("", edfor.AS_DataRequest("dsp", DBNull.Value));
            // DBNull.Value sent as the input array reaches the server as one empty string, so
            // Generic counts 1.
            Assert.Equal(1, edfor.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
        }

        [Fact]
        public void AS_GetRecordsEnviaTextoVacioYParametrosEnArreglo()
        {
            int otro = PuertoLibre();
            // This uses a second port and host so that Grabador records the calls instead of
            // ServidorKactus.
            ServiceHost grabador = ServidorKactus.Abrir(otro, typeof(Grabador));
            edfor.Set_Appserver("localhost", otro.ToString());
            edfor.AS_GetRecords("dsp", -1, out registros, 0, null, ref parametros, ref owner);
            // A null CommandText arrives as "", and the DBNull.Value parameters arrive as an array
            // holding one "".
            Assert.Equal("", Grabador.Texto);
            Assert.Equal(new object[] { "" }, Grabador.Parametros);
            parametros = 5;
            edfor.AS_GetRecords("dsp", -1, out registros, 0, "SELECT 1", ref parametros, ref owner);
            Assert.Equal(new object[] { 5 }, Grabador.Parametros);
            // The scalar 5 is sent wrapped as {5}, and afterwards the caller's parametros is "",
            // not the array.
            Assert.Equal("", parametros);
            grabador.Abort();
        }
    }

    // Guarda lo que AS_GetRecords recibe; lo demas lo atiende el servidor sustituto.
    public class Grabador : ServidorKactus, IKBiEdforWCF
    {
        /// <summary>
        /// These are static because WCF creates the service instance itself, so the test can reach
        /// the captured values only through static fields.
        /// </summary>
        public static string Texto;
        public static object[] Parametros;

        /// <summary>
        /// new hides the base method, and listing IKBiEdforWCF again makes the class reimplement
        /// the interface, so WCF dispatches AS_GetRecords to this method rather than to
        /// ServidorKactus's.
        /// </summary>
        public new object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Texto = CommandText;
            Parametros = Params;
            RecsOut = 0;
            return null;
        }
    }
}
