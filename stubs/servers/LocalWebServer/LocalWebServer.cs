// Stand-in for the web services the program asks over the internet (map tiles, the update check,
// reverse geocoding): a small HTTP server on 127.0.0.1, set as the program's web proxy, that answers
// them from this machine, https requests over TLS with a certificate of its own.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

public static class LocalWebServer
{
    static readonly Regex TilePath = new Regex(@"/(\d+)/(\d+)/(\d+)\.png$");

    /// <summary>Starts listening on 127.0.0.1 at the given port (0: a free one) and returns the listener.</summary>
    public static TcpListener Start(int port)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Thread thread = new Thread(() =>
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        });
        thread.IsBackground = true;
        thread.Start();
        return listener;
    }

    static readonly Lazy<X509Certificate2> certificate = new Lazy<X509Certificate2>(MakeCertificate);

    /// <summary>
    /// The certificate of the https answers, self-signed, made at first use (Mono.Security); a client
    /// takes the answers only when it trusts this certificate.
    /// </summary>
    public static X509Certificate2 Certificate
    {
        get { return certificate.Value; }
    }

    static X509Certificate2 MakeCertificate()
    {
        RSA key = new RSACryptoServiceProvider(2048);
        Mono.Security.X509.X509CertificateBuilder builder = new Mono.Security.X509.X509CertificateBuilder(3);
        builder.SerialNumber = Guid.NewGuid().ToByteArray();
        builder.IssuerName = builder.SubjectName = "CN=LocalWebServer";
        builder.NotBefore = DateTime.UtcNow.AddDays(-1);
        builder.NotAfter = DateTime.UtcNow.AddYears(1);
        builder.SubjectPublicKey = key;
        builder.Hash = "SHA256";
        // Mono reads the key from a password-protected PKCS#12 file only.
        const string password = "LocalWebServer";
        Mono.Security.X509.PKCS12 file = new Mono.Security.X509.PKCS12 { Password = password };
        file.AddCertificate(new Mono.Security.X509.X509Certificate(builder.Sign(key)));
        file.AddPkcs8ShroudedKeyBag(key);
        return new X509Certificate2(file.GetBytes(), password);
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            Serve(stream, "http://");
        }
    }

    /// <summary>
    /// Answers one request. An https request through the proxy (CONNECT) is answered inside the
    /// tunnel, over TLS.
    /// </summary>
    static void Serve(Stream stream, string scheme)
    {
        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
        string[] requestLine = (reader.ReadLine() ?? string.Empty).Split(' ');
        string host = null;
        string line;
        while (!string.IsNullOrEmpty(line = reader.ReadLine()))
        {
            if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase))
            {
                host = line.Substring(5).Trim();
            }
        }
        if (requestLine.Length < 2)
        {
            return;
        }
        if (requestLine[0] == "CONNECT")
        {
            byte[] established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
            stream.Write(established, 0, established.Length);
            using (SslStream tls = new SslStream(stream))
            {
                tls.AuthenticateAsServer(Certificate);
                Serve(tls, "https://");
            }
            return;
        }
        // A proxy request carries the absolute URL; a direct one, the path and the Host header.
        Uri url = requestLine[1].StartsWith("http", StringComparison.OrdinalIgnoreCase)
            ? new Uri(requestLine[1])
            : new Uri(scheme + (host ?? "localhost") + requestLine[1]);
        string contentType;
        byte[] body = Answer(url, out contentType);
        string head = body == null
            ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"
            : "HTTP/1.1 200 OK\r\nContent-Type: " + contentType + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
        byte[] headBytes = Encoding.ASCII.GetBytes(head);
        stream.Write(headBytes, 0, headBytes.Length);
        if (body != null)
        {
            stream.Write(body, 0, body.Length);
        }
    }

    static byte[] Answer(Uri url, out string contentType)
    {
        Match tile = TilePath.Match(url.AbsolutePath);
        if (tile.Success)
        {
            contentType = "image/png";
            return Tile(int.Parse(tile.Groups[1].Value), int.Parse(tile.Groups[2].Value), int.Parse(tile.Groups[3].Value));
        }
        NameValueCollection query = HttpUtility.ParseQueryString(url.Query);
        if (query["productVersion"] != null)
        {
            // The update check: the newest version (the one given at start, else the asked one) and
            // the address of its notes.
            contentType = "text/plain";
            return Encoding.UTF8.GetBytes((LatestVersion ?? query["productVersion"]) + "\n" + url.GetLeftPart(UriPartial.Authority) + "/changelog\n");
        }
        if (query["lat"] != null && query["lon"] != null)
        {
            contentType = "text/xml";
            return Encoding.UTF8.GetBytes(ReverseGeocode(double.Parse(query["lat"], CultureInfo.InvariantCulture), double.Parse(query["lon"], CultureInfo.InvariantCulture)));
        }
        contentType = null;
        return null;
    }

    /// <summary>The version the update check answers; null answers the version that is asked.</summary>
    public static string LatestVersion { get; set; }

    /// <summary>The address of the nearest place of the shipped gazetteer (places.csv), as XML address parts.</summary>
    public static string ReverseGeocode(double latitude, double longitude)
    {
        string[] nearest = null;
        double best = double.MaxValue;
        foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "places.csv")).Skip(1))
        {
            string[] place = line.Split(',');
            double distance = Distance(latitude, longitude, double.Parse(place[2], CultureInfo.InvariantCulture), double.Parse(place[3], CultureInfo.InvariantCulture));
            if (distance < best)
            {
                best = distance;
                nearest = place;
            }
        }
        return new XElement("reversegeocode", new XElement("addressparts", new XElement("city", nearest[0]), new XElement("country", nearest[1]))).ToString();
    }

    /// <summary>Great-circle distance in kilometres.</summary>
    static double Distance(double lat1, double lon1, double lat2, double lon2)
    {
        double toRadians = Math.PI / 180;
        double a = Math.Pow(Math.Sin((lat2 - lat1) * toRadians / 2), 2) + Math.Cos(lat1 * toRadians) * Math.Cos(lat2 * toRadians) * Math.Pow(Math.Sin((lon2 - lon1) * toRadians / 2), 2);
        return 6371 * 2 * Math.Asin(Math.Sqrt(a));
    }

    /// <summary>A plain 256x256 tile: a colour made from z/x/y, its border and its z/x/y written on it.</summary>
    public static byte[] Tile(int z, int x, int y)
    {
        using (Bitmap bitmap = new Bitmap(256, 256))
        using (Graphics graphics = Graphics.FromImage(bitmap))
        using (MemoryStream memory = new MemoryStream())
        {
            graphics.Clear(Color.FromArgb(160 + (x * 37 % 96), 160 + (y * 53 % 96), 160 + (z * 29 % 96)));
            graphics.DrawRectangle(Pens.Gray, 0, 0, 255, 255);
            using (Font font = new Font(FontFamily.GenericSansSerif, 14f))
            {
                graphics.DrawString(z + "/" + x + "/" + y, font, Brushes.Black, 8f, 8f);
            }
            bitmap.Save(memory, ImageFormat.Png);
            return memory.ToArray();
        }
    }

    public static int Main(string[] args)
    {
        TcpListener listener = Start(args.Length > 0 ? int.Parse(args[0]) : 0);
        LatestVersion = args.Length > 1 ? args[1] : null;
        Console.WriteLine("Listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }
}
