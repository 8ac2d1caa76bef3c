// Stand-in for the game's server and CDN: a loopback HTTP/1.1 listener (port from STUB_SERVER_PORT, default 12000).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static partial class GameServer
{
    public static void Main()
    {
        int port = int.TryParse(Environment.GetEnvironmentVariable("STUB_SERVER_PORT"), out int p) ? p : 12000;
        Start(port);
        Console.WriteLine("game server stand-in on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    public sealed class Listener : IDisposable
    {
        internal TcpListener m_pTcp;
        public void Stop() => m_pTcp.Stop();
        public void Dispose() => Stop();
    }

    public static Listener Start(int port)
    {
        var tcp = new TcpListener(IPAddress.Loopback, port);
        tcp.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient c;
                try { c = await tcp.AcceptTcpClientAsync(); } catch { return; }
                _ = Task.Run(() => Serve(c));
            }
        });
        return new Listener { m_pTcp = tcp };
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (var s = client.GetStream())
        {
            try
            {
                var head = new StringBuilder();
                while (!head.ToString().EndsWith("\r\n\r\n"))
                {
                    int b = s.ReadByte();
                    if (b < 0) return;
                    head.Append((char)b);
                }
                var lines = head.ToString().Split("\r\n");
                string path = lines[0].Split(' ')[1];
                var headers = lines.Skip(1).Where(l => l.Contains(':')).ToDictionary(l => l.Substring(0, l.IndexOf(':')).Trim().ToLowerInvariant(), l => l.Substring(l.IndexOf(':') + 1).Trim());
                if (headers.TryGetValue("expect", out var ex) && ex.StartsWith("100")) s.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                var body = new byte[headers.TryGetValue("content-length", out var len) ? int.Parse(len) : 0];
                // The body is read only by its Content-Length header, so a body sent with chunked
                // transfer encoding, which HTTP/1.1 allows, is read here as empty.
                for (int got = 0, n; got < body.Length; got += n) if ((n = s.Read(body, got, body.Length - got)) <= 0) break;
                headers.TryGetValue("content-type", out var type);
                var (status, ctype, answer) = Route(path, Form(type ?? "", Encoding.UTF8.GetString(body)));
                // Each connection answers one request and is then closed, whereas HTTP/1.1
                // otherwise keeps a connection open for further requests.
                s.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Type: {ctype}\r\nContent-Length: {answer.Length}\r\nConnection: close\r\n\r\n"));
                s.Write(answer);
            }
            catch (Exception e) { Console.Error.WriteLine("server: " + e); }
        }
    }

    // Form fields of a urlencoded or multipart body.
    static Dictionary<string, string> Form(string type, string body)
    {
        var f = new Dictionary<string, string>();
        int bi = type.IndexOf("boundary=");
        if (bi >= 0)
        {
            string boundary = "--" + type.Substring(bi + 9).Trim('"');
            foreach (var part in body.Split(boundary))
            {
                int n = part.IndexOf("name=\""), e = part.IndexOf("\r\n\r\n");
                if (n < 0 || e < 0) continue;
                f[part.Substring(n + 6, part.IndexOf('"', n + 6) - n - 6)] = part.Substring(e + 4).TrimEnd('\r', '\n');
            }
        }
        else foreach (var kv in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var p = kv.Split('=', 2);
            f[Uri.UnescapeDataString(p[0].Replace('+', ' '))] = p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "";
        }
        return f;
    }
}
