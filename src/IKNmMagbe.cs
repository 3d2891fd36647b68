/*
 * Declares the COM-visible contract, with a fixed interface GUID, for the operations that KNmMagbe
 * exposes to COM clients beyond the Midas ones. Data arguments are typed as object so a COM caller
 * can pass any variant, and KNmMagbe casts them to object[] before forwarding each call to its WCF
 * channel. Set_Appserver has to be called first, since it creates that channel.
 */
namespace KNmMagbeBD
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true), Guid("2A3F7507-84BE-40E1-9E45-DB0A43591387")]
    public interface IKNmMagbe
    {
        void Set_Appserver(string servidor, string puerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procedimiento(object pDataIn, out object pDataOut, out string pStError);
        int Timer(object pDataIn, out object pDataOut, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
    }
}
