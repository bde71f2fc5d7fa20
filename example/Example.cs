// Plays the COM client's part: Example.exe HOST:PORT SERVICE USER PASSWORD
using System;
using System.Runtime.InteropServices;
using KGnReUscBD;

public static class Example
{
    public static void Main(string[] args)
    {
        // A single KGnReUsc object supplies both interfaces below, so the provider calls run on
        // the connection that ProgramLogin logged in.
        KGnReUsc library = new KGnReUsc();
        IAppServerComClient client = library;
        Midas.IAppServer provider = library;
        try
        {
            // args[0] is HOST:PORT and args[1] the service name; the calls that follow go to this
            // server.
            client.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            // The login array holds the user, then the password. A result of 0 also comes back
            // when the server can't be reached, with the text in error, so both are printed.
            int result = client.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + result + " " + error);
            if (result == 0)
            {
                int errorCount, recsOut;
                object ownerData = null, parameters = DBNull.Value;
                object[] rows = { new object[] { 1, "uno" }, new object[] { 2, "dos" } };
                provider.AS_ApplyUpdates("Ejemplo", rows, 0, out errorCount, ref ownerData);
                // A Count of -1 asks for every row, and the answer is cast back to an array of
                // rows.
                object[] read = (object[])provider.AS_GetRecords("Ejemplo", -1, out recsOut, 0, null, ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + recsOut + " registros");
                foreach (object[] row in read)
                {
                    Console.WriteLine("  " + string.Join(", ", row));
                }
                Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());
            }
        }
        catch (COMException e)
        {
            Console.WriteLine("COMException: " + e.Message);
        }
        // After Dispose, a call such as BuscarFechaServidor raises a COMException.
        library.Dispose();
    }
}
