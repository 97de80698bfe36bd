// Stand-in for the application server that AppServerFacade talks to (the real one is a whole data
// server and isn't rebuilt here). It hosts ServiceReference.IAppServerWcf over net.tcp and computes
// each answer from the call's input: providers' rows and params in memory, the user and company
// per WCF session.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using AppServerGateway.ServiceReference;
using KactusDiscovery;

namespace AppServer
{
    /// <summary>
    /// One instance per WCF session; the providers are shared by every session. Mono's dispatcher
    /// sends a FaultException's message only when exception details are included in faults.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class StandInServer : IAppServerWcf
    {
        static readonly Dictionary<string, List<object>> rows = new Dictionary<string, List<object>>();
        static readonly Dictionary<string, object> providerParams = new Dictionary<string, object>();
        string user;
        string company;

        /// <summary>
        /// Opens the stand-in, or the subclass serviceType, at net.tcp://host:port/ and returns its
        /// host.
        /// </summary>
        public static ServiceHost Open(string host, int port, Type serviceType = null)
        {
            ServiceHost serviceHost = new ServiceHost(serviceType ?? typeof(StandInServer));
            KnownTypesOperationBehavior.Apply(serviceHost.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.None), "net.tcp://" + host + ":" + port + "/"));
            serviceHost.Open();
            return serviceHost;
        }

        static void Main(string[] args)
        {
            string host = args.Length > 0 ? args[0] : "127.0.0.1";
            int port = args.Length > 1 ? int.Parse(args[1]) : 8523;
            ServiceHost serviceHost = Open(host, port);
            Console.WriteLine("Stand-in application server at net.tcp://{0}:{1}/; enter a line to stop.", host, port);
            Console.ReadLine();
            serviceHost.Close();
        }

        static void Log(string operation, params object[] arguments)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", arguments.Select(Show)) + ")");
        }

        static string Show(object value)
        {
            object[] array = value as object[];
            return array != null ? "{" + string.Join(", ", array.Select(Show)) + "}" : Convert.ToString(value);
        }

        /// <summary>
        /// The first input value as text, or "" when there is none.
        /// </summary>
        static string First(object[] pDataIN)
        {
            return pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta);
            lock (rows)
            {
                if (!rows.ContainsKey(ProviderName))
                    rows[ProviderName] = new List<object>();
                object[] delta = Delta as object[];
                rows[ProviderName].AddRange(delta ?? new[] { Delta });
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName, Count, CommandText, Params);
            lock (rows)
            {
                if (!rows.ContainsKey(ProviderName))
                    throw new FaultException("Unknown provider " + ProviderName);
                object[] records = rows[ProviderName].Take(Count == -1 ? int.MaxValue : Count).ToArray();
                RecsOut = records.Length;
                return records;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            lock (rows)
                return rows.Keys.Cast<object>().ToArray();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName);
            lock (rows)
                return providerParams.ContainsKey(ProviderName) ? providerParams[ProviderName] : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText, Params);
            lock (rows)
                providerParams[ProviderName] = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", (object)pDataIN);
            string login = First(pDataIN);
            if (login == "")
            {
                pDataOUT = new object[0];
                pStError = "A user is required";
                return 1;
            }
            user = login;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("A program code is required");
            Console.WriteLine("Salidas updated for " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", (object)pDataIN);
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", (object)pDataIN);
            string statement = First(pDataIN);
            if (statement == "")
            {
                pDataOUT = new object[0];
                pStError = "A statement is required";
                return 1;
            }
            pDataOUT = new object[] { statement, user, company };
            pStError = "";
            return 0;
        }
    }
}
