/*
 * Declares the COM-visible contract, under a fixed GUID, for the operations KNmPasso exposes to
 * COM clients beyond IAppServer. KNmPasso forwards each member over a WCF channel, and
 * Set_Appserver must build that channel before any other member can succeed.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPassoBD
{
    [Guid("795ECA82-77C7-4BC3-B8BB-EE74ED0564D3"), ComVisible(true)]
    public interface IKNmPasso
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, string pStTipUsua, String pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
