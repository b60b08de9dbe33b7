// Plays the COM client's part: creates the bridge, points it at the server, logs in and makes a few
// calls. Arguments: server (host:port), user, password.
namespace Example
{
    using System;
    using KBiCDianBD;

    public static class Program
    {
        public static int Main(string[] args)
        {
            // The default matches the port Server's Main listens on when started without
            // arguments, and the service name passed to Set_Appserver below matches the path its
            // endpoint opens.
            string server = args.Length > 0 ? args[0] : "localhost:8765";
            string user = args.Length > 1 ? args[1] : "";
            string password = args.Length > 2 ? args[2] : "";
            var bridge = new KBiCDian();
            bridge.Set_Appserver(server, "KBiCDian");
            object dataOut;
            string error;
            int login = bridge.ProgramLogin(new object[] { user, password }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + error);
            // A result of 1 means the login was refused; the calls below need a logged-in session,
            // so the bridge is released and the program exits with 1.
            if (login == 1)
            {
                bridge.Dispose();
                return 1;
            }
            Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
            int errorCount;
            object ownerData = null;
            // Server appends each newline-separated line as a record and keeps them for its whole
            // life, so a second run against the same server reads back four records.
            bridge.AS_ApplyUpdates("Clientes", "1 Ana Pérez\n2 Luis Gómez", 0, out errorCount, ref ownerData);
            int recsOut;
            object parameters = DBNull.Value;
            // A count of -1 asks for every record, and on Server the empty command text matches
            // every record.
            object records = bridge.AS_GetRecords("Clientes", -1, out recsOut, 0, "", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " records");
            Console.WriteLine(records);
            Console.WriteLine("AS_GetProviderNames: " + bridge.AS_GetProviderNames());
            bridge.Dispose();
            return 0;
        }
    }
}
