// Stand-in for the store's network label printer: it takes label jobs (ZPL) on a TCP port of
// 127.0.0.1, writes each to standard output and keeps them.
using System.Net;
using System.Net.Sockets;

namespace EltaLix.LabelPrinter;

public class LabelPrinter
{
    readonly TcpListener listener;

    public LabelPrinter(int port = 9100)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        _ = Task.Run(Serve);
    }

    public int Port { get; }

    /// <summary>Every job received, in order.</summary>
    public List<string> Received { get; } = new();

    async Task Serve()
    {
        while (true)
        {
            using var client = await listener.AcceptTcpClientAsync();
            var job = await new StreamReader(client.GetStream()).ReadToEndAsync();
            Console.WriteLine($"[label] {job}");
            lock (Received)
                Received.Add(job);
        }
    }
}
