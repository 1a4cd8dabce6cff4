// Stand-in for the two quote services that the currency converter calls, reached as an HTTP proxy
// on 127.0.0.1 (request lines carry absolute URIs; plain paths work too):
//   /finance/info?client=ig&q=CURRENCY:XXXYYY[,CURRENCY:...]  quotes computed from rates.csv
//   /t?...&width=W&height=H&s=XXXYYY=X                         a plain one-colour PNG of W x H
// An unknown currency code or path gets 404.
//
// Quote reply form (what CurrencyMainPage parses): "// [" + objects joined by "," + "]", all on
// one line with no space between tokens, each object with these keys in this order:
//   {"id":"N","t":"EURUSD","e":"CURRENCY","l":"1.0853","l_fix":"1.09","l_cur":"1.0853","s":"0",
//    "ltt":"4:05PM GMT","lt":"Nov 24, 4:05PM GMT","c":"+0.0024","cp":"0.22"}
// The list parser turns ",{" into the pair separator, splits fields at ,", wants "t" as field 1
// and reads t, l, c (a leading + or - picks the colour), cp and lt. The single-rate parser splits
// at every comma and takes field 3 ("l") after its first colon. So no value may hold ",{", ",\"",
// ";" or "//", and nothing before "l" a comma. Numbers use the invariant culture.
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace QuoteServer;

public class Server
{
    private static readonly IFormatProvider Inv = System.Globalization.CultureInfo.InvariantCulture;
    private readonly Dictionary<string, (double Today, double Previous)> rates = new(StringComparer.OrdinalIgnoreCase);
    private TcpListener? listener;

    public Server(string? ratesPath = null)
    {
        foreach (string line in File.ReadAllLines(ratesPath ?? Path.Combine(AppContext.BaseDirectory, "rates.csv")))
        {
            string[] f = line.Split(',');
            if (f.Length == 3 && !line.StartsWith('#') && f[0] != "code")
                rates[f[0].Trim()] = (double.Parse(f[1], Inv), double.Parse(f[2], Inv));
        }
    }

    /// <summary>Listens on 127.0.0.1:port (0 picks a free port) and returns the bound port.</summary>
    public int Start(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        TcpListener l = listener;
        Task.Run(async () =>
        {
            try
            {
                while (true)
                {
                    TcpClient client = await l.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client));
                }
            }
            catch (Exception e) when (e is SocketException or ObjectDisposedException) { }
        });
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    public void Stop() => listener?.Stop();

    private void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine())) { } // headers are not needed
                var (status, type, body) = requestLine.Length == 3 ? Handle(requestLine[1]) : (400, "text/plain", Encoding.ASCII.GetBytes("Bad Request"));
                string head = $"HTTP/1.1 {status} {(status == 200 ? "OK" : status == 404 ? "Not Found" : "Bad Request")}\r\n" +
                              $"Content-Type: {type}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(head));
                stream.Write(body);
            }
            catch (IOException) { }
        }
    }

    private (int, string, byte[]) Handle(string target)
    {
        if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
        {
            int slash = target.IndexOf('/', 7);
            target = slash < 0 ? "/" : target[slash..];
        }
        int q = target.IndexOf('?');
        string path = q < 0 ? target : target[..q];
        var query = new Dictionary<string, string>();
        foreach (string p in (q < 0 ? "" : target[(q + 1)..]).Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = p.IndexOf('=');
            if (eq > 0) query[Uri.UnescapeDataString(p[..eq])] = Uri.UnescapeDataString(p[(eq + 1)..]);
        }
        byte[]? body = path switch
        {
            "/finance/info" => Quotes(query.GetValueOrDefault("q", "")),
            "/t" => Chart(query.GetValueOrDefault("s", ""), query.GetValueOrDefault("width", ""), query.GetValueOrDefault("height", "")),
            _ => null,
        };
        if (body == null) return (404, "text/plain", Encoding.ASCII.GetBytes("Not Found"));
        if (body.Length == 0) return (400, "text/plain", Encoding.ASCII.GetBytes("Bad Request"));
        return (200, path == "/t" ? "image/png" : "text/plain; charset=utf-8", body);
    }

    private bool TryPair(string pair, out (double Today, double Previous) from, out (double Today, double Previous) to)
    {
        to = default;
        return rates.TryGetValue(pair.Length > 3 ? pair[..3] : "", out from) && rates.TryGetValue(pair.Length > 3 ? pair[3..] : "", out to);
    }

    private byte[]? Quotes(string q)
    {
        DateTime now = DateTime.UtcNow;
        var objects = new List<string>();
        foreach (string symbol in q.Split(','))
        {
            string s = symbol.Trim();
            if (!s.StartsWith("CURRENCY:", StringComparison.OrdinalIgnoreCase)) return null;
            string pair = s[9..].ToUpperInvariant();
            if (!TryPair(pair, out var from, out var to)) return null;
            double price = to.Today / from.Today, previous = to.Previous / from.Previous, change = price - previous;
            long id = 0;
            foreach (char c in pair) id = id * 26 + (c - 'A');
            string l = price.ToString("0.0000####", Inv);
            objects.Add($"{{\"id\":\"{id}\",\"t\":\"{pair}\",\"e\":\"CURRENCY\",\"l\":\"{l}\",\"l_fix\":\"{price.ToString("0.00", Inv)}\"," +
                        $"\"l_cur\":\"{l}\",\"s\":\"0\",\"ltt\":\"{now.ToString("h:mmtt 'GMT'", Inv)}\",\"lt\":\"{now.ToString("MMM d, h:mmtt 'GMT'", Inv)}\"," +
                        $"\"c\":\"{change.ToString("+0.0000####;-0.0000####;0.0000", Inv)}\",\"cp\":\"{(change / previous * 100).ToString("0.00;-0.00;0.00", Inv)}\"}}");
        }
        return Encoding.UTF8.GetBytes("// [" + string.Join(",", objects) + "]");
    }

    private byte[]? Chart(string symbol, string width, string height)
    {
        if (!symbol.EndsWith("=X", StringComparison.OrdinalIgnoreCase) || !TryPair(symbol[..^2], out _, out _)) return null;
        if (!int.TryParse(width, out int w) || !int.TryParse(height, out int h) || w < 1 || h < 1) return [];
        var raw = new byte[(3 * w + 1) * h];
        for (int i = 0; i < raw.Length; i++) raw[i] = i % (3 * w + 1) == 0 ? (byte)0 : (byte)0xF0; // filter 0, light grey
        var idat = new MemoryStream();
        using (var z = new ZLibStream(idat, CompressionLevel.Optimal, leaveOpen: true)) z.Write(raw);
        var png = new MemoryStream();
        png.Write([0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10]);
        byte[] ihdr = new byte[13];
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(ihdr, w);
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), h);
        ihdr[8] = 8; ihdr[9] = 2; // 8-bit RGB
        Chunk(png, "IHDR", ihdr);
        Chunk(png, "IDAT", idat.ToArray());
        Chunk(png, "IEND", []);
        return png.ToArray();
    }

    private static void Chunk(Stream png, string type, byte[] data)
    {
        byte[] b = new byte[data.Length + 12];
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(b, data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
        data.CopyTo(b, 8);
        uint crc = 0xFFFFFFFF;
        for (int i = 4; i < b.Length - 4; i++)
        {
            crc ^= b[i];
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
        }
        System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(b.AsSpan(b.Length - 4), ~crc);
        png.Write(b);
    }
}
