// Stand-in for the maker's routing server (README, "Native stand-ins"); not the maker's code. The program starts it
// with four arguments (company id, inner port, outer port, device id) and ends it when it exits. It listens on the
// outer port, where the routing client in the IIAFmpDevice stand-in connects, and holds each client's link until the
// client closes it; the client reports the link lost when the server ends.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

if (args.Length < 3 || !int.TryParse(args[2], out int port))
{
    Console.Error.WriteLine("usage: IIACMSRoutingServer <company id> <inner port> <outer port> <device id>");
    return 1;
}
var listener = new TcpListener(IPAddress.Any, port);
listener.Start();
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(async () =>
    {
        using (client)
        {
            var buffer = new byte[256];
            var stream = client.GetStream();
            try
            {
                while (await stream.ReadAsync(buffer) > 0)
                {
                }
            }
            catch (IOException)
            {
            }
        }
    });
}
