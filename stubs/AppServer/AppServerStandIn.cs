// Stand-in for the WCF application server that KNmDestu calls. The real one works over a
// company's database and is not rebuilt; this one answers each call from what the call sends.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmDestuBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerStandIn : IKNmDestuWCF
    {
        static readonly string[] ProviderNames = { "dspEmpleados", "dspNomina" };

        string user;
        string company;

        /// <summary>Opens a host at net.tcp://localhost:{port}/KNmDestuWCF; close it to stop.</summary>
        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(AppServerStandIn));
            host.AddServiceEndpoint(typeof(IKNmDestuWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/KNmDestuWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            var host = Open(int.Parse(args[0]));
            Console.WriteLine("Listening on " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        void RequireLogin()
        {
            if (user == null) throw new FaultException("No hay una sesión iniciada: llame primero a ProgramLogin");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            string name = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (string.IsNullOrEmpty(name))
            {
                pStError = "Usuario vacío: inicio de sesión rechazado";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            RequireLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            RequireLogin();
            Console.WriteLine("ActualizarSalidas: programa " + pStCodProg + ", usuario " + user);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pArrPrograma.Select(p => (object)("/" + company + "/" + p)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            RequireLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RequireLogin();
            company = pDataIN[0] as string;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            RequireLogin();
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            Console.WriteLine("EjecutarSQL: " + pDataIN[0] + ", usuario " + user);
            pDataOUT = pDataIN;
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            RequireLogin();
            Console.WriteLine("AS_ApplyUpdates: " + ProviderName + ", usuario " + user);
            ErrorCount = 0;
            OwnerData = Delta;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RequireLogin();
            RecsOut = Params.Length;
            return ProviderName + ": " + CommandText + " (" + string.Join(", ", Params) + ")";
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            RequireLogin();
            return string.Join(", ", Data);
        }

        public object AS_GetProviderNames()
        {
            RequireLogin();
            return string.Join(", ", ProviderNames);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            RequireLogin();
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            RequireLogin();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            RequireLogin();
            OwnerData = CommandText;
        }
    }
}
