/*
 * Declares the COM-visible login, configuration and business operations of AppServerFacade.
 * Set_Appserver must run before the others, because the facade creates its service channel there.
 */
using System.Runtime.InteropServices;

namespace AppServerGateway
{
    [ComVisible(true)]
    [Guid("D86B510A-7F0B-4D30-A9AA-B8AE32B2FC12")]
    public interface IAppServerFacade
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
