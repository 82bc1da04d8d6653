/*
 * Declares the COM-visible contract implemented by KBiEdfor: COM clients set the server address,
 * log in, and call the remote operations with object-typed arguments that the class converts to
 * arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace KBiEdforBD
{
    [ComVisible(true)]
    [Guid("FA2D67E0-841C-42C8-BD4F-2E8D3802AD0C")]
    public interface IKBiEdfor
    {
        /// <summary>
        /// Call this before any other member, because the implementing class builds its service
        /// channel here.
        /// </summary>
        void Set_Appserver(string servidor, string puerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        
        #region IKBiEdfor Members

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        int DiviPol(object pDataIn, out object pDataOut, out string pStError);

        #endregion

    }
}
