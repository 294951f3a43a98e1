// Does the legacy COM client's part: creates the library's class and calls it through its two COM
// interfaces, as the client does once it has created KNmCcxcbBD.KNmCcxcb by its ProgId.
using System;
using System.IO;
using System.Linq;
using KNmCcxcbBD;

class Program
{
    static void Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("usage: Example PROGRAM USER [GENERIC-ARGUMENTS...]");
            return;
        }
        KNmCcxcb library = new KNmCcxcb();
        IAppServerBridge bridge = library;
        Midas.IAppServer provider = library;

        bridge.Set_Appserver(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KNmCcxcbBD.dll.config"),
            "NetTcpBinding_IKNmCcxcbWCF");

        object loginOut;
        string loginError;
        int login = bridge.ProgramLogin(new object[] { args[0], args[1] }, out loginOut, out loginError);
        Console.WriteLine("ProgramLogin: " + login + " " + loginError);

        Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());

        object genericOut;
        int generic = bridge.Generic(args.Skip(2).Cast<object>().ToArray(), out genericOut);
        Console.WriteLine("Generic: " + generic + " [" + string.Join(", ", (object[])genericOut) + "]");

        int recsOut;
        object parameters = DBNull.Value;
        object ownerData = null;
        object records = provider.AS_GetRecords(args[0], -1, out recsOut, 0, null, ref parameters, ref ownerData);
        Console.WriteLine("AS_GetRecords: " + recsOut + " " + records);

        library.Dispose();
    }
}
