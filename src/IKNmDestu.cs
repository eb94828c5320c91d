/*
 * Declares the COM-visible contract, under a fixed interface GUID, through which COM clients set
 * the server address, log in and call the other server operations; parameters typed object let
 * arrays arrive as COM variants.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmDestuBD
{
    [ComVisible(true)]
    [Guid("7BD7B095-9F67-4F59-B080-533267C4BEB5")]
    public interface IKNmDestu
    {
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
