// Starts the stand-ins on loopback for a run of the portal by hand: the SQL Server stand-in on
// 127.0.0.1:1433 and the job board gateway stand-in on http://127.0.0.1:8443/bgwBroker.
using System;
using System.Threading;

namespace Stubs
{
    public static class Program
    {
        public static void Main()
        {
            using var database = new SqlServerStub(1433);
            Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{database.Port}");
            using var gateway = new GatewayStub(8443);
            Console.WriteLine($"Job board gateway stand-in on {gateway.Url}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
