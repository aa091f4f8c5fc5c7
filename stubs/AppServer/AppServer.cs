// Stand-in for the application server that KNmReint's channel reaches (the real one can't be had).
// It serves IKNmReintWCF over net.tcp, one instance per session, and computes each reply from what
// it receives; it prints one line per call.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmReintBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmReintWCF
    {
        static string[] proveedores = new string[0];
        private string usuario;

        static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("Servidor de aplicaciones escuchando en net.tcp://localhost:" + args[0] + "/IKNmReintWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(int puerto, params string[] nombresProveedores)
        {
            proveedores = nombresProveedores;
            ServiceHost host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKNmReintWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/IKNmReintWCF");
            host.Open();
            return host;
        }

        // Texto de los valores, separados por comas: las listas entre corchetes, null como "null".
        static string Texto(params object[] valores)
        {
            return string.Join(", ", valores.Select(v => v == null ? "null" : v is object[] ? "[" + Texto((object[])v) + "]" : v.ToString()));
        }

        // Imprime la llamada y exige que la sesión haya iniciado con ProgramLogin.
        private void Recibir(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + "(" + Texto(argumentos) + ")");
            if (usuario == null)
                throw new FaultException("Debe iniciar sesión con ProgramLogin antes de llamar a " + operacion);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + Texto(pDataIN) + ")");
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = null;
                pStError = "Falta el usuario en los datos de ingreso";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public object AS_GetProviderNames()
        {
            Recibir("AS_GetProviderNames");
            return string.Join(",", proveedores);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Recibir("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Count;
            return Texto(ProviderName, CommandText, Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Recibir("AS_DataRequest", ProviderName, Data);
            return Texto(Data);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Recibir("AS_GetParams", ProviderName, OwnerData);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Recibir("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Recibir("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Recibir("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibir("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibir("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibir("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + " " + pStParams)).ToArray();
        }

        public DateTime BuscarFechaServidor()
        {
            Recibir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibir("ActualizarSalidas", pStCodProg);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibir("AsignaEmpresa", (object)pDataIN);
        }
    }
}
