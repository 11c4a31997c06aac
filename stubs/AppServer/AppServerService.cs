// Stand-in for the app server's service: it answers each call from what it was sent, and
// refuses every call of a session that has not logged in. It holds no data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using AppServerBridge.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerWcf
    {
        private string user;
        private readonly List<string> providers = new List<string>();

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            pStError = "";
            if (pDataIN.Length < 1 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
                pStError = "The user is empty";
            else if (pDataIN.Length < 2 || string.IsNullOrEmpty(Convert.ToString(pDataIN[1])))
                pStError = "The password is empty";
            if (pStError != "")
                return 1;
            user = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { user };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            OwnerData = Packet(ProviderName, Delta, MaxErrors);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return Packet(ProviderName, Count, Options, CommandText, Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Packet(ProviderName, (object)Data);
        }

        public object AS_GetProviderNames()
        {
            LoggedIn();
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Packet(ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Packet(ProviderName, Row, RequestType);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            OwnerData = Packet(ProviderName, CommandText, Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            LoggedIn();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            LoggedIn();
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = pArrPrograma.Select(p => (object)Join(p, pStParams, pStTipUsua, pStCodUsua)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            LoggedIn();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            LoggedIn();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Echo(pDataIN, out pDataOUT, out pStError);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Echo(pDataIn, out pDataOut, out pStError);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Echo(pDataIn, out pDataOut, out pStError);
        }

        private int Echo(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pStError = "";
            return Generic(pDataIN, out pDataOUT);
        }

        private void LoggedIn()
        {
            if (user == null)
                throw new FaultException("The session has not logged in");
        }

        // Records the provider and joins the inputs of a data-provider call into one text packet.
        private string Packet(string providerName, params object[] inputs)
        {
            LoggedIn();
            if (!providers.Contains(providerName))
                providers.Add(providerName);
            return Join(new object[] { providerName }.Concat(inputs).ToArray());
        }

        private static string Join(params object[] parts)
        {
            return string.Join("|", parts.Select(p => p is object[] ? "[" + Join((object[])p) + "]" : Convert.ToString(p)));
        }
    }
}
