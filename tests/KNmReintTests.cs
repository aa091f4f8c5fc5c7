using System;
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

        public void Dispose()
        {
            host.Abort();
        }

        #region Trabajos
        [Fact]
        public void ProgramLogin_ingresa_y_devuelve_los_datos()
        {
            kactus.Set_Appserver("localhost", Puerto.ToString());
            object datosSalida;
            string textoError;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "admin", 7 }, out datosSalida, out textoError));
            Assert.Equal(new object[] { "admin", 7 }, datosSalida);
            kactus.Dispose();
        }
        #endregion
    }
}
