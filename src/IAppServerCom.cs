/*
 * Declares the operations KBpCapah exposes to COM besides the IAppServer data-provider calls:
 * choosing the server, logging in, and the other service requests. Inputs and outputs are typed
 * object so COM variants can pass through, and KBpCapah casts most of them to object arrays for
 * the WCF channel.
 */
using System;
using System.Runtime.InteropServices;

namespace AppServerBridge
{
    [ComVisible(true)]
    [Guid("16260CAB-7FEC-4D10-BE43-E2EF735C7B8E")]
    public interface IAppServerCom
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
            out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
