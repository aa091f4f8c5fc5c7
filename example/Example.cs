// Ejemplo de cliente: lo que hace un cliente de escritorio con KNmReintBD.KNmReint.
// Uso: mono example/bin/Debug/net48/Example.exe SERVIDOR PUERTO USUARIO
using System;
using KNmReintBD;

namespace Example
{
    class Example
    {
        static void Main(string[] args)
        {
            // Both connection values come straight from the command line, and the client is
            // pointed at the server before the login, which is the first call it sends.
            KNmReint kactus = new KNmReint();
            kactus.Set_Appserver(args[0], args[1]);

            object datosSalida;
            string textoError;
            int retorno = kactus.ProgramLogin(new object[] { args[2] }, out datosSalida, out textoError);
            // A return of 1 is treated as a failed login: textoError then holds the reason, and
            // the client is disposed before leaving.
            if (retorno == 1)
            {
                Console.WriteLine("Error de ingreso: " + textoError);
                kactus.Dispose();
                return;
            }
            Console.WriteLine("ProgramLogin: " + retorno + ", " + string.Join(", ", (object[])datosSalida));

            Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
            Console.WriteLine("AS_GetProviderNames: " + kactus.AS_GetProviderNames());

            object salidaGeneric;
            // The two-element input array is sent as given; the returned count is printed ahead of
            // the elements of the output array.
            int cantidad = kactus.Generic(new object[] { "consulta", 1 }, out salidaGeneric);
            Console.WriteLine("Generic: " + cantidad + ", " + string.Join(", ", (object[])salidaGeneric));

            // Dispose is reached on both exit paths, after a failed login and here.
            kactus.Dispose();
        }
    }
}
