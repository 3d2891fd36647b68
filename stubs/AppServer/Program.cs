// Stand-in for the application server, which can't be had here: it hosts the contract IKNmMagbeWCF
// on net.tcp://localhost:<port>/ and answers each call from what it receives, with no database.
namespace AppServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using KNmMagbeBD.ServiceReference;

    /// <summary>
    /// Host of the stand-in server. It keeps the users given at start and the providers' data,
    /// which outlive every session.
    /// </summary>
    public class Anfitrion : ServiceHost
    {
        public Anfitrion(int puerto, IDictionary<string, string> usuarios)
            : base(typeof(ServidorAplicacion), new Uri("net.tcp://localhost:" + puerto + "/"))
        {
            this.Usuarios = usuarios;
            this.Proveedores = new Dictionary<string, object>();
            this.AddServiceEndpoint(typeof(IKNmMagbeWCF), new NetTcpBinding(SecurityMode.None), "");
        }

        public IDictionary<string, string> Usuarios { get; private set; }

        public IDictionary<string, object> Proveedores { get; private set; }

        /// <summary>
        /// Opens the host on localhost at the port, for the users given as user:password.
        /// </summary>
        public static Anfitrion Iniciar(int puerto, IEnumerable<string> usuarios)
        {
            Anfitrion anfitrion = new Anfitrion(puerto, usuarios.Select(u => u.Split(new[] { ':' }, 2)).ToDictionary(u => u[0], u => u[1]));
            anfitrion.Open();
            return anfitrion;
        }

        public static void Main(string[] args)
        {
            Anfitrion anfitrion = Iniciar(int.Parse(args[0]), args.Skip(1));
            Console.WriteLine("Escuchando en " + anfitrion.BaseAddresses[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// One instance per session: it keeps the session's user and company.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicacion : IKNmMagbeWCF
    {
        private string usuario;
        private object empresa;

        private Anfitrion Anfitrion
        {
            get { return (Anfitrion) OperationContext.Current.Host; }
        }

        /// <summary>
        /// Refuses every call of a session that has not logged in.
        /// </summary>
        private void Validar()
        {
            if (this.usuario == null)
            {
                throw new FaultException("Sesion sin ingreso");
            }
        }

        /// <summary>
        /// Answers with the number of items received, and the session's user and company followed
        /// by those items.
        /// </summary>
        private int Eco(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            this.Validar();
            pDataOUT = new object[] { this.usuario, this.empresa }.Concat(pDataIN).ToArray();
            pStError = "";
            return pDataIN.Length;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string clave;
            if (this.Anfitrion.Usuarios.TryGetValue((string) pDataIN[0], out clave) && clave == (string) pDataIN[1])
            {
                this.usuario = (string) pDataIN[0];
                pDataOUT = new object[] { this.usuario };
                pStError = "";
                return 0;
            }
            pDataOUT = null;
            pStError = "Usuario o clave no validos";
            return 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            this.Validar();
            this.Anfitrion.Proveedores[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            this.Validar();
            object datos;
            this.Anfitrion.Proveedores.TryGetValue(ProviderName, out datos);
            RecsOut = Count;
            return datos;
        }

        /// <summary>
        /// Under Mono an array can't cross as an object result, so the items come back joined by
        /// commas, as one string.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            this.Validar();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            this.Validar();
            return string.Join(",", this.Anfitrion.Proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            this.Validar();
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            this.Validar();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            this.Validar();
            this.Anfitrion.Proveedores[ProviderName] = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            string error;
            return this.Eco(pDataIN, out pDataOUT, out error);
        }

        public DateTime BuscarFechaServidor()
        {
            this.Validar();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            this.Validar();
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            this.Validar();
            pDataOUT = pArrPrograma.Select(p => (object) string.Join(";", p, pStParams, pStTipUsua, pStCodUsua)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            this.Validar();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.Validar();
            this.empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return this.Eco(pDataIN, out pDataOUT, out pStError);
        }

        public int Procedimiento(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return this.Eco(pDataIn, out pDataOut, out pStError);
        }

        public int Timer(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return this.Eco(pDataIn, out pDataOut, out pStError);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return this.Eco(pDataIn, out pDataOut, out pStError);
        }
    }
}
