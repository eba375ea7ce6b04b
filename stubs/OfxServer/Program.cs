// OfxServer: a stand-in for a bank's OFX server, used to run the library here (its tests and its
// example post their OFX requests to it). It listens on 127.0.0.1 only, over http, or https when given
// a PFX, and answers OFX 1.x (SGML) and 2.x (XML) requests with answers computed from a plain XML data
// file (bank.xml: users, accounts, transactions, closings, investments, payees, check images), keeping
// the changes that requests make (transfers, payments, payees) in memory for the run.
// It shares no code with the library.
//
// Usage: mono OfxServer.exe <port> [dataFile] [pfxFile pfxPassword]
//   port 0 picks a free port; dataFile defaults to bank.xml beside the program.
// In-process: using (var s = OfxServer.Server.Start(dataFile, 0)) { ... s.Url ... }
using System;
using System.Threading;

namespace OfxServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port) || args.Length == 3 || args.Length > 4)
            {
                Console.Error.WriteLine("usage: mono OfxServer.exe <port> [dataFile] [pfxFile pfxPassword]");
                return 2;
            }
            string data = args.Length >= 2 ? args[1] : null;
            string pfx = args.Length == 4 ? args[2] : null, password = args.Length == 4 ? args[3] : null;
            var server = Server.Start(data, port, pfx, password);
            Console.WriteLine(server.Url);
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
