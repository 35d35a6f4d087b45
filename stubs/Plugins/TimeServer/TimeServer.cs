// Stand-in for the game's remote time page: a local HTTP server answering seconds since 1970 as plain text, for the host to start.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class TimeServer
{
    static TcpListener listener;

    // Listens on 127.0.0.1:port (0 = any free port); answers the base address, e.g. "http://127.0.0.1:5000/".
    public static string Start(int port)
    {
        Stop();
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        TcpListener current = listener;
        Task.Run(() => Serve(current));
        return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
    }

    public static void Stop()
    {
        if (listener != null) listener.Stop();
        listener = null;
    }

    static async Task Serve(TcpListener server)
    {
        while (true)
        {
            TcpClient client;
            try { client = await server.AcceptTcpClientAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(async () =>
            {
                using (client)
                {
                    try
                    {
                        NetworkStream stream = client.GetStream();
                        var request = new StringBuilder();
                        var buffer = new byte[1024];
                        int n;
                        while (!request.ToString().Contains("\r\n\r\n") && (n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            request.Append(Encoding.ASCII.GetString(buffer, 0, n));
                        string body = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
                        byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: "
                            + body.Length + "\r\nConnection: close\r\n\r\n" + body);
                        await stream.WriteAsync(reply, 0, reply.Length);
                    }
                    catch (Exception) { }
                }
            });
        }
    }
}
