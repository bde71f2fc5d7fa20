// Plain stand-in for the application server, a host program that can't be had here. It serves
// ServiceReference.IKGnReUscWCF on loopback and computes every answer from what it is sent:
// providers are named lists of rows kept in memory and shared by all sessions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KactusDiscovery;
using KGnReUscBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKGnReUscWCF
    {
        private static string user;
        private static string password;
        private static Dictionary<string, List<object[]>> providers = new Dictionary<string, List<object[]>>();
        private static Dictionary<string, object> providerParams = new Dictionary<string, object>();
        private bool loggedIn;

        /// <summary>Usage: AppServer.exe PORT USER PASSWORD; runs until stopped.</summary>
        public static void Main(string[] args)
        {
            Open(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("AppServer escuchando en net.tcp://127.0.0.1:" + args[0] + "/KGnReUscWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Opens the host on loopback; the caller may close it and open it again.</summary>
        public static ServiceHost Open(int port, string user, string password)
        {
            AppServer.user = user;
            AppServer.password = password;
            ServiceHost host = new ServiceHost(typeof(AppServer));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKGnReUscWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + port + "/KGnReUscWCF");
            KnownTypesSerializerBehavior.Apply(endpoint.Contract);
            host.Open();
            return host;
        }

        private void Call(string operation, object firstArgument)
        {
            object[] list = firstArgument as object[];
            Console.WriteLine(operation + " " + (list != null ? "[" + string.Join(", ", list) + "]" : firstArgument));
            if (!loggedIn && operation != "ProgramLogin" && operation != "BuscarFechaServidor")
            {
                throw new FaultException("Sesión no iniciada");
            }
        }

        private static List<object[]> Rows(string providerName)
        {
            List<object[]> rows;
            if (!providers.TryGetValue(providerName, out rows))
            {
                rows = new List<object[]>();
                providers[providerName] = rows;
            }
            return rows;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", pDataIN[0]);
            loggedIn = Equals(pDataIN[0], user) && Equals(pDataIN[1], password);
            pDataOUT = loggedIn ? new object[] { user } : new object[0];
            pStError = loggedIn ? "" : "Usuario o contraseña incorrectos";
            return loggedIn ? 0 : 1;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor", null);
            return DateTime.Now;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName);
            lock (providers)
            {
                Rows(ProviderName).AddRange(((object[])Delta).Cast<object[]>());
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName);
            object[] rows;
            lock (providers)
            {
                rows = Rows(ProviderName).Take(Count == -1 ? int.MaxValue : Count).ToArray<object>();
            }
            RecsOut = rows.Length;
            return rows;
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames", null);
            lock (providers)
            {
                return string.Join(",", providers.Keys);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName);
            lock (providers)
            {
                providerParams[ProviderName] = Params;
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName);
            lock (providers)
            {
                object result;
                providerParams.TryGetValue(ProviderName, out result);
                return result;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName);
            lock (providers)
            {
                return Rows(ProviderName).FirstOrDefault(r => r.Length > 0 && Equals(r[0], Row));
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName);
            return Data;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
        }
    }
}
