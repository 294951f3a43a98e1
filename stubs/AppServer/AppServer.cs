// Stand-in for the application server: serves the IKNmCcxcbWCF contract over netTcp, one instance
// per session, and answers each call from what it received. It has no database and no licences:
// every program login is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmCcxcbBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKNmCcxcbWCF
    {
        public const string DefaultAddress = "net.tcp://localhost:8523/KNmCcxcbWCF";

        readonly List<string> providers = new List<string>();

        static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : DefaultAddress;
            Open(address);
            Console.WriteLine("Stand-in application server listening at " + address + "; end it with Ctrl+C.");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(string address)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IKNmCcxcbWCF), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            return host;
        }

        /// <summary>Writes a value as the caller can read it back: "text", null, {a, b}.</summary>
        static string Show(object value)
        {
            return value == null ? "null"
                : value is string ? "\"" + value + "\""
                : value is object[] ? "{" + string.Join(", ", ((object[])value).Select(Show)) + "}"
                : value.ToString();
        }

        static string Echo(params object[] values)
        {
            return string.Join(" ", values.Select(Show));
        }

        void Provider(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new FaultException("Unknown provider: '" + name + "'");
            if (!providers.Contains(name))
                providers.Add(name);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Provider(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Provider(ProviderName);
            RecsOut = Params.Length;
            return Echo(ProviderName, Count, Options, CommandText, Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Provider(ProviderName);
            return Echo(ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Provider(ProviderName);
            return Echo(ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Provider(ProviderName);
            return Echo(ProviderName, Row, RequestType);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Provider(ProviderName);
            OwnerData = Echo(ProviderName, CommandText, Params);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = pDataIN;
            pStError = "No licence is available for program " + Show(pDataIN[0]);
            return 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Console.WriteLine("ActualizarSalidas " + Show(pStCodProg));
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Console.WriteLine("AsignaEmpresa " + Show(pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
