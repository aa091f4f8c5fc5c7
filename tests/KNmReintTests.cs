using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmReintBD;
using Xunit;

namespace KNmReintBD.Tests
{
    // Cada prueba abre el servidor sustituto en el mismo puerto: no corren en paralelo.
    [Collection("AppServer")]
    public class KNmReintTests : IDisposable
    {
        const int Puerto = 47321;
        ServiceHost host = AppServer.AppServer.Abrir(Puerto, "Nomina", "Personal");
        KNmReint kactus = new KNmReint();
        /// <summary>
        /// Kept so Dispose can undo Capturar's redirection; otherwise later tests would print into
        /// a StringWriter that no one reads.
        /// </summary>
        TextWriter consola = Console.Out;

        public void Dispose()
        {
            // Abort tears the host down without waiting for open client sessions.
            host.Abort();
            Console.SetOut(consola);
        }

        /// <summary>
        /// Logs in as "admin" so the server session holds a user, which every later stub operation
        /// requires.
        /// </summary>
        private void Conectar()
        {
            kactus.Set_Appserver("localhost", Puerto.ToString());
            object datosSalida;
            string textoError;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "admin" }, out datosSalida, out textoError));
        }

        /// <summary>
        /// Closing the host ends the server sessions, so the client's channel no longer reaches a
        /// session that has a user.
        /// </summary>
        private void Reiniciar()
        {
            host.Close();
            host = AppServer.AppServer.Abrir(Puerto, "Nomina", "Personal");
        }

        #region Trabajos
        [Fact]
        public void ProgramLogin_ingresa_y_devuelve_los_datos()
        {
            kactus.Set_Appserver("localhost", Puerto.ToString());
            object datosSalida;
            string textoError;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "admin", 7 }, out datosSalida, out textoError));
            // The stub returns pDataIN itself as pDataOUT, so both elements are expected back
            // unchanged.
            Assert.Equal(new object[] { "admin", 7 }, datosSalida);
            kactus.Dispose();
        }

        [Fact]
        public void Lecturas_por_proveedor()
        {
            Conectar();
            object datosDueno = "d";
            object parametros = new object[] { "a", 2 };
            int registros;
            Assert.Equal("Nomina,Personal", kactus.AS_GetProviderNames());
            Assert.Equal("Nomina", kactus.AS_GetParams("Nomina", ref datosDueno));
            // AppServer.Texto joins the provider, the command and the parameters, and it wraps the
            // array in brackets: {"a", 2} gives "Nomina, SELECT 1, [a, 2]". RecsOut is set to
            // Count, which is 5.
            Assert.Equal("Nomina, SELECT 1, [a, 2]", kactus.AS_GetRecords("Nomina", 5, out registros, 0, "SELECT 1", ref parametros, ref datosDueno));
            Assert.Equal(5, registros);
            Assert.Equal("fila", kactus.AS_RowRequest("Nomina", "fila", 1, ref datosDueno));
            Assert.Equal("x, 3", kactus.AS_DataRequest("Nomina", new object[] { "x", 3 }));
        }

        [Fact]
        public void Escrituras_por_proveedor()
        {
            Conectar();
            object datosDueno = "d";
            object parametros = "p";
            int errores;
            // The stub returns null with ErrorCount 0, and the client is expected to hand that
            // null back as DBNull.Value.
            Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("Nomina", "delta", 0, out errores, ref datosDueno));
            Assert.Equal(0, errores);
            // AS_Execute returns nothing, so the check reads the line that Recibir prints. This
            // works only because the host runs in this process. The capture starts after Conectar
            // so that only later calls land in it.
            StringWriter salida = Capturar();
            kactus.AS_Execute("Nomina", "UPDATE", ref parametros, ref datosDueno);
            Assert.Contains("AS_Execute(Nomina, UPDATE, p, d)", salida.ToString());
        }

        [Fact]
        public void Generic_devuelve_datos_y_cantidad()
        {
            Conectar();
            object datosSalida;
            // The stub returns pDataIN.Length, which is 2 here, and echoes the array.
            Assert.Equal(2, kactus.Generic(new object[] { "a", 1 }, out datosSalida));
            Assert.Equal(new object[] { "a", 1 }, datosSalida);
        }

        [Fact]
        public void BuscarFechaServidor_devuelve_la_fecha_del_servidor()
        {
            Conectar();
            // The stub returns DateTime.Now on this same machine, so a one-minute window is
            // enough.
            Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_y_AsignaEmpresa_llegan_al_servidor()
        {
            Conectar();
            StringWriter salida = Capturar();
            kactus.ActualizarSalidas("PRG01");
            kactus.AsignaEmpresa(new object[] { "EMP", 4 });
            Assert.Contains("ActualizarSalidas(PRG01)", salida.ToString());
            // The array reaches Recibir as one argument, so Texto brackets it, while the string
            // for ActualizarSalidas prints plain.
            Assert.Contains("AsignaEmpresa([EMP, 4])", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_devuelve_las_rutas()
        {
            Conectar();
            object datosSalida;
            kactus.BuscarPathProgramaArreglo(new object[] { "p1", "p2" }, "-x", "A", "u", out datosSalida);
            // The stub appends a space and pStParams to each program name: "p1" becomes "p1 -x".
            Assert.Equal(new object[] { "p1 -x", "p2 -x" }, datosSalida);
        }

        [Fact]
        public void GenerarRMT_devuelve_la_cantidad()
        {
            Conectar();
            Assert.Equal(3, kactus.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_devuelve_datos_cantidad_y_error()
        {
            Conectar();
            object datosSalida;
            string textoError;
            Assert.Equal(1, kactus.EjecutarSQL(new object[] { "SELECT 1" }, out datosSalida, out textoError));
            Assert.Equal(new object[] { "SELECT 1" }, datosSalida);
            Assert.Equal("", textoError);
        }
        #endregion

        #region Reglas
        [Fact]
        public void Argumentos_nulos_y_sueltos_se_envian_como_arreglos()
        {
            Conectar();
            object datosDueno = "d";
            object parametros = DBNull.Value;
            object datosSalida;
            int registros;
            // Texto would print "null" for a null, so "Nomina, , []" means the client is expected
            // to send the null command as an empty string and DBNull as an empty array. The ref
            // parameter is expected back as "".
            Assert.Equal("Nomina, , []", kactus.AS_GetRecords("Nomina", 1, out registros, 0, null, ref parametros, ref datosDueno));
            Assert.Equal("", parametros);
            parametros = 9;
            // A lone value is expected to arrive wrapped in an array, which prints as [9].
            Assert.Equal("Nomina, q, [9]", kactus.AS_GetRecords("Nomina", 1, out registros, 0, "q", ref parametros, ref datosDueno));
            Assert.Equal("", parametros);
            Assert.Equal("", kactus.AS_DataRequest("Nomina", DBNull.Value));
            // The count of 1 and the echo {""} show that DBNull is expected to go out as a
            // one-element array holding an empty string.
            Assert.Equal(1, kactus.Generic(DBNull.Value, out datosSalida));
            Assert.Equal(new object[] { "" }, datosSalida);
        }

        [Fact]
        public void Tras_reiniciar_el_servidor_reingresa_y_reintenta()
        {
            Conectar();
            object datosDueno = "d";
            object parametros = "p";
            object datosSalida;
            string textoError;
            int registros;
            // Each restart leaves the client's session without a user, so the first two calls are
            // expected to succeed only if the client logs in again and resends the call.
            Reiniciar();
            Assert.Equal("Nomina, q, [p]", kactus.AS_GetRecords("Nomina", 1, out registros, 0, "q", ref parametros, ref datosDueno));
            Reiniciar();
            Assert.Equal(1, kactus.EjecutarSQL(new object[] { "SELECT 1" }, out datosSalida, out textoError));
            Assert.Equal(new object[] { "SELECT 1" }, datosSalida);
            Reiniciar();
            // After the third restart the call is expected to fail with a COMException whose
            // message names System.TimeoutException and carries the inactivity text.
            COMException error = Assert.Throws<COMException>(() => kactus.Generic(new object[] { "a" }, out datosSalida));
            Assert.Contains("System.TimeoutException", error.Message);
            Assert.Contains("El tiempo de inactividad ha sido superado", error.Message);
        }

        [Fact]
        public void Falla_del_servidor_llega_como_COMException_con_su_texto()
        {
            kactus.Set_Appserver("localhost", Puerto.ToString());
            object datosSalida;
            // Without ProgramLogin, Recibir throws a FaultException, and the client is expected to
            // raise it as a COMException that keeps the fault's text.
            COMException error = Assert.Throws<COMException>(() => kactus.Generic(new object[] { "a" }, out datosSalida));
            Assert.Contains("Debe iniciar sesión con ProgramLogin", error.Message);
        }

        [Fact]
        public void Conexion_perdida()
        {
            Conectar();
            // With the host closed, ProgramLogin is expected to return 0 with 0 as its output and
            // a non-empty error, and later calls are expected to throw.
            host.Close();
            object datosSalida;
            string textoError;
            object datosDueno = "d";
            object parametros = "p";
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "admin" }, out datosSalida, out textoError));
            Assert.Equal(0, datosSalida);
            Assert.False(string.IsNullOrEmpty(textoError));
            Assert.Throws<COMException>(() => kactus.AS_Execute("Nomina", "UPDATE", ref parametros, ref datosDueno));
            kactus.Dispose();
        }

        [Fact]
        public void ProgramLogin_sin_usuario_devuelve_1_y_el_error()
        {
            kactus.Set_Appserver("localhost", Puerto.ToString());
            object datosSalida;
            string textoError;
            // The stub returns 1 with this message whenever the first element is missing, is not a
            // string, or is empty.
            Assert.Equal(1, kactus.ProgramLogin(new object[] { "" }, out datosSalida, out textoError));
            Assert.Equal("Falta el usuario en los datos de ingreso", textoError);
        }
        #endregion

        /// <summary>
        /// Console.Out is process-wide, so the capture also receives what the in-process host
        /// prints, until Dispose restores the saved writer.
        /// </summary>
        private static StringWriter Capturar()
        {
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            return salida;
        }
    }
}
