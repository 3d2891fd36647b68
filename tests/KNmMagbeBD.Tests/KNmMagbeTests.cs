namespace KNmMagbeBD.Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.Threading;
    using AppServer;
    using Xunit;

    /// <summary>
    /// Drives KNmMagbe as a COM caller does, against the stand-in server hosted in this process on
    /// a free localhost port.
    /// </summary>
    public class KNmMagbeTests : IDisposable
    {
        private readonly int puerto;
        private Anfitrion anfitrion;
        private readonly KNmMagbe servidor;
        private object datos;
        private string error;

        public KNmMagbeTests()
        {
            // Port 0 makes the system choose a free port; the listener is stopped at once so the
            // host can bind that same port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            this.puerto = ((IPEndPoint) libre.LocalEndpoint).Port;
            libre.Stop();
            // Iniciar splits each entry at its first colon, so this gives user ana the password
            // secreta.
            this.anfitrion = Anfitrion.Iniciar(this.puerto, new[] { "ana:secreta" });
            this.servidor = this.Conectar();
        }

        public void Dispose()
        {
            this.Detener();
        }

        /// <summary>
        /// Aborts the host. Mono's listener fails when it is stopped while it still accepts the
        /// client's connection, so it is given time to finish first.
        /// </summary>
        private void Detener()
        {
            Thread.Sleep(300);
            this.anfitrion.Abort();
        }

        private KNmMagbe Conectar()
        {
            KNmMagbe servidor = new KNmMagbe();
            servidor.Set_Appserver("localhost", this.puerto.ToString());
            return servidor;
        }

        /// <summary>
        /// With no arguments the new host has no users, so any login against it is refused.
        /// </summary>
        private void Reiniciar(params string[] usuarios)
        {
            this.Detener();
            this.anfitrion = Anfitrion.Iniciar(this.puerto, usuarios);
        }

        /// <summary>
        /// Under Mono only the channel that a host last accepted sees the host's abort, so each
        /// call that must find the server gone gets a host of its own.
        /// </summary>
        private KNmMagbe SinServidor()
        {
            // The client is created against a host of its own, which is then aborted before any
            // call, so the client only finds the server gone.
            this.Reiniciar();
            KNmMagbe servidor = this.Conectar();
            this.Detener();
            return servidor;
        }

        private int Ingresar(string clave)
        {
            return this.servidor.ProgramLogin(new object[] { "ana", clave }, out this.datos, out this.error);
        }

        [Fact]
        public void IngresoAbreLaSesion()
        {
            Assert.Equal(0, this.Ingresar("secreta"));
            Assert.Equal(new object[] { "ana" }, (object[]) this.datos);
        }

        [Fact]
        public void LlamadasDeProveedor()
        {
            this.Ingresar("secreta");
            int errores, registros;
            object dueno = "dueno", parametros = DBNull.Value;
            Assert.Equal(DBNull.Value, this.servidor.AS_ApplyUpdates("Clientes", "fila1", 0, out errores, ref dueno));
            // The delta stored under Clientes by the previous call comes back as the records, and
            // RecsOut repeats the requested Count of 5.
            Assert.Equal("fila1", this.servidor.AS_GetRecords("Clientes", 5, out registros, 0, null, ref parametros, ref dueno));
            Assert.Equal(5, registros);
            parametros = "7";
            this.servidor.AS_Execute("Pedidos", "DELETE", ref parametros, ref dueno);
            // AS_Execute stored its command text under Pedidos, so that text is what the records
            // call returns.
            Assert.Equal("DELETE", this.servidor.AS_GetRecords("Pedidos", 1, out registros, 0, "", ref parametros, ref dueno));
            Assert.Equal("", parametros);
            Assert.Equal("Clientes,Pedidos", this.servidor.AS_GetProviderNames());
            Assert.Equal("", this.servidor.AS_DataRequest("Clientes", DBNull.Value));
            Assert.Equal("dueno", this.servidor.AS_GetParams("Clientes", ref dueno));
            Assert.Equal("fila", this.servidor.AS_RowRequest("Clientes", "fila", 0, ref dueno));
        }

        [Fact]
        public void EjecutarSQLEnElServidor()
        {
            this.Ingresar("secreta");
            Assert.Equal(1, this.servidor.EjecutarSQL(new object[] { "SELECT 1" }, out this.datos, out this.error));
            // The echo holds the user, then the company, which is still null because AsignaEmpresa
            // was not called, then the one item sent; the result is that item count, 1.
            Assert.Equal(new object[] { "ana", null, "SELECT 1" }, (object[]) this.datos);
            Assert.Equal("", this.error);
        }

        [Fact]
        public void ProcedimientosDelServidor()
        {
            this.Ingresar("secreta");
            Assert.Equal(2, this.servidor.Procedimiento(new object[] { "p", 1 }, out this.datos, out this.error));
            Assert.Equal(new object[] { "ana", null, "p", 1 }, (object[]) this.datos);
            Assert.Equal(1, this.servidor.Timer(new object[] { "t" }, out this.datos, out this.error));
            Assert.Equal(new object[] { "ana", null, "t" }, (object[]) this.datos);
            Assert.Equal(1, this.servidor.Procesar(new object[] { "r" }, out this.datos, out this.error));
            Assert.Equal(new object[] { "ana", null, "r" }, (object[]) this.datos);
        }

        [Fact]
        public void GenericEnviaDBNullComoCadenaVacia()
        {
            this.Ingresar("secreta");
            // One item that is an empty string comes back, so the DBNull.Value is expected to
            // reach the server as a one-item array holding "".
            Assert.Equal(1, this.servidor.Generic(DBNull.Value, out this.datos));
            Assert.Equal(new object[] { "ana", null, "" }, (object[]) this.datos);
        }

        [Fact]
        public void LlamadasDeProgramaYEmpresa()
        {
            this.Ingresar("secreta");
            this.servidor.AsignaEmpresa(new object[] { "E01" });
            this.servidor.EjecutarSQL(new object[] { "x" }, out this.datos, out this.error);
            // The company set by AsignaEmpresa stays with the session and appears second in every
            // echo after it.
            Assert.Equal(new object[] { "ana", "E01", "x" }, (object[]) this.datos);
            this.servidor.ActualizarSalidas("P1");
            this.servidor.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "par", "T", "ana", out this.datos);
            // Each program is joined with the parameters, user type and user code by semicolons.
            Assert.Equal(new object[] { "P1;par;T;ana", "P2;par;T;ana" }, (object[]) this.datos);
            Assert.Equal(3, this.servidor.GenerarRMT(new object[] { 1, 2, 3 }));
            Assert.InRange(this.servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ReconectaYRepiteElIngreso()
        {
            this.Ingresar("secreta");
            // The session is lost here; the next call is expected to reconnect and log in again
            // without the caller's help.
            this.Reiniciar("ana:secreta");
            int registros;
            object dueno = "dueno", parametros = DBNull.Value;
            // The new host starts with no provider data, so the records come back null.
            Assert.Null(this.servidor.AS_GetRecords("Clientes", 5, out registros, 0, "", ref parametros, ref dueno));
            Assert.Equal(5, registros);
        }

        /// <summary>
        /// A delta or an SQL text whose call timed out may already have run on the server, so it
        /// is not sent again: the session is rebuilt and the caller gets the inactivity message.
        /// </summary>
        [Fact]
        public void TiempoAgotadoNoRepiteLaActualizacionNiElSQL()
        {
            this.Ingresar("secreta");
            this.Reiniciar("ana:secreta");
            int errores, registros;
            object dueno = "dueno", parametros = DBNull.Value;
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => this.servidor.AS_ApplyUpdates("Clientes", "fila1", 0, out errores, ref dueno)).Message);
            // After the timeout the session has been rebuilt, so this call goes through; the delta
            // was not stored, so no records come back.
            Assert.Null(this.servidor.AS_GetRecords("Clientes", 1, out registros, 0, "", ref parametros, ref dueno));
            this.Reiniciar("ana:secreta");
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => this.servidor.EjecutarSQL(new object[] { "x" }, out this.datos, out this.error)).Message);
            // The rebuilt session accepts the next SQL text, which echoes one item.
            Assert.Equal(1, this.servidor.EjecutarSQL(new object[] { "y" }, out this.datos, out this.error));
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            this.Ingresar("secreta");
            this.servidor.Dispose();
            // After Dispose any further call is expected to fail with a COMException.
            Assert.Throws<COMException>(() => this.servidor.BuscarFechaServidor());
        }

        [Fact]
        public void IngresoRechazadoYLlamadaSinIngreso()
        {
            Assert.Equal(1, this.Ingresar("mala"));
            Assert.Equal("Usuario o clave no validos", this.error);
            Assert.Equal("Sesion sin ingreso", Assert.Throws<COMException>(() => this.servidor.GenerarRMT(new object[0])).Message);
        }

        [Fact]
        public void ServidorCaidoSinReintento()
        {
            this.Detener();
            // With no server the login result is still 0, not 1; the failure shows only through
            // datos being 0 and error holding a message.
            Assert.Equal(0, this.Ingresar("secreta"));
            Assert.Equal(0, this.datos);
            Assert.NotEmpty(this.error);
            Assert.Equal(0, this.SinServidor().Procesar(new object[0], out this.datos, out this.error));
            Assert.Equal(0, this.datos);
            Assert.NotEmpty(this.error);
            // Unlike Procesar, Procedimiento is expected to throw with the inactivity text when
            // the server is gone.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => this.SinServidor().Procedimiento(new object[0], out this.datos, out this.error)).Message);
        }

        [Fact]
        public void DataRequestConEscalarFallaAntesDeLlamar()
        {
            // Unlike DBNull.Value, a scalar such as 5 is expected to raise InvalidCastException.
            Assert.Throws<InvalidCastException>(() => this.servidor.AS_DataRequest("Clientes", 5));
        }

        [Fact]
        public void ReconexionRechazadaLanzaElTextoDelIngreso()
        {
            this.Ingresar("secreta");
            this.Reiniciar("otro:clave");
            // The new host knows only the user otro, so logging in again fails and its error text
            // becomes the message of the COMException.
            Assert.Equal("Usuario o clave no validos", Assert.Throws<COMException>(() => this.servidor.EjecutarSQL(new object[] { "x" }, out this.datos, out this.error)).Message);
        }
    }
}
