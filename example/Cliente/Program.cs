namespace Cliente
{
    using System;
    using KNmMagbeBD;

    /// <summary>
    /// Does what a desktop client does through COM: opens a session, asks for the server's date,
    /// runs one SQL text and closes.
    /// Uso: Cliente.exe host puerto usuario clave sql
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            KNmMagbe servidor = new KNmMagbe();
            servidor.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            if (servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
            {
                Console.WriteLine(error);
                return 1;
            }
            Console.WriteLine(servidor.BuscarFechaServidor());
            int resultado = servidor.EjecutarSQL(new object[] { args[4] }, out datos, out error);
            Console.WriteLine(resultado + " " + string.Join(" ", (object[]) datos));
            servidor.Dispose();
            return 0;
        }
    }
}
