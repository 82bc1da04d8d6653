// Plain stand-in for the Kactus application server, which can't be had here: it serves the
// contract IKBiEdforWCF over net.tcp with sessions, and answers only from what it was sent.
// Values in object slots stay scalars or byte[]: Mono's WCF can't carry arrays there.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KBiEdforBD.ServiceReference;

namespace KBiEdforWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKactus : IKBiEdforWCF
    {
        // Datos de cada proveedor, compartidos por todas las sesiones.
        static readonly Dictionary<string, object> datos = new Dictionary<string, object>();
        bool sesionIniciada;

        public static ServiceHost Abrir(int puerto, Type servicio = null)
        {
            ServiceHost host = new ServiceHost(servicio ?? typeof(ServidorKactus));
            host.AddServiceEndpoint(typeof(IKBiEdforWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + puerto + "/IKBiEdforWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Abrir(args.Length > 0 ? int.Parse(args[0]) : 8523);
            Console.WriteLine(host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        void VerificarSesion()
        {
            if (!sesionIniciada)
                throw new FaultException("Sesión no iniciada");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            sesionIniciada = pDataIN != null && pDataIN.Length >= 2
                && !string.IsNullOrEmpty(Convert.ToString(pDataIN[0])) && !string.IsNullOrEmpty(Convert.ToString(pDataIN[1]));
            pDataOUT = sesionIniciada ? new object[] { pDataIN[0] } : new object[0];
            pStError = sesionIniciada ? "" : "Usuario o clave no válidos";
            return sesionIniciada ? 0 : 1;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            VerificarSesion();
            lock (datos)
                datos[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            VerificarSesion();
            object dato;
            lock (datos)
                datos.TryGetValue(ProviderName, out dato);
            RecsOut = dato == null ? 0 : 1;
            return dato;
        }

        public object AS_GetProviderNames()
        {
            VerificarSesion();
            lock (datos)
                return string.Join(",", datos.Keys);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            VerificarSesion();
            OwnerData = CommandText;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            VerificarSesion();
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            VerificarSesion();
            return Row;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            VerificarSesion();
            return Data[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            VerificarSesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            VerificarSesion();
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            VerificarSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            VerificarSesion();
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            VerificarSesion();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Devolver(pDataIN, out pDataOUT, out pStError);
        }

        public int DiviPol(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Devolver(pDataIn, out pDataOut, out pStError);
        }

        // EjecutarSQL y DiviPol: devuelven lo recibido, o 1 y "Sin datos" cuando no reciben nada.
        int Devolver(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            VerificarSesion();
            bool vacio = pDataIN == null || pDataIN.Length == 0;
            pDataOUT = vacio ? new object[0] : pDataIN;
            pStError = vacio ? "Sin datos" : "";
            return vacio ? 1 : 0;
        }
    }
}
