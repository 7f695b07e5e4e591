/*
 * Declares the COM-callable operations that KNmParpm forwards to the remote service. Object inputs
 * must hold object[] arrays, and Generic also accepts DBNull.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KNmParpmBD.ServiceReference;

namespace KNmParpmBD
{
    /// <summary>
    /// The fixed Guid keeps the interface identity the same for COM clients that bind to it.
    /// </summary>
    [Guid("FFCD956B-BBBD-40C9-B3EA-CA8630BE9988"), ComVisible(true)]
    public interface IKNmParpm
    {
        /// <summary>
        /// Call this before any other method, because it creates the channel the others use.
        /// </summary>
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
