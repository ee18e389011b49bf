// Stand-in for the Kactus application server, which can't be had here: it hosts the
// IKAcRestaWCF contract at net.tcp://localhost:PORT/KAcRestaWCF, one instance per session,
// and answers each call with what it received. Usage: KAcRestaServer PORT
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KAcRestaBD.ServiceReference;

namespace KAcRestaServer
{
    public static class Program
    {
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KAcRestaService));
            host.AddServiceEndpoint(typeof(IKAcRestaWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + port + "/KAcRestaWCF");
            host.Open();
            Console.WriteLine("KAcRestaServer listening on " + host.Description.Endpoints[0].Address);
            return host;
        }

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Thread.Sleep(Timeout.Infinite);
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KAcRestaService : IKAcRestaWCF
    {
        string user;
        readonly List<string> providers = new List<string>();

        static string Text(object value)
        {
            IEnumerable list = value as IEnumerable;
            if (value == null || value is string)
                return value == null ? "null" : "\"" + value + "\"";
            return list == null ? value.ToString() : "[" + string.Join(",", list.Cast<object>().Select(Text)) + "]";
        }

        // Logs the call, refuses it before login and answers the text of its arguments.
        string Call(string operation, params object[] arguments)
        {
            string received = Text(arguments);
            Console.WriteLine(operation + " (" + user + ") " + received);
            if (operation != "ProgramLogin" && string.IsNullOrEmpty(user))
                throw new FaultException("Sesión no iniciada, no se puede ejecutar " + operation);
            if (operation.StartsWith("AS_") && arguments.Length > 0 && !providers.Contains((string)arguments[0]))
                providers.Add((string)arguments[0]);
            return operation + " " + received;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Count;
            return Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Call("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Call("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", pDataIN);
            user = pDataIN == null || pDataIN.Length == 0 ? "" : pDataIN[0] + "";
            pDataOUT = new object[] { user };
            pStError = user == "" ? "Usuario vacío, ingrese un usuario" : "";
            return user == "" ? 1 : 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
